/*
 * Upgrades the database schema to versions 1.32 and 1.33 as two steps of the partial
 * ZmianaStruktur class, and each step returns true only when every operation it runs has
 * succeeded. Both steps put their work between analBazy.DajSingleMode(true) and
 * analBazy.DajSingleMode(false), and stop at the first call that returns false. Column additions,
 * a primary key change and a column redefinition go through analBazy helpers that take lists of
 * DefPolTabeli objects. Version 1.32 also sends one large T-SQL script through baza.PolBezW, which
 * creates guarded tables, drops a set of tables and rebuilds EMKAIM. An error from that script is
 * stored in ostatniKomunikat and shown in a message box only when pokazujKomunikaty is set.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;

namespace Infra.Narzedzia
{
	public partial class ZmianaStruktur
	{
		#region Funkcje do wersji

		/// <summary>
		/// Runs the 1.32 upgrade in a fixed order: single mode on, new columns on XSlowOperator, a
		/// new primary key that uses one of those columns, the T-SQL script, then single mode off.
		/// A false result can come from any analBazy call or from an exception thrown by the
		/// script, and the method returns at that point without running the later steps.
		/// DajSingleMode(false) at the end runs only when every earlier step has succeeded.
		/// </summary>
		bool Wersja1_32()
		{
			// Holds the DefPolTabeli entries passed to DodajPolaDoTabeli. The same list object is
			// cleared and refilled for each table, so it must be emptied before each new batch of
			// columns.
			ArrayList pola = new ArrayList();
			// Holds the column names of the new XSlowOperator primary key as plain strings, in the
			// order they are added below. ZmienPKTabeli receives the list in that order.
			ArrayList klucz = new ArrayList();

			// Each version step writes its own label to splash.Napis before doing any work, so the
			// label matches the step in progress.
			splash.Napis = "Zmieniam struktury do wersji 1.32";

			

			// Single mode is requested before any structure is touched. If analBazy refuses, the
			// method returns false before any column, key or table has changed.
			if (analBazy.DajSingleMode(true) == false) return false;

			pola.Clear();
			// Okres is added here because the key built below names it. The columns must exist
			// before ZmienPKTabeli runs, or the new key would refer to a missing column.
			pola.Add(new DefPolTabeli(5, "Okres", "smallint", 0, 0, 0, "", false));
			// The two validity dates are defined with a null default and true as the last
			// argument, while Okres and Dzialanie get an empty string and false. The two groups
			// therefore carry different settings in DefPolTabeli.
			pola.Add(new DefPolTabeli(10, "DataWaznosciOd", "datetime", 0, 0, 0, null, true));
			pola.Add(new DefPolTabeli(11, "DataWaznosciDo", "datetime", 0, 0, 0, null, true));
			pola.Add(new DefPolTabeli(12, "Dzialanie", "varchar", 20, 0, 0, "", false));

			// All four columns go to XSlowOperator in one call. A false result ends the upgrade
			// before the key change, so the key is never rebuilt on a table that lacks Okres.
			if (analBazy.DodajPolaDoTabeli("XSlowOperator", pola) == false) return false;

			// Starts the key list empty before the five names are added. With Okres as the last of
			// the five columns, rows that match on Operator, SySlow, Tabela and Kod32 can still be
			// told apart by their Okres value.
			klucz.Clear();
			klucz.Add("Operator");
			klucz.Add("SySlow");
			klucz.Add("Tabela");
			klucz.Add("Kod32");
			klucz.Add("Okres");

			// Replaces the XSlowOperator primary key with the five listed columns. Rows whose five
			// key values are the same would prevent any unique key on those columns, whatever the
			// helper does with them.
			if (analBazy.ZmienPKTabeli("XSlowOperator", klucz) == false) return false;

			string komenda = 
@"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSwieta') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSwieta (
                DataDD datetime not null,
                NazwaSwieta varchar(35) not null,
                RodzajSwieta varchar(2) not null,
                ObnizaWymCZP bit not null,
                DataOK bit not null,
                Aktywny bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XSwieta
                add constraint XSwieta_PK primary key clustered 
                (DataDD)   
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPSlKalen') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPSlKalen (
                NrKal smallint not null,
                Wzor bit not null,
                NazwaSkr varchar(35) not null,
                SystemCzasuPracy char(1) not null,
                OdDnia datetime null,
                DoDnia datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPSlKalen
                add constraint KpSlKalen_PK primary key clustered 
                (NrKal)   
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKalenDaty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKalenDaty (
                NrKal smallint not null,
                DataDD datetime not null,
                OkresR smallint not null,
                RodzajDnia varchar(2) not null,
                GodzNom decimal(4,2) not null,
                RodzajDniaNorma varchar(2) not null,
                GodzNomNorma decimal(4,2) not null,
                NrwCyklu smallint not null,
                TypZapisu char(1) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKalenDaty
                add constraint KPKalenDaty_PK primary key clustered 
                (NrKal, DataDD)   
            alter table KPKalenDaty
                add constraint KPSlKalen_KPKalenDaty_FK1 foreign key 
                    (NrKal)
                 references KPSlKalen (NrKal) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKalenNorRok') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKalenNorRok (
                NrKal smallint not null,
                Rok smallint not null,
                DlugoscOkresuRoz smallint not null,
                JednOkresuRoz char(1) not null,
                SrNorDobPelnyWym decimal(4,2) not null,
                SrNorTygPelnyWym decimal(4,2) not null,
                MaxNorDobPelnyWym decimal(4,2) not null,
                OdpoczynekDob decimal(4,2) not null,
                OdpoczynekTyg decimal(4,2) not null,
                WolnyDT smallint not null,
                CyklDniRob smallint not null,
                CyklDniWolne smallint not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKalenNorRok
                add constraint KPKalenNorRok_PK primary key clustered 
                (NrKal, Rok)   
            alter table KPKalenNorRok
                add constraint KPSlKalen_KPKalenNorRok_FK1 foreign key 
                    (NrKal)
                 references KPSlKalen (NrKal) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKalenNorOkres') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKalenNorOkres (
                NrKal smallint not null,
                Rok smallint not null,
                OkresNormy smallint not null,
                OkresNOd datetime not null,
                OkresNDo datetime not null,
                CzyNDPodstawowa bit not null,
                IlGodzPrzerw decimal(4,2) not null,
                GRoz1Zm datetime null,
                GRoz2Zm datetime null,
                GRoz3Zm datetime null,
                GrozNoc datetime null,
                ND1 decimal(4,2) not null,
                ND2 decimal(4,2) not null,
                ND3 decimal(4,2) not null,
                ND4 decimal(4,2) not null,
                ND5 decimal(4,2) not null,
                ND6 decimal(4,2) not null,
                ND7 decimal(4,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKalenNorOkres
                add constraint KPKalenNorOkres_PK primary key clustered 
                (NrKal, Rok, OkresNormy)   
            alter table KPKalenNorOkres
                add constraint KPSlKalen_KPKalenNorOkres_FK1 foreign key 
                    (NrKal)
                 references KPSlKalen (NrKal) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKalenNorOkres') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKalenNorOkres (
                NrKal smallint not null,
                Rok smallint not null,
                OkresNormy smallint not null,
                OkresNOd datetime not null,
                OkresNDo datetime not null,
                CzyNDPodstawowa bit not null,
                IlGodzPrzerw decimal(4,2) not null,
                GRoz1Zm datetime null,
                GRoz2Zm datetime null,
                GRoz3Zm datetime null,
                GrozNoc datetime null,
                ND1 decimal(4,2) not null,
                ND2 decimal(4,2) not null,
                ND3 decimal(4,2) not null,
                ND4 decimal(4,2) not null,
                ND5 decimal(4,2) not null,
                ND6 decimal(4,2) not null,
                ND7 decimal(4,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKalenNorOkres
                add constraint KPKalenNorOkres_PK primary key clustered 
                (NrKal, Rok, OkresNormy)   
            alter table KPKalenNorOkres
                add constraint KPSlKalen_KPKalenNorOkres_FK1 foreign key 
                    (NrKal)
                 references KPSlKalen (NrKal) 
                    on update no action on delete no action  
            end

            if exists 
            (select * from dbo.sysobjects where id = object_id('EMKAIM_LOG') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table EMKAIM_LOG
            if exists 
            (select * from dbo.sysobjects where id = object_id('EMKAIM') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table EMKAIM
            if exists 
            (select * from dbo.sysobjects where id = object_id('EMRodzAsort') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table EMRodzAsort
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISPCNBezUzup') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISPCNBezUzup
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISPCNBezMasy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISPCNBezMasy
            if exists 
            (select * from dbo.sysobjects where id = object_id('XPCN') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table XPCN
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISPozDekl') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISPozDekl
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISNagDekl') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISNagDekl
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISPCN') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISPCN
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISParGlob') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISParGlob
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISSekcjePCN') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISSekcjePCN
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISStopkaDekl') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISStopkaDekl
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISOplNagDok') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISOplNagDok
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISDefDekl') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISDefDekl
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISVATUEPoz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISVATUEPoz
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISVATUENag') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISVATUENag
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISWNTNagDok') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISWNTNagDok
            if exists 
            (select * from dbo.sysobjects where id = object_id('ISWNTNagKpl') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)       
                drop table ISWNTNagKpl

            if not exists 
            (select * from dbo.sysobjects where id = object_id('ISSekcjeCN2') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table ISSekcjeCN2 (
                Rok smallint not null,
                SySekcji smallint not null,
                NaSekcja varchar(255) not null,
                DzialOd smallint not null,
                DzialDo smallint not null,
                Status varchar(3) not null,
                Aktywna bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table ISSekcjeCN2
                add constraint ISSekcjeCN2_PK primary key clustered 
                (Rok, SySekcji)   
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('ISDzialyCN') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table ISDzialyCN (
                Rok smallint not null,
                SyDzCN smallint not null,
                NaDzCN varchar(255) not null,
                SySekcji smallint not null,
                Status varchar(3) not null,
                Aktywny bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table ISDzialyCN
                add constraint ISDzialyCN_PK primary key clustered 
                (Rok, SyDzCN)   
            alter table ISDzialyCN
                add constraint ISSekcjeCN2_ISDzialyCN_FK1 foreign key 
                    (Rok, SySekcji)
                 references ISSekcjeCN2 (Rok, SySekcji) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('ISPodDzCN') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table ISPodDzCN (
                Rok smallint not null,
                SyPodDzCN smallint not null,
                NaPodDzCN varchar(255) not null,
                SyDzCN smallint not null,
                Status varchar(3) not null,
                Aktywny bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table ISPodDzCN
                add constraint ISPodDzCN_PK primary key clustered 
                (Rok, SyPodDzCN)   
            alter table ISPodDzCN
                add constraint ISDzialyCN_ISPodDzCN_FK1 foreign key 
                    (Rok, SyDzCN)
                 references ISDzialyCN (Rok, SyDzCN) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('ISPozCN') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table ISPozCN (
                Rok smallint not null,
                SyPozCN smallint not null,
                NaPozCN varchar(255) not null,
                SyPodDzCN smallint not null,
                Status varchar(3) not null,
                Aktywny bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table ISPozCN
                add constraint ISPozCN_PK primary key clustered 
                (Rok, SyPozCN)   
            alter table ISPozCN
                add constraint ISPodDzCN_ISPozCN_FK1 foreign key 
                    (Rok, SyPodDzCN)
                 references ISPodDzCN (Rok, SyPodDzCN) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('ISCN') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table ISCN (
                Rok smallint not null,
                SyCN int not null,
                NaCN varchar(255) not null,
                NaSkroc varchar(255) not null,
                SyPozCN smallint not null,
                SyJeMi varchar(10) null,
                IloPobr smallint not null,
                Status varchar(3) not null,
                Aktywny bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table ISCN
                add constraint ISCN_PK primary key clustered 
                (Rok, SyCN)   
            alter table ISCN
                add constraint ISPozCN_ISCN_FK1 foreign key 
                    (Rok, SyPozCN)
                 references ISPozCN (Rok, SyPozCN) 
                    on update no action on delete no action  
            alter table ISCN
                add constraint XJeMiary_ISCN_FK1 foreign key 
                    (SyJeMi)
                 references XJeMiary (SyJeMi) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('EMKAIM') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table EMKAIM (
                OkresO smallint not null,
                SyMat varchar(30) not null,
                NaMat varchar(60) not null,
                SyRoAs varchar(10) not null,
                SyGrAsort varchar(6) not null,
                SyTypAs varchar(10) not null,
                SyJeMi varchar(10) not null,
                JeMi2 varchar(10) null,
                JeMi3 varchar(10) null,
                JeMiW decimal(8,3) not null,
                Przel2 decimal(7,3) not null,
                Przel3 decimal(7,3) not null,
                PozVat varchar(5) not null,
                ProcVat real not null,
                ProcAkcyzy real not null,
                PKWiU varchar(10) not null,
                NrKatal varchar(30) not null,
                Norma varchar(20) not null,
                Gatunek varchar(20) not null,
                OpisAs varchar(255) not null,
                Status varchar(3) not null,
                Aktywny bit not null,
                OperOtw varchar(10) not null,
                DataCzasOtw datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table EMKAIM
                add constraint EMKAIM_PK primary key clustered 
                (OkresO, SyMat)   
            alter table EMKAIM
                add constraint EMGrAsort_EMKAIM_FK1 foreign key 
                    (OkresO, SyGrAsort)
                 references EMGrAsort (OkresO, SyGrAsort) 
                    on update no action on delete no action  
            alter table EMKAIM
                add constraint XJeMiary_EMKAIM_FK1 foreign key 
                    (SyJeMi)
                 references XJeMiary (SyJemi) 
                    on update no action on delete no action  
            alter table EMKAIM
                add constraint XJeMiary_EMKAIM_FK2 foreign key 
                    (JeMi2)
                 references XJeMiary (SyJemi) 
                    on update no action on delete no action  
            alter table EMKAIM
                add constraint XJeMiary_EMKAIM_FK3 foreign key 
                    (JeMi3)
                 references XJeMiary (SyJemi) 
                    on update no action on delete no action  
            alter table EMKAIM
                add constraint EMTypyAsort_EMKAIM_FK1 foreign key 
                    (OkresO, SyTypAs)
                 references EMTypyAsort (OkresO, SyTypAs) 
                    on update no action on delete no action  
            alter table EMKAIM
                add constraint XTabVat_EMKAIM_FK1 foreign key 
                    (OkresO, PozVat)
                 references XTabVat (OkresO, PozVat) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('ISKAIM') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table ISKAIM (
                OkresO smallint not null,
                SyMat varchar(30) not null,
                Rok smallint not null,
                SyCN int not null,
                OpisIS varchar(255) not null,
                Status varchar(3) not null,
                Aktywny bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table ISKAIM
                add constraint ISKAIM_PK primary key clustered 
                (OkresO, SyMat, Rok)   
            alter table ISKAIM
                add constraint EMKAIM_ISKAIM_FK1 foreign key 
                    (OkresO, SyMat)
                 references EMKAIM (OkresO, SyMat) 
                    on update no action on delete no action  
            alter table ISKAIM
                add constraint ISCN_EMKAIM_FK1 foreign key 
                    (Rok, SyCN)
                 references ISCN (Rok, SyCN) 
                    on update no action on delete no action  
            end

            ";
			

			// The script is the only step whose failure arrives as an exception rather than a
			// false return. The try block turns that exception into the same false result the
			// analBazy calls give.
			try {
				// PolBezW receives the full script text in one call. A failure on any statement
				// raises an exception that is caught below.
				baza.PolBezW(komenda);}
			catch (Exception ee) {
				// Keeps the full exception text, including its type and stack trace, in
				// ostatniKomunikat. Code that gets false back can read the cause from there even
				// when no message box was shown.
				ostatniKomunikat = ee.ToString();
				// The message box appears only when pokazujKomunikaty is true, so a run without
				// user interaction keeps the error only in ostatniKomunikat.
				if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
				// Returns before DajSingleMode(false) is reached, the same way every earlier
				// failure branch in this method does.
				return false;}

			// Leaves single mode only after the script has finished without an exception. A false
			// result here is reported as a failed upgrade even though all structure changes have
			// already run.
			if (analBazy.DajSingleMode(false) == false) return false;

			return true;
		}

		/// <summary>
		/// Runs the 1.33 upgrade under single mode. It redefines one XTrigger column, adds the same
		/// two columns to three XTPKPrzeciwstawne tables, and then calls GenerujLog for
		/// FKOkresySprawozdawcze. As in Wersja1_32, the first false result ends the method and
		/// later steps, including leaving single mode, are skipped.
		/// </summary>
		bool Wersja1_33()
		{
			// One DefPolTabeli list is reused for every call below, and Clear keeps each call from
			// receiving the columns meant for a previous table. For example, after the two entries
			// for XTPKPrzeciwstawne are added, Clear brings the count back to zero before the same
			// two entries are built again for the next table.
			ArrayList pola = new ArrayList();

			splash.Napis = "Zmieniam struktury do wersji 1.33";
			// Single mode is requested before XTrigger is touched, so a refusal leaves every table
			// in this step unchanged.
			if (analBazy.DajSingleMode(true) == false) return false;

			pola.Clear();
			// This entry uses the DefPolTabeli constructor with nine arguments, the only place in
			// this step that passes a trailing string. It describes Tabela as varchar(60).
			pola.Add(new DefPolTabeli(1, "Tabela", "varchar", 60, 0, 0, "", false, ""));

			// ZmienDefPol changes the definition of a column already in XTrigger rather than
			// adding one. Its result is checked like every other analBazy call.
			if (analBazy.ZmienDefPol("XTrigger", pola) == false) return false;

			pola.Clear();
			// Opis255 and Blokada are built from identical arguments for each of the three tables.
			// Any change to their type, length or default has to be made in all three places to
			// keep the tables alike.
			pola.Add(new DefPolTabeli(6, "Opis255", "varchar", 255, 0, 0, "", false));
			pola.Add(new DefPolTabeli(7, "Blokada", "bit", 1, 0, 0, "", false));

			// The first of three DodajPolaDoTabeli calls with the same column pair. A false result
			// here means XTPKPrzeciwstawneProjekty and XTPKPrzeciwstawneWzorce are not processed.
			if (analBazy.DodajPolaDoTabeli("XTPKPrzeciwstawne", pola) == false) return false;

			pola.Clear();
			pola.Add(new DefPolTabeli(6, "Opis255", "varchar", 255, 0, 0, "", false));
			pola.Add(new DefPolTabeli(7, "Blokada", "bit", 1, 0, 0, "", false));

			// Runs only after XTPKPrzeciwstawne has received both columns, so the projects table
			// is never extended when the base table failed.
			if (analBazy.DodajPolaDoTabeli("XTPKPrzeciwstawneProjekty", pola) == false) return false;

			pola.Clear();
			pola.Add(new DefPolTabeli(6, "Opis255", "varchar", 255, 0, 0, "", false));
			pola.Add(new DefPolTabeli(7, "Blokada", "bit", 1, 0, 0, "", false));

			// Last column addition of the step. The pattern table gets the same pair once both
			// earlier tables have them.
			if (analBazy.DodajPolaDoTabeli("XTPKPrzeciwstawneWzorce", pola) == false) return false;

			// GenerujLog runs after all column changes and before single mode is released. A false
			// result stops the upgrade just like a failed structure change.
			if (analBazy.GenerujLog("FKOkresySprawozdawcze") == false) return false;

			// Single mode ends only when every preceding call returned true. Any earlier false
			// return leaves this call unreached.
			if (analBazy.DajSingleMode(false) == false) return false;

			return true;
		}
		#endregion
	}
}

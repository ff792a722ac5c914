/*
 * Upgrades the database schema from Infra library version 1.9 to 1.13, with one private bool
 * method per version that returns false at the first failed step. Each method sets the splash
 * caption, puts the database into single-user mode through analBazy, applies its changes, then
 * restores multi-user mode and returns true. Column changes are described by filling a
 * DefPolTabeli, adding it to an ArrayList and passing that list to analBazy (DodajPolaDoTabeli,
 * ZmienDefPol, UsunPolaTabeli, DodajFK). New tables and seed rows go to baza.PolBezW as one T-SQL
 * batch per method. The steps depend on each other: the 1.12 inserts name the Obraz column added
 * in 1.11, and 1.13 removes the NzSymb column that 1.12 adds.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    //-----------------------
    // Zmiany struktur bazy
    //-----------------------
    public partial class ZmianaStruktur
    {
        //------------------------------------------------
        // Zmiany struktur do wersji 1.9 biblioteki Infra
        //------------------------------------------------
        private bool Wersja1_9()
        {
            // This caption is shown while the step runs; each version method sets its own before
            // asking for single-user mode.
            splash.Napis = "Zmieniam struktury do wersji 1.9";

            // One field description serves every column below, so any field a block does not
            // reassign keeps the value from the previous column.
            DefPolTabeli defPol = new DefPolTabeli();
            // The list is cleared before each table so that each call gets only the columns meant
            // for that table.
            ArrayList listaPol = new ArrayList();
            ArrayList listaPKumow = new ArrayList();
            ArrayList listaFKumow = new ArrayList();

            // uzyskaj tryb single user
            if (!analBazy.DajSingleMode(true))
                return false;

            // slXSlMiast
            listaPol.Clear();

            // XSlMiast gets NazwaKlucz as a non-null varchar(50) at column position 4, with an
            // empty string as its default value.
            defPol.pozycja = 4;
            defPol.nazwa = "NazwaKlucz";
            defPol.typ = "varchar";
            defPol.rozmiar = 50;
            defPol.nullable = false;
            defPol.wartoscDomyslna = "";

            // The list was just cleared, so this single column is everything DodajPolaDoTabeli
            // receives for XSlMiast.
            listaPol.Add(defPol);

            // A false result stops the upgrade at once, before the SQL batch runs and before
            // multi-user mode is restored.
            if (!analBazy.DodajPolaDoTabeli("XSlMiast", listaPol))
                return false;

            // slXSlGmin
            listaPol.Clear();

            // For XSlGmin, KodGus is a non-null varchar(10) at position 5.
            defPol.pozycja = 5;
            defPol.nazwa = "KodGus";
            defPol.typ = "varchar";
            defPol.rozmiar = 10;
            defPol.nullable = false;
            defPol.wartoscDomyslna = "";

            listaPol.Add(defPol);

            // The list is not cleared after this call, so the XSlPow call below gets the same
            // KodGus definition at position 5.
            if (!analBazy.DodajPolaDoTabeli("XSlGmin", listaPol))
                return false;

            // slXSlPow
            if (!analBazy.DodajPolaDoTabeli("XSlPow", listaPol))
                return false;

            // slXSlWoj
            listaPol.Clear();

            // XSlWoj needs KodGus at position 3 rather than 5, so the list is rebuilt with the new
            // position.
            defPol.pozycja = 3;
            defPol.nazwa = "KodGus";
            defPol.typ = "varchar";
            defPol.rozmiar = 10;
            defPol.nullable = false;
            defPol.wartoscDomyslna = "";

            listaPol.Add(defPol);

            if (!analBazy.DodajPolaDoTabeli("XSlWoj", listaPol))
                return false;

            // KPNFZExp and KPNFZPrac are created only when sysobjects has no user table of that
            // name, so a rerun keeps their rows. XParGlob, KPParGlob and FKParGlob are dropped
            // whenever they exist and are always recreated empty. KPNFZPrac comes after KPNFZExp
            // because its foreign key on (RokKal, McKal, NrExportu, KodNFZ) references the
            // KPNFZExp primary key on those same four columns.
            string zapytanieSql =
    @"

if not exists 
(select * from dbo.sysobjects where id = object_id('KPNFZExp') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPNFZExp ( 
	RokKal smallint not null,
	McKal smallint not null,
	NrExportu smallint not null,
	KodNFZ smallint not null,
	IleSkladek int not null,
	SumaPobrana decimal(10,2) not null,
	SumaObnizenia decimal(10,2) not null,
	DataGenerowania datetime not null,
	NzPliku varchar(30) null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  


alter table KPNFZExp
	add constraint KPNFZExp_PK primary key clustered (RokKal, McKal, NrExportu, KodNFZ)   
end

if not exists 
(select * from dbo.sysobjects where id = object_id('KPNFZPrac') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPNFZPrac ( 
	RokKal smallint not null,
	McKal smallint not null,
	NrExportu smallint not null,
	KodNFZ smallint not null,
	NrEwid int not null,
	PESELNFZ char(11) not null,
	NIP varchar(20) not null,
	TypDokNFZ char(1) not null,
	DOK varchar(20) not null,
	Nazwisko varchar(50) not null,
	ImieNFZ varchar(15) not null,
	DataUrodzenia datetime not null,
	Plec char(1) not null,
	Ulica varchar(50) not null,
	NrDomu varchar(10) not null,
	NrLokalu varchar(10) not null,
	KodPocztNFZ varchar(6) not null,
	MiejscowoscNFZ varchar(50) not null,
	NGmina varchar(50) not null,
	KodGminy varchar(10) not null,
	KwotaPobrana decimal(10,2) not null,
	KwotaObnizenia decimal(10,2) not null,
	KwotaPodstawy decimal(10,2) not null,
	ProcSkladki decimal(6,2) not null,
	Nwojew char(50) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPNFZPrac
	add constraint KPNFZPrac_PK primary key clustered (RokKal, McKal, NrExportu, KodNFZ, NrEwid)   

alter table KPNFZPrac
	add constraint KPNFZExp_KPNFZPrac_FK1 foreign key (
		RokKal,
		McKal,
		NrExportu,
		KodNFZ)
	 references KPNFZExp (
		RokKal,
		McKal,
		NrExportu,
		KodNFZ) on update no action on delete no action  
end

if exists 
(select * from dbo.sysobjects where id = object_id('XParGlob') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
	drop table XParGlob
end
create table XParGlob ( 
	OkresO smallint not null,
	SyParam varchar(10) not null,
	Typ char(1) not null,
	NaParam varchar(30) not null,
	SyGrupy varchar(10) not null,
	NaGrupy varchar(30) not null,
	TekstParam varchar(50) not null,
	DodOpisParam varchar(512) not null,
	Status varchar(3) not null,
	Aktywna bit not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)

alter table XParGlob
	add constraint XParGlob_PK primary key clustered (OkresO, SyParam)

if exists 
(select * from dbo.sysobjects where id = object_id('KPParGlob') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
	drop table KPParGlob
end
create table KPParGlob ( 
	OkresO smallint not null,
	SyParam varchar(10) not null,
	Typ char(1) not null,
	NaParam varchar(30) not null,
	SyGrupy varchar(10) not null,
	NaGrupy varchar(30) not null,
	TekstParam varchar(50) not null,
	DodOpisParam varchar(512) not null,
	Status varchar(3) not null,
	Aktywna bit not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)

alter table KPParGlob
	add constraint KPParGlob_PK primary key clustered (OkresO, SyParam)

if exists 
(select * from dbo.sysobjects where id = object_id('FKParGlob') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
	drop table FKParGlob
end
create table FKParGlob ( 
	OkresO smallint not null,
	SyParam varchar(10) not null,
	Typ char(1) not null,
	NaParam varchar(30) not null,
	SyGrupy varchar(10) not null,
	NaGrupy varchar(30) not null,
	TekstParam varchar(50) not null,
	DodOpisParam varchar(512) not null,
	Status varchar(3) not null,
	Aktywna bit not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)

alter table FKParGlob
	add constraint FKParGlob_PK primary key clustered (OkresO, SyParam)


";

            // Any exception from running the batch is caught and becomes a false result, and its
            // details are discarded.
            try
            {
                baza.PolBezW(zapytanieSql);
            }
            catch
            {
                // Returning here also means this method never reaches the call that restores
                // multi-user mode.
                return false;
            }

            // przywróć tryb multi user
            if (!analBazy.DajSingleMode(false))
                return false;

            // True is returned only after the column changes, the batch and the switch back to
            // multi-user mode have all succeeded.
            return true;
        }

        //----------------------------------
        // Zmiany struktur do wersji 1.10
        //----------------------------------
        private bool Wersja1_10()
        {
            // Version 1.10 changes no existing columns, so no field descriptions or lists are
            // built and the whole step is a single SQL batch.
            splash.Napis = "Zmieniam struktury do wersji 1.10";

            // uzyskaj tryb single user
            if (!analBazy.DajSingleMode(true))
                return false;

            // XFirmaCechy is created only if it does not exist yet, and its constraints are added
            // inside the same begin/end block, so a rerun neither duplicates them nor touches an
            // existing table. Its foreign keys need XOkresy, XNagObEw, XPanstwa, XSlMiast,
            // XFormyPrawne, XWykazWalut and XJezyki to exist already. The four smallint columns
            // IdPoczta, IdMiejscowosc, IdKorespPoczta and IdKorespMiejscowosc all reference
            // XSlMiast.NrMiasta.
            string zapytanieSql =
    @"

if not exists 
(select * from dbo.sysobjects where id = object_id('XFirmaCechy') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XFirmaCechy ( 
	OkresO smallint not null,
	SySlow varchar(3) not null,
	SyPodm varchar(15) not null,
	DataObowOd datetime not null,
	SyKraj varchar(2) not null,
	NaSkrFirmy varchar(35) not null,
	NaFirmy1 varchar(30) not null,
	NaFirmy2 varchar(30) not null,
	NaFirmy3 varchar(30) not null,
	NaFirmy4 varchar(30) not null,
	NaSkrFirmyUrzed varchar(50) not null,
	IdPoczta smallint not null,
	KodPoczt varchar(15) not null,
	Poczta varchar(30) not null,
	IdMiejscowosc smallint not null,
	Miejscowosc varchar(30) not null,
	Ulica varchar(50) not null,
	NrDomu varchar(10) not null,
	NrLokalu varchar(10) not null,
	IdKorespPoczta smallint not null,
	KorespKodPoczt varchar(15) not null,
	KorespPoczta varchar(30) not null,
	IdKorespMiejscowosc smallint not null,
	KorespMiejscowosc varchar(30) not null,
	KorespUlica varchar(50) not null,
	KorespNrDomu varchar(10) not null,
	KorespNrLokalu varchar(10) not null,
	OsobaPrawna bit not null,
	SyFormyPraw varchar(10) not null,
	PlaciVAT bit not null,
	NIP varchar(20) not null,
	NIPKlucz varchar(20) not null,
	NIPUE varchar(20) not null,
	PESEL varchar(20) not null,
	Regon varchar(15) not null,
	Regon2 varchar(15) not null,
	Regon3 varchar(15) not null,
	SyWaluty varchar(3) not null,
	SyJezyka varchar(3) not null,
	DataRozpDzial datetime not null,
	OrganRejestr varchar(50) not null,
	DokRejest varchar(30) not null,
	DataRejestr datetime not null,
	OpisFirmy1 varchar(80) not null,
	OpisFirmy2 varchar(80) not null,
	DataOtw datetime not null,
	Aktywny bit not null,
	Status varchar(3) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null) ON 'PRIMARY'  

alter table XFirmaCechy
	add constraint XFirmaCechy_PK primary key clustered (OkresO, SySlow, SyPodm)   

alter table XFirmaCechy
	add constraint XOkresy_XFirmaCechy_FK1 foreign key (
		OkresO)
	 references XOkresy (
		OkresO) on update no action on delete no action  

alter table XFirmaCechy
	add constraint XNagObEw_XFirmaCechy_FK1 foreign key (
		SySlow)
	 references XNagObEw (
		SySlow) on update no action on delete no action  

alter table XFirmaCechy
	add constraint XPanstwa_XFirmaCechy_FK1 foreign key (
		SyKraj)
	 references XPanstwa (
		SyKraj) on update no action on delete no action  

alter table XFirmaCechy
	add constraint XSlMiast_XFirmaCechy_FK1 foreign key (
		IdPoczta)
	 references XSlMiast (
		NrMiasta) on update no action on delete no action  

alter table XFirmaCechy
	add constraint XSlMiast_XFirmaCechy_FK2 foreign key (
		IdMiejscowosc)
	 references XSlMiast (
		NrMiasta) on update no action on delete no action  

alter table XFirmaCechy
	add constraint XSlMiast_XFirmaCechy_FK3 foreign key (
		IdKorespPoczta)
	 references XSlMiast (
		NrMiasta) on update no action on delete no action  

alter table XFirmaCechy
	add constraint XSlMiast_XFirmaCechy_FK4 foreign key (
		IdKorespMiejscowosc)
	 references XSlMiast (
		NrMiasta) on update no action on delete no action  

alter table XFirmaCechy
	add constraint XFormyPrawne_XFirmaCechy_FK1 foreign key (
		SyFormyPraw)
	 references XFormyPrawne (
		SyFormyPraw) on update no action on delete no action  

alter table XFirmaCechy
	add constraint XWykazWalut_XFirmaCechy_FK1 foreign key (
		SyWaluty)
	 references XWykazWalut (
		SyWaluty) on update no action on delete no action  

alter table XFirmaCechy
	add constraint XJezyki_XFirmaCechy_FK1 foreign key (
		SyJezyka)
	 references XJezyki (
		SyJezyka) on update no action on delete no action  

end
";

            // As in 1.9, any exception from the batch is caught here and turned into false.
            try
            {
                baza.PolBezW(zapytanieSql);
            }
            catch
            {
                return false;
            }

            // przywróć tryb multi user
            if (!analBazy.DajSingleMode(false))
                return false;

            // True means the table block ran and multi-user mode was restored.
            return true;
        }
        //----------------------------------
        // Zmiany struktur do wersji 1.11
        //----------------------------------
        private bool Wersja1_11()
        {
            // defPol is shared by both column changes below; whatever one block leaves unset keeps
            // the value it had before.
            DefPolTabeli defPol = new DefPolTabeli();
            ArrayList listaPol = new ArrayList();
            ArrayList listaPKumow = new ArrayList();
            ArrayList listaFKumow = new ArrayList();

            splash.Napis = "Zmieniam struktury do wersji 1.11";

            // uzyskaj tryb single user
            if (!analBazy.DajSingleMode(true))
                return false;

            // XKOP
            listaPol.Clear();

            // Only position, name and type are set, so ZmienDefPol gets DataUrodz as datetime at
            // position 7, with rozmiar, nullable and wartoscDomyslna as the new DefPolTabeli holds
            // them.
            defPol.pozycja = 7;
            defPol.nazwa = "DataUrodz";
            defPol.typ = "datetime";

            listaPol.Add(defPol);

            if (!analBazy.ZmienDefPol("XKOP", listaPol))
                return false;

            // XNagObEw
            listaPol.Clear();

            // This block sets all six fields, so nothing from the XKOP entry carries over into the
            // Obraz column.
            defPol.pozycja = 22;
            defPol.nazwa = "Obraz";
            defPol.typ = "varchar";
            defPol.rozmiar = 30;
            defPol.nullable = false;
            defPol.wartoscDomyslna = "";

            listaPol.Add(defPol);

            // The 1.12 inserts name Obraz in their column list, so this column has to exist before
            // that step runs.
            if (!analBazy.DodajPolaDoTabeli("XNagObEw", listaPol))
                return false;

            // Each insert runs only when its key (KodTytuluKonta in XTytulKonta, SymbolModulu in
            // XModuly) is absent, so running the batch again adds nothing. These inserts give no
            // column list, so their values must match each table's column count and order exactly.
            string zapytanieSql =
    @"

if not exists (select * from XTytulKonta where KodTytuluKonta = 'PDOF')
   insert into XTytulKonta values('PDOF', 'podatek dochodowy osób fizycznych', 
                                  'Instalacja', getdate())
if not exists (select * from XTytulKonta where KodTytuluKonta = 'PDOP')
   insert into XTytulKonta values('PDOP', 'podatek dochodowy osób prawnych', 
                                  'Instalacja', getdate())
if not exists (select * from XTytulKonta where KodTytuluKonta = 'VAT')
   insert into XTytulKonta values('VAT', 'podatek od towarów i usług, podatek akcyzowy i podatek od gier', 
                                  'Instalacja', getdate())
if not exists (select * from XTytulKonta where KodTytuluKonta = 'DPJB')
   insert into XTytulKonta values('DPJB', 'dochody państwowych jednostek budżetowych przekazywane do urzędów skarbowych', 
                                  'Instalacja', getdate())
if not exists (select * from XTytulKonta where KodTytuluKonta = 'POZ.DOCH.')
   insert into XTytulKonta values('POZ.DOCH.', 'pozostałe dochody z tytułu należności budżetowych', 
                                  'Instalacja', getdate())
if not exists (select * from XTytulKonta where KodTytuluKonta = 'RB-WYDATKI')
   insert into XTytulKonta values('RB-WYDATKI', 'rach. bieżący, wydatki jednostki budżetowej', 
                                  'Instalacja', getdate())
if not exists (select * from XTytulKonta where KodTytuluKonta = 'RB-DOCHODY')
   insert into XTytulKonta values('RB-DOCHODY', 'rach. bieżący, dochody jednostki budżetowej', 
                                  'Instalacja', getdate())
if not exists (select * from XModuly where SymbolModulu = 'NFK')
   insert into XModuly values('NFK', 1, 1, 'INFRA - Finanse i księgowość', 
                                  1, 0, '', getdate())
if not exists (select * from XModuly where SymbolModulu = 'NKP')
   insert into XModuly values('NKP', 3, 3, 'INFRA - Kadry i płace', 
                                  1, 0, '', getdate())
";

            // An exception from the seed batch makes the method return false.
            try
            {
                baza.PolBezW(zapytanieSql);
            }
            catch
            {
                return false;
            }

            // przywróć tryb multi user
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        //----------------------------------
        // Zmiany struktur do wersji 1.12
        //----------------------------------
        private bool Wersja1_12()
        {
            // One field description and one foreign-key description are reused across all changes
            // below, and fields that are not reassigned carry over from the previous entry.
            DefPolTabeli defPol = new DefPolTabeli();
            ArrayList listaPol = new ArrayList();
            ArrayList listaPKumow = new ArrayList();
            ArrayList listaFKumow = new ArrayList();

            KluczeObce fKlucz = new KluczeObce();

            splash.Napis = "Zmieniam struktury do wersji 1.12";

            // uzyskaj tryb single user
            if (!analBazy.DajSingleMode(true))
                return false;

            // XOkresyModuly
            listaPol.Clear();

            // Rok and Mies are added as non-null smallint columns at positions 3 and 4, each with
            // the default "0".
            defPol.pozycja = 3;
            defPol.nazwa = "Rok";
            defPol.typ = "smallint";
            defPol.rozmiar = 4;
            defPol.nullable = false;
            defPol.wartoscDomyslna = "0";

            // The list is not cleared between these three columns, so one DodajPolaDoTabeli call
            // receives Rok, Mies and DataOstOper together.
            listaPol.Add(defPol);

            defPol.pozycja = 4;
            defPol.nazwa = "Mies";
            defPol.typ = "smallint";
            defPol.rozmiar = 4;
            defPol.nullable = false;
            defPol.wartoscDomyslna = "0";

            listaPol.Add(defPol);

            // Unlike Rok and Mies, DataOstOper is nullable, and it is given an empty default.
            defPol.pozycja = 8;
            defPol.nazwa = "DataOstOper";
            defPol.typ = "datetime";
            defPol.rozmiar = 8;
            defPol.nullable = true;
            defPol.wartoscDomyslna = "";

            listaPol.Add(defPol);

            if (!analBazy.DodajPolaDoTabeli("XOkresyModuly", listaPol))
                return false;

            // XOkresyModuly
            listaPol.Clear();

            // Only name and type are set here, so pozycja 8, rozmiar 8, nullable true and the
            // empty default all carry over from DataOstOper. The type string itself also carries
            // the nullability, as "datetime null".
            defPol.nazwa = "DataZamkn";
            defPol.typ = "datetime null";

            listaPol.Add(defPol);

            defPol.nazwa = "DataArch";
            defPol.typ = "datetime null";

            listaPol.Add(defPol);

            // ZmienDefPol receives both DataZamkn and DataArch in this single call.
            if (!analBazy.ZmienDefPol("XOkresyModuly", listaPol))
                return false;

            // XSlBank
            listaPol.Clear();

            // NrMiasta in XSlBank is changed to smallint before the foreign key is added below.
            // SQL Server requires a foreign key column to match the type of the column it
            // references, and the 1.10 tables reference XSlMiast.NrMiasta from smallint columns.
            defPol.nazwa = "NrMiasta";
            defPol.typ = "smallint";

            listaPol.Add(defPol);

            if (!analBazy.ZmienDefPol("XSlBank", listaPol))
                return false;

            //-
            listaPol.Clear();

            defPol.nazwa = "NrMiasta";
            defPol.typ = "smallint";

            listaPol.Add(defPol);

            if (!analBazy.ZmienDefPol("XSlBank", listaPol))
                return false;

            // dodaj klucz
            listaFKumow.Clear();

            // The key is described from the XSlBank side: tabela names the referenced table
            // XSlMiast, pole names the NrMiasta column, and both rules are NO ACTION, like the
            // keys created in SQL.
            fKlucz.tabela = "XSlMiast";
            fKlucz.nazwaKlucza = "XSlMiast_XSlBank_FK1";
            fKlucz.pole = "NrMiasta";
            fKlucz.deleteRule = "NO ACTION";
            fKlucz.updateRule = "NO ACTION";

            listaFKumow.Add(fKlucz);

            // DodajFK takes the table that receives the constraint, XSlBank, together with a list
            // holding this one key.
            if (!analBazy.DodajFK("XSlBank", listaFKumow))
                return false;

            // XNagObEw
            listaPol.Clear();

            // NzSymb is added to XNagObEw as a non-null varchar(30) at position 6. The inserts
            // below fill it, and 1.13 removes it again.
            defPol.pozycja = 6;
            defPol.nazwa = "NzSymb";
            defPol.typ = "varchar";
            defPol.rozmiar = 30;
            defPol.nullable = false;
            defPol.wartoscDomyslna = "";

            listaPol.Add(defPol);

            if (!analBazy.DodajPolaDoTabeli("XNagObEw", listaPol))
                return false;

            // Inserts the XUS and XKP dictionary headers into XNagObEw, each only when no row with
            // that SySlow exists. Unlike the 1.11 inserts, these list their columns, which include
            // Obraz from 1.11 and NzSymb from just above, so the batch fails if either column is
            // missing. SymbolModulu is inserted as null.
            string zapytanieSql =
    @"

if not exists (select * from XNagObEw where SySlow = 'XUS')
   insert into XNagObEw (SySlow, Kategoria, CechaKat, LpPrezentacji, NzSlow, 
		NzSymb, KlasaDanych, NzKlasyDanych, TypSymb, DlSymbInst, DlSymbUzyt, 
		CzySymbWgStrukt, Opis, ZakresOd, ZakresDo, NrAuto, PodzOkresy,  
		Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA, Obraz, Oper, DataCzas)
		values('XUS', 'X', '', 110, 'Urzędy skarbowe polskie',
		'Kod urzędu', '', '', 'N', 3, 3,
		0, 'Słownik urzędów skarbowych w Polsce', '001', '999', 1, 0, 
		'XSlUS', null, 1, 'Instalacja', getdate(), '000', 'Instalacja', getdate())

if not exists (select * from XNagObEw where SySlow = 'XKP')
   insert into XNagObEw (SySlow, Kategoria, CechaKat, LpPrezentacji, NzSlow, 
		NzSymb, KlasaDanych, NzKlasyDanych, TypSymb, DlSymbInst, DlSymbUzyt, 
		CzySymbWgStrukt, Opis, ZakresOd, ZakresDo, NrAuto, PodzOkresy,  
		Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA, Obraz, Oper, DataCzas)
		values('XKP', 'X', '', 100, 'Pracownicy',
		'Nr ewid.', '', '', 'N', 7, 7,
		0, 'Wykaz osób w ewidencji kadrowej i płacowej', '0000001', '9999999', 1, 0, 
		'XKOP', null, 0, 'Instalacja', getdate(), '0000000', 'Instalacja', getdate())

";

            try
            {
                baza.PolBezW(zapytanieSql);
            }
            catch (Exception e7)
            {
                e7.ToString();
                // Returning false here also skips the final switch back to multi-user mode.
                return false;
            }

            // przywróć tryb multi user
            if (!analBazy.DajSingleMode(false))
                return false;

            // True is returned only after the columns, the foreign key, the seed rows and the
            // return to multi-user mode have all succeeded.
            return true;
        }

        //----------------------------------
        // Zmiany struktur do wersji 1.13
        //----------------------------------
        private bool Wersja1_13()
        {
            // A column to remove is identified by name alone, so only nazwa is set on a fresh
            // DefPolTabeli.
            DefPolTabeli defPol = new DefPolTabeli();
            ArrayList listaPol = new ArrayList();

            splash.Napis = "Zmieniam struktury do wersji 1.13";

            // uzyskaj tryb single user
            if (!analBazy.DajSingleMode(true))
                return false;

            // XNagObEw
            listaPol.Clear();

            defPol.nazwa = "NzSymb";

            listaPol.Add(defPol);

            // The list names NzSymb in XNagObEw, the column that 1.12 added and filled for the XUS
            // and XKP rows.
            if (!analBazy.UsunPolaTabeli("XNagObEw", listaPol))
                return false;

            // przywróć tryb multi user
            if (!analBazy.DajSingleMode(false))
                return false;

            // Reached only when the removal call and the return to multi-user mode have both
            // succeeded.
            return true;
        }
    }
}

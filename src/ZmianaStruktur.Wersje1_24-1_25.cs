/*
 * Two steps of the database structure upgrade, each a bool method that moves the schema forward
 * one version and returns false as soon as a step fails. Both wrap their work between
 * analBazy.DajSingleMode(true) and DajSingleMode(false). Each change is passed to an analBazy
 * helper as data: DefPolTabeli entries in pola for columns, column names in pkPola for primary
 * keys, and KluczeObce entries for foreign keys. Wersja1_24 adjusts some existing tables, then
 * runs one T-SQL script through baza.PolBezW that drops a few tables and creates the FK register,
 * document and VAT tables that are missing. Wersja1_25 then reshapes those new tables, mainly
 * removing RdRejestru from the keys of FKRejestry and its child tables, so child foreign keys are
 * dropped before the parent key changes and added again afterwards.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Infra.Bazy;
using Infra.Formy;


namespace Infra.Narzedzia
{
    /*! Modul wykonuje zmiany struktur bazy danych, dodanie nowych tabel, procedur itd */
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Brings the schema to 1.24 in a fixed order: column and key changes on existing tables
        /// through analBazy helpers, then one script that creates the new tables. It returns true
        /// only if every helper call returned true and the script raised no exception.
        /// </summary>
        bool Wersja1_24()
        {
            // Holds the whole 1.24 T-SQL script, which is sent as one string in a single PolBezW
            // call.
            string sql;
            // Column definitions for the helper calls; it is cleared before each use, so each call
            // gets only the columns prepared just before it.
            ArrayList pola = new ArrayList();
            // Primary key columns in key order; the order of Add calls becomes the column order of
            // the new key.
            ArrayList pkPola = new ArrayList();
            // One DefPolTabeli is reused for every column description. Fields not reassigned
            // before a call keep the values from the previous description.
            DefPolTabeli defPol = new DefPolTabeli();

            // Progress text shown on the splash while the change runs.
            splash.Napis = "Zmieniam struktury do wersji 1.24";

            // Single mode is turned on before any structure change and turned off again at the
            // end. If it cannot be turned on, nothing is changed.
            if (!analBazy.DajSingleMode(true)) return false;

            // Only nazwa is set here because the column is being removed, not described.
            pola.Clear();
            defPol.nazwa = "DataOtw";
            pola.Add(defPol);
            if (!analBazy.UsunPolaTabeli("XFirmaCechyKoresp", pola))
                return false;

            // The new key of XFirmaCechyKoresp is (OkresO, SySlow, SyPodm, NrKol). The call comes
            // after the DataOtw column has been removed.
            pkPola.Clear();
            pkPola.Add("OkresO");
            pkPola.Add("SySlow");
            pkPola.Add("SyPodm");
            pkPola.Add("NrKol");
            if (!analBazy.ZmienPKTabeli("XFirmaCechyKoresp", pkPola))
                return false;

            // Both ZmienFKDoTabeli calls work on XTPKOpis with a second table name and the same
            // false flag. Either failing stops the upgrade.
            if (!analBazy.ZmienFKDoTabeli("XTPKOpis", "XTPKOpisJez", false))
                return false;

            if (!analBazy.ZmienFKDoTabeli("XTPKOpis", "FKTPKDefinicjaKonta", false))
                return false;

            // LpPrez is added to XSODef as smallint not null at position 12, with an empty
            // default.
            pola.Clear();
            defPol.nazwa = "LpPrez";
            defPol.nullable = false;
            defPol.pozycja = 12;
            defPol.typ = "smallint";
            defPol.wartoscDomyslna = "";
            pola.Add(defPol);
            if (!analBazy.DodajPolaDoTabeli("XSODef", pola))
                return false;

            // OperOtw is added to XFirmaCechy as varchar(10) not null at position 33. rozmiar is
            // set here because varchar needs a length.
            pola.Clear();
            defPol.nazwa = "OperOtw";
            defPol.nullable = false;
            defPol.pozycja = 33;
            defPol.typ = "varchar";
            defPol.rozmiar = 10;
            defPol.wartoscDomyslna = "";
            pola.Add(defPol);
            if (!analBazy.DodajPolaDoTabeli("XFirmaCechy", pola))
                return false;

            // The script first changes data in XNagObEw: TypSymb 'X' becomes 'A', and DlSymbInst
            // is set to 7 for SySlow XSK and XSS. It then drops FKRejTypDok and FKRodzRej if they
            // exist. XSlowSO is dropped if it exists, so the next block always creates it empty,
            // and any earlier XSlowSO rows are lost. Every other table is created only when
            // sysobjects has no user table of that name, so rerunning the script leaves existing
            // tables and their data alone. Parent tables come before the tables whose foreign keys
            // reference them, for example FKGrupyDok before FKFormatyNumDok and FKStosNumDok, and
            // FKRejestry before FKRejestryJez, FKRejestryDokumenty and FKRejestryObEw. FKRejestry
            // references FKRejestryRodzaje, XNagObEw and XWykazWalut through its key and the
            // SySlow and SyWaluty columns.
            sql = @"
update XNagObEw set TypSymb='A' where TypSymb='X'
update XNagObEw set DlSymbInst=7 where SySlow='XSK' or SySlow='XSS'

if exists 
(select * from dbo.sysobjects where id = object_id('FKRejTypDok') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
    drop table FKRejTypDok
if exists 
(select * from dbo.sysobjects where id = object_id('FKRodzRej') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
    drop table FKRodzRej


if exists 
(select * from dbo.sysobjects where id = object_id('XSlowSO') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
    drop table XSlowSO

if not exists 
(select * from dbo.sysobjects where id = object_id('XSlowSO') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XSlowSO (
    SySlow varchar(3) not null, 
	OkresO smallint not null,
    Kod varchar(7) not null,
	NazwaSkr varchar(35) not null,
    Opis varchar(80) not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XSlowSO
	add constraint XSlowSO_PK primary key clustered 
    (SySlow, OkresO, Kod)   
alter table XSlowSO
	add constraint XNagObEw_XSlowSO_FK1 foreign key 
        (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('XSlowOperator') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XSlowOperator (
    Operator varchar(10) not null,
    SySlow varchar(3) not null, 
    Tabela varchar(20) not null,
    Kod32 varchar(32) not null,
    ZakresOd32 varchar(32) not null,
    ZakresDo32 varchar(32) not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XSlowOperator
	add constraint XSlowOperator_PK primary key clustered 
    (Operator, SySlow, Tabela, Kod32)   

end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKZrodloDanych') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKZrodloDanych (
	OkresO smallint not null,
    SyDanych varchar(6) not null,
	NazwaSkr varchar(35) not null,
    Komentarz512 varchar(512) not null,
    Infra bit not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKZrodloDanych
	add constraint FKZrodloDanych_PK primary key clustered 
    (OkresO, SyDanych)   
alter table FKZrodloDanych
	add constraint XOkresy_FKZrodloDanych_FK1 foreign key 
        (OkresO)
	 references XOkresy (OkresO) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKGrupyDok') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKGrupyDok (
	OkresO smallint not null,
    GrupaDok varchar(6) not null,
    LpPrezentacji smallint not null,
	NzGrupyDok varchar(80) not null,
    Komentarz512 varchar(512) not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKGrupyDok
	add constraint FKGrupyDok_PK primary key clustered 
    (OkresO, GrupaDok)   
alter table FKGrupyDok
	add constraint XOkresy_FKGrupyDok_FK1 foreign key 
        (OkresO)
	 references XOkresy (OkresO) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKFormatyNumDok') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKFormatyNumDok (
	OkresO smallint not null,
    GrupaDok varchar(6) not null,
    SyFormatuNum varchar(15) not null,
    DlugoscSymb smallint not null,
	NzFormatu varchar(60) not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKFormatyNumDok
	add constraint FKFormatyNumDok_PK primary key clustered 
    (OkresO, GrupaDok, SyFormatuNum)   
alter table FKFormatyNumDok
	add constraint FKGrupyDok_FKFormatyNumDok_FK1 foreign key 
        (OkresO, GrupaDok)
	 references FKGrupyDok (OkresO, GrupaDok) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKStosNumDok') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKStosNumDok (
	OkresO smallint not null,
    GrupaDok varchar(6) not null,
    Rok smallint not null,
    Miesiac smallint not null,
    KluczNumeracji varchar(30) not null,
    Numer smallint not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKStosNumDok
	add constraint FKStosNumDok_PK primary key clustered 
    (OkresO, GrupaDok, Rok, Miesiac, KluczNumeracji)   
alter table FKStosNumDok
	add constraint FKGrupyDok_FKStosNumDok_FK1 foreign key 
        (OkresO, GrupaDok)
	 references FKGrupyDok (OkresO, GrupaDok) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKFunKwVat') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKFunKwVat (
	RokObOd smallint not null,
    McObOd smallint not null,
    JakiVat char(1) not null,
    SyFunKwVat varchar(10) not null,
    DataObowOd datetime not null,
    LpPrezentacji smallint not null,
    NzFunkcji1 varchar(60) not null,
    NzFunkcji2 varchar(60) not null,
    Komentarz512 varchar(512) not null,
    CzyWpisInstalacyjny bit not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKFunKwVat
	add constraint FKFunKwVat_PK primary key clustered 
    (RokObOd, McObOd, JakiVat, SyFunKwVat)   
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKFunKwVatJez') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKFunKwVatJez (
	RokObOd smallint not null,
    McObOd smallint not null,
    SyJezyka varchar(3) not null,
    JakiVat char(1) not null,
    SyFunKwVat varchar(10) not null,
    NzFunkcjiJez1 varchar(60) not null,
    NzFunkcjiJez2 varchar(60) not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKFunKwVatJez
	add constraint FKFunKwVatJez_PK primary key clustered 
    (RokObOd, McObOd, SyJezyka, JakiVat, SyFunKwVat)   
alter table FKFunKwVatJez
	add constraint FKFunKwVat_FKFunKwVatJez_FK1 foreign key 
        (RokObOd, McObOd, JakiVat, SyFunKwVat)
	 references FKFunKwVat (RokObOd, McObOd, JakiVat, SyFunKwVat) 
        on update no action on delete no action  
alter table FKFunKwVatJez
	add constraint XJezyki_FKFunKwVatJez_FK1 foreign key 
        (SyJezyka)
	 references XJezyki (SyJezyka) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKRejestryRodzaje') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKRejestryRodzaje (
	OkresO smallint not null,
    RdRejestru varchar(2) not null,
    LpPrezentacji smallint not null,
    NazwaSkr varchar(35) not null,
    RdDziennika char(1) not null,
    Komentarz512 varchar(512) not null,
    JakiVat char(1) not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKRejestryRodzaje
	add constraint FKRejestryRodzaje_PK primary key clustered 
    (OkresO, RdRejestru)   
alter table FKRejestryRodzaje
	add constraint XOkresy_FKRejestryRodzaje_FK1 foreign key 
        (OkresO)
	 references XOkresy (OkresO) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKRejestryRodzajeJez') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKRejestryRodzajeJez (
	OkresO smallint not null,
    SyJezyka varchar(3) not null,
    RdRejestru varchar(2) not null,
    NazwaJez varchar(35) not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKRejestryRodzajeJez
	add constraint FKRejestryRodzajeJez_PK primary key clustered 
    (OkresO, SyJezyka, RdRejestru)   
alter table FKRejestryRodzajeJez
	add constraint FKRejestryRodzaje_FKRejestryRodzajeJez_FK1 foreign key 
        (OkresO, RdRejestru)
	 references FKRejestryRodzaje (OkresO, RdRejestru) on update no action on delete no action  
alter table FKRejestryRodzajeJez
	add constraint XJezyki_FKRejestryRodzajeJez_FK1 foreign key 
        (SyJezyka)
	 references XJezyki (SyJezyka) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKDokumenty') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKDokumenty (
	OkresO smallint not null,
    SyDokumentu varchar(6) not null,
    NazwaSkr varchar(35) not null,
    Blokada bit not null,
    CzyWpisInstalacyjny bit not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKDokumenty
	add constraint FKDokumenty_PK primary key clustered 
    (OkresO, SyDokumentu)   
alter table FKDokumenty
	add constraint XOkresy_FKDokumenty_FK1 foreign key 
        (OkresO)
	 references XOkresy (OkresO) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKDokumentyJez') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKDokumentyJez (
	OkresO smallint not null,
    SyJezyka varchar(3) not null,
    SyDokumentu varchar(6) not null,
    NazwaJez varchar(35) not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKDokumentyJez
	add constraint FKDokumentyJez_PK primary key clustered 
    (OkresO, SyJezyka, SyDokumentu)   
alter table FKDokumentyJez
	add constraint FKDokumenty_FKDokumentyJez_FK1 foreign key 
        (OkresO, SyDokumentu)
	 references FKDokumenty (OkresO, SyDokumentu) on update no action on delete no action  
alter table FKDokumentyJez
	add constraint XJezyki_FKDokumentyJez_FK1 foreign key 
        (SyJezyka)
	 references XJezyki (SyJezyka) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKRejestry') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKRejestry (
	OkresO smallint not null,
    RdRejestru varchar(2) not null,
    SyRejestru varchar(6) not null,
    RdDziennika char(1) not null,
    NzRejestru varchar(35) not null,
    CzyRejestrWgObiektow bit not null,
    SySlow varchar(3) null,
    JakWaluta char(1) not null,
    SyWaluty varchar(3) null,
    SyFunKwVat varchar(10) not null,
    CzyZakupOpiNie bit not null,
    CzySumaZbVat bit not null,
    JakKsDokument char(1),
    SyAutoDekret varchar(10) not null,
    JakNumeracja char(1) not null,
    JakOkresNum char(1) not null,
    SyFormatuNum varchar(15) not null,
    GrupaDok varchar(6) not null,
    StalaNum varchar(4) not null,
    Komentarz512 varchar(512) not null,
    Obraz image null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKRejestry
	add constraint FKRejestry_PK primary key clustered 
    (OkresO, RdRejestru, SyRejestru)   
alter table FKRejestry
	add constraint FKRejestryRodzaje_FKRejestry_FK1 foreign key 
        (OkresO, RdRejestru)
	 references FKRejestryRodzaje (OkresO, RdRejestru) on update no action on delete no action  
alter table FKRejestry
	add constraint XNagObEw_FKRejestry_FK1 foreign key 
        (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action  
alter table FKRejestry
	add constraint XWykazWalut_FKRejestry_FK1 foreign key 
        (SyWaluty)
	 references XWykazWalut (SyWaluty) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKRejestryJez') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKRejestryJez (
	OkresO smallint not null,
    SyJezyka varchar(3) not null,
    RdRejestru varchar(2) not null,
    SyRejestru varchar(6) not null,
    NzRejestruJez varchar(35) not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKRejestryJez
	add constraint FKRejestryJez_PK primary key clustered 
    (OkresO, SyJezyka, RdRejestru, SyRejestru)   
alter table FKRejestryJez
	add constraint FKRejestry_FKRejestryJez_FK1 foreign key 
        (OkresO, RdRejestru, SyRejestru)
	 references FKRejestry (OkresO, RdRejestru, SyRejestru) 
        on update no action on delete no action  
alter table FKRejestryJez
	add constraint XJezyki_FKRejestryJez_FK1 foreign key 
        (SyJezyka)
	 references XJezyki (SyJezyka) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKRejestryDokumenty') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKRejestryDokumenty (
	OkresO smallint not null,
    RdRejestru varchar(2) not null,
    SyRejestru varchar(6) not null,
    SyDokumentu varchar(6) not null,
    CzyWpisInstalacyjny bit not null,
    Blokada bit not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKRejestryDokumenty
	add constraint FKRejestryDokumenty_PK primary key clustered 
    (OkresO, RdRejestru, SyRejestru, SyDokumentu)   
alter table FKRejestryDokumenty
	add constraint FKRejestry_FKRejestryDokumenty_FK1 foreign key 
        (OkresO, RdRejestru, SyRejestru)
	 references FKRejestry (OkresO, RdRejestru, SyRejestru) 
        on update no action on delete no action  
alter table FKRejestryDokumenty
	add constraint FKDokumenty_FKRejestryDokumenty_FK1 foreign key 
        (OkresO, SyDokumentu)
	 references FKDokumenty (OkresO, SyDokumentu) 
        on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKRejestryObEw') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKRejestryObEw (
	OkresO smallint not null,
    RdRejestru varchar(2) not null,
    SyRejestru varchar(6) not null,
    SySlow varchar(3) not null,
    CzyWpisInstalacyjny bit not null,
    Blokada bit not null,
    OperZaloz varchar(10) not null,
    DataCzasZaloz datetime not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKRejestryObEw
	add constraint FKRejestryObEw_PK primary key clustered 
    (OkresO, RdRejestru, SyRejestru, SySlow)   
alter table FKRejestryObEw
	add constraint FKRejestry_FKRejestryObEw_FK1 foreign key 
        (OkresO, RdRejestru, SyRejestru)
	 references FKRejestry (OkresO, RdRejestru, SyRejestru) 
        on update no action on delete no action  
alter table FKRejestryObEw
	add constraint XNagObEw_FKRejestryJez_FK1 foreign key 
        (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action  
end

";
            // The script runs only after all helper steps above have succeeded. It is the last
            // structural step of 1.24.
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception e)
            {
                // Any exception from the script becomes a plain false return. Its message is not
                // passed to the caller.
                e.ToString();
                return false;
            }

            // Single mode is turned off only on the success path, after the script has run.
            if (!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Brings the tables created in 1.24 to the 1.25 layout. The main change is that FKRejestry
        /// is keyed by (OkresO, SyRejestru) instead of (OkresO, RdRejestru, SyRejestru), and
        /// FKRejestryDokumenty, FKRejestryObEw and FKRejestryJez follow it. The steps depend on
        /// their order. Foreign keys pointing at the old key are dropped first, then the parent key
        /// changes, then the child keys change and RdRejestru is removed, and finally foreign keys
        /// matching the new key are added. The method returns false at the first failing step.
        /// </summary>
        bool Wersja1_25()
        {
            // pola, defPol and pkPola are reused across steps the same way as in Wersja1_24, and
            // are cleared or reassigned before each call.
            ArrayList pola = new ArrayList();
            DefPolTabeli defPol = new DefPolTabeli();
            ArrayList pkPola = new ArrayList();
            // Takes the foreign key list returned by DajFKTabeli. It is filled again for each
            // child table that is examined.
            ArrayList fkTabeli = new ArrayList();

            splash.Napis = "Zmieniam struktury do wersji 1.25";

            // All the key and column changes below run inside single mode, which is turned off
            // again only after the last FK is added.
            if (!analBazy.DajSingleMode(true)) return false;

            // The new key of XSOUser is (OkresO, NrDef, SymbolModulu).
            pkPola.Clear();
            pkPola.Add("OkresO");
            pkPola.Add("NrDef");
            pkPola.Add("SymbolModulu");
            if (!analBazy.ZmienPKTabeli("XSOUser", pkPola))
                return false;

            // Renames columns created by the 1.24 script: NazwaSkr becomes NzRodzRej and JakiVat
            // becomes JakVat in FKRejestryRodzaje, and NazwaSkr becomes NzDokumentu in
            // FKDokumenty.
            if (!analBazy.ZmienNazweKolumny("FKRejestryRodzaje", "NazwaSkr", "NzRodzRej"))
                return false;

            if (!analBazy.ZmienNazweKolumny("FKRejestryRodzaje", "JakiVat", "JakVat"))
                return false;

            if (!analBazy.ZmienNazweKolumny("FKDokumenty", "NazwaSkr", "NzDokumentu"))
                return false;

            // Collects the FKs of FKRejestryDokumenty whose referenced table is FKRejestry,
            // meaning the key on (OkresO, RdRejestru, SyRejestru). It must be dropped before the
            // FKRejestry primary key can change, because SQL Server will not drop a primary key
            // that a foreign key still references.
            fkTabeli = analBazy.DajFKTabeli("FKRejestryDokumenty");
            // Reused for the later filters. It is cleared before each table so that one table's
            // keys are never passed to UsunFK for another table.
            ArrayList doUsuniecia = new ArrayList();
            doUsuniecia.Clear();
            foreach (KluczeObce klucz in fkTabeli)
            {
                if (klucz.tabela == "FKRejestry")
                    doUsuniecia.Add(klucz);
            }
            if (!analBazy.UsunFK("FKRejestryDokumenty", doUsuniecia))
                return false;

            // Same filter for FKRejestryObEw: only keys that reference FKRejestry are removed. Its
            // key to XNagObEw stays until it is replaced further down.
            fkTabeli = analBazy.DajFKTabeli("FKRejestryObEw");
            doUsuniecia.Clear();
            foreach (KluczeObce klucz in fkTabeli)
            {
                if (klucz.tabela == "FKRejestry")
                    doUsuniecia.Add(klucz);
            }
            if (!analBazy.UsunFK("FKRejestryObEw", doUsuniecia))
                return false;

            // Same filter for FKRejestryJez. This is the last of the three child tables whose FK
            // to FKRejestry must be gone before the primary key change.
            fkTabeli = analBazy.DajFKTabeli("FKRejestryJez");
            doUsuniecia.Clear();
            foreach (KluczeObce klucz in fkTabeli)
            {
                if (klucz.tabela == "FKRejestry")
                    doUsuniecia.Add(klucz);
            }
            if (!analBazy.UsunFK("FKRejestryJez", doUsuniecia))
                return false;

            // With all referencing FKs removed, the FKRejestry key shrinks from (OkresO,
            // RdRejestru, SyRejestru) to (OkresO, SyRejestru). RdRejestru stays in FKRejestry as
            // an ordinary column.
            pkPola.Clear();
            pkPola.Add("OkresO");
            pkPola.Add("SyRejestru");
            if (!analBazy.ZmienPKTabeli("FKRejestry", pkPola))
                return false;

           
            if (!analBazy.ZmienNazweKolumny("FKRejestry", "CzyRejestrWgObiektow", "CzyRejWgObiektow"))
                return false;

            // The list for ZmienDefPol is built from three successive settings of defPol.
            // JakKsDokument becomes char(1) not null at position 13. SyFormatuNum becomes
            // varchar(15) nullable at position 17. GrupaDok becomes varchar(6) nullable at
            // position 18. The 1.24 script created JakKsDokument without a null clause and the
            // other two as not null.
            pola.Clear();
            defPol.nazwa = "JakKsDokument";
            defPol.nullable=false;
            defPol.pozycja=13;
            defPol.precyzja=0;
            defPol.rozmiar=1;
            defPol.skala=0;
            defPol.typ="char";
            defPol.wartoscDomyslna="";
            pola.Add(defPol);

            // The positions 17 and 18 match where SyFormatuNum and GrupaDok were placed in the
            // 1.24 CREATE TABLE for FKRejestry.
            defPol.nazwa = "SyFormatuNum";
            defPol.nullable = true;
            defPol.pozycja = 17;
            defPol.precyzja = 0;
            defPol.rozmiar = 15;
            defPol.skala = 0;
            defPol.typ = "varchar";
            defPol.wartoscDomyslna = "";
            pola.Add(defPol);

            defPol.nazwa = "GrupaDok";
            defPol.nullable = true;
            defPol.pozycja = 18;
            defPol.precyzja = 0;
            defPol.rozmiar = 6;
            defPol.skala = 0;
            defPol.typ = "varchar";
            defPol.wartoscDomyslna = "";
            pola.Add(defPol);

            if (!analBazy.ZmienDefPol("FKRejestry", pola))
                return false;

            // Each KluczeObce entry describes one column of a foreign key. tabela is the
            // referenced table, and every column of one key has the same nazwaKlucza. Entries are
            // added in the column order of the referenced primary key.
            KluczeObce klucz2=new KluczeObce();
            ArrayList tablePK = new ArrayList();

            // The new FK from FKRejestry to FKFormatyNumDok covers (OkresO, GrupaDok,
            // SyFormatuNum), the full key of FKFormatyNumDok. SyFormatuNum and GrupaDok were just
            // made nullable, so under SQL Server rules a row with either one null is not checked
            // against FKFormatyNumDok.
            tablePK.Clear();
            klucz2.nazwaKlucza = "FKFormatyNumDok_FKRejestry_FK1";
            klucz2.pole = "OkresO";
            klucz2.tabela = "FKFormatyNumDok";
            klucz2.updateRule = "NO ACTION";
            klucz2.deleteRule = "NO ACTION";
            tablePK.Add(klucz2);
            klucz2.nazwaKlucza = "FKFormatyNumDok_FKRejestry_FK1";
            klucz2.pole = "GrupaDok";
            klucz2.tabela = "FKFormatyNumDok";
            klucz2.updateRule = "NO ACTION";
            klucz2.deleteRule = "NO ACTION";
            tablePK.Add(klucz2);
            klucz2.nazwaKlucza = "FKFormatyNumDok_FKRejestry_FK1";
            klucz2.pole = "SyFormatuNum";
            klucz2.tabela = "FKFormatyNumDok";
            klucz2.updateRule = "NO ACTION";
            klucz2.deleteRule = "NO ACTION";
            tablePK.Add(klucz2);

            if (!analBazy.DodajFK("FKRejestry", tablePK))
                return false;


            // The FK from FKRejestryDokumenty to FKRejestry is added again on (OkresO,
            // SyRejestru), matching the new two-column FKRejestry key, under the same name the
            // 1.24 script used.
            tablePK.Clear();
            klucz2.nazwaKlucza = "FKRejestry_FKRejestryDokumenty_FK1";
            klucz2.pole = "OkresO";
            klucz2.tabela = "FKRejestry";
            klucz2.updateRule = "NO ACTION";
            klucz2.deleteRule = "NO ACTION";
            tablePK.Add(klucz2);
            klucz2.nazwaKlucza = "FKRejestry_FKRejestryDokumenty_FK1";
            klucz2.pole = "SyRejestru";
            klucz2.tabela = "FKRejestry";
            klucz2.updateRule = "NO ACTION";
            klucz2.deleteRule = "NO ACTION";
            tablePK.Add(klucz2);
            if (!analBazy.DodajFK("FKRejestryDokumenty", tablePK))
                return false;

            // The FK from FKRejestryObEw to FKRejestry is added again on (OkresO, SyRejestru). Its
            // old form was dropped above.
            tablePK.Clear();
            klucz2.nazwaKlucza = "FKRejestry_FKRejestryObEw_FK1";
            klucz2.pole = "OkresO";
            klucz2.tabela = "FKRejestry";
            klucz2.updateRule = "NO ACTION";
            klucz2.deleteRule = "NO ACTION";
            tablePK.Add(klucz2);
            klucz2.nazwaKlucza = "FKRejestry_FKRejestryObEw_FK1";
            klucz2.pole = "SyRejestru";
            klucz2.tabela = "FKRejestry";
            klucz2.updateRule = "NO ACTION";
            klucz2.deleteRule = "NO ACTION";
            tablePK.Add(klucz2);
            if (!analBazy.DodajFK("FKRejestryObEw", tablePK))
                return false;

            // Removes every FK of FKRejestryObEw that references XNagObEw. The 1.24 script created
            // this key under the name XNagObEw_FKRejestryJez_FK1, and it is replaced below on the
            // same SySlow column.
            fkTabeli = analBazy.DajFKTabeli("FKRejestryObEw");
            doUsuniecia.Clear();
            foreach (KluczeObce klucz in fkTabeli)
            {
                if (klucz.tabela == "XNagObEw")
                    doUsuniecia.Add(klucz);
            }
            if (!analBazy.UsunFK("FKRejestryObEw", doUsuniecia))
                return false;

            // The key to XNagObEw is added again on SySlow under the name
            // XNagObEw_FKRejestryObEw_FK1.
            tablePK.Clear();
            klucz2.nazwaKlucza = "XNagObEw_FKRejestryObEw_FK1";
            klucz2.pole = "SySlow";
            klucz2.tabela = "XNagObEw";
            klucz2.updateRule = "NO ACTION";
            klucz2.deleteRule = "NO ACTION";
            tablePK.Add(klucz2);
            if (!analBazy.DodajFK("FKRejestryObEw", tablePK))
                return false;

            // The key of FKRejestryObEw becomes (OkresO, SyRejestru, SySlow). This must happen
            // before RdRejestru is dropped, because the old key contains that column.
            pkPola.Clear();
            pkPola.Add("OkresO");
            pkPola.Add("SyRejestru");
            pkPola.Add("SySlow");
            if (!analBazy.ZmienPKTabeli("FKRejestryObEw", pkPola))
                return false;

            // RdRejestru can now leave FKRejestryObEw. Neither its key nor its FK to FKRejestry
            // still uses the column.
            pola.Clear();
            defPol.nazwa = "RdRejestru";
            pola.Add(defPol);
            if (!analBazy.UsunPolaTabeli("FKRejestryObEw", pola))
                return false;

            // Same order for FKRejestryDokumenty: first the key becomes (OkresO, SyRejestru,
            // SyDokumentu), then RdRejestru is dropped. Its FK to FKRejestry was already re-added
            // without that column.
            pkPola.Clear();
            pkPola.Add("OkresO");
            pkPola.Add("SyRejestru");
            pkPola.Add("SyDokumentu");
            if (!analBazy.ZmienPKTabeli("FKRejestryDokumenty", pkPola))
                return false;

            pola.Clear();
            defPol.nazwa = "RdRejestru";
            pola.Add(defPol);
            if (!analBazy.UsunPolaTabeli("FKRejestryDokumenty", pola))
                return false;

            // Renames NazwaSkr to NzZrodlaDanych in FKZrodloDanych.
            if (!analBazy.ZmienNazweKolumny("FKZrodloDanych", "NazwaSkr", "NzZrodlaDanych"))
                return false;
            
            // Removes DlugoscSymb from FKFormatyNumDok. The column is not part of that table's
            // key, so the FK from FKRejestry added above is unaffected.
            pola.Clear();
            defPol.nazwa = "DlugoscSymb";
            pola.Add(defPol);
            if (!analBazy.UsunPolaTabeli("FKFormatyNumDok", pola))
                return false;

            // The key of FKRejestryJez becomes (OkresO, SyJezyka, SyRejestru). As with the other
            // children, this happens before RdRejestru is removed from the table.
            pkPola.Clear();
            pkPola.Add("OkresO");
            pkPola.Add("SyJezyka");
            pkPola.Add("SyRejestru");
            if (!analBazy.ZmienPKTabeli("FKRejestryJez", pkPola))
                return false;
            
            pola.Clear();
            defPol.nazwa = "RdRejestru";
            pola.Add(defPol);
            if (!analBazy.UsunPolaTabeli("FKRejestryJez", pola))
                return false;
            
            // FKRejestryJez gets its FK to FKRejestry only here, after its RdRejestru column is
            // gone. The key is on (OkresO, SyRejestru), matching the new parent key.
            tablePK.Clear();
            klucz2.nazwaKlucza = "FKRejestry_FKRejestryJez_FK1";
            klucz2.pole = "OkresO";
            klucz2.tabela = "FKRejestry";
            klucz2.updateRule = "NO ACTION";
            klucz2.deleteRule = "NO ACTION";
            tablePK.Add(klucz2);
            klucz2.nazwaKlucza = "FKRejestry_FKRejestryJez_FK1";
            klucz2.pole = "SyRejestru";
            klucz2.tabela = "FKRejestry";
            klucz2.updateRule = "NO ACTION";
            klucz2.deleteRule = "NO ACTION";
            tablePK.Add(klucz2);
            if (!analBazy.DodajFK("FKRejestryJez", tablePK))
                return false;

            // Single mode is turned off only after the last FK has been added successfully. The
            // method then reports success.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
    }
}

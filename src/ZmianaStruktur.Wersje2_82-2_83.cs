/*
 * Brings an SQL Server database schema up to versions 2.82 and 2.83 as two private steps of the
 * partial class ZmianaStruktur. Each step returns false at the first failure and true when it
 * finishes. Wersja2_82 adds two indexes to FKRDekretyRozliczenia through analBazy, then runs a
 * series of guarded T-SQL scripts through baza, each in its own connection and transaction. These
 * scripts create cash-register tables (KASA...) and document-function and label tables
 * (FKDokPisma..., FKEtykiety...). Wersja2_83 adds two columns and a foreign key to XKOPDokId and
 * empties FKEtykietyParamWyk, a table that Wersja2_82 creates, so 2.82 has to run first. Both
 * steps share the fields splash, analBazy, baza, ostatniKomunikat and pokazujKomunikaty, and both
 * bracket their work between DajSingleMode(true) and DajSingleMode(false).
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Data.SqlClient;
using Infra;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Applies the 2.82 changes in a fixed order: indexes first, then tables, each table
        /// created only after every table its foreign keys point to. Returns false as soon as any
        /// step fails, and steps already committed stay in place. Returns true only after the
        /// closing DajSingleMode(false) call succeeds.
        /// </summary>
        private bool Wersja2_82()
        {
            // Sets the progress text on splash before any work starts.
            splash.Napis = "Zmieniam struktury do wersji 2.82";
            // Every schema change below runs only after DajSingleMode(true) reports success; a
            // false result ends the step before anything is changed.
            if (!analBazy.DajSingleMode(true)) return false;
            //definicja indexu wymuszonego przez def
            ArrayList listaKol = new ArrayList();

            //*********FKRDekretyRozliczenia******************
            listaKol.Clear();
            // Columns of the first index, in key order; the same ArrayList is refilled for the
            // second index further down.
            listaKol.Add("OkresO");
            listaKol.Add("Rok");
            listaKol.Add("Mies");    
            listaKol.Add("DowodNr");
            listaKol.Add("NrPozycjiKs");
            listaKol.Add("NrDekretu");
            listaKol.Add("ZStrony");
            listaKol.Add("NrPozycjiRozr");
            // Index over the eight columns that identify one side of a settlement row; a false
            // result from DodajIndex stops the upgrade before any table is created.
            if (!analBazy.DodajIndex("FKRDekretyRozliczenia",
                "FKRDekretyRozliczenia_FKRdekrety1", listaKol, false)) return false;

            // Second index over the matching Rozl columns. The Clear is needed because DodajIndex
            // receives the same ArrayList object, and without it the eight earlier columns would
            // stay in the list, giving a sixteen-column key.
            listaKol.Clear();
            listaKol.Add("OkresORozl");
            listaKol.Add("RokRozl");
            listaKol.Add("MiesRozl");
            listaKol.Add("DowodNrRozl");
            listaKol.Add("NrPozycjiKsRozl");
            listaKol.Add("NrDekretuRozl");
            listaKol.Add("ZStronyRozl");
            listaKol.Add("NrPozycjiRozrRozl");
            if (!analBazy.DodajIndex("FKRDekretyRozliczenia",
                "FKRDekretyRozliczenia_FKRdekrety2", listaKol, false)) return false;

            // Cash report turnover table, keyed by period, register, report number and the
            // accounting object pair. The if not exists test on sysobjects turns the script into a
            // no-op when the table is already there, so re-running the upgrade after a partial
            // failure skips tables created earlier instead of failing on them. Its foreign keys
            // need FKRejestry and XWykazWalut to exist already.
            string cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('KASARaportyObroty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table KASARaportyObroty( 
                    OkresO smallint not null, 
                    SyRejestru varchar(6) not null, 
                    NrKolejnyRK int not null,
                    SySlowObEw varchar(3) not null,
                    SyAnalObEw varchar(15) not null,
                    DataOtwarcia datetime not null, 
                    DataZamkniecia datetime null, 
                    SyWaluty varchar(3) not null,
                    StanPoczWn decimal(15,2) not null, 
                    StanPoczMa decimal(15,2) not null, 
                    ObrotyWn decimal(15,2) not null, 
                    ObrotyMa decimal(15,2) not null, 
                    IloscPozWn int not null,
                    IloscPozMa int not null,
                    WskaznikDekretacji bit not null,
                    WskaznikZamkniecia bit not null,
                    NrDowoduFK varchar(15) not null,
                    KasjerOtwiera varchar(10) not null,
                    KasjerZamyka varchar(10) not null,
                    OperDekretuje varchar(10) not null, 
                    DataDekretacji datetime null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE KASARaportyObroty
                    ADD CONSTRAINT KASARaportyObroty_PK PRIMARY KEY CLUSTERED 
                        (OkresO, SyRejestru,NrKolejnyRK, SySlowObEw, SyAnalObEw)
                alter table KASARaportyObroty
                    add constraint FKRejestry_KASARaportyObroty_FK1 foreign key 
                        (OkresO, SyRejestru)
                    references FKRejestry
                        (OkresO, SyRejestru)
                    on update no action on delete no action
                alter table KASARaportyObroty
                    add constraint XWykazWalut_KASARaportyObroty_FK1 foreign key 
                        (SyWaluty)
                    references XWykazWalut
                        (SyWaluty)
                    on update no action on delete no action
            end
            ";
            // Each script runs in its own connection and transaction and is committed on its own,
            // so a later failure does not undo this table; the guard inside the script is what
            // makes a second run possible.
            try
            {
                // Order matters: the connection is opened before the transaction, and closed only
                // after the transaction has been closed with true.
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                // On any exception the transaction is closed with false, the counterpart of the
                // true used on success. The connection is then closed before the exception text is
                // kept in ostatniKomunikat for the caller.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                // ToString gives the exception type, message and stack trace, and it replaces
                // whatever text ostatniKomunikat held before.
                ostatniKomunikat = ex.ToString();
                // A message box appears only when pokazujKomunikaty is set; either way the step
                // returns false and nothing after this point runs.
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Dictionary of document kinds keyed by SyRodzDokumentu alone, with no foreign keys of
            // its own. It must exist before KASARodzajeDok, whose foreign key references it.
            cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('KASASlowRodzajeDok') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table KASASlowRodzajeDok( 
                    SyRodzDokumentu varchar(4) not null,
                    NazwaDokumentu varchar(30) not null,
                    Dzialanie char(1) not null,
                    WskaznikDrukowania bit not null,
                    IleEgzemplarzy smallint not null,
                    ZakresNalZob char(1) not null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE KASASlowRodzajeDok
                    ADD CONSTRAINT KASASlowRodzajeDok_PK PRIMARY KEY CLUSTERED 
                        (SyRodzDokumentu)
            end
            ";
            // Runs the dictionary script; a failure here stops the step before KASARodzajeDok,
            // whose reference to this table could not be created.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Per-register document kinds keyed by period, register and document kind. Both
            // foreign key targets must already be present: FKRejestry for (OkresO, SyRejestru),
            // and KASASlowRodzajeDok, created just above, for SyRodzDokumentu. Both keys are no
            // action, so a referenced register or dictionary row cannot be deleted while rows here
            // use it.
            cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('KASARodzajeDok') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table KASARodzajeDok( 
                    OkresO smallint not null, 
                    SyRejestru varchar(6) not null, 
                    SyRodzDokumentu varchar(4) not null,
                    Dzialanie char(1) not null,
                    NumeracjaWlasna bit not null,
                    NrOstatniDokumentu int not null,
                    SySchematu varchar(6) not null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE KASARodzajeDok
                    ADD CONSTRAINT KASARodzajeDok_PK PRIMARY KEY CLUSTERED 
                        (OkresO, SyRejestru,SyRodzDokumentu)
                alter table KASARodzajeDok
                    add constraint FKRejestry_KASARodzajeDok_FK1 foreign key 
                        (OkresO, SyRejestru)
                    references FKRejestry
                        (OkresO, SyRejestru)
                    on update no action on delete no action
                alter table KASARodzajeDok
                    add constraint KASASlowRodzajeDok_KASARodzajeDok_FK1 foreign key 
                        (SyRodzDokumentu)
                    references KASASlowRodzajeDok
                        (SyRodzDokumentu)
                    on update no action on delete no action
            end
            ";
            // Same open, run, commit, close sequence; the KASADokumentyNaglowki script further
            // down needs this table committed.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Per-register cash parameters, one row per (OkresO, SyRejestru). Zaklad is the only
            // nullable column in a foreign key here. SQL Server does not check a composite foreign
            // key when any of its columns is null, so a row with Zaklad null needs no XZaklady
            // row, while a non-null Zaklad must match (OkresO, SyZak) there.
            cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('KASAParametry') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table KASAParametry( 
                    OkresO smallint not null, 
                    SyRejestru varchar(6) not null, 
                    Zaklad varchar(3) null,
                    WylacznaGrupaKth varchar(3) not null,
                    WylacznaGrupaOsoby varchar(3) not null,
                    DataBO datetime not null,
                    BOWn decimal(15,2) not null,
                    BOMa decimal(15,2) not null,
                    Nr1Raportu int not null,
                    NrOstatniKP int not null,
                    NrOstatniKW int not null,
                    SyDokZaplaty varchar(3) not null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE KASAParametry
                    ADD CONSTRAINT KASAParametry_PK PRIMARY KEY CLUSTERED 
                        (OkresO, SyRejestru)
                alter table KASAParametry
                    add constraint FKRejestry_KASAParametry_FK1 foreign key 
                        (OkresO, SyRejestru)
                    references FKRejestry
                        (OkresO, SyRejestru)
                    on update no action on delete no action
                alter table KASAParametry
                    add constraint XZaklady_KASAParametry_FK1 foreign key 
                        (OkresO, Zaklad)
                    references XZaklady
                        (OkresO, SyZak)
                    on update no action on delete no action
            end
            ";
            // Runs the parameters script; it depends on no other KASA table, only on FKRejestry
            // and XZaklady.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                // Same failure path as every block in this method: close with false, close the
                // connection, keep the text, maybe show it, return false.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Document headers keyed by period, register, report number and position in the
            // report. The script references both KASARaportyObroty and KASARodzajeDok, so both
            // must have been committed first. SySlowObEw and SyAnalObEw lie outside the header key
            // but inside the report foreign key, so each header must name an existing report row
            // for its report number and accounting object.
            cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('KASADokumentyNaglowki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table KASADokumentyNaglowki( 
                    OkresO smallint not null, 
                    SyRejestru varchar(6) not null, 
                    NrKolejnyRK int not null,
                    LpPozycjiRaportu int not null,
                    SySlowObEw varchar(3) not null,
                    SyAnalObEw varchar(15) not null,
                    SyRodzDokumentu varchar(4) not null,
                    NrDokumentu int not null,
                    DataOperacji datetime not null,
                    Dzialanie char(1) not null,
                    SySlowKthOsoby varchar(3) null,
                    SyKth varchar(15) null,
                    NrEwidOsoby int null,
                    NazwaKthOsoby varchar(120) not null,
                    AdresKthOsoby varchar(90) not null,
                    KwotaWn decimal(15,2) not null,
                    KwotaMa decimal(15,2) not null,
                    WskaznikDekretacji bit not null,
                    WskaznikDrukowania bit not null,
                    DataKursuWaluty datetime null,
                    KursWaluty decimal(9,4) not null,
                    KwotaOperacjiPLN decimal(15,2) not null,
                    DataPrzeliczeniaPLN datetime null,
                    NazwiskoImieKlienta varchar(40) not null,
                    RodzDokIdKlienta varchar(7) not null,
                    NrDokIdKlienta varchar(20) not null,
                    OrganWydajacyDokId varchar(60) not null,
                    OperKasjer varchar(10) not null,
                    NazwiskoImieKasjera varchar(40) not null,
                    BlokadaEdycji bit not null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE KASADokumentyNaglowki
                    ADD CONSTRAINT KASADokumentyNaglowki_PK PRIMARY KEY CLUSTERED 
                        (OkresO, SyRejestru, NrKolejnyRK, LpPozycjiRaportu)
                alter table KASADokumentyNaglowki
                    add constraint KASARaportyObroty_KASADokumentyNaglowki_FK1 foreign key 
                        (OkresO, SyRejestru, NrKolejnyRK, SySlowObEw, SyAnalObEw)
                    references KASARaportyObroty
                        (OkresO, SyRejestru, NrKolejnyRK, SySlowObEw, SyAnalObEw)
                    on update no action on delete no action
                alter table KASADokumentyNaglowki
                    add constraint KASARodzajeDok_KASADokumentyNaglowki_FK1 foreign key 
                        (OkresO, SyRejestru, SyRodzDokumentu)
                    references KASARodzajeDok
                        (OkresO, SyRejestru, SyRodzDokumentu)
                    on update no action on delete no action
            end
            ";
            // Header creation; a failure here leaves the KASA tables above committed, and their
            // guards let a later run skip them.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Document lines keyed by the header key plus LpOperacji. Unlike the other KASA
            // foreign keys, this one cascades: deleting a header removes its lines, and changing a
            // header key value rewrites the lines' key columns to match.
            cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('KASADokumentyPozycje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table KASADokumentyPozycje( 
                    OkresO smallint not null, 
                    SyRejestru varchar(6) not null, 
                    NrKolejnyRK int not null,
                    LpPozycjiRaportu int not null,
                    LpOperacji smallint not null,
                    KwotaWn decimal(15,2) not null,
                    KwotaMa decimal(15,2) not null,
                    TrescOperacji varchar(40) not null,
                    SyDokRozrach varchar(3) not null,
                    NrDokumentuKth varchar(40) not null,
                    InfoDotyczy varchar(100) not null,
                    SySlowDotyczy varchar(3) not null,
                    SyAnalDotyczy varchar(15) not null,
                    OperKasjer varchar(10) not null,
                    NazwiskoImieKasjera varchar(40) not null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE KASADokumentyPozycje
                    ADD CONSTRAINT KASADokumentyPozycje_PK PRIMARY KEY CLUSTERED 
                        (OkresO, SyRejestru, NrKolejnyRK, LpPozycjiRaportu, LpOperacji)
                alter table KASADokumentyPozycje
                    add constraint KASADokumentyNaglowki_KASADokumentyPozycje_FK1 foreign key 
                        (OkresO, SyRejestru, NrKolejnyRK, LpPozycjiRaportu)
                    references KASADokumentyNaglowki
                        (OkresO, SyRejestru, NrKolejnyRK, LpPozycjiRaportu)
                    on update cascade on delete cascade
            end
            ";
            // Must follow the header script, because the cascading foreign key targets
            // KASADokumentyNaglowki.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Function definitions keyed by (WzrRozrRodz, NrFunkcji), with no foreign keys.
            // FKDokPismaFunkcjeJez and FKEtykietyFunkcjeWyk below both reference this key, so this
            // table is created before them.
            cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('FKDokPismaFunkcje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table FKDokPismaFunkcje( 
                    WzrRozrRodz varchar(10) not null, 
                    NrFunkcji smallint not null, 
                    TypKol char(1) not null,
                    RozrFunNzRaport1 varchar(30) not null,
                    RozrFunNzRaport2 varchar(30) not null,
                    RozrFunkcjaNz varchar(60) not null,
                    IloscZnakow smallint not null,
                    CzySort bit not null,
                    CzyKluczSumy bit not null,
                    CzyTylko1Wiersz bit not null,
                    OperZaloz varchar(10) not null,
                    DataCzasZaloz datetime not null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE FKDokPismaFunkcje
                    ADD CONSTRAINT FKDokPismaFunkcje_PK PRIMARY KEY CLUSTERED 
                        (WzrRozrRodz, NrFunkcji)
            end
            ";
            // Runs the function-definitions script on its own connection, like every block in this
            // method.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Per-language names for the functions above, keyed by the function key plus SyJezyka.
            // Deleting or renumbering a function cascades to its language rows, while an XJezyki
            // row cannot be removed while referenced, because that key is no action.
            cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('FKDokPismaFunkcjeJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table FKDokPismaFunkcjeJez( 
                    WzrRozrRodz varchar(10) not null, 
                    NrFunkcji smallint not null, 
                    SyJezyka varchar(3) not null,
                    TypKol char(1) not null,
                    RozrFunNzRaport1 varchar(30) not null,
                    RozrFunNzRaport2 varchar(30) not null,
                    OperZaloz varchar(10) not null,
                    DataCzasZaloz datetime not null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE FKDokPismaFunkcjeJez
                    ADD CONSTRAINT FKDokPismaFunkcjeJez_PK PRIMARY KEY CLUSTERED 
                        (WzrRozrRodz, NrFunkcji, SyJezyka)
                alter table FKDokPismaFunkcjeJez
                    add constraint FKDokPismaFunkcje_FKDokPismaFunkcjeJez_FK1 foreign key 
                        (WzrRozrRodz, NrFunkcji)
                    references FKDokPismaFunkcje
                        (WzrRozrRodz, NrFunkcji)
                    on update cascade on delete cascade
                alter table FKDokPismaFunkcjeJez
                    add constraint XJezyki_FKDokPismaFunkcjeJez_FK1 foreign key 
                        (SyJezyka)
                    references XJezyki
                        (SyJezyka)
                    on update no action on delete no action
            end
            ";
            // Needs both FKDokPismaFunkcje, committed above, and XJezyki to exist when the script
            // runs.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Label definitions keyed by (GrupaEtykiet, KodEtykiety), standalone, with no foreign
            // keys in either direction in this step.
            cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('FKEtykietyWyk') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table FKEtykietyWyk( 
                    GrupaEtykiet varchar(30) not null, 
                    KodEtykiety varchar(30) not null, 
                    NzEtykiety varchar(256) not null,
                    OpisEtykiety varchar(256) not null,
                    Wyrazenie varchar(1024) not null,
                    Precyzja smallint not null,
                    FormatWartosci varchar(20) not null,
                    OperZaloz varchar(10) not null,
                    DataCzasZaloz datetime not null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE FKEtykietyWyk
                    ADD CONSTRAINT FKEtykietyWyk_PK PRIMARY KEY CLUSTERED 
                        (GrupaEtykiet, KodEtykiety)
            end
            ";
            // A failure creating the label table still ends the whole step, even though the tables
            // below do not reference it.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Parameter catalogue keyed by (TypFunkcji, SymbParam). FKEtykietyParamDef points at
            // this key, and Wersja2_83 later deletes every row of this table.
            cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('FKEtykietyParamWyk') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table FKEtykietyParamWyk( 
                    TypFunkcji char(1) not null, 
                    SymbParam varchar(30) not null, 
                    NzParam varchar(120) not null,
                    CzyWpisInstalacyjny bit not null,
                    WDomWartParam varchar(512) not null,
                    WDomTypParam char(1) not null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE FKEtykietyParamWyk
                    ADD CONSTRAINT FKEtykietyParamWyk_PK PRIMARY KEY CLUSTERED 
                        (TypFunkcji, SymbParam)
            end
            ";
            // Must be committed before the FKEtykietyParamDef script, whose foreign key needs this
            // table.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Label functions keyed by period, group and function code, with seven foreign keys.
            // Every referencing column except OkresO is nullable, and SQL Server skips a foreign
            // key check when any of its columns is null, so a row can leave a reference empty.
            // Column names differ from their targets: WyborObEwOperator maps to OperDef, and
            // WzrPismRodz maps to WzrRozrRodz in FKDokPismaFunkcje.
            cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('FKEtykietyFunkcjeWyk') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table FKEtykietyFunkcjeWyk( 
                    OkresO smallint not null,
                    GrupaEtykiet varchar(30) not null, 
                    KodFunkcjiEtykiet varchar(30) not null, 
                    NzFunkcjiEtykiet varchar(30) not null,
                    TypFunkcji char(1) not null,
                    Precyzja smallint not null,
                    WyborKontSymbDef varchar(30) null,
                    WyborKontOperator varchar(10) null,
                    WyborDokSymbDef varchar(30) null,
                    WyborDokOperator varchar(10) null,
                    WyborObEwSymbDef varchar(30) null,
                    WyborObEwOperator varchar(10) null,
                    FunkcjaObrotySalda varchar(30) null,
                    WzrRozrRodz varchar(10) null,
                    NrFunkcjiRozrach smallint null,
                    WzrVatRodz varchar(10) null,
                    NrFunkcjiVat smallint null,
                    WzrPismRodz varchar(10) null,
                    NrFunkcjiPism smallint null,
                    Wyrazenie varchar(1024) not null,
                    OperZaloz varchar(10) not null,
                    DataCzasZaloz datetime not null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE FKEtykietyFunkcjeWyk
                    ADD CONSTRAINT FKEtykietyFunkcjeWyk_PK PRIMARY KEY CLUSTERED 
                        (OkresO, GrupaEtykiet, KodFunkcjiEtykiet)
                alter table FKEtykietyFunkcjeWyk
                    add constraint FKWyborKontWyk_FKEtykietyFunkcjeWyk_FK1 foreign key 
                        (OkresO, WyborKontOperator, WyborKontSymbDef)
                    references FKWyborKontWyk
                        (OkresO, Operator, WyborKontSymbDef)
                    on update no action on delete no action
                alter table FKEtykietyFunkcjeWyk
                    add constraint FKWyborDokWyk_FKEtykietyFunkcjeWyk_FK1 foreign key 
                        (OkresO, WyborDokOperator, WyborDokSymbDef)
                    references FKWyborDokWyk
                        (OkresO, Operator, WyborDokSymbDef)
                    on update no action on delete no action
                alter table FKEtykietyFunkcjeWyk
                    add constraint FKWyborObEwWyk_FKEtykietyFunkcjeWyk_FK1 foreign key 
                        (OkresO, WyborObEwOperator, WyborObEwSymbDef)
                    references FKWyborObEwWyk
                        (OkresO, OperDef, WyborObEwSymbDef)
                    on update no action on delete no action
                alter table FKEtykietyFunkcjeWyk
                    add constraint FKObrotySaldaFunkcje_FKEtykietyFunkcjeWyk_FK1 foreign key 
                        (FunkcjaObrotySalda)
                    references FKObrotySaldaFunkcje
                        (FunObrSaldaSymb)
                    on update no action on delete no action
                alter table FKEtykietyFunkcjeWyk
                    add constraint FKRozrachunkiFunkcje_FKEtykietyFunkcjeWyk_FK1 foreign key 
                        (WzrRozrRodz, NrFunkcjiRozrach)
                    references FKRozrachunkiFunkcje
                        (WzrRozrRodz, NrFunkcji)
                    on update no action on delete no action
                alter table FKEtykietyFunkcjeWyk
                    add constraint FKVatFunkcje_FKEtykietyFunkcjeWyk_FK1 foreign key 
                        (WzrVatRodz, NrFunkcjiVat)
                    references FKVatFunkcje
                        (WzrVatRodz, NrFunkcji)
                    on update no action on delete no action
                alter table FKEtykietyFunkcjeWyk
                    add constraint FKDokPismaFunkcje_FKEtykietyFunkcjeWyk_FK1 foreign key 
                        (WzrPismRodz, NrFunkcjiPism)
                    references FKDokPismaFunkcje
                        (WzrRozrRodz, NrFunkcji)
                    on update no action on delete no action
            end
            ";
            // The script fails unless all seven referenced tables exist: FKDokPismaFunkcje from
            // earlier in this method, plus six tables this method does not create.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Parameter values per label, keyed by label, function type and parameter symbol. Its
            // foreign key allows only (TypFunkcji, SymbParam) pairs present in FKEtykietyParamWyk.
            // With no action on delete, a catalogue row cannot be removed while a value row uses
            // it.
            cmdTekst = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('FKEtykietyParamDef') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table FKEtykietyParamDef( 
                    GrupaEtykiet varchar(30) not null, 
                    KodEtykiety varchar(30) not null, 
                    TypFunkcji char(1) not null,
                    SymbParam varchar(30) not null,
                    WartParam varchar(512) not null,
                    TypParam char(1) not null,
                    Oper varchar(10) not null, 
                    DataCzas datetime not null)

                ALTER TABLE FKEtykietyParamDef
                    ADD CONSTRAINT FKEtykietyParamDef_PK PRIMARY KEY CLUSTERED 
                        (GrupaEtykiet, KodEtykiety, TypFunkcji, SymbParam)
                alter table FKEtykietyParamDef
                    add constraint FKEtykietyParamWyk_FKEtykietyParamDef_FK1 foreign key 
                        (TypFunkcji, SymbParam)
                    references FKEtykietyParamWyk
                        (TypFunkcji, SymbParam)
                    on update no action on delete no action
            end
            ";
            // Last script of the step; it runs after the catalogue script so that its foreign key
            // target exists.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Reached only when every script above succeeded. DajSingleMode(false) is the
            // counterpart of the call at the start; if it fails, the step still reports false even
            // though all changes are already committed.
            if (!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Applies the 2.83 changes: extends XKOPDokId with two columns and a foreign key to
        /// XPanstwa, then removes every row from FKEtykietyParamWyk. Returns false at the first
        /// failed step, and changes made before that point stay.
        /// </summary>
        private bool Wersja2_83()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.83";
            if (!analBazy.DajSingleMode(true)) return false;
            // One ArrayList is reused, first for column definitions and then for the foreign key
            // definition, so it is cleared before each use.
            ArrayList listaPol = new ArrayList();

            //*********XKOPDokId******************
            listaPol.Clear();
            // DefPolTabeli entries describe SyKraj as varchar and DoUrzSkarbowego as bit; only the
            // second gets the extra "0" argument.
            listaPol.Add(new DefPolTabeli(9, "SyKraj", "varchar", 2, 0, 0, "", true));
            listaPol.Add(new DefPolTabeli(10, "DoUrzSkarbowego", "bit", 1, 0, 0, "", false, "0"));

            // The columns are added before the foreign key below, which refers to SyKraj and so
            // needs that column to exist.
            if (!analBazy.DodajPolaDoTabeli("XKOPDokId", listaPol)) return false;

            listaPol.Clear();
            // Foreign key from XKOPDokId.SyKraj to XPanstwa, no action on both update and delete,
            // so an XPanstwa row in use cannot be deleted or have its key changed.
            listaPol.Add(new KluczeObce("XPanstwa_XKOPDokId_FK1", "XPanstwa", "SyKraj", "no action", "no action"));

            if (!analBazy.DodajFK("XKOPDokId", listaPol)) return false;

            // Removes every row of FKEtykietyParamWyk. FKEtykietyParamDef references this table
            // with no action on delete, so the statement fails if any parameter value row still
            // points at a catalogue row, and the catch below then closes the transaction with
            // false.
            string cmdTekst = @"delete from FKEtykietyParamWyk";
            // Unlike the blocks in Wersja2_82, this one opens and closes only a transaction, not a
            // connection.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(cmdTekst);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                // Same failure handling as in Wersja2_82 except for the connection close: the
                // transaction is closed with false, the full exception text goes to
                // ostatniKomunikat, and it is shown only when pokazujKomunikaty is set.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Counterpart of the DajSingleMode(true) call at the start of this method; true is
            // returned only after it succeeds.
            if (!analBazy.DajSingleMode(false)) return false;

            return true;
        }
    }
}

/*
 * Upgrades a SQL Server database schema to versions 1.51 and 1.52 as two private steps of the
 * partial ZmianaStruktur class. Each step shows its text on the splash screen and switches the
 * database into single mode through analBazy. It then adds columns to existing tables with
 * DodajPolaDoTabeli and runs one T-SQL script inside a transaction on baza, which creates new
 * tables with their keys. At the end it leaves single mode. Any failing call ends the step with
 * false, and errors from the script are kept in ostatniKomunikat.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections;
using Infra.Bazy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Brings the schema to 1.51. It adds KodPrzych to KPKUPiC, then creates eight tables for
        /// absences, business trips, work schedules and payroll lists, each linked by foreign keys.
        /// It returns true only when every call succeeds.
        /// </summary>
        private bool Wersja1_51()
        {
            // A non-generic list of DefPolTabeli column descriptions that is handed to
            // DodajPolaDoTabeli for one table at a time.
            ArrayList pola = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.51";
            // Single mode is requested before any structure changes. If analBazy refuses, the
            // method stops before touching any table.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            // The list is cleared before it is filled, so definitions meant for another table are
            // never added here.
            pola.Clear();
            // Describes the new column KodPrzych of type varchar. DefPolTabeli interprets the
            // numeric and flag arguments as they stand; this eight-argument form has no ninth
            // string, unlike the calls in Wersja1_52.
            pola.Add(new DefPolTabeli(21, "KodPrzych", "varchar", 7, 0, 0, "", false));
            // KPKUPiC must already exist. The script below references its key (TypUmowy, NrEwid,
            // NrUmowy) from KPAbsenc, KPHarmCzP, KPWyplatyOsoby and KPWyplatySkladniki.
            if (!analBazy.DodajPolaDoTabeli("KPKUPiC", pola))
            {
                return false;
            }
            // Each block checks sysobjects for a user table with that name and creates the table
            // only when it is absent, so running the script twice skips tables already present.
            // Keys are added only inside the same begin/end, so a table that exists without its
            // constraints is left as it is. Block order follows the references: KPAbsenc comes
            // before KPDelegacje and KPHarmCzP, and KPWyplatyRejestr, KPWyplatyOsoby,
            // XIndeksKosztow and KPWyplatySkladniki come before KPWyplatyKosztyFK. KPKUPiC,
            // XWykazWalut and XSlSkPl are not created here, so a foreign key to any of them fails
            // unless that table exists.
            string instrukcja1 = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPAbsenc') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPAbsenc (
                TypUmowy char(1) not null,
                NrEwid int not null,
                NrAbsencji int not null,
                NrUmowy varchar(10) not null,
                PodstDodat char(1) not null,
                KodAbsencji varchar(8) not null,
                DataOd datetime not null,
                DataDo datetime not null,
                Godzinowa bit not null,
                GodzRozpocz datetime not null,
                GodzZakoncz datetime not null,
                WyPrywatne bit not null,
                DniKalend smallint not null,
                DniRobocze smallint not null,
                TrybUdzielenia char(1) not null,
                Opis10 varchar(10) not null,
                Zawiesza char(1) not null,
                LLMMDD varchar(8) not null,
                Anulowanie bit not null,
                DataAnul datetime null,
                NrAbsAnul int not null,
                NrDokumentu varchar(15) not null,
                SyDokumentu varchar(6) not null,
                WniosekData datetime null,
                WniosekAkceptacja bit not null,
                WniosekDataAkcept datetime null,
                WniosekOperAkcept varchar(3) not null,
                DCiagAbsencji datetime null,
                DCiagOkresZas datetime null,
                DCiagPodstawy datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPAbsenc
                add constraint KPAbsenc_PK primary key clustered 
                (TypUmowy, NrEwid, NrAbsencji)
            alter table KPAbsenc
                add constraint KPKUPiC_KPAbsenc_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC 
                    (TypUmowy, NrEwid, NrUmowy) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPDelegacje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPDelegacje (
                TypUmowy char(1) not null,
                NrEwid int not null,
                NrAbsencji int not null,
                WyjazdDataRozp datetime not null,
                WyjazdGodzRozp datetime null,
                WyjazdDataZak datetime not null,
                WyjazdGodzZak datetime null,
                PowrotDataRozp datetime not null,
                PowrotGodzRozp datetime null,
                PowrotDataZak datetime not null,
                PowrotGodzZak datetime null,
                CelWyjazdu varchar(50) not null,
                SySlowKth varchar(3) not null,
                SyKth varchar(15) not null,
                Miejscowosc varchar(20) not null,
                IloscGodzin decimal(4,2) not null,
                IloscDiet decimal(4,2) not null,
                IloscKm decimal(6,2) not null,
                SrodekTransportu varchar(10) not null,
                SrodekTransportuNr varchar(10) not null,
                KosztPrzejazdu decimal(6,2) not null,
                KosztDojazduRycz decimal(6,2) not null,
                KosztDiety decimal(6,2) not null,
                KosztNoclegiRach decimal(6,2) not null,
                KosztNoclegiRycz decimal(6,2) not null,
                KosztInne decimal(6,2) not null,
                KosztOgolem decimal(6,2) not null,
                OkresO smallint not null,
                IndeksK int not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPDelegacje
                add constraint KPDelegacje_PK primary key clustered 
                (TypUmowy, NrEwid, NrAbsencji)
            alter table KPDelegacje
                add constraint KPAbsenc_KPDelegacje_FK1 foreign key 
                    (TypUmowy, NrEwid, NrAbsencji)
                 references KPAbsenc 
                    (TypUmowy, NrEwid, NrAbsencji) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPHarmCzP') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPHarmCzP (
                TypUmowy char(1) not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                DataDD datetime not null,
                OkresR smallint not null,
                NrKal smallint not null,
                GodzNomin decimal(4,2) not null,
                RodzajDnia varchar(2) not null,
                PlanRozpPracy datetime null,
                PlanNrZmiany char(1) not null,
                NrAbsencji int null,
                GodzAbs decimal(4,2) not null,
                TypZapisu char(1) not null,
                PlanUrlop char(1) not null,
                Zamkniety bit not null,
                GodzBZOR decimal(4,2) not null,
                GodzBOOR decimal(4,2) not null,
                GKorektyBOOR decimal(6,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPHarmCzP
                add constraint KPHarmCzP_PK primary key clustered 
                (TypUmowy, NrEwid, NrUmowy, DataDD)
            alter table KPHarmCzP
                add constraint KPKUPiC_KPHarmCzP_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC 
                    (TypUmowy, NrEwid, NrUmowy) 
                    on update NO ACTION on delete NO ACTION
            alter table KPHarmCzP
                add constraint KPAbsenc_KPHarmCzP_FK1 foreign key 
                    (TypUmowy, NrEwid, NrAbsencji)
                 references KPAbsenc 
                    (TypUmowy, NrEwid, NrAbsencji) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPWyplatyRejestr') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPWyplatyRejestr (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                RokObrach smallint not null,
                McObrach smallint not null,
                NrListy smallint not null,
                Wzorzec varchar(7) not null,
                TytulListy varchar(40) not null,
                TerminWyp smallint not null,
                DataWyplaty datetime not null,
                Etap varchar(2) not null,
                SyWaluty varchar(3) not null,
                DataOtwarcia datetime null,
                OperOtwiera varchar(10) not null,
                DataAkceptacji datetime null,
                OperAkceptuje varchar(10) not null,
                DataZamkniecia datetime null,
                OperZamyka varchar(10) not null,
                DataPrzekazFK datetime null,
                OperPrzekazFK varchar(10) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPWyplatyRejestr
                add constraint KPWyplatyRejestr_PK primary key clustered 
                (OkresO, RejestrLP, RokObrach, McObrach, NrListy)
            alter table KPWyplatyRejestr
                add constraint XWykazWalut_KPWyplatyRejestr_FK1 foreign key 
                    (SyWaluty)
                 references XWykazWalut 
                    (SyWaluty) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPWyplatyOsoby') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPWyplatyOsoby (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                RokObrach smallint not null,
                McObrach smallint not null,
                NrListy smallint not null,
                NrEwid int not null,
                NrUmowyWyplaty varchar(10) not null,
                TypUmowy char(1) not null,
                PodsDodat char(1) not null,
                MiejsceWypl varchar(10) not null,
                Zaklad varchar(7) not null,
                Komorka varchar(7) not null,
                NrDefSO smallint not null,
                LpPozSO smallint not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPWyplatyOsoby
                add constraint KPWyplatyOsoby_PK primary key clustered 
                (OkresO, RejestrLP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy)
            alter table KPWyplatyOsoby
                add constraint KPWyplatyRejestr_KPWyplatyOsoby_FK1 foreign key 
                    (OkresO, RejestrLP, RokObrach, McObrach, NrListy)
                 references KPWyplatyRejestr 
                    (OkresO, RejestrLP, RokObrach, McObrach, NrListy)
                    on update NO ACTION on delete NO ACTION
            alter table KPWyplatyOsoby
                add constraint KPKUPiC_KPWyplatyOsoby_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowyWyplaty)
                 references KPKUPiC
                    (TypUmowy, NrEwid, NrUmowy)
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XIndeksKosztow') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XIndeksKosztow (
                OkresO smallint not null,
                IndeksK int not null,
                SyZak varchar(3) null,
                SyStan varchar(10) null,
                SyMPK varchar(30) null,
                SyZlec varchar(20) null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XIndeksKosztow
                add constraint XIndeksKosztow_PK primary key clustered 
                (OkresO, IndeksK)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPWyplatySkladniki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPWyplatySkladniki (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                RokObrach smallint not null,
                McObrach smallint not null,
                NrListy smallint not null,
                IdPozycjiLP int not null,
                NrEwid int not null,
                NrUmowyWyplaty varchar(10) not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                PodstDodat char(1) not null,
                KodSkPl varchar(8) not null,
                OpisPzycji varchar(15) not null,
                WartoscLP decimal(16,4) not null,
                NrAbsencji int null,
                NrZasilku int null,
                OkresAbsOd datetime null,
                OkresAbsDo datetime null,
                RokNalezny smallint not null,
                McNalezny smallint not null,
                SyWaluty varchar(3) null,
                KursDoWalutyLP decimal(10,5) not null,
                WartoscWalutyLP decimal(16,2) not null,
                SymbDokPlac varchar(6) not null,
                NrDokumZrodlo varchar(15) not null,
                PochodzenieEtap varchar(2) not null,
                KolejnoscObliczania smallint not null,
                IloscDniPracy smallint not null,
                IndeksK int null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPWyplatySkladniki
                add constraint KPWyplatySkladniki_PK primary key clustered 
                (OkresO, RejestrLP, RokObrach, McObrach, NrListy, IdPozycjiLP)
            alter table KPWyplatySkladniki
                add constraint KPWyplatyOsoby_KPWyplatySkladniki_FK1 foreign key 
                    (OkresO, RejestrLP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy)
                 references KPWyplatyOsoby
                    (OkresO, RejestrLP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy)
                    on update NO ACTION on delete NO ACTION
            alter table KPWyplatySkladniki
                add constraint XSlSkPl_KPWyplatySkladniki_FK1 foreign key 
                    (KodSkPl)
                 references XSlSkPl
                    (KodSkl)
                    on update NO ACTION on delete NO ACTION
            alter table KPWyplatySkladniki
                add constraint XIndeksKosztow_KPWyplatySkladniki_FK1 foreign key 
                    (OkresO, IndeksK)
                 references XIndeksKosztow
                    (OkresO, IndeksK)
                    on update NO ACTION on delete NO ACTION
            alter table KPWyplatySkladniki
                add constraint KPKUPiC_KPWyplatySkladniki_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC
                    (TypUmowy, NrEwid, NrUmowy)
                    on update NO ACTION on delete NO ACTION
            alter table KPWyplatySkladniki
                add constraint KPAbsenc_KPWyplatySkladniki_FK1 foreign key 
                    (TypUmowy, NrEwid, NrAbsencji)
                 references KPAbsenc
                    (TypUmowy, NrEwid, NrAbsencji)
                    on update NO ACTION on delete NO ACTION
            alter table KPWyplatySkladniki
                add constraint XWykazWalut_KPWyplatySkladniki_FK1 foreign key 
                    (SyWaluty)
                 references XWykazWalut
                    (SyWaluty)
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPWyplatyKosztyFK') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPWyplatyKosztyFK (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                RokObrach smallint not null,
                McObrach smallint not null,
                NrListy smallint not null,
                IdPozycjiLP int not null,
                SySlowNosnika varchar(3) not null,
                IdNosnika varchar(30) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPWyplatyKosztyFK
                add constraint KPWyplatyKosztyFK_PK primary key clustered 
                (OkresO, RejestrLP, RokObrach, McObrach, NrListy, IdPozycjiLP, SySlowNosnika)
            alter table KPWyplatyKosztyFK
                add constraint KPWyplatySkladniki_KPWyplatyKosztyFK_FK1 foreign key 
                    (OkresO, RejestrLP, RokObrach, McObrach, NrListy, IdPozycjiLP)
                 references KPWyplatySkladniki
                    (OkresO, RejestrLP, RokObrach, McObrach, NrListy, IdPozycjiLP)
                    on update NO ACTION on delete NO ACTION
            end
";
            // The script runs as one transaction. ZamknijTransakcje gets true after PolBezW
            // returns and false in the catch, so an error in any block, such as a missing
            // referenced table, does not leave only some of the eight tables committed.
            try
            {
                // The connection is opened before the transaction, and the same order is reversed
                // when closing: transaction first, then connection.
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                // The whole multi-table script is passed in a single call. The blocks are
                // therefore not run one by one from C#, and the first SQL error surfaces here as
                // an exception.
                baza.PolBezW(instrukcja1);
                baza.ZamknijTransakcje(true);
                // Closing the connection is inside the try. If the commit throws, the catch still
                // ends the transaction and closes the connection.
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                // The transaction is closed with false before the connection is closed, in the
                // same order as the success path.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                // The full exception text, including its type and stack trace, is stored so it can
                // be read after the method returns false.
                ostatniKomunikat = ex.ToString();
                // A message box appears only when pokazujKomunikaty is set. Otherwise the failure
                // is reported only through the false return and ostatniKomunikat.
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // Single mode is released only after the script has committed. If releasing it fails,
            // the method reports false even though the new tables and columns are already in
            // place.
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Brings the schema to 1.52. It adds one column each to KPLimityAbsPrac, XSODef and
        /// KPHarmCzP, then creates KPKOPInwal. The pattern matches Wersja1_51: single mode, column
        /// additions, one transactional script, then release.
        /// </summary>
        private bool Wersja1_52()
        {
            // Same reusable list of column descriptions as in Wersja1_51, cleared before each
            // table.
            ArrayList pola = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.52";
            // Same rule as in Wersja1_51: no change is attempted unless single mode is granted.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            pola.Clear();
            // Uses the nine-argument DefPolTabeli form with "0" in both string positions for the
            // bit column CzyProporcja.
            pola.Add(new DefPolTabeli(21, "CzyProporcja", "bit", 1, 0, 0, "0", false, "0"));
            // Each table gets its own DodajPolaDoTabeli call. A false from any of them returns
            // before the later tables and the script are reached.
            if (!analBazy.DodajPolaDoTabeli("KPLimityAbsPrac", pola))
            {
                return false;
            }
            pola.Clear();
            // IloscEtatow is a decimal column. Its numeric arguments follow the same positions
            // DefPolTabeli reads in the other calls, and its string arguments are "0" as for
            // CzyProporcja.
            pola.Add(new DefPolTabeli(13, "IloscEtatow", "decimal", 0, 10, 2, "0", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("XSODef", pola))
            {
                return false;
            }
            pola.Clear();
            // KPHarmCzP is one of the tables created by Wersja1_51. This call assumes that step
            // has already run on this database.
            pola.Add(new DefPolTabeli(15, "PlanGodzPrzerwy", "decimal", 0, 4, 2, "0", false, "0"));
            // A false here leaves the script unexecuted. Changes made by the two earlier
            // DodajPolaDoTabeli calls are governed by that method and not by the transaction
            // below.
            if (!analBazy.DodajPolaDoTabeli("KPHarmCzP", pola))
            {
                return false;
            }
            // Creates KPKOPInwal only when no user table of that name exists. Its key (NrEwid,
            // DataPrzyznania) allows several records per NrEwid, one for each grant date, for
            // example two rows for NrEwid 5 with different DataPrzyznania values. The foreign key
            // needs KPKOP with a key on NrEwid. With NO ACTION, deleting a KPKOP row that still
            // has KPKOPInwal rows fails instead of cascading.
            string instrukcja1 = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKOPInwal') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKOPInwal (
                NrEwid int not null,
                DataPrzyznania datetime not null,
                StopNiepelnospr varchar(7) not null,
                DataWaznosci datetime null,
                NrOrzeczenia varchar(15) not null,
                KodSchorzenia varchar(7) not null,
                CzyPsychiczne bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKOPInwal
                add constraint KPKOPInwal_PK primary key clustered 
                (NrEwid, DataPrzyznania)
            alter table KPKOPInwal
                add constraint KPKOP_KPKOPInwal_FK1 foreign key 
                    (NrEwid)
                 references KPKOP 
                    (NrEwid) 
                    on update NO ACTION on delete NO ACTION
            end

";
            // The same open, transaction, execute, commit, close sequence as in Wersja1_51. The
            // catch rolls back with false and records the error.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                // The script holds a single guarded block, so on success exactly one table with
                // its two constraints is committed, or nothing when KPKOPInwal already exists.
                baza.PolBezW(instrukcja1);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception ex)
            {
                // The transaction ends with false, so neither KPKOPInwal nor its constraints
                // remain after an error in the script.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                // The full exception text is kept in ostatniKomunikat. It is shown only when
                // pokazujKomunikaty is set, and false is returned either way.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // Single mode is released after the committed script, as in Wersja1_51. A refusal here
            // still yields false with the structures already changed.
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            // Reached only when the column additions, the script and the release of single mode
            // all succeeded.
            return true;
        }

    }
}

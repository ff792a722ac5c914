/*
 * Brings the database schema through versions 1.63 to 1.67, with one private method per version.
 * Each method returns false at the first failed step and true when all steps succeed. Each sets
 * the splash text, calls analBazy.DajSingleMode(true), makes its changes, and ends with
 * DajSingleMode(false). Changes are either T-SQL batches sent through baza.PolBezW, whose
 * exceptions are stored in ostatniKomunikat and optionally shown, or field and key lists built in
 * an ArrayList and handed to analBazy helpers. Later versions rely on earlier ones: Wersja1_67
 * alters keys on tables created by Wersja1_63 and renames a column of the table created by
 * Wersja1_65.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlClient;

using Infra.Bazy;
using Infra.Formy;
using Infra.Narzedzia;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Creates the leave-plan, work-time register and balance tables, then the civil-contract
        /// pay and bill tables. It then removes, redefines and adds fields in KPHarmCzP, KPKHP and
        /// KPAbsenc, and creates two more tables tied to KPKUPiC. Each CREATE TABLE is guarded by a
        /// dbo.sysobjects check with IsUserTable, so on a rerun an existing table skips its whole
        /// begin...end block, including its constraints.
        /// </summary>
        private bool Wersja1_63()
        {

            // 1
            splash.Napis = "Zmieniam struktury do wersji 1.63";

            // 2
            if (!analBazy.DajSingleMode(true)) return false;


            // Holds each of the three SQL batches of this method in turn; each assignment replaces
            // the previous batch before it is sent.
            string tekstSql;

            // 3 
            // tworzenie tabel planu urlopów i ewidencji czasu pracy

            // 3.1
            tekstSql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPPlanUrlopu') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPPlanUrlopu (
                NrEwid int not null,
                PodstDodat char(1) not null,
                OkresOd datetime not null,
                OkresDo datetime not null,
                KodAbsencji varchar(8) not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                NrAbsencji int null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPPlanUrlopu
                add constraint KPPlanUrlopu_PK primary key clustered 
                (NrEwid, PodstDodat, OkresOd)   
            alter table KPPlanUrlopu
                add constraint KPAbsenc_KPPlanUrlopu_FK1 foreign key 
                    (TypUmowy, NrEwid, NrAbsencji)
                 references KPAbsenc (TypUmowy, NrEwid, NrAbsencji) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPCzPEwid') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPCzPEwid (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                LpZapisu int not null,
                TypZapisu char(1) not null,
                RodzajGodzin char(1) not null,
                DataDD datetime not null,
                NrKal smallint not null,
                RodzajDnia varchar(2) not null,
                CzasPracy decimal(4,2) not null,
                DataRozpPracy datetime not null,
                DataZakPracy datetime not null,
                NrZmiany char(1) not null,
                GodzRozpPracy decimal(4,2) not null,
                GodzZakPracy decimal(4,2) not null,
                KodSklGodzin varchar(8) not null,
                LiczycDodZmianowy bit not null,
                GodzNocne decimal(4,2) not null,
                GodzSwiatNiedz decimal(4,2) not null,
                PrzelicznikCzasuWolnego decimal(2,1) not null,
                NrAbsencjiWN int null,
                SyDokumentu varchar(6) not null default '',
                NrDokumentu varchar(15) not null default '',
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPCzPEwid
                add constraint KPCzPEwid_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, LpZapisu)   
            alter table KPCzPEwid
                add constraint KPAbsenc_KPCzPEwid_FK1 foreign key 
                    (TypUmowy, NrEwid, NrAbsencjiWN)
                 references KPAbsenc (TypUmowy, NrEwid, NrAbsencji) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPCzPBilans') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPCzPBilans (
                NrEwid int not null,
                Rok smallint not null,
                Miesiac smallint not null,
                PodstDodat char(1) not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                NrKal smallint not null,
                OkresPracyOd datetime not null,
                OkresPracyDo datetime not null,
                GodzBOOR decimal(6,2) not null,
                GodzBZORNT decimal(6,2) not null,
                GodzBZOR decimal(6,2) not null,
                Zamkniety bit not null,
                GodzNomMC decimal(6,2) not null,
                GodzPracyH decimal(6,2) not null,
                GodzAbsencji decimal(6,2) not null,
                GodzNadlZaWolneWnPrac decimal(6,2) not null,
                GodzNadlZaWolneWnZak decimal(6,2) not null,
                GodzNadlZaWolnePrzel decimal(6,2) not null,
                GodzNadlPlatne decimal(6,2) not null,
                GodzWolneZaNadl decimal(6,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPCzPBilans
                add constraint KPCzPBilans_PK primary key clustered 
                (NrEwid, Rok, Miesiac, PodstDodat, TypUmowy, NrUmowy)   
            end

            ";

            // The three tables of step 3.1 go to the server as one batch. KPPlanUrlopu and
            // KPCzPEwid declare foreign keys on (TypUmowy, NrEwid, ...) to KPAbsenc, so KPAbsenc
            // must already exist when this runs. KPCzPBilans has no foreign key.
            try
            {
                baza.PolBezW(tekstSql);
            }
            catch (Exception e)
            {
                // ToString keeps the exception type, message and stack trace rather than only the
                // message, and that full text is what callers later read from ostatniKomunikat.
                ostatniKomunikat = e.ToString();
                // The message box appears only when pokazujKomunikaty is set; the text is stored
                // in ostatniKomunikat either way.
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                // Returning false here ends this version's method, so none of the later steps in
                // it run.
                return false;
            }


            // 3.2

            tekstSql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPUCPlaceWzor') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPUCPlaceWzor (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                DataZmiany datetime not null,
                KodSkladn varchar(8) not null,
                KodKluczaWzor varchar(7) not null,
                KodSklPodstawy varchar(8) not null,
                KwotaBazowa decimal(6,2) not null,
                ProcPodstawy decimal(6,2) not null,
                Ilosc decimal(10,3) not null,
                Wartosc decimal(10,2) not null,
                NrTabeliProc smallint not null,
                Metoda char(1) not null,
                KodSklProgIlosc varchar(8) not null,
                DataWazn datetime null,
                Kateg varchar(7) not null,
                Waluta varchar(3) not null,
                JMiary varchar(10) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPUCPlaceWzor
                add constraint KPUCPlaceWzor_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, DataZmiany, KodSkladn)   
            alter table KPUCPlaceWzor
                add constraint KPKUPiC_KPUCPlaceWzor_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC (TypUmowy, NrEwid, NrUmowy) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPUCRachunki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPUCRachunki (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                DataRachunku datetime not null,
                NrRachunku smallint not null,
                NrDokumZrodlo varchar(15) not null,
                WskWyplaty bit not null,
                SposobWyplaty char(1) not null,
                KontoBank varchar(60) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPUCRachunki
                add constraint KPUCRachunki_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, DataRachunku, NrRachunku)   
            alter table KPUCRachunki
                add constraint KPKUPiC_KPUCRachunki_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC (TypUmowy, NrEwid, NrUmowy) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPUCRachSkl') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPUCRachSkl (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                DataRachunku datetime not null,
                NrRachunku smallint not null,
                DataZmiany datetime not null,
                KodSkladn varchar(8) not null,
                IdSkPlPary varchar(15) not null,
                KodKluczaWzor varchar(7) not null,
                KodSklPodstawy varchar(8) not null,
                KwotaBazowa decimal(6,2) not null,
                ProcPodstawy decimal(6,2) not null,
                Ilosc decimal(10,3) not null,
                Wartosc decimal(10,2) not null,
                NrTabeliProc smallint not null,
                Metoda  char(1) not null,
                KodSklProgIlosc varchar(8) not null,
                DataWazn datetime null,
                Kateg varchar(7) not null,
                Waluta varchar(3) not null,
                PochodzenieEtap varchar(2) not null,
                OkresO smallint not null,
                IndeksK int null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPUCRachSkl
                add constraint KPUCRachSkl_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, NrRachunku, DataRachunku, DataZmiany, KodSkladn, IdSkPlPary)   
            alter table KPUCRachSkl
                add constraint KPUCRachunki_KPUCRachSkl_FK1 foreign key 
                    (NrEwid, TypUmowy, NrUmowy, DataRachunku, NrRachunku)
                 references KPUCRachunki (NrEwid, TypUmowy, NrUmowy, DataRachunku, NrRachunku)
                    on update no action on delete no action  
            alter table KPUCRachSkl
                add constraint XIndeksKosztow_KPUCRachSkl_FK1 foreign key 
                    (OkresO, IndeksK)
                 references XIndeksKosztow (OkresO, IndeksK)
                    on update no action on delete no action  
            end

            ";

            // Order inside this batch matters. KPUCRachunki is created before KPUCRachSkl, whose
            // foreign key on (NrEwid, TypUmowy, NrUmowy, DataRachunku, NrRachunku) references it.
            // KPUCRachSkl also references XIndeksKosztow on (OkresO, IndeksK), and the other two
            // tables reference KPKUPiC, so those tables must exist beforehand.
            try
            {
                baza.PolBezW(tekstSql);
            }
            catch (Exception e)
            {
                // Same handling as the first batch: the full exception text is kept for the
                // caller.
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                // A failure here leaves the step 3.1 tables in place. Because of their existence
                // guards, a later rerun skips them and retries only this batch's tables.
                return false;
            }


            // 4
            // zmiana definicji danych (KPHarmCzP, KPKHP, KPAbsenc)

            ArrayList listaPol = new ArrayList();

            // 4.1 - usunięcie PlanUrlop, GodzBZOR, GodzBOOR, GKorektyBOOR
            // z KPHarmCzP

            listaPol.Clear();
            // For removal each entry carries only a field name, with the remaining arguments zero,
            // empty or false. All four names go to one UsunPolaTabeli call on KPHarmCzP.
            listaPol.Add(new DefPolTabeli(0, "PlanUrlop", "", 0, 0, 0, "", false));
            listaPol.Add(new DefPolTabeli(0, "GodzBZOR", "", 0, 0, 0, "", false));
            listaPol.Add(new DefPolTabeli(0, "GodzBOOR", "", 0, 0, 0, "", false));
            listaPol.Add(new DefPolTabeli(0, "GKorektyBOOR", "", 0, 0, 0, "", false));
            // A false result stops the upgrade here, before KPKHP and KPAbsenc are touched.
            if (!analBazy.UsunPolaTabeli("KPHarmCzP", listaPol)) return false;

            // 4.2

            listaPol.Clear();
            // Kalendarz is redefined with the type name smallint. The extra last argument,
            // convert(smallint,Kalendarz), is a T-SQL expression over the column's current value.
            listaPol.Add(new DefPolTabeli(0, "Kalendarz", "smallint", 0, 4, 0, "", false, 
              "convert(smallint,Kalendarz)"));
            // The list was cleared above, so only the Kalendarz definition reaches ZmienDefPol for
            // KPKHP.
            if (!analBazy.ZmienDefPol("KPKHP", listaPol)) return false;

            // 4.3

            listaPol.Clear();
            // GodzRobocze passes the bare string "0" in both text positions, where the removals
            // above pass empty strings.
            listaPol.Add(new DefPolTabeli(15, "GodzRobocze", "decimal", 0, 10, 2, "0", false, "0"));
            // DodajPolaDoTabeli receives a list holding just this one new field for KPAbsenc.
            if (!analBazy.DodajPolaDoTabeli("KPAbsenc", listaPol)) return false;


            // 5
            // utworzenie nowych tabel

            tekstSql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKUPiCKontrola') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKUPiCKontrola (
                DataZapisu datetime not null,
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                NrProcedury smallint not null,
                PodstDodat char(1) not null,
                Komentarz256 varchar(256) not null,
                IleDniPoTerminie smallint not null,
                OperKadr varchar(10) not null,
                OperPlac varchar(10) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKUPiCKontrola
                add constraint KPKUPiCKontrola_PK primary key clustered 
                (DataZapisu, NrEwid, TypUmowy, NrUmowy, NrProcedury)   
            alter table KPKUPiCKontrola
                add constraint KPKUPiC_KPKUPiCKontrola_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC (TypUmowy, NrEwid, NrUmowy) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKUPiCStKosz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKUPiCStKosz (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                DataZmiany datetime not null,
                OkresO smallint not null,
                SyZak varchar(3) not null,
                SyStan varchar(10) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKUPiCStKosz
                add constraint KPKUPiCStKosz_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, DataZmiany)   
            alter table KPKUPiCStKosz
                add constraint KPKUPiC_KPKUPiCStKosz_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC (TypUmowy, NrEwid, NrUmowy) 
                    on update no action on delete no action  
            alter table KPKUPiCStKosz
                add constraint XStanKosz_KPKUPiCStKosz_FK1 foreign key 
                    (OkresO, SyStan)
                 references XStanKosz (OkresO, SyStan) 
                    on update no action on delete no action  
            end
            ";

            // KPKUPiCKontrola references KPKUPiC. KPKUPiCStKosz carries two foreign keys, one to
            // KPKUPiC and one to XStanKosz on (OkresO, SyStan), so both referenced tables must
            // exist before this batch runs.
            try
            {
                baza.PolBezW(tekstSql);
            }
            catch (Exception e)
            {
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                // The field changes of step 4 are already applied when this return is taken.
                return false;
            }


            // 6

            if (!analBazy.DajSingleMode(false)) return false;

            // Reached only when every step succeeded, including the DajSingleMode(false) call.
            return true;


        }

        /// <summary>
        /// Adds the XSlPrzedmUC dictionary table, keyed by Lp alone, and a KodEUS column on XSlUS,
        /// in that order, between the two DajSingleMode calls.
        /// </summary>
        private bool Wersja1_64()
        {

            // 1
            splash.Napis = "Zmieniam struktury do wersji 1.64";

            // 2
            if (!analBazy.DajSingleMode(true)) return false;


            // 3
            // tworzenie słownika przedmiotów umów cywilnoprawnych

            string tekstSql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSlPrzedmUC') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSlPrzedmUC (
                Lp smallint not null,
                PrzedmUC varchar(255) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XSlPrzedmUC
                add constraint XSlPrzedmUC_PK primary key clustered 
                (Lp)   
            end

            ";

            // The batch holds a single guarded CREATE TABLE, so a rerun on a database that already
            // has XSlPrzedmUC sends it without effect.
            try
            {
                baza.PolBezW(tekstSql);
            }
            catch (Exception e)
            {
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                // Returning here skips the KodEUS column and the DajSingleMode(false) call that
                // follow.
                return false;
            }

            // A fresh list used for one DodajPolaDoTabeli call.
            ArrayList listaPol = new ArrayList();

            // 4.2

            listaPol.Clear();
            // The empty-string value is written as the quoted T-SQL literal '' in both text
            // positions, unlike the bare "0" used for the numeric GodzRobocze in Wersja1_63.
            listaPol.Add(new DefPolTabeli(10, "KodEUS", "varchar", 4, 0, 0, "''", false, "''"));
            // A false result from the helper ends the method before DajSingleMode(false) is
            // called.
            if (!analBazy.DodajPolaDoTabeli("XSlUS", listaPol)) return false;


            // 6

            if (!analBazy.DajSingleMode(false)) return false;

            return true;


        }

        /// <summary>
        /// Creates only KPEUslugiRaport, keyed by NrKol. Its Akcja column is renamed to Akcja1
        /// later, in Wersja1_67.
        /// </summary>
        private bool Wersja1_65()
        {

            // 1
            splash.Napis = "Zmieniam struktury do wersji 1.65";

            // 2
            if (!analBazy.DajSingleMode(true)) return false;

            // 3

            string tekstSql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPEUslugiRaport') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPEUslugiRaport (
                NrKol int not null,
                NrEwid smallint not null,
                HasloStartowe varchar(10) not null,
                Akcja char(1) not null,
                DataAkcji datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPEUslugiRaport
                add constraint KPEUslugiRaport_PK primary key clustered 
                (NrKol)   
            end

            ";

            // The same store-and-optionally-show error handling as the other batches.
            try
            {
                baza.PolBezW(tekstSql);
            }
            catch (Exception e)
            {
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // 6

            if (!analBazy.DajSingleMode(false)) return false;

            // Reached only when the table batch ran without throwing and DajSingleMode(false)
            // returned success.
            return true;


        }

        /// <summary>
        /// Makes no schema change. It only sets the splash text and enters and leaves
        /// DajSingleMode, so this version still passes through the same sequence as the others.
        /// </summary>
        private bool Wersja1_66()
        {

            // 1
            splash.Napis = "Zmieniam struktury do wersji 1.66";

            // 2
            if (!analBazy.DajSingleMode(true)) return false;


            // 6

            if (!analBazy.DajSingleMode(false)) return false;

            // True here means only that both DajSingleMode calls succeeded.
            return true;


        }

        /// <summary>
        /// Drops the XSlUSUsun procedure and adds CASCADE foreign keys from four KPKOP tables to
        /// KPKUPiC. It then passes thirteen table pairs to ZmienFKDoTabeli, calls GenerujLog for
        /// ten tables and renames one column, stopping at the first helper that returns false.
        /// </summary>
        private bool Wersja1_67()
        {

            // 1
            splash.Napis = "Zmieniam struktury do wersji 1.67";

            // 2
            if (!analBazy.DajSingleMode(true)) return false;


            // 3, usunięcie procedury
            if (!analBazy.UsunProcedure("XSlUSUsun")) return false;


            // 4 Wprowadzenie referencji z kasowaniem za pomocą dodatkowych kluczy obcych

            ArrayList kluczeObce = new ArrayList();
            // Each of the four blocks clears the shared list before adding entries, so the keys
            // built for one table never reach the next DodajFK call.
            kluczeObce.Clear();
            // The three entries share one constraint name and list the columns TypUmowy, NrEwid,
            // NrUmowy. This is the column order used by every KPKUPiC foreign key in Wersja1_63.
            // The two "CASCADE" strings match T-SQL referential action keywords.
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPBadania_FK1", "KPKUPiC", "TypUmowy", "CASCADE", "CASCADE"));
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPBadania_FK1", "KPKUPiC", "NrEwid", "CASCADE", "CASCADE"));
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPBadania_FK1", "KPKUPiC", "NrUmowy", "CASCADE", "CASCADE"));
            // The table passed here is the second part of the constraint name, matching the
            // Parent_Child_FK1 naming that the Wersja1_63 SQL uses for keys placed on the child
            // table.
            if (!analBazy.DodajFK("KPKOPBadania", kluczeObce)) return false;


            // Same pattern for KPKOPKary under its own constraint name.
            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPKary_FK1", "KPKUPiC", "TypUmowy", "CASCADE", "CASCADE"));
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPKary_FK1", "KPKUPiC", "NrEwid", "CASCADE", "CASCADE"));
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPKary_FK1", "KPKUPiC", "NrUmowy", "CASCADE", "CASCADE"));
            if (!analBazy.DodajFK("KPKOPKary", kluczeObce)) return false;

            // Same pattern for KPKOPKursBHP.
            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPKursBHP_FK1", "KPKUPiC", "TypUmowy", "CASCADE", "CASCADE"));
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPKursBHP_FK1", "KPKUPiC", "NrEwid", "CASCADE", "CASCADE"));
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPKursBHP_FK1", "KPKUPiC", "NrUmowy", "CASCADE", "CASCADE"));
            if (!analBazy.DodajFK("KPKOPKursBHP", kluczeObce)) return false;

            // Same pattern for KPKOPNagrody; this is the last DodajFK call before the
            // ZmienFKDoTabeli steps.
            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPNagrody_FK1", "KPKUPiC", "TypUmowy", "CASCADE", "CASCADE"));
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPNagrody_FK1", "KPKUPiC", "NrEwid", "CASCADE", "CASCADE"));
            kluczeObce.Add(new KluczeObce("KPKUPiC_KPKOPNagrody_FK1", "KPKUPiC", "NrUmowy", "CASCADE", "CASCADE"));
            if (!analBazy.DodajFK("KPKOPNagrody", kluczeObce)) return false;


            // 5
            if (!analBazy.ZmienFKDoTabeli("KPKUPiC", "KPDokPrac", false)) return false;
            // Every call passes false as the flag. The first eleven pairs name KPKUPiC first and
            // another table second, including KPUCPlaceWzor, KPKUPiCKontrola and KPKUPiCStKosz
            // created by Wersja1_63.
            if (!analBazy.ZmienFKDoTabeli("KPKUPiC", "KPHarmCzP", false)) return false;
            if (!analBazy.ZmienFKDoTabeli("KPKUPiC", "KPKHP", false)) return false;
            if (!analBazy.ZmienFKDoTabeli("KPKUPiC", "KPKUPiCKontrola", false)) return false;
            if (!analBazy.ZmienFKDoTabeli("KPKUPiC", "KPKUPiCStKosz", false)) return false;
            if (!analBazy.ZmienFKDoTabeli("KPKUPiC", "KPKUPlace", false)) return false;
            if (!analBazy.ZmienFKDoTabeli("KPKUPiC", "KPLimityAbsPrac", false)) return false;
            if (!analBazy.ZmienFKDoTabeli("KPKUPiC", "KPStZatrD", false)) return false;
            if (!analBazy.ZmienFKDoTabeli("KPKUPiC", "KPStZatrS", false)) return false;
            if (!analBazy.ZmienFKDoTabeli("KPKUPiC", "KPUCPlaceWzor", false)) return false;
            if (!analBazy.ZmienFKDoTabeli("KPKUPiC", "KPUPStaz", false)) return false;
            // The last two pairs take KPStZatrS and KPStZatrD as the first table, so not every
            // pair starts with KPKUPiC.
            if (!analBazy.ZmienFKDoTabeli("KPStZatrS", "KPStZatrSoS", false)) return false;
            if (!analBazy.ZmienFKDoTabeli("KPStZatrD", "KPStZatrSoD", false)) return false;


            // 6
            if (!analBazy.GenerujLog("XKOP")) return false;
            // GenerujLog runs once per table in this fixed order; a false result for any table
            // stops the remaining ones.
            if (!analBazy.GenerujLog("KPKOP")) return false;
            if (!analBazy.GenerujLog("KPAbsenc")) return false;
            if (!analBazy.GenerujLog("KPKOPWykszt")) return false;
            if (!analBazy.GenerujLog("KPKUPiC")) return false;
            if (!analBazy.GenerujLog("KPKHP")) return false;
            if (!analBazy.GenerujLog("XSOWykaz")) return false;
            if (!analBazy.GenerujLog("XSOModel")) return false;
            if (!analBazy.GenerujLog("XSODef")) return false;
            // XSlSkPl is the tenth and last table passed to GenerujLog.
            if (!analBazy.GenerujLog("XSlSkPl")) return false;


            // 7
            if (!analBazy.ZmienNazweKolumny("KPEUslugiRaport", "Akcja", "Akcja1")) return false;


            // 99

            if (!analBazy.DajSingleMode(false)) return false;

            // Reaching this line means the Akcja-to-Akcja1 rename on KPEUslugiRaport and the
            // DajSingleMode(false) call both returned success.
            return true;


        }

    }
}

/*
 * Brings the database schema up through versions 5.76 to 5.81, one private step method per version
 * in the partial class ZmianaStruktur. Every step sets the splash caption, shows the splash only
 * when pokazujKomunikaty is set, and switches the database into single mode through
 * analBazy.DajSingleMode(true). It then applies its changes, hides the splash and leaves single
 * mode, returning true only when everything succeeded. SQL runs through baza.PolBezW, usually
 * inside baza.OtworzTransakcje and ZamknijTransakcje(true or false). On an SQL error the exception
 * text goes to the shared field ostatniKomunikat and, only when pokazujKomunikaty is set, to a
 * message box.
 */
namespace Infra.Narzedzia {
    using System;
    using System.Collections;
    using System.Windows.Forms;
    using Infra.Bazy;
    using Infra.Formy;

    public partial class ZmianaStruktur {

        /// <summary>
        /// Rebuilds the view VKPWyplatyKontrola, which compares KPWyplatySkladniki with
        /// KPWyplatySkladnikiKopiaAuto. It returns false if single mode cannot be obtained or the
        /// CREATE VIEW fails.
        /// </summary>
        private bool Wersja5_76()
        {
            // The caption is set even when the splash stays hidden, so the splash text always
            // matches the current step.
            splash.Napis = "Zmieniam struktury do wersji 5.76";
            if (pokazujKomunikaty) splash.Show();
            // The check runs before any change, so a refused single mode leaves the schema
            // untouched.
            if (!analBazy.DajSingleMode(true))
                return false;

            // CREATE VIEW fails if the view already exists, so any existing copy is dropped first.
            // The empty catch swallows every error here, including the one raised on a first run
            // when the view is absent.
            try {
                baza.PolBezW("Drop view VKPWyplatyKontrola");
            }
            catch { ;}

            // Each of the three UNION branches matches rows on the same nine key columns, from
            // OkresO through KodSkPl. ZMIANA lists keys present in both tables whose WartoscLP
            // differs. DODANY lists live rows that have no copy, found by a LEFT JOIN with
            // kpska.OkresO IS NULL. USUNIETY lists copy rows that have no live row. For example, a
            // key with WartoscLP 100 live and 120 in the copy gives one ZMIANA row. A key found
            // only in the live table gives one DODANY row. UNION also removes duplicate result
            // rows.
            string zapytanie = @"
CREATE VIEW VKPWyplatyKontrola
AS
                -- Zmienione wiersze
                SELECT kps.OkresO, kps.RejestrLp, kps.RokObrach, kps.McObrach, kps.NrListy, kps.NrEwid, kps.NrUmowyWyplaty, kps.TypUmowy, kps.KodSkPl, 'ZMIANA' as Rodzaj
                FROM KPWyplatySkladniki kps
                JOIN KPWyplatySkladnikiKopiaAuto kpska
                               ON kps.OkresO = kpska.OkresO
                               AND kps.RejestrLP = kpska.RejestrLP
                               AND kps.RokObrach = kpska.RokObrach
                               AND kps.McObrach = kpska.McObrach
                               AND kps.NrListy = kpska.NrListy
                               AND kps.NrEwid = kpska.NrEwid
                               AND kps.NrUmowyWyplaty = kpska.NrUmowyWyplaty
                               AND kps.TypUmowy = kpska.TypUmowy
                               AND kps.KodSkPl = kpska.KodSkPl
                WHERE kps.WartoscLP <> kpska.WartoscLP
UNION
                -- Dodane wiersze
                SELECT kps.OkresO, kps.RejestrLp, kps.RokObrach, kps.McObrach, kps.NrListy, kps.NrEwid, kps.NrUmowyWyplaty, kps.TypUmowy, kps.KodSkPl, 'DODANY' as Rodzaj
                FROM KPWyplatySkladniki kps
                LEFT JOIN KPWyplatySkladnikiKopiaAuto kpska
                               ON kps.OkresO = kpska.OkresO
                               AND kps.RejestrLP = kpska.RejestrLP
                               AND kps.RokObrach = kpska.RokObrach
                               AND kps.McObrach = kpska.McObrach
                               AND kps.NrListy = kpska.NrListy
                               AND kps.NrEwid = kpska.NrEwid
                               AND kps.NrUmowyWyplaty = kpska.NrUmowyWyplaty
                               AND kps.TypUmowy = kpska.TypUmowy
                               AND kps.KodSkPl = kpska.KodSkPl
                WHERE kpska.OkresO IS NULL
UNION
                -- Usunięte wiersze
                SELECT kpska.OkresO, kpska.RejestrLp, kpska.RokObrach, kpska.McObrach, kpska.NrListy, kpska.NrEwid, kpska.NrUmowyWyplaty, kpska.TypUmowy, kpska.KodSkPl, 'USUNIETY' as Rodzaj
                FROM KPWyplatySkladnikiKopiaAuto kpska
                LEFT JOIN KPWyplatySkladniki kps
                               ON kpska.OkresO = kps.OkresO
                               AND kpska.RejestrLP = kps.RejestrLP
                               AND kpska.RokObrach = kps.RokObrach
                               AND kpska.McObrach = kps.McObrach
                               AND kpska.NrListy = kps.NrListy
                               AND kpska.NrEwid = kps.NrEwid
                               AND kpska.NrUmowyWyplaty = kps.NrUmowyWyplaty
                               AND kpska.TypUmowy = kps.TypUmowy
                               AND kpska.KodSkPl = kps.KodSkPl
                WHERE kps.OkresO IS NULL
            ";

            // The view is created inside its own transaction, so a failure rolls back only this
            // statement.
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e) {
                // The transaction is rolled back before the message is built. ostatniKomunikat
                // keeps the full exception text, stack included, so callers can read it after
                // false is returned.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // The splash is hidden only on the success path, just before single mode is released.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Changes existing column definitions through analBazy.ZmienDefPol for six groups of
        /// tables. Each group has a base table and W and WITD variants that all get the same
        /// definition list. Every definition uses the same arguments apart from the column name:
        /// type "decimal", the numbers 11 and 2, and "0". The first false from ZmienDefPol ends the
        /// step with false.
        /// </summary>
        private bool Wersja5_77()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.77";
            if (pokazujKomunikaty) splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;
            ArrayList listaDefPol = new ArrayList();
            ArrayList listaDefATabeli = new ArrayList();
            ArrayList listaDel = new ArrayList();

            // The list is shared by all groups, so it is cleared before each group is built.
            listaDefPol.Clear();
            listaDefPol.Add(new DefPolTabeli(0, "KwotaDecyzji", "decimal", 0, 11, 2, "0", true));
            listaDefPol.Add(new DefPolTabeli(0, "KwotaGITD", "decimal", 0, 11, 2, "0", true));
            listaDefPol.Add(new DefPolTabeli(0, "KwotaSad", "decimal", 0, 11, 2, "0", true));
            listaDefPol.Add(new DefPolTabeli(0, "KwotaRaty", "decimal", 0, 11, 2, "0", true));
            listaDefPol.Add(new DefPolTabeli(0, "KwotaTytul", "decimal", 0, 11, 2, "0", true));
            // The three tables of a group are changed in order, base, then W, then WITD. This
            // method opens no transaction around the calls, so tables changed before a failing
            // call are not restored by this code.
            if (!analBazy.ZmienDefPol("MDTDecyzje", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTDecyzjeW", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTDecyzjeWITD", listaDefPol)) 
                return false;

            // Without this Clear, the MDTKolejneTytuly tables would also receive the five
            // MDTDecyzje columns that are still in the list.
            listaDefPol.Clear();
            listaDefPol.Add(new DefPolTabeli(0, "KwotaTytul", "decimal", 0, 11, 2, "0", true));
            if (!analBazy.ZmienDefPol("MDTKolejneTytuly", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTKolejneTytulyW", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTKolejneTytulyWITD", listaDefPol)) 
                return false;

            // Only KwotaRaty is redefined for the MDTRaty tables.
            listaDefPol.Clear();
            listaDefPol.Add(new DefPolTabeli(0, "KwotaRaty", "decimal", 0, 11, 2, "0", true));
            if (!analBazy.ZmienDefPol("MDTRaty", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTRatyW", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTRatyWITD", listaDefPol)) 
                return false;

            // Naleznosc and Odsetki are redefined on the MDTUpomnieniaOdsetki tables. The same
            // pair is used again for MDTWplatySzczegoly below.
            listaDefPol.Clear();
            listaDefPol.Add(new DefPolTabeli(0, "Naleznosc", "decimal", 0, 11, 2, "0", true));
            listaDefPol.Add(new DefPolTabeli(0, "Odsetki", "decimal", 0, 11, 2, "0", true));
            if (!analBazy.ZmienDefPol("MDTUpomnieniaOdsetki", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTUpomnieniaOdsetkiW", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTUpomnieniaOdsetkiWITD", listaDefPol)) 
                return false;

            // The MDTWplaty tables get three columns: Kwota, OplataKomornicza and ProwizjaBankowa.
            listaDefPol.Clear();
            listaDefPol.Add(new DefPolTabeli(0, "Kwota", "decimal", 0, 11, 2, "0", true));
            listaDefPol.Add(new DefPolTabeli(0, "OplataKomornicza", "decimal", 0, 11, 2, "0", true));
            listaDefPol.Add(new DefPolTabeli(0, "ProwizjaBankowa", "decimal", 0, 11, 2, "0", true));
            if (!analBazy.ZmienDefPol("MDTWplaty", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTWplatyW", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTWplatyWITD", listaDefPol)) 
                return false;

            // The list is rebuilt with the same two definitions as the MDTUpomnieniaOdsetki group,
            // because Clear has emptied it.
            listaDefPol.Clear();
            listaDefPol.Add(new DefPolTabeli(0, "Naleznosc", "decimal", 0, 11, 2, "0", true));
            listaDefPol.Add(new DefPolTabeli(0, "Odsetki", "decimal", 0, 11, 2, "0", true));
            if (!analBazy.ZmienDefPol("MDTWplatySzczegoly", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTWplatySzczegolyW", listaDefPol)) 
                return false;
            if (!analBazy.ZmienDefPol("MDTWplatySzczegolyWITD", listaDefPol)) 
                return false;


            // The step leaves single mode only after all eighteen ZmienDefPol calls have returned
            // true.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds new columns through analBazy.DodajPolaDoTabeli: SposobOdbioru to CRMZlecNag, and
        /// OpisKategorii to both KPLimityMc and KPLimityRok. It then appends version data through
        /// DaneInstalacyjne.
        /// </summary>
        private bool Wersja5_78()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.78";
            if (pokazujKomunikaty) splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList listaDefPol = new ArrayList();
            ArrayList listaDefATabeli = new ArrayList();
            ArrayList listaDel = new ArrayList();

            listaDefPol.Clear();
            // This DefPolTabeli call takes nine arguments, unlike the eight used with ZmienDefPol
            // in Wersja5_77. The first argument here is 49, against 10 for the KPLimity columns
            // below.
            listaDefPol.Add(new DefPolTabeli(49, "SposobOdbioru", "varchar", 32, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("CRMZlecNag", listaDefPol))
                return false;
            
            listaDefPol.Clear();
            // KPLimityMc and KPLimityRok get identical OpisKategorii definitions, but each table
            // has its own list here.
            listaDefPol.Add(new DefPolTabeli(10, "OpisKategorii", "varchar", 80, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("KPLimityMc", listaDefPol))
                return false;

            listaDefPol.Clear();
            listaDefPol.Add(new DefPolTabeli(10, "OpisKategorii", "varchar", 80, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("KPLimityRok", listaDefPol))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            // This runs after single mode has been released, and only if every column addition and
            // the single-mode switch succeeded. Its result is not checked, so the step returns
            // true whatever it does.
            DaneInstalacyjne.DopiszWersja5_78(baza);
            return true;
        }

        /// <summary>
        /// Replaces one set of EM tables with another. When EMSZakl exists, seven old tables are
        /// dropped. Then ten new tables are created, each behind an existence check, in an order
        /// where every table comes after the tables its foreign keys reference. Each table and its
        /// index run in a separate transaction, and the first failure returns false. Tables
        /// committed before that failure stay in place.
        /// </summary>
        private bool Wersja5_79()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.79";
            if (pokazujKomunikaty) splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList listaDefPol = new ArrayList();
            ArrayList listaDefATabeli = new ArrayList();
            ArrayList listaDel = new ArrayList();
            // The old tables are dropped only when EMSZakl is present. EMSZakl itself is dropped
            // last. Each DROP has its own try with an empty catch, so a missing or undroppable
            // table does not stop the others. These drops run outside any transaction.
            if (analBazy.CzyJestTabela("EMSZakl")) {
                try {
                    baza.PolBezW("drop table EMSDok");
                }
                catch {;}
                try {
                    baza.PolBezW("drop table EMKaIm");
                }
                catch {;}
                try {
                    baza.PolBezW("drop table EMSGrup");
                }
                catch {;}
                try {
                    baza.PolBezW("drop table EMSJeMi");
                }
                catch {;}
                try {
                    baza.PolBezW("drop table EMSMag");
                }
                catch {;}
                try {
                    baza.PolBezW("drop table EMSRoAs");
                }
                catch {;}
                try {
                    baza.PolBezW("drop table EMSZakl");
                }
                catch {;}
            }

            // The IF NOT EXISTS check against dbo.sysobjects, limited to user tables, makes the
            // step repeatable. If EMSlDok already exists, the whole batch, primary key included,
            // is skipped.
            string zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlDok')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table EMSlDok(
                    Id int identity(1,1) not null, 
                    SyDok varchar(6) not null,
                    NaDok varchar(50) not null,
                    Przych char(1) not null,
                    Rozch char(1) not null,
                    MM bit not null,
                    Zlecenia bit not null,
                    Korekta bit not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table EMSlDok
                        add constraint EMSlDok_PK primary key clustered(Id)

                end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                // The unique index is checked by upper-cased name in sysindexes, so it is created
                // only once. The check compares the name alone, not the table. Because it runs in
                // the same transaction as the CREATE TABLE, a failed index also rolls back a newly
                // created table.
                zapytanie = @"
                        if not exists 
                           (select name from sysindexes where upper(name)='EMSLDOK_IN1')
                           begin
                                CREATE UNIQUE INDEX EMSlDok_IN1 ON EMSlDok (SyDok)
                           end";
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e1) {
                baza.ZamknijTransakcje(false);
                // The table name is put before the exception text so that ostatniKomunikat shows
                // which of the ten tables failed.
                ostatniKomunikat = "EMSlDok: " + e1.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // EMSlZak must exist before EMSlMag and EMDokOper, since both of them reference
            // EMSlZak.Id.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlZak')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table EMSlZak(
                    Id int identity(1,1) not null, 
                    SyZak smallint not null,
                    NaZak varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table EMSlZak
                        add constraint EMSlZak_PK primary key clustered(Id)

                end
            ";
            // This is the same pattern as EMSlDok: the table in one batch and the unique index on
            // SyZak in a second batch, both in one transaction.
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                zapytanie = @"
                        if not exists 
                           (select name from sysindexes where upper(name)='EMSLZAK_IN1')
                           begin
                                CREATE UNIQUE INDEX EMSlZak_IN1 ON EMSlZak (SyZak)
                           end";
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e1) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSlZak: " + e1.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // EMSlMag rows belong to an EMSlZak row through IdEMSlZak. Both foreign key actions
            // are no action, so an EMSlZak row that still has EMSlMag rows cannot be deleted.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlMag')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table EMSlMag(
                    Id int identity(1,1) not null, 
                    IdEMSlZak int not null, 
                    SyMag smallint not null,
                    NaMag varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table EMSlMag
                        add constraint EMSlMag_PK primary key clustered(Id)

                    alter table EMSlMag
                        add constraint EMSlZak_EMSlMag_FK1 foreign key 
                            (IdEMSlZak)
                        references EMSlZak
                            (Id)
                            on update no action on delete no action

                end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                // The index is unique on the pair (IdEMSlZak, SyMag), so SyMag values repeat only
                // across different EMSlZak rows. For example, SyMag 1 under IdEMSlZak 1 and again
                // under IdEMSlZak 2 is accepted. A second SyMag 1 under IdEMSlZak 1 is rejected.
                zapytanie = @"
                        if not exists 
                           (select name from sysindexes where upper(name)='EMSLMAG_IN1')
                           begin
                                CREATE UNIQUE INDEX EMSlMag_IN1 ON EMSlMag (IdEMSlZak, SyMag)
                           end";
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e1) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSlMag: " + e1.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // EMSlGrupAsort has to be created before EMKAIM, which references it.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlGrupAsort')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table EMSlGrupAsort(
                    Id int identity(1,1) not null, 
                    SyGrupy varchar(6) not null,
                    NaGrupy varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table EMSlGrupAsort
                        add constraint EMSlGrupAsort_PK primary key clustered(Id)

                end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                zapytanie = @"
                        if not exists 
                           (select name from sysindexes where upper(name)='EMSLGRUPASORT_IN1')
                           begin
                                CREATE UNIQUE INDEX EMSlGrupAsort_IN1 ON EMSlGrupAsort (SyGrupy)
                           end";
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e1) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSlGrupAsort: " + e1.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // EMSlJeMi has no name column. Its unique key is SyJeMi, and it also holds a non-null
            // KodGus.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlJeMi')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table EMSlJeMi(
                    Id int identity(1,1) not null, 
                    SyJeMi varchar(6) not null,
                    KodGus int not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table EMSlJeMi
                        add constraint EMSlJeMi_PK primary key clustered(Id)

                end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                zapytanie = @"
                        if not exists 
                           (select name from sysindexes where upper(name)='EMSLJEMI_IN1')
                           begin
                                CREATE UNIQUE INDEX EMSlJeMi_IN1 ON EMSlJeMi (SyJeMi)
                           end";
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e1) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSlJeMi: " + e1.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // EMSlRoAs is the last table that EMKAIM needs, so it is created just before EMKAIM.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlRoAs')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table EMSlRoAs(
                    Id int identity(1,1) not null, 
                    SyRoAs varchar(6) not null,
                    NaRoAs varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table EMSlRoAs
                        add constraint EMSlRoAs_PK primary key clustered(Id)

                end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                zapytanie = @"
                        if not exists 
                           (select name from sysindexes where upper(name)='EMSLROAS_IN1')
                           begin
                                CREATE UNIQUE INDEX EMSlRoAs_IN1 ON EMSlRoAs (SyRoAs)
                           end";
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e1) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSlRoAs: " + e1.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // EMKAIM references EMSlGrupAsort, EMSlRoAs and EMSlJeMi, so it can only be created
            // after those three. IdEMSlJeMi is required, while IdEMSlJeMi2, IdEMSlJeMi3,
            // IdEMSlGrupAsort and IdEMSlRoAs may be null. A null in any of these nullable columns
            // is not checked against its referenced table.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMKAIM')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table EMKAIM(
                    Id int identity(1,1) not null, 
                    SyMat varchar(20) not null, 
                    NaMat varchar(60) not null,
                    Opis varchar(120) not null,
                    IdEMSlGrupAsort int null,
                    IdEMSlRoAs int null,      
                    Typ varchar(15) not null,
                    Katal varchar(30) not null,
                    IdEMSlJeMi int not null,
                    IdEMSlJeMi2 int null,
                    IdEMSlJeMi3 int null,
                    Przel12 decimal(9,5) not null,
                    Przel13 decimal(9,5) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table EMKAIM
                        add constraint EMKAIM_PK primary key clustered(Id)

                    alter table EMKAIM
                        add constraint EMSlGrupAsort_EMKAIM_FK1 foreign key 
                            (IdEMSlGrupAsort)
                        references EMSlGrupAsort
                            (Id)
                            on update no action on delete no action

                    alter table EMKAIM
                        add constraint EMSlRoAs_EMKAIM_FK1 foreign key 
                            (IdEMSlRoAs)
                        references EMSlRoAs
                            (Id)
                            on update no action on delete no action

                    alter table EMKAIM
                        add constraint EMSlJeMi_EMKAIM_FK1 foreign key 
                            (IdEMSlJeMi)
                        references EMSlJeMi
                            (Id)
                            on update no action on delete no action

                    alter table EMKAIM
                        add constraint EMSlJeMi_EMKAIM_FK2 foreign key 
                            (IdEMSlJeMi2)
                        references EMSlJeMi
                            (Id)
                            on update no action on delete no action

                    alter table EMKAIM
                        add constraint EMSlJeMi_EMKAIM_FK3 foreign key 
                            (IdEMSlJeMi3)
                        references EMSlJeMi
                            (Id)
                            on update no action on delete no action

                end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                // SyMat is unique across all EMKAIM rows.
                zapytanie = @"
                        if not exists 
                           (select name from sysindexes where upper(name)='EMKAIM_IN1')
                           begin
                                CREATE UNIQUE INDEX EMKAIM_IN1 ON EMKAIM (SyMat)
                           end";
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e1) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMKAIM: " + e1.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Besides the EM tables created above, EMDokOper references XMPK, XStanKosz, XSZlec
            // and XSlKth, none of which is created here. If any of them is missing, an ALTER fails
            // and the transaction rolls back the whole table. For a composite foreign key, SQL
            // Server skips the check when any of its columns is null. PartnerIdDokOper and
            // KorektaIdDokOper point back into EMDokOper itself.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMDokOper')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table EMDokOper(
                    Id int identity(1,1) not null, 
                    IdEMSlZak int not null, 
                    IdEMSlMag int not null,
                    IdEMSlDok int not null,
                    NrDok int not null,
                    Mies smallint not null,      
                    Rok smallint not null,
                    Przetran  bit not null,
                    Tresc varchar(100) not null,
                    DzWyst datetime not null,
                    MPKOkresO smallint null,
                    MPKSySlow varchar(3) null,
                    SyMPK varchar(30) null,
                    SyStanOkresO smallint null,
                    SyStanSySlow varchar(3) null,
                    SyStan varchar(10) null,
                    SyZlecOkresO smallint null,
                    SyZlec varchar(20) null,
                    SyZlecSySlow varchar(3) null,
                    SyKthSySlow varchar(3) null,
                    SyKth varchar(15) null,
                    DowodKTH varchar(25) not null,
                    PartnerIdDokOper int null,
                    KorektaIdDokOper int null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table EMDokOper
                        add constraint EMDokOper_PK primary key clustered(Id)

                    alter table EMDokOper
                        add constraint EMSlZak_EMDokOper_FK1 foreign key 
                            (IdEMSlZak)
                        references EMSlZak
                            (Id)
                            on update no action on delete no action

                    alter table EMDokOper
                        add constraint EMSlMag_EMDokOper_FK1 foreign key 
                            (IdEMSlMag)
                        references EMSlMag
                            (Id)
                            on update no action on delete no action

                    alter table EMDokOper
                        add constraint EMSlDok_EMDokOper_FK1 foreign key 
                            (IdEMSlDok)
                        references EMSlDok
                            (Id)
                            on update no action on delete no action

                    alter table EMDokOper
                        add constraint XMPK_EMDokOper_FK1 foreign key 
                            (MPKOkresO, MPKSySlow, SyMPK)
                        references XMPK
                            (OkresO, SySlow, SyMPK)
                            on update no action on delete no action

                    alter table EMDokOper
                        add constraint XStanKosz_EMDokOper_FK1 foreign key 
                            (SyStanOkresO, SyStan)
                        references XStanKosz
                            (OkresO, SyStan)
                            on update no action on delete no action

                    alter table EMDokOper
                        add constraint XSZlec_EMDokOper_FK1 foreign key 
                            (SyZlecOkresO, SyZlec)
                        references XSZlec
                            (OkresO, SyZlec)
                            on update no action on delete no action

                    alter table EMDokOper
                        add constraint XSlKth_EMDokOper_FK1 foreign key 
                            (SyKthSySlow, SyKth)
                        references XSlKth
                            (SySlow, SyKth)
                            on update no action on delete no action

                    alter table EMDokOper
                        add constraint EMDokOper_EMDokOper_FK1 foreign key 
                            (PartnerIdDokOper)
                        references EMDokOper
                            (Id)
                            on update no action on delete no action

                    alter table EMDokOper
                        add constraint EMDokOper_EMDokOper_FK2 foreign key 
                            (KorektaIdDokOper)
                        references EMDokOper
                            (Id)
                            on update no action on delete no action
                end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                // The six-column unique index fixes NrDok numbering per year, month, EMSlZak row,
                // EMSlMag row and EMSlDok row. For example, NrDok 5 may appear once in month 3 and
                // once in month 4 for the same three ids, but not twice in month 3.
                zapytanie = @"
                        if not exists 
                           (select name from sysindexes where upper(name)='EMDOKOPER_IN1')
                           begin
                                CREATE UNIQUE INDEX EMDokOper_IN1 ON EMDokOper (Rok, Mies, IdEMSlZak, IdEMSlMag, IdEMSlDok, NrDok)
                           end";
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e1) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMDokOper: " + e1.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // EMPozP rows are tied to their EMDokOper row with cascade, so deleting a document
            // deletes its EMPozP rows. The EMKAIM reference uses no action, so an EMKAIM row used
            // by any EMPozP row cannot be deleted. No extra index is created for this table.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMPozP')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table EMPozP(
                    Id int identity(1,1) not null, 
                    IdEMDokOper int not null,
                    IdEMKAIM int not null,      
                    Ilosc decimal(15,3) not null,
                    CenaEw decimal(18,2) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table EMPozP
                        add constraint EMPozP_PK primary key clustered(Id)

                    alter table EMPozP
                        add constraint EMDokOper_EMPozP_FK1 foreign key 
                            (IdEMDokOper)
                        references EMDokOper
                            (Id)
                            on update cascade on delete cascade

                    alter table EMPozP
                        add constraint EMKAIM_EMPozP_FK1 foreign key 
                            (IdEMKAIM)
                        references EMKAIM
                            (Id)
                            on update no action on delete no action

                end
            ";
            // Unlike the earlier tables, this transaction holds only the CREATE TABLE batch.
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e1) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMpozP: " + e1.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // EMPozR cascades from EMDokOper but references EMPozP with no action. A document's
            // own EMPozR rows are removed with it. However, deleting a document fails while any
            // EMPozR row of another document still references one of its EMPozP rows.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMPozR')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table EMPozR(
                    Id int identity(1,1) not null, 
                    IdEMDokOper int not null,
                    IdEMPozP int not null,
                    Ilosc decimal(15,3) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table EMPozR
                        add constraint EMPozR_PK primary key clustered(Id)

                    alter table EMPozR
                        add constraint EMDokOper_EMPozR_FK1 foreign key 
                            (IdEMDokOper)
                        references EMDokOper
                            (Id)
                            on update cascade on delete cascade

                    alter table EMPozR
                        add constraint EMPozP_EMPozR_FK1 foreign key 
                            (IdEMPozP)
                        references EMPozP
                            (Id)
                            on update no action on delete no action

                end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e1) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMPozR: " + e1.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // This point is reached only when all ten table batches have committed.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Does no schema work of its own. It appends version data through
        /// DaneInstalacyjne.DopiszWersja5_80 while the database is still in single mode.
        /// </summary>
        private bool Wersja5_80()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.80";
            if (pokazujKomunikaty) splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList listaDefPol = new ArrayList();
            ArrayList listaDefATabeli = new ArrayList();
            ArrayList listaDel = new ArrayList();

            // Unlike Wersja5_78, this call runs before single mode is released. Its result is not
            // checked either.
            DaneInstalacyjne.DopiszWersja5_80(baza);
            
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Makes no structural change. It only shows the caption, enters and leaves single mode,
        /// and returns the result of leaving it.
        /// </summary>
        private bool Wersja5_81()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.81";
            if (pokazujKomunikaty) splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList listaDefPol = new ArrayList();
            ArrayList listaDefATabeli = new ArrayList();
            ArrayList listaDel = new ArrayList();

            // Returns false only if single mode cannot be entered or released.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

    }
}

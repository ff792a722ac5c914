/*
 * Seven version steps, 3.99 and 4.01 to 4.06, move the database schema forward, and each follows
 * the same frame: set the splash text, show it when pokazujKomunikaty is on, take single mode
 * through analBazy, make the changes, hide the splash, release single mode and return true. Column
 * and key changes go through analBazy helpers, and new tables are created by SQL scripts that baza
 * runs, one transaction per script. A failing script stores its text in ostatniKomunikat, shows a
 * message box only when pokazujKomunikaty is set, and returns false, so the rest of that method is
 * skipped. The archive tables of 4.04 declare NrDec as varchar(128), the same width that 3.99
 * gives the live decision tables.
 */
using System;
using Infra.Bazy;
using System.Windows.Forms;
using System.Collections;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Brings the schema to 3.99 by widening every decision-number column to varchar(128).
        /// Foreign keys between those columns are dropped first and put back afterwards, or put
        /// back as they were when a widening fails. Any failing step returns false at once and
        /// skips the rest of the method.
        /// </summary>
        bool Wersja3_99()
        {
            // Napis is set even when pokazujKomunikaty is false, so the splash holds the current
            // version text whether or not it is shown.
            splash.Napis = "Zmieniam struktury do wersji 3.99";
            if (pokazujKomunikaty)
                splash.Show();

            // Single mode is requested with true before any change and released with false at the
            // end. When the request fails, nothing has been altered yet.
            if (!analBazy.DajSingleMode(true))
                return false;

            // pol is cleared and refilled before every ZmienDefPol call, so each call receives
            // exactly one column definition. fk is reused in the same way for the keys handed back
            // to each child table.
            ArrayList pol = new ArrayList();
            ArrayList fk = new ArrayList();

            // Usuniecie kluczy obcych
            ArrayList fkUpom = analBazy.UsunFKMiedzyTabelami("MDTDecyzje", "MDTUpomnienia");
            // Each call names the parent first and the child second, and returns the keys it
            // removed between them. These lists are the only record of the dropped keys, and both
            // the restore lambda and the final re-creation read from them.
            ArrayList fkTyt = analBazy.UsunFKMiedzyTabelami("MDTDecyzje", "MDTTytuly");
            ArrayList fkUpOdst = analBazy.UsunFKMiedzyTabelami("MDTDecyzje", "MDTUpomnieniaOdsetki");
            ArrayList fkWpl = analBazy.UsunFKMiedzyTabelami("MDTDecyzje", "MDTWplaty");
            ArrayList fkUpAnul = analBazy.UsunFKMiedzyTabelami("MDTDecyzje", "MDTUpomnieniaAnulowane");
            ArrayList fkKauc = analBazy.UsunFKMiedzyTabelami("MDTDecyzje", "MDTKaucje");
            ArrayList fkRaty = analBazy.UsunFKMiedzyTabelami("MDTDecyzje", "MDTRaty");
            // The removed keys are not kept here, so the keys from MDTUpomnienia and MDTRaty to
            // MDTWplatySzczegoly are not recreated by this method.
            analBazy.UsunFKMiedzyTabelami("MDTUpomnienia", "MDTWplatySzczegoly");
            // Of the three links into MDTWplatySzczegoly, only this one is kept in a variable, so
            // it is the only detail link that is passed back to DodajFK later.
            ArrayList fkWplSzcz = analBazy.UsunFKMiedzyTabelami("MDTWplaty", "MDTWplatySzczegoly");
            analBazy.UsunFKMiedzyTabelami("MDTRaty", "MDTWplatySzczegoly");

            // A failed widening puts the keys dropped above back with their old rules before the
            // step returns, so they are not lost to a rerun that finds nothing left to drop.
            Func<bool> przywrocKlucze = () =>
            {
                // The results of these DodajFK calls are not checked, and the lambda returns false
                // in every case. Each call site can therefore write return przywrocKlucze() and
                // report the step as failed, even when all the keys went back.
                analBazy.DodajFK("MDTUpomnienia", fkUpom);
                analBazy.DodajFK("MDTTytuly", fkTyt);
                analBazy.DodajFK("MDTUpomnieniaOdsetki", fkUpOdst);
                analBazy.DodajFK("MDTWplaty", fkWpl);
                analBazy.DodajFK("MDTUpomnieniaAnulowane", fkUpAnul);
                analBazy.DodajFK("MDTKaucje", fkKauc);
                analBazy.DodajFK("MDTRaty", fkRaty);
                analBazy.DodajFK("MDTWplatySzczegoly", fkWplSzcz);
                return false;
            };

            // Zmiana struktur
            pol.Clear();
            // Parent and child columns of a foreign key must have matching types. All nine tables
            // are widened before any key is restored, so no key is recreated while one side is
            // still the old width.
            pol.Add(new DefPolTabeli(
                0, "NrDec", "varchar", 128, 0, 0, "", false));
            // MDTDecyzje, the parent of every dropped key, is widened first. If this call fails,
            // no column has changed yet, so the restore puts the keys back on columns that still
            // have their old definitions.
            if (!analBazy.ZmienDefPol("MDTDecyzje", pol))
                return przywrocKlucze();

            pol.Clear();
            pol.Add(new DefPolTabeli(
                0, "Decyzja", "varchar", 128, 0, 0, "", true));
            // This table names its column Decyzja instead of NrDec and passes true as the last
            // argument, where the other eight definitions pass false.
            if (!analBazy.ZmienDefPol("MDTKaucje", pol))
                return przywrocKlucze();

            pol.Clear();
            pol.Add(new DefPolTabeli(
                0, "NrDec", "varchar", 128, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("MDTRaty", pol))
                return przywrocKlucze();

            pol.Clear();
            pol.Add(new DefPolTabeli(
                0, "NrDec", "varchar", 128, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("MDTTytuly", pol))
                return przywrocKlucze();

            pol.Clear();
            pol.Add(new DefPolTabeli(
                0, "NrDec", "varchar", 128, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("MDTUpomnienia", pol))
                return przywrocKlucze();

            pol.Clear();
            pol.Add(new DefPolTabeli(
                0, "NrDec", "varchar", 128, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("MDTUpomnieniaAnulowane", pol))
                return przywrocKlucze();

            pol.Clear();
            pol.Add(new DefPolTabeli(
                0, "NrDec", "varchar", 128, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("MDTUpomnieniaOdsetki", pol))
                return przywrocKlucze();

            pol.Clear();
            pol.Add(new DefPolTabeli(
                0, "NrDec", "varchar", 128, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("MDTWplaty", pol))
                return przywrocKlucze();

            pol.Clear();
            pol.Add(new DefPolTabeli(
                0, "NrDec", "varchar", 128, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("MDTWplatySzczegoly", pol))
                return przywrocKlucze();

            // Przywrocenie kluczy obcych
            fk.Clear();
            // When no key was found between MDTDecyzje and MDTUpomnienia, fkUpom is empty, the
            // loop adds nothing and DodajFK is called with an empty fk.
            for (int i = 0; i < fkUpom.Count; i++)
            {
                KluczeObce ko = (KluczeObce)fkUpom[i];
                // Restored keys always get cascade on update and delete, whatever rules they had
                // before they were dropped. Changing a decision number in MDTDecyzjeW then carries
                // over to the children, and deleting a decision deletes their rows.
                ko.updateRule = "cascade";
                ko.deleteRule = "cascade";
                fk.Add(ko);
            }
            // From this point a failing DodajFK returns false directly. The restore lambda is not
            // called, and the columns stay at varchar(128).
            if (!analBazy.DodajFK("MDTUpomnienia", fk))
                return false;

            // fk is cleared before each loop, so the keys of one child table are not sent again
            // with the next table's DodajFK call.
            fk.Clear();
            for (int i = 0; i < fkTyt.Count; i++)
            {
                KluczeObce ko = (KluczeObce)fkTyt[i];
                ko.updateRule = "cascade";
                ko.deleteRule = "cascade";
                fk.Add(ko);
            }
            if (!analBazy.DodajFK("MDTTytuly", fk))
                return false;

            fk.Clear();
            for (int i = 0; i < fkUpOdst.Count; i++)
            {
                KluczeObce ko = (KluczeObce)fkUpOdst[i];
                ko.updateRule = "cascade";
                ko.deleteRule = "cascade";
                fk.Add(ko);
            }
            if (!analBazy.DodajFK("MDTUpomnieniaOdsetki", fk))
                return false;

            fk.Clear();
            for (int i = 0; i < fkWpl.Count; i++)
            {
                KluczeObce ko = (KluczeObce)fkWpl[i];
                ko.updateRule = "cascade";
                ko.deleteRule = "cascade";
                fk.Add(ko);
            }
            if (!analBazy.DodajFK("MDTWplaty", fk))
                return false;

            fk.Clear();
            for (int i = 0; i < fkUpAnul.Count; i++)
            {
                KluczeObce ko = (KluczeObce)fkUpAnul[i];
                ko.updateRule = "cascade";
                ko.deleteRule = "cascade";
                fk.Add(ko);
            }
            if (!analBazy.DodajFK("MDTUpomnieniaAnulowane", fk))
                return false;

            fk.Clear();
            for (int i = 0; i < fkKauc.Count; i++)
            {
                KluczeObce ko = (KluczeObce)fkKauc[i];
                ko.updateRule = "cascade";
                ko.deleteRule = "cascade";
                fk.Add(ko);
            }
            if (!analBazy.DodajFK("MDTKaucje", fk))
                return false;

            fk.Clear();
            for (int i = 0; i < fkRaty.Count; i++)
            {
                KluczeObce ko = (KluczeObce)fkRaty[i];
                ko.updateRule = "cascade";
                ko.deleteRule = "cascade";
                fk.Add(ko);
            }
            if (!analBazy.DodajFK("MDTRaty", fk))
                return false;

            fk.Clear();
            // These keys run from MDTWplaty to its detail rows. With cascade on both levels, a
            // delete in MDTDecyzje that removes MDTWplaty rows also removes their rows in
            // MDTWplatySzczegoly.
            for (int i = 0; i < fkWplSzcz.Count; i++)
            {
                KluczeObce ko = (KluczeObce)fkWplSzcz[i];
                ko.updateRule = "cascade";
                ko.deleteRule = "cascade";
                fk.Add(ko);
            }
            if (!analBazy.DodajFK("MDTWplatySzczegoly", fk))
                return false;

            // Zakonczenie

            splash.Hide();
            // When releasing single mode fails, the widened columns and restored keys stay in
            // place, but the step still returns false.
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Versions 4.01 to 4.03 change no structure. They only show progress and take and release
        /// single mode, so the version chain stays unbroken.
        /// </summary>
        bool Wersja4_01()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.01";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pol = new ArrayList();
            ArrayList fk = new ArrayList();

            // Zakonczenie

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        bool Wersja4_02()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.02";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pol = new ArrayList();
            ArrayList fk = new ArrayList();

            // Zakonczenie

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        bool Wersja4_03()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.03";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pol = new ArrayList();
            ArrayList fk = new ArrayList();

            // Zakonczenie

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;

        }

        /// <summary>
        /// Creates the archive tables (suffix W) for decisions and their children. Each script is
        /// guarded by "if not exists" on the table name, so running it again on an upgraded
        /// database does nothing. A table that already exists is left as it is, even if its columns
        /// differ.
        /// </summary>
        bool Wersja4_04()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.04";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pol = new ArrayList();
            ArrayList fk = new ArrayList();

            // cmd holds one script at a time and is overwritten before each of the eight table
            // scripts. The scripts are ordered so that every table referenced by a foreign key is
            // created before the table that points to it.
            string cmd;

            // Nowe
            cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTDecyzjeW')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTDecyzjeW(
                           Dluznik int NOT NULL,
                           NrDec varchar(128) NOT NULL,
                           NrPorz varchar(22) NOT NULL,
                           DataWystawienia datetime NOT NULL,
                           DataWprowadzenia datetime NULL,
                           DataOtrzymania datetime NULL,
                           TerminPlatnosci datetime NULL,
                           KwotaDecyzji decimal(8, 2) NOT NULL,
                           NrPary varchar(15) NOT NULL,
                           NrKonta varchar(128) NOT NULL,
                           WskGITD bit NOT NULL,
                           DataWplGITD datetime NULL,
                           DataRozstGITD datetime NULL,
                           DataGITD datetime NULL,
                           DataOtrzGITD datetime NULL,
                           WynikGITD varchar(256) NOT NULL,
                           NrDecGITD varchar(128) NOT NULL,
                           KwotaGITD decimal(8, 2) NULL,
                           WskSad bit NOT NULL,
                           DataRozstSad datetime NULL,
                           DataPrawomSad datetime NULL,
                           DataSad datetime NULL,
                           WynikSad varchar(256) NOT NULL,
                           KwotaSad decimal(8, 2) NULL,
                           WskWstrzymaj bit NOT NULL,
                           WskRaty bit NOT NULL,
                           DataWplywuRaty datetime NULL,
                           DataRozstRaty datetime NULL,
                           WynikRaty varchar(256) NOT NULL,
                           KwotaRaty decimal(8, 2) NULL,
                           WskTytul bit NOT NULL,
                           KwotaTytul decimal(8, 2) NULL,
                           DataTytul datetime NULL,
                           NrTyt varchar(9) NOT NULL,
                           Uwagi varchar(8000) NULL,
                           WskOdsetki bit NOT NULL,
                           Oper varchar(10) NOT NULL,
                           DataCzas datetime NOT NULL)

                    alter table MDTDecyzjeW
                        add constraint MDTDecyzjeW_PK primary key clustered(NrDec)

                    alter table MDTDecyzjeW
                        add constraint MDTDluznicy_MDTDecyzjeW_FK1 foreign key 
                            (Dluznik)
                        references MDTDluznicy
                            (Symbol)
                            on update no action on delete no action
                end
            ";
            // Every script runs in its own transaction. A failure rolls back only that script,
            // while tables created by earlier scripts remain. Because of the guards, the next run
            // continues from the first missing table.
            try
            {
                // Only the transaction is opened and closed here; no OtworzPolaczenie or
                // ZamknijPolaczenie call surrounds it in this method. ZamknijTransakcje(true)
                // commits the script, and ZamknijTransakcje(false) in the catch rolls it back.
                baza.OtworzTransakcje();
                // The MDTDecyzjeW script links Dluznik to the live table MDTDluznicy, not to the
                // archive MDTDluznicyW added in 4.06, so MDTDluznicy must already exist. With no
                // action, a debtor still named by an archived decision cannot be deleted. The
                // decision amounts are decimal(8, 2), so the largest value they hold is 999999.99.
                baza.PolBezW(cmd);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                // The table name is put in front of the exception text so the saved message shows
                // which script failed.
                ostatniKomunikat = "MDTDecyzjeW: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Decyzja is nullable here. A row with a NULL Decyzja is not checked against
            // MDTDecyzjeW.
            cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTKaucjeW')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                CREATE TABLE MDTKaucjeW(
                       Decyzja varchar(128) NULL,
                       DataWplaty datetime NULL,
                       DokumentWplaty varchar(128) NOT NULL,
                       WB varchar(128) NOT NULL,
                       NumerProtokolu varchar(128) NOT NULL,
                       Kwota decimal(10, 2) NOT NULL,
                       DataPrzeksiegowania datetime NULL,
                       Dluznik int NULL,
                       Oper varchar(10) NOT NULL,
                       DataCzas datetime NOT NULL)

                    alter table MDTKaucjeW
                        add constraint MDTKaucjeW_PK primary key clustered(NumerProtokolu)

                    alter table MDTKaucjeW
                        add constraint MDTDecyzjeW_MDTKaucjeW_FK1 foreign key 
                            (Decyzja)
                        references MDTDecyzjeW
                            (NrDec)
                            on update cascade on delete cascade

                    alter table MDTKaucjeW
                        add constraint MDTDluznicy_MDTKaucjeW_FK1 foreign key 
                            (Dluznik)
                        references MDTDluznicy
                            (Symbol)
                            on update no action on delete no action
                end
            ";
            // MDTKaucjeW has a cascading key to MDTDecyzjeW and a no action key to MDTDluznicy.
            // Deleting an archived decision deletes its deposits, while deleting a debtor that a
            // deposit still names is refused. NumerProtokolu alone is the key, so a protocol
            // number can appear only once across all decisions.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(cmd);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDWKaucjeW: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // KwotaRaty is decimal(18, 0) and keeps no fractional part, so 12.50 is stored as 13
            // under SQL Server rounding.
            cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTRatyW')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                CREATE TABLE MDTRatyW(
                       NrDec varchar(128) NOT NULL,
                       NrRaty int NOT NULL,
                       KwotaRaty decimal(18, 0) NOT NULL,
                       DataRaty datetime NOT NULL,
                       Oper varchar(10) NOT NULL,
                       DataCzas datetime NOT NULL)

                    alter table MDTRatyW
                        add constraint MDTRatyW_PK primary key clustered(NrDec, NrRaty)

                    alter table MDTRatyW
                        add constraint MDTDecyzjeW_MDTRatyW_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeW
                            (NrDec)
                            on update cascade on delete cascade
                end
            ";
            // The key (NrDec, NrRaty) lets one decision hold several instalments. For example,
            // (D1, 1) and (D1, 2) can both exist, but a second (D1, 1) is rejected.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(cmd);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDWRatyW: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // MDTUpomnieniaW must exist before MDTUpomnieniaOdsetkiW, whose second foreign key
            // references it.
            cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTUpomnieniaW')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                CREATE TABLE MDTUpomnieniaW(
                       NrUpomnienia varchar(22) NOT NULL,
                       DataWyst datetime NOT NULL,
                       DataOtrz datetime NULL,
                       DataPlat datetime NULL,
                       NrDec varchar(128) NOT NULL,
                       Koszt decimal(10, 2) NOT NULL,
                       Aktywne bit NOT NULL,
                       Oper varchar(10) NOT NULL,
                       DataCzas datetime NOT NULL)

                    alter table MDTUpomnieniaW
                        add constraint MDTUpomnieniaW_PK primary key clustered(NrUpomnienia)

                    alter table MDTUpomnieniaW
                        add constraint MDTDecyzjeW_MDTUpomnieniaW_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeW
                            (NrDec)
                            on update cascade on delete cascade
                end
            ";
            // NrUpomnienia alone is the key, so a reminder number can appear only once in the
            // archive, whichever decision it belongs to.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(cmd);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTUpomnieniaW: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // MDTWplatyW must exist before MDTWplatySzczegolyW, whose composite key references
            // (NrDec, NrKol).
            cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTWplatyW')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTWplatyW(
                           NrDec varchar(128) NOT NULL,
                           NrKol int NOT NULL,
                           Kwota decimal(10, 2) NOT NULL,
                           Data datetime NOT NULL,
                           OplataKomornicza decimal(10, 2) NOT NULL,
                           ProwizjaBankowa decimal(10, 2) NOT NULL,
                           RodzWplaty varchar(1) NOT NULL,
                           Oper varchar(10) NOT NULL,
                           DataCzas datetime NOT NULL)

                    alter table MDTWplatyW
                        add constraint MDTWplatyW_PK primary key clustered(NrDec, NrKol)

                    alter table MDTWplatyW
                        add constraint MDTDecyzjeW_MDTWpatyW_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeW
                            (NrDec)
                            on update cascade on delete cascade
                end
            ";
            // Payments are keyed by (NrDec, NrKol), and this pair is the target of the detail
            // table's foreign key in the last script of this method.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(cmd);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTWplatyW: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The cancelled reminders table repeats the columns of MDTUpomnieniaW and adds
            // DataAnulowania. Its only key points to MDTDecyzjeW, not to MDTUpomnieniaW, so a
            // cancelled reminder number does not have to exist among the archived active
            // reminders.
            cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTUpomnieniaAnulowaneW')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTUpomnieniaAnulowaneW(
                           NrUpomnienia varchar(22) NOT NULL,
                           DataWyst datetime NOT NULL,
                           DataOtrz datetime NULL,
                           DataPlat datetime NULL,
                           NrDec varchar(128) NOT NULL,
                           Koszt decimal(10, 2) NOT NULL,
                           Aktywne bit NOT NULL,
                           DataAnulowania datetime NOT NULL,
                           Oper varchar(10) NOT NULL,
                           DataCzas datetime NOT NULL)

                    alter table MDTUpomnieniaAnulowaneW
                        add constraint MDTUpomnieniaAnulowaneW_PK primary key clustered(NrUpomnienia)

                    alter table MDTUpomnieniaAnulowaneW
                        add constraint MDTDecyzjeW_MDTUpomnieniaAnulowaneW_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeW
                            (NrDec)
                            on update cascade on delete cascade
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(cmd);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTUpomnieniaAnulowane: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // MDTTytulyW is keyed by NrDec alone, so each archived decision has at most one row.
            // That row stores its Dokument bytes in a varbinary(max) column, which allows up to 2
            // GB.
            cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTTytulyW')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTTytulyW(
                           NrDec varchar(128) NOT NULL,
                           Dokument varbinary(max) NOT NULL,
                           Oper varchar(10) NOT NULL,
                           DataCzas datetime NOT NULL)

                    alter table MDTTytulyW
                        add constraint MDTTytylyW_PK primary key clustered(NrDec)

                    alter table MDTTytulyW
                        add constraint MDTDecyzjeW_MDTTytulyW_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeW
                            (NrDec)
                            on update cascade on delete cascade
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(cmd);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTTytulyW: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Stawka decimal(6, 4) allows up to 99.9999. Odsetki decimal(8, 4) allows up to
            // 9999.9999.
            cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTUpomnieniaOdsetkiW')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTUpomnieniaOdsetkiW(
                           NrDec varchar(128) NOT NULL,
                           NrUpomnienia varchar(22) NOT NULL,
                           NrUpomnieniaKol int NOT NULL,
                           Naleznosc decimal(8, 2) NOT NULL,
                           TerminPlatnosci datetime NOT NULL,
                           RodzStawki char(1) NOT NULL,
                           Stawka decimal(6, 4) NOT NULL,
                           IloscDni int NOT NULL,
                           DataOd datetime NOT NULL,
                           DataDo datetime NOT NULL,
                           Odsetki decimal(8, 4) NOT NULL,
                           Oper varchar(10) NOT NULL,
                           DataCzas datetime NOT NULL)

                    alter table MDTUpomnieniaOdsetkiW
                        add constraint MDTUpomnieniaOdsetkiW_PK primary key clustered(NrDec, NrUpomnienia, NrUpomnieniaKol)

                    alter table MDTUpomnieniaOdsetkiW
                        add constraint MDTDecyzjeW_MDTUpomnieniaOdsetkiW_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeW
                            (NrDec)
                            on update cascade on delete cascade

                    alter table MDTUpomnieniaOdsetkiW
                        add constraint MDTUpomnieniaW_MDTUpomnieniaOdsetkiW_FK1 foreign key 
                            (NrUpomnienia)
                        references MDTUpomnieniaW
                            (NrUpomnienia)
                            on update no action on delete no action
                end
            ";
            // The interest rows have two parents. The link to MDTDecyzjeW cascades, and the link
            // to MDTUpomnieniaW uses no action. Because MDTUpomnieniaW itself cascades from
            // MDTDecyzjeW, a second cascading key would give SQL Server two cascade paths to this
            // table, which it rejects. With no action, deleting an archived reminder that still
            // has interest rows fails.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(cmd);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTUpomnieniaOdsetkiW: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Payment detail rows point to their payment by the column pair (NrDec, NrWplaty),
            // which matches (NrDec, NrKol) in MDTWplatyW. For example, detail (D1, 2, 1) belongs
            // to payment (D1, 2) and is deleted together with it.
            cmd = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTWplatySzczegolyW')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTWplatySzczegolyW(
                           NrDec varchar(128) NOT NULL,
                           NrWplaty int NOT NULL,
                           NrWplatyKol int NOT NULL,
                           NrRaty int NULL,
                           NrUpomnienia varchar(22) NULL,
                           RodzWplaty char(1) NOT NULL,
                           Naleznosc decimal(8, 2) NOT NULL,
                           TerminPlatnosci datetime NULL,
                           RodzStawki char(1) NOT NULL,
                           Stawka decimal(6, 4) NOT NULL,
                           IloscDni int NOT NULL,
                           DataOd datetime NULL,
                           DataDo datetime NULL,
                           Odsetki decimal(8, 4) NOT NULL,
                           Oper varchar(10) NOT NULL,
                           DataCzas datetime NOT NULL)

                    alter table MDTWplatySzczegolyW
                        add constraint MDTWplatySzczegoluW_PK primary key clustered(NrDec, NrWplaty, NrWplatyKol)

                    alter table MDTWplatySzczegolyW
                        add constraint MDTWplatyW_MDTWplatySzczegolyW_FK1 foreign key 
                            (NrDec, NrWplaty)
                        references MDTWplatyW
                            (NrDec, NrKol)
                            on update cascade on delete cascade
                end
            ";
            // NrRaty and NrUpomnienia are nullable and have no foreign key, so a detail row can
            // name an instalment or a reminder without either one being checked.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(cmd);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTWplatySzczegolyW: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Zakonczenie

            splash.Hide();
            // This is reached only after all eight scripts have committed.
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;

        }

        /// <summary>
        /// Adds the e-mail template table. pol.Clear below acts on a list that is still empty.
        /// </summary>
        bool Wersja4_05()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.05";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pol = new ArrayList();
            ArrayList fk = new ArrayList();

            // Zmiana struktur
            pol.Clear();

            // Nowe
            string cmd = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('XWzoryMaile') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table XWzoryMaile(
                    IdWzoru int identity(1,1) not null, 
                    Modul varchar(10) not null, 
                    Funkcja varchar(10) not null, 
                    Temat varchar(128) not null, 
                    Tresc varchar(2000) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE XWzoryMaile
                    ADD CONSTRAINT XWzoryMaile_PK PRIMARY KEY CLUSTERED 
                        (IdWzoru)
            end
            ";
            // XWzoryMaile has no foreign key. IdWzoru is an identity that starts at 1 and grows by
            // 1, so inserts leave it out and the first template gets 1. Oper is varchar(32) here,
            // while the other tables in this file use varchar(10).
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(cmd);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                // Here the table name goes only into the message box, and ostatniKomunikat keeps
                // the bare exception text.
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show("XWzoryMaile: " + ostatniKomunikat);
                return false;
            }

            // Zakonczenie

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;

        }

        /// <summary>
        /// Adds the debtor archive MDTDluznicyW. The dictionaries XSlMiast and XSlUS must already
        /// exist for its foreign keys to be created.
        /// </summary>
        bool Wersja4_06() {
            splash.Napis = "Zmieniam struktury do wersji 4.06";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pol = new ArrayList();
            ArrayList fk = new ArrayList();

            // Zmiana struktur
            pol.Clear();

            // Nowe
            string cmd = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('MDTDluznicyW') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE MDTDluznicyW(
                       Symbol int NOT NULL,
                       NIP varchar(13) NOT NULL,
                       NzSkr varchar(50) NOT NULL,
                       RodzPlat char(1) NOT NULL,
                       NrUS varchar(3) NULL,
                       NrMiasta smallint NULL,
                       Nz1 varchar(50) NOT NULL,
                       Nz2 varchar(50) NOT NULL,
                       Nz3 varchar(50) NOT NULL,
                       Ulica varchar(30) NOT NULL,
                       NrDomu varchar(10) NOT NULL default '',
                       NrLokalu varchar(10) NOT NULL default '',
                       Kod varchar(6) NOT NULL,
                       Poczta varchar(30) NOT NULL,
                       Regon varchar(9) NOT NULL,
                       Oper varchar(10) NOT NULL,
                       DataCzas datetime NOT NULL)
                
                alter table MDTDluznicyW
                    add CONSTRAINT MDTDluznicyW_PK PRIMARY KEY CLUSTERED 
                       (Symbol)

                alter table MDTDluznicyW
                    add constraint XSlMiast_MDTDluznicyW_FK1 foreign key 
                        (NrMiasta)
                    references XSlMiast
                        (NrMiasta)
                        on update no action on delete no action

                alter table MDTDluznicyW
                    add constraint XSlUS_MDTDluznicyW_FK1 foreign key 
                        (NrUS)
                    references XSlUS
                        (NrUS)
                        on update no action on delete no action


            end
            ";
            // NrUS and NrMiasta are nullable, so a debtor without a tax office or a town passes
            // both foreign keys. NrDomu and NrLokalu default to '' when an insert leaves them out.
            // Both keys use no action, so a town or an office still named here cannot be deleted
            // from its dictionary.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(cmd);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                // As in 4.05, the table name appears only in the message box and not in
                // ostatniKomunikat.
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show("MDTDluznicyW: " + ostatniKomunikat);
                return false;
            }

            // Zakonczenie

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
    }
}

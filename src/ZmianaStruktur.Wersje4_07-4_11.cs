/*
 * Upgrades the database schema step by step from version 4.07 to 4.11, with one private method per
 * version on the partial ZmianaStruktur class. Each step puts its title on the shared splash,
 * shows it when pokazujKomunikaty is true, and calls analBazy.DajSingleMode(true) before changing
 * anything. The last call is DajSingleMode(false), and the step returns true only if that
 * succeeds. Columns and foreign keys are added through analBazy, and new tables through raw SQL
 * run by baza inside a transaction. Any failed call makes the step return false at once, so the
 * steps after it are not reached.
 */
using System;
using Infra.Bazy;
using System.Windows.Forms;
using System.Collections;
using Infra.Narzedzia;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Adds the same 19 recipient columns (OdbiorcaSySlow through OdbiorcaTel) to CRMZamow and
        /// then to CRMZlecNag. The first argument of each DefPolTabeli is its running number, 11 to
        /// 29 on CRMZamow and 21 to 39 on CRMZlecNag.
        /// </summary>
        private bool Wersja4_07()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.07";
            // The window is shown only when pokazujKomunikaty is true.
            if (pokazujKomunikaty)
                splash.Show();
            // Every structural change in this step happens between this call and
            // DajSingleMode(false) below; a false result stops the step before any column is
            // added.
            if (!analBazy.DajSingleMode(true))
                return false;

            // A single list is refilled for each table, so it must be cleared before a table's
            // columns are added to it. Otherwise the previous table's definitions would be sent
            // again.
            ArrayList alDefPol = new System.Collections.ArrayList();
            ArrayList alDefInd = new System.Collections.ArrayList();

            //CRMZamow            
            alDefPol.Clear();
            // Text columns default to an empty string, and the one-character OdbiorcaTypKth
            // defaults to a single space, which fills char(1) exactly.
            DefPolTabeli kol = new DefPolTabeli(11, "OdbiorcaSySlow", "varchar", 3, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(12, "OdbiorcaSyKth", "varchar", 15, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(13, "OdbiorcaTypKth", "char", 1, 0, 0, "' '", false, "' '");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(14, "OdbiorcaSyKraj", "varchar", 2, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(15, "OdbiorcaNaSkrKth", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(16, "OdbiorcaNaKth1", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(17, "OdbiorcaNaKth2", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(18, "OdbiorcaNaKth3", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(19, "OdbiorcaNaKth4", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(20, "OdbiorcaNaKth5", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(21, "OdbiorcaNaKth6", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(22, "OdbiorcaKodPoczt", "varchar", 15, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(23, "OdbiorcaPoczta", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(24, "OdbiorcaMiejscowosc", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(25, "OdbiorcaUlica", "varchar", 50, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(26, "OdbiorcaNrDomu", "varchar", 10, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(27, "OdbiorcaNrLokalu", "varchar", 10, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(28, "OdbiorcaNIP", "varchar", 20, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(29, "OdbiorcaTel", "varchar", 20, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            // If CRMZamow fails, the method returns here and CRMZlecNag is left unchanged.
            if (!analBazy.DodajPolaDoTabeli("CRMZamow", alDefPol)) return false;

            //CRMZlecNag
            alDefPol.Clear();
            kol = new DefPolTabeli(21, "OdbiorcaSySlow", "varchar", 3, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(22, "OdbiorcaSyKth", "varchar", 15, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(23, "OdbiorcaTypKth", "char", 1, 0, 0, "' '", false, "' '");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(24, "OdbiorcaSyKraj", "varchar", 2, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(25, "OdbiorcaNaSkrKth", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(26, "OdbiorcaNaKth1", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(27, "OdbiorcaNaKth2", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(28, "OdbiorcaNaKth3", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(29, "OdbiorcaNaKth4", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(30, "OdbiorcaNaKth5", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(31, "OdbiorcaNaKth6", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(32, "OdbiorcaKodPoczt", "varchar", 15, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(33, "OdbiorcaPoczta", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(34, "OdbiorcaMiejscowosc", "varchar", 35, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(35, "OdbiorcaUlica", "varchar", 50, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(36, "OdbiorcaNrDomu", "varchar", 10, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(37, "OdbiorcaNrLokalu", "varchar", 10, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(38, "OdbiorcaNIP", "varchar", 20, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            kol = new DefPolTabeli(39, "OdbiorcaTel", "varchar", 20, 0, 0, "''", false, "''");
            alDefPol.Add(kol);
            // The step fails here if the columns could not be added to CRMZlecNag.
            if (!analBazy.DodajPolaDoTabeli("CRMZlecNag", alDefPol)) return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Makes no structural change. It only takes single mode and releases it again, so version
        /// 4.08 succeeds when both DajSingleMode calls do.
        /// </summary>
        private bool Wersja4_08()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.08";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList alDefPol = new System.Collections.ArrayList();
            ArrayList alDefInd = new System.Collections.ArrayList();

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }


        /// <summary>
        /// Removes two foreign keys that point at MDTDecyzjeW, one from MDTDluznicy and one from
        /// MDTDluznicyW.
        /// </summary>
        private bool Wersja4_09()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.09";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList alDefPol = new System.Collections.ArrayList();
            ArrayList alDefInd = new System.Collections.ArrayList();

            // The results of both UsunFKMiedzyTabelami calls are not checked, so the step reaches
            // DajSingleMode(false) either way.
            analBazy.UsunFKMiedzyTabelami("MDTDluznicy", "MDTDecyzjeW");
            analBazy.UsunFKMiedzyTabelami("MDTDluznicyW", "MDTDecyzjeW");

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Creates MDTZarzDrog, adds the ZarzDrogi column to MDTDecyzjeW and then a foreign key
        /// from that column to the new table. This order is needed because the key can only be made
        /// once both the table and the column exist.
        /// </summary>
        private bool Wersja4_10()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.10";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList alDefPol = new System.Collections.ArrayList();
            ArrayList alDefInd = new System.Collections.ArrayList();

            // The sysobjects check skips creation when a user table with this name exists, so
            // running the step again does not fail on CREATE TABLE. IdPodm becomes the clustered
            // primary key, so each row has its own IdPodm.
            string sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTZarzDrog')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTZarzDrog(
                           IdPodm int NOT NULL,
                           PodmZarz varchar(512) NOT NULL,
                           Oper varchar(10) NOT NULL,
                           DataCzas datetime NOT NULL)

                    alter table MDTZarzDrog
                        add constraint MDTZarzDrog_PK primary key clustered(IdPodm)
                end
            ";
            // Commits with ZamknijTransakcje(true) only after PolBezW returns. An exception rolls
            // back with false, stores the message prefixed with the table name in ostatniKomunikat
            // and ends the step with false.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (System.Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTZarzDrog: " + ex.ToString();
                // The text is stored in ostatniKomunikat even when no box is shown, so callers can
                // still read it.
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            alDefPol.Clear();
            // This constructor has eight arguments ending in an empty string and true, unlike the
            // nine-argument form used for the recipient columns.
            DefPolTabeli kol = new DefPolTabeli(37, "ZarzDrogi", "int", 32, 0, 0, "", true);
            alDefPol.Add(kol);
            if (!analBazy.DodajPolaDoTabeli("MDTDecyzjeW", alDefPol)) return false;

            alDefPol.Clear();
            // The same list now holds a KluczeObce rather than column definitions, so it is
            // cleared first.
            KluczeObce kk;
            // Links MDTDecyzjeW.ZarzDrogi to MDTZarzDrog, whose primary key is IdPodm.
            kk = new KluczeObce("MDTZarzDrog_MDTDecyzjeW_FK1", "MDTZarzDrog", "ZarzDrogi", "NO ACTION", "NO ACTION");
            alDefPol.Add(kk);
            if (!analBazy.DodajFK("MDTDecyzjeW", alDefPol)) return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Creates MDTWplatySzczegolyW, a detail table whose rows each belong to one row of
        /// MDTWplatyW.
        /// </summary>
        private bool Wersja4_11()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.11";
            if (pokazujKomunikaty)
                splash.Show();
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList alDefPol = new System.Collections.ArrayList();
            ArrayList alDefInd = new System.Collections.ArrayList();

            // The primary key (NrDec, NrWplaty, NrWplatyKol) allows many detail rows per payment,
            // one for each NrWplatyKol. The foreign key matches (NrDec, NrWplaty) to MDTWplatyW's
            // (NrDec, NrKol), so MDTWplatyW must already exist. With cascade, deleting a payment
            // deletes its details, and changing its key updates them. Naleznosc decimal(8, 2)
            // holds at most 999999.99, Stawka decimal(6, 4) at most 99.9999 and Odsetki decimal(8,
            // 4) at most 9999.9999.
            string sql = @"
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
                        add constraint MDTWplatySzczegolyW_PK primary key clustered(NrDec, NrWplaty, NrWplatyKol)

                    alter table MDTWplatySzczegolyW
                        add constraint MDTWplatyW_MDTWplatySzczegolyW_FK1 foreign key 
                            (NrDec, NrWplaty)
                        references MDTWplatyW
                            (NrDec, NrKol)
                            on update cascade on delete cascade
                end
            ";
            // Same transaction handling as in 4.10. A failure inside the guarded block rolls back
            // the whole CREATE and both constraints together.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (System.Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTWplatySzczegolyW: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // This is reached only when the table script has committed.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }
    }
}

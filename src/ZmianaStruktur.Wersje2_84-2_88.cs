/*
 * These methods bring the database schema up to versions 2.84 through 2.88, one method per
 * version. Each one sets the splash text and calls analBazy.DajSingleMode(true). It then adds or
 * removes columns through analBazy, or runs a guarded CREATE TABLE batch through baza, and ends
 * with DajSingleMode(false) before returning true. Any step that reports failure makes the method
 * return false at once, skipping its remaining steps and the closing DajSingleMode(false) call.
 * Later steps rely on earlier ones: 2.87 removes columns that 2.86 adds, and 2.88 extends the
 * XSlKthObcy table that 2.86 creates.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Infra;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Creates the XGrXKOPNag table with a two-column clustered primary key on SyGrupy and
        /// SyGrupy2. polaKl is never used here.
        /// </summary>
        private bool Wersja2_84()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.84";
            // The single-mode switch comes before any schema change, and a false result stops the
            // step before anything is touched.
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList poleTab = new ArrayList();
            ArrayList polaKl = new ArrayList();

            poleTab.Clear();
            // The existence check against dbo.sysobjects makes the batch a no-op when a user table
            // with this name is already present. Re-running the step therefore does not fail on an
            // existing table. The table and its key constraint are created only together, inside
            // the begin/end block.
            string zapytanie0 = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('XGrXKOPNag') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table XGrXKOPNag(
                    SyGrupy varchar(15) not null,
                    SyGrupy2 varchar(15) not null,
                    Kategoria char(1) not null, 
                    NzGrupy varchar(35) not null, 
                    OpisGrupy varchar(35) not null, 
                    Czy2Poziomy bit not null,
                    CzySkladki bit not null,
                    CzyUdzialy bit not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE XGrXKOPNag
                    ADD CONSTRAINT XGrXKOPNag_PK PRIMARY KEY CLUSTERED 
                        (SyGrupy, SyGrupy2)
            end

            ";
            // The batch runs inside its own transaction. ZamknijTransakcje gets true after PolBezW
            // returns and false from the catch block.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie0);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception exc)
            {
                // On an exception, the full exception text is kept in ostatniKomunikat for the
                // caller and is shown in a message box only when pokazujKomunikaty is set. The
                // method then returns false without calling DajSingleMode(false).
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = exc.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // The switch back from single mode happens only after the table batch has succeeded.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Adds SyRejestru to four tables, and KontoWN and KontoMA to XIDokDoD and XIPozDoD. Each
        /// table gets its own definition list.
        /// </summary>
        private bool Wersja2_85()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.85";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList poleTab = new ArrayList();
            ArrayList polaKl = new ArrayList();

            // The shared poleTab list is cleared before each table's definitions are added, so no
            // definition meant for one table is passed to the next call.
            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(12, "SyRejestru", "varchar", 6, 0, 0, "''", false, "''"));

            if (!analBazy.DodajPolaDoTabeli("XSlObiektyDekretacjiKP", poleTab)) return false;

            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(12, "SyRejestru", "varchar", 6, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XSlObiektyDekretacjiKP2", poleTab)) return false;

            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(50, "SyRejestru", "varchar", 6, 0, 0, "''", false, "''"));
            poleTab.Add(new DefPolTabeli(51, "KontoWN", "varchar", 30, 0, 0, "''", false, "''"));
            poleTab.Add(new DefPolTabeli(52, "KontoMA", "varchar", 30, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XIDokDoD", poleTab)) return false;

            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(25, "SyRejestru", "varchar", 6, 0, 0, "''", false, "''"));
            poleTab.Add(new DefPolTabeli(26, "KontoWN", "varchar", 30, 0, 0, "''", false, "''"));
            poleTab.Add(new DefPolTabeli(27, "KontoMA", "varchar", 30, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XIPozDoD", poleTab)) return false;
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Adds columns to five CRM tables and to XIDokDoD and XIPozDoD, extends the XIPozDoD
        /// primary key with LpPozDok, and creates the XSlKthObcy table. The column additions come
        /// before the key change, so LpPozDok already exists when it joins the key.
        /// </summary>
        private bool Wersja2_86()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.86";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList poleTab = new ArrayList();
            ArrayList polaKl = new ArrayList();

            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(2, "KodNum", "int", 32, 0, 0, "", false, "0"));

            if (!analBazy.DodajPolaDoTabeli("CRMGrupyProduktow", poleTab)) return false;

            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(3, "AutoDopiszNowe", "bit", 1, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("CRMWykazSlownikow", poleTab)) return false;

            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(3, "CzySprTermWysylki", "bit", 1, 0, 0, "", false, "0"));
            poleTab.Add(new DefPolTabeli(4, "CzyFaktura", "bit", 1, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("CRMStatusyRealizacji", poleTab)) return false;


            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(2, "NrZlecNumer", "integer", 32, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("CRMZlecNag", poleTab)) return false;

            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(2, "NrZamowNumer", "integer", 32, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("CRMZamow", poleTab)) return false;

            poleTab.Clear();
            // SyWal and DataKursu use the shorter DefPolTabeli constructor, which ends with true
            // instead of a trailing default value. The other five definitions in this group use
            // the nine-argument form.
            poleTab.Add(new DefPolTabeli(53, "SyWal", "varchar", 3, 0, 0, "", true));
            poleTab.Add(new DefPolTabeli(54, "Kurs", "decimal", 0, 16, 5, "0", false, "0"));
            poleTab.Add(new DefPolTabeli(55, "DataKursu", "datetime", 10, 0, 0, "", true));
            poleTab.Add(new DefPolTabeli(56, "BankKursu", "varchar", 50, 0, 0, "''", false, "''"));
            poleTab.Add(new DefPolTabeli(57, "PrzelicznikKursu", "smallint", 16, 0, 0, "1", false, "1"));
            poleTab.Add(new DefPolTabeli(58, "KwotaBruttoWal", "decimal", 0, 16, 2, "0", false, "0"));
            poleTab.Add(new DefPolTabeli(59, "DataPrzekroczGranicy", "datetime", 10, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("XIDokDoD", poleTab)) return false;

            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(10, "LpPozDok", "integer", 32, 0, 0, "0", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("XIPozDoD", poleTab)) return false;

            poleTab.Clear();
            // Reads the current key columns of XIPozDoD into polaKl, replacing the empty list
            // created above.
            polaKl = analBazy.DajPKTabeli("XIPozDoD");
            // The count check keeps the key change from repeating. For example, with 9 key
            // columns, LpPozDok is appended and ZmienPKTabeli gets 10 columns. On a later run the
            // count is 10, so the key is left as it is.
            if (polaKl.Count < 10)
            {
                polaKl.Add("LpPozDok");
                if (!analBazy.ZmienPKTabeli("XIPozDoD", polaKl)) return false;
            }

            // Creates the XSlKthObcy table keyed on RdAnalityk and AnalitykaKlucz. It uses the
            // same existence guard as the 2.84 table batch.
            string zapytanie0 = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('XSlKthObcy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table XSlKthObcy(
                    RdAnalityk varchar(3) not null,
                    AnalitykaKlucz varchar(30) not null,
                    NazwaSkr varchar(35) not null,
                    Nazwa1 varchar(35) not null,
                    Nazwa2 varchar(35) not null default '',
                    Nazwa3 varchar(35) not null default '',
                    Nazwa4 varchar(35) not null default '',
                    Miejscowosc varchar(35) not null default '',
                    KodPocztowy varchar(15) not null default '',
                    Ulica varchar(50) not null default '',
                    Bank1 varchar(50) not null default '',
                    Bank2 varchar(50) not null default '',
                    KontoBankowe varchar(60) not null default '',
                    NIP varchar(20) not null default '',
                    Regon varchar(15) not null default '',
                    Pesel varchar(20) not null default '',
                    Telefon varchar(50) not null default '',
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE XSlKthObcy
                    ADD CONSTRAINT XSlKthObcy_PK PRIMARY KEY CLUSTERED 
                        (RdAnalityk, AnalitykaKlucz)
            end
            ";
            // Same transaction and error handling as in Wersja2_84: a failure records the message,
            // optionally shows it, and returns false.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie0);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception exc)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = exc.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Removes CzySprTermWysylki and CzyFaktura from CRMStatusyRealizacji, the two columns that
        /// Wersja2_86 adds to that table.
        /// </summary>
        private bool Wersja2_87()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.87";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList poleTab = new ArrayList();
            ArrayList polaKl = new ArrayList();
            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(3, "CzySprTermWysylki", "bit", 1, 0, 0, "", false, "0"));
            poleTab.Add(new DefPolTabeli(4, "CzyFaktura", "bit", 1, 0, 0, "", false, "0"));
            // The definitions passed here match the ones used when the columns were added,
            // including their default values.
            if (!analBazy.UsunPolaTabeli("CRMStatusyRealizacji", poleTab)) return false;
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Adds Email and SyKraj to the XSlKthObcy table. That table is created by the batch in
        /// Wersja2_86, so it must exist before this step runs.
        /// </summary>
        private bool Wersja2_88()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.88";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList poleTab = new ArrayList();
            ArrayList polaKl = new ArrayList();
            poleTab.Clear();
            poleTab.Add(new DefPolTabeli(18, "Email", "varchar", 60, 0, 0, "''", false, "''"));
            poleTab.Add(new DefPolTabeli(19, "SyKraj", "varchar", 2, 0, 0, "''", false, "''"));
            // Column positions 18 and 19 come right after the 17 columns the XSlKthObcy create
            // statement defines.
            if (!analBazy.DodajPolaDoTabeli("XSlKthObcy", poleTab)) return false;
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
    }
}

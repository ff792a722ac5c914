/*
 * Upgrades a SQL Server database's schema and reference data, with one bool method per target
 * version from 4.18 to 4.23, each returning false so the caller can stop at the first failed step.
 * Every method uses the same frame: set the splash caption, show the splash only when
 * pokazujKomunikaty is set, call analBazy.DajSingleMode(true), do its work, hide the splash and
 * call DajSingleMode(false). Column changes go through analBazy as ArrayList batches of
 * DefPolTabeli. Raw T-SQL goes through baza, and risky batches are wrapped in
 * OtworzTransakcje/ZamknijTransakcje. Every insert and the table creation are guarded by if not
 * exists, so rerunning a step adds no duplicate rows.
 */
using System;
using System.Linq;
using Infra.Bazy;
using System.Data;
using System.Data.SqlClient;
using Infra.Formy;
using System.Collections;
using System.Windows.Forms;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Adds pricing and insured-value columns to AMNKaSTraPolisy and AMPolisy, then creates the
        /// monthly table AMNKaSTraPolisaNaMce. The steps run in order, and any false result returns
        /// at once, so later steps are skipped.
        /// </summary>
        bool Wersja4_18()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.18";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }
            // DajSingleMode(true) must succeed before any structure is touched. If it returns
            // false, the method ends without changing anything.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList poleKolumny = new ArrayList();
            poleKolumny.Clear();
            poleKolumny.Add(new DefPolTabeli(6, "WskWartUbepieczenia", "CHAR", 1, 0, 0, "'K'", false));
            poleKolumny.Add(new DefPolTabeli(7, "WartoscUbezpieczenia", "DECIMAL", 0, 10, 2, "0", false));
            poleKolumny.Add(new DefPolTabeli(8, "WartoscStawki", "DECIMAL", 0, 14, 6, "0", false));
            poleKolumny.Add(new DefPolTabeli(9, "WartoscUbRazyStawka", "DECIMAL", 0, 12, 4, "0", false));

            // Four columns go to AMNKaSTraPolisy: WskWartUbepieczenia with default 'K' and three
            // DECIMAL value columns defaulting to 0. If the call fails, AMPolisy and the new table
            // are left untouched.
            if (!analBazy.DodajPolaDoTabeli("AMNKaSTraPolisy", poleKolumny))
            {
                return false;
            }
            // The same list is reused for each table, so it is cleared first. Otherwise the four
            // AMNKaSTraPolisy columns would be sent again with the AMPolisy batch.
            poleKolumny.Clear();
            // AMPolisy gets its own set, with different leading numbers (8–10). Alongside
            // WskWartUbepieczenia and WartoscStawki it adds WskStawki, defaulting to 'P'.
            poleKolumny.Add(new DefPolTabeli(8, "WskWartUbepieczenia", "CHAR", 1, 0, 0, "'K'", false));
            poleKolumny.Add(new DefPolTabeli(9, "WskStawki", "CHAR", 1, 0, 0, "'P'", false));
            poleKolumny.Add(new DefPolTabeli(10, "WartoscStawki", "DECIMAL", 0, 14, 6, "0", false));

            if (!analBazy.DodajPolaDoTabeli("AMPolisy", poleKolumny))
            {
                return false;
            }
            // Checks sysobjects for a user table of this name, so the create and the primary key
            // run only on the first pass. The key is clustered on Rok, Miesiac, KRST, NrInw and
            // NumerPolisy, so each of those five-value combinations can hold one row. DataCzas
            // falls back to GETDATE() when an insert omits it.
            string sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('AMNKaSTraPolisaNaMce')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table AMNKaSTraPolisaNaMce(
	                Rok INT NOT NULL,
	                Miesiac INT NOT NULL,
	                KRST INT NOT NULL,
	                NrInw VARCHAR(10) NOT NULL,
	                NumerPolisy VARCHAR(128) NOT NULL,
	                IloscDni INT NOT NULL,
	                Skladka DECIMAL(10,2) NOT NULL,
	                Oper VARCHAR(10) NOT NULL,
	                DataCzas DATETIME NOT NULL DEFAULT(GETDATE()))

                    alter table AMNKaSTraPolisaNaMce
                        add constraint AMNKaSTraPolisaNaMce_PK primary key clustered(Rok, Miesiac, KRST, NrInw, NumerPolisy)
                end
            ";
            // The batch runs inside a baza transaction that is closed with true only after PolBezW
            // returns without throwing.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception exc)
            {
                // On any exception the transaction is closed with false. The full exception text,
                // prefixed with the table name, goes to ostatniKomunikat, and the step reports
                // failure.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "AMNKaSTraPolisaNaMce: " + exc.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // The splash is hidden before leaving single mode. A false result from
            // DajSingleMode(false) still fails the whole step, even though the changes above are
            // already done.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Its one structural change is removing the foreign key between AMNKaSTra and
        /// AMNKaSTraPolisy, done inside the single-mode bracket.
        /// </summary>
        bool Wersja4_19()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.19";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            analBazy.UsunFKMiedzyTabelami("AMNKaSTra", "AMNKaSTraPolisy");
            
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }
        bool Wersja4_20()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.20";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Changes existing column definitions rather than adding columns, with one ZmienDefPol
        /// call per table so a failure names the table it stopped at.
        /// </summary>
        bool Wersja4_21()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.21";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList poleKolumny = new ArrayList();

            poleKolumny.Clear();
            // DowodLpDzKolWpr in FKDowNag is redefined as int with an empty default string.
            poleKolumny.Add(new DefPolTabeli(0, "DowodLpDzKolWpr", "int", 0, 32, 0, "", false));

            if (!analBazy.ZmienDefPol("FKDowNag", poleKolumny))
            {
                return false;
            }

            poleKolumny.Clear();
            // InfraNrPary in HBWBImpDet is redefined as varchar, with 30 in the argument after the
            // type.
            poleKolumny.Add(new DefPolTabeli(0, "InfraNrPary", "varchar", 30, 0, 0, "", false));

            if (!analBazy.ZmienDefPol("HBWBImpDet", poleKolumny))
            {
                return false;
            }


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Drops the foreign key from MDTDluznicyWITD to MDTDecyzjeWITD, then adds the same Uwagi
        /// column to three tables: MDTKaucje, MDTKaucjeW and MDTKaucjeWITD.
        /// </summary>
        bool Wersja4_22()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.22";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList poleKolumny = new ArrayList();
            // The key is removed before any column is added, and its result does not decide
            // whether the method continues.
            analBazy.UsunFKMiedzyTabelami("MDTDluznicyWITD", "MDTDecyzjeWITD");

            poleKolumny.Clear();
            // Uwagi is a varchar column with 2048 in the length argument and '' as its default.
            // This overload takes an extra trailing '' argument. The identical definition is
            // rebuilt for each of the three tables.
            poleKolumny.Add(new DefPolTabeli(9, "Uwagi", "varchar", 2048, 0, 0, "''", false,"''"));

            if (!analBazy.DodajPolaDoTabeli("MDTKaucje", poleKolumny))
            {
                return false;
            }

            poleKolumny.Clear();
            poleKolumny.Add(new DefPolTabeli(9, "Uwagi", "varchar", 2048, 0, 0, "''", false, "''"));

            if (!analBazy.DodajPolaDoTabeli("MDTKaucjeW", poleKolumny))
            {
                return false;
            }

            poleKolumny.Clear();
            poleKolumny.Add(new DefPolTabeli(9, "Uwagi", "varchar", 2048, 0, 0, "''", false, "''"));

            if (!analBazy.DodajPolaDoTabeli("MDTKaucjeWITD", poleKolumny))
            {
                return false;
            }


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Registers the 2018 PIT-4R, PIT-11 and PIT-8AR forms under new form numbers, then copies
        /// each form's income-code field mappings from the previous number to the new one. Each
        /// form's copy runs in its own transaction. The PIT-4R and PIT-11 transactions are closed
        /// with true before the next one starts, so a failure in a later form ends only its own
        /// transaction.
        /// </summary>
        bool Wersja4_23()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.23";
            if (pokazujKomunikaty)
            {
                splash.Show();
            }
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            // Each form row is keyed on symbol, year and form number, with McOd set to 12, so a
            // form already registered is left as it is. These three statements run before and
            // outside the transactions below.
            string sql = @"if not exists (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-4R' and Rok = 2018 and NumerWzoru = 8)
            insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, McOd, Opis, ProgramObslugi, Oper, DataCzas) 
            values ('PIT-4R', 2018, 8, 12, 'Deklaracja roczna o pobranych zaliczkach na podatek dochodowy', 'ePodatnik', 'Instalacja', getdate())";
            baza.PolBezW(sql);
            sql = @"if not exists (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-11' and Rok = 2018 and NumerWzoru = 24)
            insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, McOd, Opis, ProgramObslugi, Oper, DataCzas) 
            values ('PIT-11', 2018, 24, 12, 'Informacja o przychodach z innych źródeł, dochodach i pobranych zaliczkach', 'ePodatnik', 'Instalacja', getdate())";
            baza.PolBezW(sql);
            sql = @"if not exists (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7)
            insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, McOd, Opis, ProgramObslugi, Oper, DataCzas) 
            values ('PIT-8AR', 2018, 7, 12, 'Deklaracja roczna o zryczłtowanym podatku dochodowym', 'ePodatnik', 'Instalacja', getdate())";
            baza.PolBezW(sql);

            DataTable dt = new DataTable();
            sql = "";
            try
            {
                baza.OtworzTransakcje();
                dt.Clear();
                // Reads every 2018 PIT-4R mapping of form 7; the loop below writes the matching
                // form-8 rows.
                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2018 and SymbPit='PIT-4R' and NumerWzoru=7");
                foreach (DataRow dr in dt.Rows)
                {
                    // sql is reset for every row, so a row whose field number matches no branch
                    // leaves it empty and is skipped. Without the reset, the previous row's
                    // statement would run again.
                    sql = "";
                    int nr = 0;
                    try
                    {

                        // A NULL NrPolaPrzych gives an empty string and any non-numeric text makes
                        // Parse throw. Both cases become -1, which no branch accepts, so the row
                        // is skipped rather than aborting the transaction.
                        nr = Int32.Parse(dr["NrPolaPrzych"].ToString());
                    }
                    catch
                    {
                        nr = -1;
                    }
                    // Single quotes in the code are doubled so the value can be placed inside the
                    // quoted T-SQL literals built below.
                    string kod = dr["KodPrzych"].ToString().Replace("'", "''");
                    // Fields 0–44 keep their number on form 8, e.g. a code on field 12 of form 7
                    // becomes field 12 of form 8. Only 57, 69 and 81 are moved. Any other number,
                    // such as 45 or 100, is not copied.
                    if (nr >= 0 && nr < 45)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-4R' and Rok = 2018 and NumerWzoru = 8 and NrPolaPrzych=" + nr.ToString() + @"  
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-4R',8," + nr.ToString() + @", 'Instalacja', getdate())";
                    }
                    else if (nr == 81)
                    {
                        // Field 81 of form 7 is written as field 121 of form 8. Each branch checks
                        // the target number and code before inserting, so a rerun or a duplicate
                        // source row inserts once.
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-4R' and Rok = 2018 and NumerWzoru = 8 and NrPolaPrzych=121  
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-4R',8,121, 'Instalacja', getdate())";
                    }

                    else if (nr == 69)
                    {
                        // Field 69 of form 7 becomes field 93 of form 8.
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-4R' and Rok = 2018 and NumerWzoru = 8 and NrPolaPrzych=93
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-4R',8,93, 'Instalacja', getdate())";
                    }
                    else if (nr == 57)
                    {
                        // Field 57 of form 7 becomes field 81 of form 8. This does not clash with
                        // the 81→121 branch, because each source row takes only one of the else-if
                        // branches.
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-4R' and Rok = 2018 and NumerWzoru = 8 and NrPolaPrzych=81
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-4R',8,81, 'Instalacja', getdate())";
                    }
                    // An empty sql means the row's number matched no branch, so nothing is sent
                    // for it.
                    if (!string.IsNullOrEmpty(sql))
                    {
                        baza.PolBezW(sql);
                    }
                }
                // Reached only if every insert ran without an exception; the PIT-4R copy is then
                // closed with true as one unit.
                baza.ZamknijTransakcje(true);
            }
            catch (Exception exc)
            {
                // Any parse-independent failure, whether in the read or in an insert, closes the
                // transaction with false and stores the PIT-4R-tagged exception text. The method
                // then returns without touching PIT-11 or PIT-8AR.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPTPrzychPIT(PIT-4R): " + exc.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            
            sql = "";
            try
            {
                baza.OtworzTransakcje();
                dt.Clear();
                // Same copy for PIT-11, from form 23 to form 24 of 2018. dt is replaced by the new
                // query result.
                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2018 and SymbPit='PIT-11' and NumerWzoru=23");
                foreach (DataRow dr in dt.Rows)
                {
                    sql = "";
                    int nr = 0;
                    try
                    {

                        nr = Int32.Parse(dr["NrPolaPrzych"].ToString());
                    }
                    catch
                    {
                        nr = -1;
                    }
                    string kod = dr["KodPrzych"].ToString().Replace("'", "''");
                    // Fields 0–69 keep their number on form 24, and field 74 is moved to 83. Every
                    // other number, including -1 from a failed parse, is dropped.
                    if (nr >= 0 && nr < 70)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-11' and Rok = 2018 and NumerWzoru = 24 and NrPolaPrzych=" + nr.ToString() + @"
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-11',24," + nr.ToString() + @", 'Instalacja', getdate())";
                    }
                    else if (nr == 74)
                    {
                        // Field 74 of form 23 becomes field 83 of form 24, guarded on target
                        // number and code like the other branches.
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-11' and Rok = 2018 and NumerWzoru = 24 and NrPolaPrzych=83
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-11',24,83, 'Instalacja', getdate())";
                    }
                    if (!string.IsNullOrEmpty(sql))
                    {
                        baza.PolBezW(sql);
                    }
                }
                baza.ZamknijTransakcje(true);
            }
            catch (Exception exc)
            {
                baza.ZamknijTransakcje(false);
                // The PIT-11 tag tells which of the three copies failed. The PIT-4R rows were
                // closed with true earlier and are not affected by this false.
                ostatniKomunikat = "KPTPrzychPIT(PIT-11): " + exc.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }

            sql = "";
            try
            {
                baza.OtworzTransakcje();
                dt.Clear();
                // Same copy for PIT-8AR, from form 6 to form 7 of 2018. Unlike the two forms
                // above, no number range is kept as is: only the twelve listed field numbers are
                // copied, each to the number given in its branch.
                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2018 and SymbPit='PIT-8AR' and NumerWzoru=6");
                foreach (DataRow dr in dt.Rows)
                {
                    sql = "";
                    int nr = 0;
                    try
                    {

                        nr = Int32.Parse(dr["NrPolaPrzych"].ToString());
                    }
                    catch
                    {
                        nr = -1;
                    }
                    string kod = dr["KodPrzych"].ToString().Replace("'", "''");
                    // Source to target pairs, as coded: 9→7, 21→33, 57→105, 69→9, 81→153, 93→165,
                    // 105→177, 117→189, 129→213, 141→225, 153→237, 165→309. A code on field 69
                    // therefore lands on field 9, which is a source number only on form 6.
                    if (nr == 9)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=7
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,7, 'Instalacja', getdate())";
                    }
                    else if (nr == 21)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=33
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,33, 'Instalacja', getdate())";
                    }
                    else if (nr == 57)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=105
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,105, 'Instalacja', getdate())";
                    }
                    else if (nr == 69)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=9
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,9, 'Instalacja', getdate())";
                    }
                    else if (nr == 81)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=153
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,153, 'Instalacja', getdate())";
                    }
                    else if (nr == 93)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=165
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,165, 'Instalacja', getdate())";
                    }
                    else if (nr == 105)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=177
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,177, 'Instalacja', getdate())";
                    }
                    else if (nr == 117)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=189
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,189, 'Instalacja', getdate())";
                    }
                    else if (nr == 129)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=213
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,213, 'Instalacja', getdate())";
                    }
                    else if (nr == 141)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=225
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,225, 'Instalacja', getdate())";
                    }
                    else if (nr == 153)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=237
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,237, 'Instalacja', getdate())";
                    }
                    else if (nr == 165)
                    {
                        sql = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=309
                                 and KodPrzych='" + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + @"', 'PIT-8AR',7,309, 'Instalacja', getdate())";
                    }
                    // Rows with a field number outside the twelve listed ones leave sql empty and
                    // are skipped.
                    if (!string.IsNullOrEmpty(sql))
                    {
                        baza.PolBezW(sql);
                    }
                }
                // Closing with true here is the last database step of the method. Only the splash
                // and single-mode release follow.
                baza.ZamknijTransakcje(true);
            }
            catch (Exception exc)
            {
                baza.ZamknijTransakcje(false);
                // On failure the PIT-8AR-tagged exception text is kept in ostatniKomunikat and
                // shown only when pokazujKomunikaty is set.
                ostatniKomunikat = "KPTPrzychPIT(PIT-8AR): " + exc.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }

            // Reached only when all three copies succeeded. A false from DajSingleMode(false)
            // still makes the whole 4.23 step report failure.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }

    }
}

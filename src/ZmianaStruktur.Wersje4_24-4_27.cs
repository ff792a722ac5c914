/*
 * Upgrades the database structure step by step to versions 4.24 through 4.27, one private method
 * per version, each returning true only when all its changes and the final single-mode reset
 * succeed. Every method runs the same frame: set the splash caption, show the splash only when
 * pokazujKomunikaty is set, switch the database to single mode through analBazy, apply its
 * changes, hide the splash and switch single mode off again. Version 4.24 copies 2018 income-code
 * rows in KPTPrzychPIT from an older form number to a newer one, remapping field numbers. Versions
 * 4.25 and 4.27 create tables only when they are missing, and 4.26 rebuilds the foreign keys from
 * KPKUPiC to four child tables. Each database change runs in its own transaction; on an error the
 * method rolls that transaction back, stores the text in ostatniKomunikat, shows it in interactive
 * mode and returns false, so the sections after it are not run.
 */
using System;
using System.Data;
using System.Collections;
using Infra.Formy;
using System.Windows.Forms;
using Infra.Bazy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Copies 2018 KPTPrzychPIT rows into newer form numbers for three declarations: PIT-4R
        /// form 7 to 8, PIT-11 form 23 to 24 and PIT-8AR form 6 to 7, keeping each row's KodPrzych
        /// and mapping its NrPolaPrzych field through a fixed table. Each declaration is a separate
        /// section with its own transaction, so one that has committed stays committed if a later
        /// one fails. Because every insert is guarded by "if not exists", running the method again
        /// after a partial failure adds only the rows that are still missing.
        /// </summary>
        bool Wersja4_24()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.24";
            // Only the Show call depends on interactive mode; splash.Hide at the end of the method
            // is called in either case.
            if (pokazujKomunikaty)
                splash.Show();
            // wywołanie flagi single mode dla modyfikowanej bazy
            if (!analBazy.DajSingleMode(true))
                return false;
            // ----------------------------------Wersja 4.24 ---------------------------------------------------
            DataTable dt = new DataTable();
            // Reused by all three sections; it is reset to empty for each row, and an empty value
            // means the row produced no statement.
            string zapytanie = "";
            // 4.24: KPTPrzychPIT(PIT-4R)
            try
            {
                // This transaction covers every insert for PIT-4R; it is committed after the loop
                // or rolled back in the catch block.
                baza.OtworzTransakcje();
                dt.Clear();
                // Source rows are the 2018 PIT-4R entries of form number 7; each is examined once
                // and may give one copy under form number 8.
                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2018 and SymbPit='PIT-4R' and NumerWzoru=7");
                foreach (DataRow dr in dt.Rows)
                {
                    zapytanie = "";
                    // Holds the parsed field number; it stays 0 only until the parse below assigns
                    // it.
                    int polePrzych = 0;
                    try
                    {
                        // The value is read through ToString, so a DBNull gives an empty string
                        // and a text such as "12a" is not a number; both make int.Parse throw, and
                        // the catch turns them into -1, which matches no branch, so the row is
                        // skipped.
                        polePrzych = int.Parse(dr["NrPolaPrzych"].ToString());
                    }
                    catch
                    {
                        // -1 lies outside every mapped range, so an unreadable field number never
                        // produces an insert.
                        polePrzych = -1;
                    }
                    // Single quotes are doubled because the code is pasted into T-SQL string
                    // literals; a code such as O'K becomes O''K and still compares equal to the
                    // stored value.
                    string kod = dr["KodPrzych"].ToString().Replace("'", "''");
                    // Fields 0 to 44 keep their number in form 8, so field 12 becomes field 12;
                    // only 81, 69 and 57 are moved, and any other number, such as 45 or 100, is
                    // not copied.
                    if (polePrzych >= 0 && polePrzych < 45)
                    {
                        // The existence check is on year, declaration, form 8, field and code, so
                        // a row already present in form 8 is left alone and no duplicate is
                        // inserted; new rows are stamped with Oper 'Instalacja' and the server
                        // time from getdate().
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-4R' and Rok = 2018 and NumerWzoru = 8 and NrPolaPrzych=" + 
                            polePrzych.ToString() + @"  
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-4R',8," + polePrzych.ToString() + @", 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 81)
                    {
                        // Field 81 of form 7 becomes field 121 of form 8.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-4R' and Rok = 2018 and NumerWzoru = 8 and NrPolaPrzych=121  
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-4R',8,121, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 69)
                    {
                        // Field 69 becomes field 93; sources are read only from form 7 and targets
                        // written only to form 8, so mappings such as 57 to 81 and 81 to 121
                        // cannot chain into each other.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-4R' and Rok = 2018 and NumerWzoru = 8 and NrPolaPrzych=93
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-4R',8,93, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 57)
                    {
                        // Field 57 becomes field 81 of form 8.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-4R' and Rok = 2018 and NumerWzoru = 8 and NrPolaPrzych=81
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-4R',8,81, 'Instalacja', getdate())";
                    }
                    // Rows that matched no branch are skipped here; each matched row sends one
                    // guarded statement inside the open transaction.
                    if (!String.IsNullOrEmpty(zapytanie))
                        baza.PolBezW(zapytanie);
                    
                }
                // Commits all PIT-4R inserts together after the last row.
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // Rolls back only the PIT-4R inserts; nothing from the later sections has run yet.
                baza.ZamknijTransakcje(false);
                // The prefix names the section, and Exception.ToString adds the exception type,
                // message and stack trace.
                ostatniKomunikat = "KPTPrzychPIT(PIT-4R): " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here leaves the PIT-11 and PIT-8AR sections and the closing steps of
                // the method unrun.
                return false;
            }
            // 4.24: KPTPrzychPIT(PIT-11)
            zapytanie = "";
            // PIT-11 section: same flow as PIT-4R, copying form 23 to form 24.
            try
            {
                // Separate transaction, so committed PIT-4R rows are not undone if this section
                // fails.
                baza.OtworzTransakcje();
                dt.Clear();
                // Source rows are 2018 PIT-11 entries of form number 23.
                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2018 and SymbPit='PIT-11' and NumerWzoru=23");
                foreach (DataRow dr in dt.Rows)
                {
                    zapytanie = "";
                    int polePrzych = 0;
                    try
                    {
                        // As above, an empty or non-numeric value throws and becomes -1, so the
                        // row is skipped.
                        polePrzych = int.Parse(dr["NrPolaPrzych"].ToString());
                    }
                    catch
                    {
                        polePrzych = -1;
                    }
                    // Quotes doubled for the same reason as in the PIT-4R section.
                    string kod = dr["KodPrzych"].ToString().Replace("'", "''");
                    // Fields 0 to 69 keep their number in form 24, so field 40 becomes 40; field
                    // 74 moves to 83, and numbers 70 to 73 or above 74, other than 74 itself, are
                    // not copied.
                    if (polePrzych >= 0 && polePrzych < 70)
                    {
                        // Guarded insert into form 24 with the same field number; an existing
                        // matching row is left in place.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-11' and Rok = 2018 and NumerWzoru = 24 and NrPolaPrzych=" + 
                            polePrzych.ToString() + @"
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-11',24," + polePrzych.ToString() + ", 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 74)
                    {
                        // Field 74 of form 23 becomes field 83 of form 24.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-11' and Rok = 2018 and NumerWzoru = 24 and NrPolaPrzych=83
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-11',24,83, 'Instalacja', getdate())";
                    }
                   // Only rows that matched one of the two branches send a statement.
                   if (!String.IsNullOrEmpty(zapytanie))
                       baza.PolBezW(zapytanie);
                   
                }
                // Commits all PIT-11 inserts together.
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // Rolls back only the PIT-11 inserts; the PIT-4R section is already committed.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPTPrzychPIT(PIT-11): " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here leaves the PIT-8AR section and the closing steps unrun.
                return false;
            }
            // 4.24: KPTPrzychPIT(PIT-8AR)
            zapytanie = "";
            // PIT-8AR section: unlike the other two it has no range of fields kept as they are,
            // only an explicit list of single fields.
            try
            {
                baza.OtworzTransakcje();
                dt.Clear();
                // Source rows are 2018 PIT-8AR entries of form number 6, copied to form number 7.
                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2018 and SymbPit='PIT-8AR' and NumerWzoru=6");
                foreach (DataRow dr in dt.Rows)
                {
                    zapytanie = "";
                    int polePrzych = 0;
                    try
                    {
                        // An empty or non-numeric field number becomes -1 and matches no branch.
                        polePrzych = int.Parse(dr["NrPolaPrzych"].ToString());
                    }
                    catch
                    {
                        polePrzych = -1;
                    }
                    // Quotes doubled before the code is embedded in the literals below.
                    string kod = dr["KodPrzych"].ToString().Replace("'", "''");
                    // The full mapping is 9 to 7, 21 to 33, 57 to 105, 69 to 9, 81 to 153, 93 to
                    // 165, 105 to 177, 117 to 189, 129 to 213, 141 to 225, 153 to 237 and 165 to
                    // 309; any other field, such as 33, is not copied. Targets such as 9 and 105
                    // that also appear as sources do not clash, because sources are read from form
                    // 6 and targets written to form 7.
                    if (polePrzych == 9)
                    {
                        // Field 9 of form 6 becomes field 7 of form 7.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=7
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,7, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 21)
                    {
                        // Field 21 becomes field 33.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=33
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,33, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 57)
                    {
                        // Field 57 becomes field 105.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=105
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,105, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 69)
                    {
                        // Field 69 becomes field 9.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=9
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,9, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 81)
                    {
                        // Field 81 becomes field 153.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=153
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,153, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 93)
                    {
                        // Field 93 becomes field 165.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=165
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,165, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 105)
                    {
                        // Field 105 becomes field 177.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=177
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,177, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 117)
                    {
                        // Field 117 becomes field 189.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=189
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,189, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 129)
                    {
                        // Field 129 becomes field 213.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=213
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,213, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 141)
                    {
                        // Field 141 becomes field 225.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=225
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,225, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 153)
                    {
                        // Field 153 becomes field 237.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=237
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,237, 'Instalacja', getdate())";
                    }
                    else if (polePrzych == 165)
                    {
                        // Field 165 becomes field 309.
                        zapytanie = @"if not exists (select * from KPTPrzychPIT where SymbPit = 'PIT-8AR' and Rok = 2018 and NumerWzoru = 7 and NrPolaPrzych=309
                                 and KodPrzych='"
                                    + kod + @"')
                                 insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                 values (2018, '" + kod + "', 'PIT-8AR',7,309, 'Instalacja', getdate())";
                    }
                    // Unlisted field numbers leave zapytanie empty, and no statement is sent for
                    // them.
                    if (!String.IsNullOrEmpty(zapytanie))
                        baza.PolBezW(zapytanie);
                    
                }
                // Commits all PIT-8AR inserts together.
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // Rolls back only the PIT-8AR inserts; the two earlier sections stay committed.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPTPrzychPIT(PIT-8AR): " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here leaves the splash and single-mode closing steps unrun.
                return false;
            }
            // koniec: ostatnia aktualizacja dla tej wersji
            splash.Hide();
            // zerowanie flagi single mode dla modyfikowanej bazy
            if (!analBazy.DajSingleMode(false))
                return false;
            // Reached only when all three sections committed and single mode was switched off.
            return true;
        }
        /// <summary>
        /// Creates six tables in three parallel sets, a base table and its W and WITD variants:
        /// correspondence tables keyed by (NrDec, NrKol) and further-title tables keyed by (NrDec,
        /// NrTyt). Each is created in its own transaction and references the matching MDTDecyzje,
        /// MDTDecyzjeW or MDTDecyzjeWITD table on NrDec. A table that already exists is skipped as
        /// a whole, so a rerun after a failure creates only the tables still missing.
        /// </summary>
        bool Wersja4_25()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.25";
            // Only the Show call depends on interactive mode; Hide at the end runs either way.
            if (pokazujKomunikaty)
                splash.Show();
            // wywołanie flagi single mode dla modyfikowanej bazy
            if (!analBazy.DajSingleMode(true))
                return false;
            // ----------------------------------Wersja 4.25 ---------------------------------------------------
            string zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTKorespondencja')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTKorespondencja(
                           [NrDec] [varchar](128) NOT NULL,
                           [NrKol] [int] NOT NULL,
                           [Podmiot] [varchar](128) NOT NULL,
                           [Data] [datetime] NOT NULL,
                           [Kierunek] [char](1) NOT NULL,
                           [Temat] [varchar](128) NOT NULL,
                           [Tekst] [varchar](max) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                    alter table MDTKorespondencja
                        add constraint MDTKorespondencja_PK primary key clustered(NrDec, NrKol)

                    alter table MDTKorespondencja
                        add constraint MDTDecyzje_MDTKorespondencja_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzje
                            (NrDec)
                            on update no action on delete no action
                end
            ";
            // The sysobjects lookup with IsUserTable makes the whole begin..end block, including
            // the primary key and foreign key, run only when no user table of that name exists.
            // The foreign key needs MDTDecyzje to exist with NrDec as its primary key or a unique
            // key, otherwise the batch fails and the transaction is rolled back.
            try
            {
                // One transaction per table, so a table created here stays if a later table fails.
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // Rolls back only this table's creation.
                baza.ZamknijTransakcje(false);
                // Prefix names the table; the exception text includes its stack trace.
                ostatniKomunikat = "MDTKorespondencja: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here leaves the remaining tables and the closing steps unrun.
                return false;
            }
            // Same layout as MDTKorespondencja, but its foreign key points to MDTDecyzjeW, which
            // must already exist.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTKorespondencjaW')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTKorespondencjaW(
                           [NrDec] [varchar](128) NOT NULL,
                           [NrKol] [int] NOT NULL,
                           [Podmiot] [varchar](128) NOT NULL,
                           [Data] [datetime] NOT NULL,
                           [Kierunek] [char](1) NOT NULL,
                           [Temat] [varchar](128) NOT NULL,
                           [Tekst] [varchar](max) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                    alter table MDTKorespondencjaW
                        add constraint MDTKorespondencjaW_PK primary key clustered(NrDec, NrKol)

                    alter table MDTKorespondencjaW
                        add constraint MDTDecyzjeW_MDTKorespondencjaW_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeW
                            (NrDec)
                            on update no action on delete no action
                end
            ";
            // Separate transaction for the W variant.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // Rolls back only the W table; MDTKorespondencja stays committed.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTKorespondencjaW: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here skips the WITD table and the four tables after it.
                return false;
            }
            // WITD variant, whose foreign key points to MDTDecyzjeWITD.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTKorespondencjaWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTKorespondencjaWITD(
                           [NrDec] [varchar](128) NOT NULL,
                           [NrKol] [int] NOT NULL,
                           [Podmiot] [varchar](128) NOT NULL,
                           [Data] [datetime] NOT NULL,
                           [Kierunek] [char](1) NOT NULL,
                           [Temat] [varchar](128) NOT NULL,
                           [Tekst] [varchar](max) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                    alter table MDTKorespondencjaWITD
                        add constraint MDTKorespondencjaWITD_PK primary key clustered(NrDec, NrKol)

                    alter table MDTKorespondencjaWITD
                        add constraint MDTDecyzjeWITD_MDTKorespondencjaWITD_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeWITD
                            (NrDec)
                            on update no action on delete no action
                end
            ";
            // Separate transaction for the WITD variant.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // Rolls back only this table's creation.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTKorespondencjaWITD: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here skips the three further-title tables.
                return false;
            }
            // The key (NrDec, NrTyt) lets one decision hold many titles but each title number only
            // once; KwotaTytul as decimal(10,2) holds at most 99999999.99.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTKolejneTytuly')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTKolejneTytuly(
                           [NrDec] [varchar](128) NOT NULL,
                           [NrTyt] [varchar](128) NOT NULL,
                           [KwotaTytul] [decimal](10, 2) NOT NULL,
                           [DataTytul] [datetime] NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                    alter table MDTKolejneTytuly
                        add constraint MDTKolejneTytuly_PK primary key clustered(NrDec, NrTyt)

                    alter table MDTKolejneTytuly
                        add constraint MDTDecyzje_MDTKolejneTytuly_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzje
                            (NrDec)
                            on update no action on delete no action
                end
            ";
            // Separate transaction, as for the other tables.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // Rolls back only MDTKolejneTytuly; the correspondence tables stay committed.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTKolejneTytuly: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here skips the W and WITD title tables.
                return false;
            }
            // W variant of the title table, referencing MDTDecyzjeW.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTKolejneTytulyW')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTKolejneTytulyW(
                           [NrDec] [varchar](128) NOT NULL,
                           [NrTyt] [varchar](128) NOT NULL,
                           [KwotaTytul] [decimal](10, 2) NOT NULL,
                           [DataTytul] [datetime] NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                    alter table MDTKolejneTytulyW
                        add constraint MDTKolejneTytulyW_PK primary key clustered(NrDec, NrTyt)

                    alter table MDTKolejneTytulyW
                        add constraint MDTDecyzjeW_MDTKolejneTytulyW_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeW
                            (NrDec)
                            on update no action on delete no action
                end
            ";
            // Separate transaction for the W title table.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // Rolls back only this table's creation.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTKolejneTytulyW: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here skips the WITD title table and the closing steps.
                return false;
            }
            // WITD variant of the title table, referencing MDTDecyzjeWITD.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTKolejneTytulyWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE MDTKolejneTytulyWITD(
                           [NrDec] [varchar](128) NOT NULL,
                           [NrTyt] [varchar](128) NOT NULL,
                           [KwotaTytul] [decimal](10, 2) NOT NULL,
                           [DataTytul] [datetime] NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                    alter table MDTKolejneTytulyWITD
                        add constraint MDTKolejneTytulyWITD_PK primary key clustered(NrDec, NrTyt)

                    alter table MDTKolejneTytulyWITD
                        add constraint MDTDecyzjeWITD_MDTKolejneTytulyWITD_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeWITD
                            (NrDec)
                            on update no action on delete no action
                end
            ";
            // Last table of this version, in its own transaction.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // Rolls back only this table; the five created before it remain.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTKolejneTytulyWITD: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here leaves the splash shown and single mode unchanged by this method.
                return false;
            }
            

            // koniec: ostatnia aktualizacja dla tej wersji
            splash.Hide();
            // zerowanie flagi single mode dla modyfikowanej bazy
            if (!analBazy.DajSingleMode(false))
                return false;
            // Reached only after all six guarded creations and the single-mode reset succeeded.
            return true;
        }
        /// <summary>
        /// Rebuilds the foreign keys from KPKUPiC to KPWyplatySkladniki, KPKUPiCUZUS, KPUCRachunki
        /// and KPWyplatyOsoby so that their update rule is CASCADE. For each child table it calls
        /// UsunFKMiedzyTabelami with the parent and child, takes the returned list of key entries,
        /// and passes it, adjusted or replaced, to DodajFK for that child. The four tables are
        /// handled in a fixed order, and a false result from DodajFK stops the method at once.
        /// </summary>
        bool Wersja4_26()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.26";
            // Only the Show call depends on interactive mode.
            if (pokazujKomunikaty)
                splash.Show();
            // wywołanie flagi single mode dla modyfikowanej bazy
            if (!analBazy.DajSingleMode(true))
                return false;
            // This empty list is replaced by the result of the first UsunFKMiedzyTabelami call
            // below.
            ArrayList nastFunkcjon = new ArrayList();
            // -----------------------------------Wersja 4.26  --------------------------------------------------
            //  dt. FK miedzy tabelami
            nastFunkcjon = analBazy.UsunFKMiedzyTabelami("KPKUPiC", "KPWyplatySkladniki");
            // An empty result means no key entries came back, so the key is built from scratch:
            // three entries under one constraint name, one for each column TypUmowy, NrEwid and
            // NrUmowy, with rules CASCADE and NO ACTION.
            if (nastFunkcjon.Count == 0) // nie ma FK, ale je na nowo ustanowić
            {
                // All three entries share the constraint name, which makes them parts of one
                // composite key.
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPWyplatySkladniki_FK1", "KPKUPiC", "TypUmowy", "CASCADE", "NO ACTION"));
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPWyplatySkladniki_FK1", "KPKUPiC", "NrEwid", "CASCADE", "NO ACTION"));
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPWyplatySkladniki_FK1", "KPKUPiC", "NrUmowy", "CASCADE", "NO ACTION"));
            }
            else
            {
                // Entries that came back keep their names and columns; only their update rule is
                // changed to CASCADE.
                for (int i = 0; i < nastFunkcjon.Count; i++)
                {
                    KluczeObce ko = (KluczeObce)nastFunkcjon[i];
                    ko.updateRule = "CASCADE";
                    // Writing ko back keeps the change even if KluczeObce is a value type, where
                    // the cast from the ArrayList yields a copy.
                    nastFunkcjon[i] = ko;
                }
            }
            // DodajFK builds the key on KPWyplatySkladniki from the list; a false result returns
            // without setting ostatniKomunikat here.
            if (!analBazy.DodajFK("KPWyplatySkladniki", nastFunkcjon))
                return false;
            // -----------------------
            nastFunkcjon = analBazy.UsunFKMiedzyTabelami("KPKUPiC", "KPKUPiCUZUS");
            // Same pattern for KPKUPiCUZUS: build the three-column key if nothing came back,
            // otherwise switch existing entries to CASCADE.
            if (nastFunkcjon.Count == 0) // nie ma FK, ale je na nowo ustanowić
            {
                // Default entries for KPKUPiCUZUS, named KPKUPiC_KPKUPiCUZUS_FK1.
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPKUPiCUZUS_FK1", "KPKUPiC", "TypUmowy", "CASCADE", "NO ACTION"));
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPKUPiCUZUS_FK1", "KPKUPiC", "NrEwid", "CASCADE", "NO ACTION"));
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPKUPiCUZUS_FK1", "KPKUPiC", "NrUmowy", "CASCADE", "NO ACTION"));
            }
            else
            {
                for (int i = 0; i < nastFunkcjon.Count; i++)
                {
                    // Cast, change and write back, as for the first table.
                    KluczeObce ko = (KluczeObce)nastFunkcjon[i];
                    ko.updateRule = "CASCADE";
                    nastFunkcjon[i] = ko;
                }
            }
            // A failure here leaves the first table's key already rebuilt.
            if (!analBazy.DodajFK("KPKUPiCUZUS", nastFunkcjon))
                return false;
            // ----------------------
            nastFunkcjon = analBazy.UsunFKMiedzyTabelami("KPKUPiC", "KPUCRachunki");
            // Same pattern for KPUCRachunki.
            if (nastFunkcjon.Count == 0) // nie ma FK, ale je na nowo ustanowić
            {
                // Default entries for KPUCRachunki over the same three columns.
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPUCRachunki_FK1", "KPKUPiC", "TypUmowy", "CASCADE", "NO ACTION"));
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPUCRachunki_FK1", "KPKUPiC", "NrEwid", "CASCADE", "NO ACTION"));
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPUCRachunki_FK1", "KPKUPiC", "NrUmowy", "CASCADE", "NO ACTION"));
            }
            else
            {
                for (int i = 0; i < nastFunkcjon.Count; i++)
                {
                    // Cast, change and write back, as above.
                    KluczeObce ko = (KluczeObce)nastFunkcjon[i];
                    ko.updateRule = "CASCADE";
                    nastFunkcjon[i] = ko;
                }
            }
            // A failure here skips only KPWyplatyOsoby and the closing steps.
            if (!analBazy.DodajFK("KPUCRachunki", nastFunkcjon))
                return false;
            // -------------------------
            nastFunkcjon = analBazy.UsunFKMiedzyTabelami("KPKUPiC", "KPWyplatyOsoby");
            // Same pattern for KPWyplatyOsoby, the last of the four children.
            if (nastFunkcjon.Count == 0) // nie ma FK, ale je na nowo ustanowić
            {
                // Default entries for KPWyplatyOsoby over the same three columns.
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPWyplatyOsoby_FK1", "KPKUPiC", "TypUmowy", "CASCADE", "NO ACTION"));
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPWyplatyOsoby_FK1", "KPKUPiC", "NrEwid", "CASCADE", "NO ACTION"));
                nastFunkcjon.Add(new KluczeObce("KPKUPiC_KPWyplatyOsoby_FK1", "KPKUPiC", "NrUmowy", "CASCADE", "NO ACTION"));
            }
            else
            {
                for (int i = 0; i < nastFunkcjon.Count; i++)
                {
                    // Cast, change and write back, as above.
                    KluczeObce ko = (KluczeObce)nastFunkcjon[i];
                    ko.updateRule = "CASCADE";
                    nastFunkcjon[i] = ko;
                }
            }
            // Last foreign key of this version; after it the splash is hidden and single mode is
            // switched off.
            if (!analBazy.DodajFK("KPWyplatyOsoby", nastFunkcjon))
                return false;
            // koniec: ostatnia aktualizacja dla tej wersji
            splash.Hide();
            // zerowanie flagi single mode dla modyfikowanej bazy
            if (!analBazy.DajSingleMode(false))
                return false;
            // Reached only when all four DodajFK calls and the single-mode reset returned true.
            return true;
        }
        /// <summary>
        /// Adds the table FKDokPozDodatkowe if it does not exist, keyed by period, year, month,
        /// document number, document position and an extra-position number, with an optional link
        /// to a position classifier.
        /// </summary>
        bool Wersja4_27()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.27";
            // Only the Show call depends on interactive mode.
            if (pokazujKomunikaty)
                splash.Show();
            // wywołanie flagi single mode dla modyfikowanej bazy
            if (!analBazy.DajSingleMode(true))
                return false;
            // -----------------------------------Wersja 4.27  --------------------------------------------------
            string zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FKDokPozDodatkowe')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[FKDokPozDodatkowe](
	                    [OkresO] [smallint] NOT NULL,
	                    [Rok] [smallint] NOT NULL,
	                    [Mies] [smallint] NOT NULL,
	                    [DowodNr] [varchar](15) NOT NULL,
	                    [DokLp] [smallint] NOT NULL,
	                    [DokLpPozDod] [smallint] NOT NULL,
	                    [SyKlasyfPoz] [varchar](10) NULL,
	                    [RdRejestru] [varchar](2) NULL,
	                    [Kwota] [decimal](12, 2) NOT NULL,
	                    [Oper] [varchar](10) NOT NULL,
	                    [DataCzas] [datetime] NOT NULL)

                    alter table FKDokPozDodatkowe
                        add constraint FKDokPozDodatkowe_PK primary key clustered(OkresO, Rok, Mies, DowodNr, DokLp, DokLpPozDod)

                    alter table FKDokPozDodatkowe
                        add constraint FKKlasyfikatoryPozDok_FKDokPozDodatkowe_FK1 foreign key 
                            (OkresO, RdRejestru, SyKlasyfPoz)
                        references FKKlasyfikatoryPozDok
                            (OkresO, RdRejestru, SyKlasyfPoz)
                            on update no action on delete no action
                end
            ";
            // The six-column primary key allows many extra positions (DokLpPozDod) per document
            // position. The foreign key to FKKlasyfikatoryPozDok on (OkresO, RdRejestru,
            // SyKlasyfPoz) requires that table to exist with those columns as a key; because
            // RdRejestru and SyKlasyfPoz may be NULL, SQL Server does not check the reference for
            // a row where either is NULL.
            try
            {
                // Single transaction for the guarded creation; an existing table makes the batch
                // do nothing.
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // Rolls back the creation, leaving the database without the table.
                baza.ZamknijTransakcje(false);
                // Prefix names the table; the exception text includes its stack trace.
                ostatniKomunikat = "FKDokPozDodatkowe: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here leaves the splash and single-mode closing steps unrun.
                return false;
            }

            // koniec: ostatnia aktualizacja dla tej wersji
            splash.Hide();
            // zerowanie flagi single mode dla modyfikowanej bazy
            if (!analBazy.DajSingleMode(false))
                return false;
            // Reached only when the table step and the single-mode reset succeeded.
            return true;
        }
    }
}

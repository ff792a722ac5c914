using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Infra.Standardy;
using Infra.Formy;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Infra.Narzedzia
{
    /// <summary>
    /// klasa tworzy różne tekstowe obiekty reprezentujące tabele, procedury, skrypty SQL
    /// </summary>
    public class AnalizaBazySql
    {
        /// <summary>
        /// Shared by every instance. When false, failures are only recorded in ostatniKomunikat and
        /// no message box or dialog opens, so the methods can run without anyone at the screen.
        /// Some paths, such as restore errors, still show a box regardless.
        /// </summary>
        public static bool pokazujKomunikaty = true;
        /// <summary>
        /// Text of the most recent error or notice. It is static, so a failure in any instance
        /// overwrites it. Successful calls do not reset it, so it can still hold an older message
        /// after a later success.
        /// </summary>
        public static string ostatniKomunikat = "";
        #region Deklaracje stałych 
        /// <summary>
        /// Width to which DajNazwyProcedur(bool) pads each routine name with spaces. Names from
        /// that list must be trimmed before they are compared, as UsunProcedure and UsunFunkcje do.
        /// </summary>
        public static int MAX_DL_NAZWY_PROC = 100;
        /// <summary>
        /// WERSJAL1 and WERSJAL2 together form the required database version. DajWersjeBazy
        /// compares it as WERSJAL1*1000+WERSJAL2 and passes all three constants to
        /// ZmianaStruktur.ZmianaStruktury when the stored version is lower.
        /// </summary>
        public static int WERSJAL1 = 6;                                                                  
        public static int WERSJAL2 = 6;                                                                  
        /// <summary>
        /// Takes no part in the version comparison; it is only handed on as the third argument of
        /// ZmianaStruktur.ZmianaStruktury.
        /// </summary>
        public static int WERSJAL3 = 220;                                                                                                                                                                                                                                                          
        #endregion
        #region Deklaracje zmiennych 
        /// <summary>
        /// Access object behind every query in this class. RestoreDataBase assigns new objects to
        /// it, one for master and then one for the original database, so it can change during the
        /// instance's lifetime.
        /// </summary>
        public Infra.Bazy.DostepBd baza;
        public string connection;
        #endregion
        /// <summary>
        /// Konstruktor klasy
        /// </summary>
        /// <param name="bza"></param>
        public AnalizaBazySql(Infra.Bazy.DostepBd bza)
        {
            baza = bza;
        }
        /// <summary>
        /// zwróca nazwę aktualnie zalogowanej bazy danych
        /// </summary>
        /// <returns></returns>
        public string DajNazweBazy()
        {
            
            // db_name() reports the database of the current connection, so the result follows
            // whatever catalog baza is connected to at the moment of the call.
            string q = @"select db_name()";
            return baza.PolDajStr(q);
        }
        /// <summary>
        /// zwraca nazwę fizyczną  bazy danych
        /// </summary>
        /// <returns></returns>
        public string DajNazweFizycznaBazy_mdf()
        {
            
            // In sys.database_files, type 0 marks data files and type 1 log files. RestoreDataBase
            // uses this physical path as the MOVE target for the data file.
            string q = @"select physical_name from sys.database_files where type = 0";
            return baza.PolDajStr(q);
        }
        /// <summary>
        /// zwraca fizyczną nazwę bazy danych łącznie z nazwą katalogu i plikU z rozszerzeniem LDF
        /// </summary>
        /// <returns></returns>
        public string DajNazweFizycznaBazy_log()
        {
            
            // Log counterpart of the data-file query. It gives the full path of the log file,
            // which RestoreDataBase uses as the MOVE target for the log.
            string q = @"select physical_name from sys.database_files where type = 1";
            return baza.PolDajStr(q);
        }
        /// <summary>
        /// zwraca logiczną nazwę bazy danych
        /// </summary>
        /// <returns></returns>
        public string DajNazweLogicznaBazy_mdf()
        {
            
            // Logical name of the data file in the current database, as opposed to its disk path.
            // RestoreDataBase takes the logical names from the backup itself, not from here.
            string q = @"select name from sys.database_files where type = 0";
            return baza.PolDajStr(q);
        }
        /// <summary>
        /// zwraca logiczną nazwę bazy danych dla pliku logu
        /// </summary>
        /// <returns></returns>
        public string DajNazweLogicznaBazy_log()
        {
            
            // Logical name of the log file (type 1) in the current database.
            string q = @"select name from sys.database_files where type = 1";
            return baza.PolDajStr(q);
        }

        /// <summary>
        /// wykonuje kopię zapasową bazy danych do pliku binarnego na dysk
        /// </summary>
        /// <param name="pNameDB">nazwa bazy danych</param>
        /// <param name="pBackupFileName">nazwa pliku backup na dysku</param>
        /// <param name="pWyswietlajOknoCzekania"> stuje wyświetlenie okna z informacją że prwce trwają</param>
        /// <returns></returns>
        public bool BackupDataBase(string pNameDB, string pBackupFileName, bool pWyswietlajOknoCzekania,bool bazaLokalna)
        {
            // The splash window is created on every call but shown only when requested. For that
            // reason each exit path hides it only under the same flag.
            SplashDialog split = new SplashDialog("Backup","Proszę czekać...");
            if (pWyswietlajOknoCzekania)
            {
                split.Show();
            }
            // jeżeli baza zdalna trzeba
            // 1. wykonać backup do pliku roboczego na serwerze
            // 2. utworzyć table z polem image
            // 3. przekopiować plik robocxy to tabeli z typem image
            // 4. odczytać tabelę i zapisać jej zawartość w pliku backup w katalogu lokalnym
            if (!bazaLokalna)
            {
                try
                {
                    // GetTempFileName produces a path on the client machine. The BACKUP and
                    // OPENROWSET statements below make the server write and read that same path,
                    // so the server must be able to reach it.
                    string pathTmp = System.IO.Path.GetTempFileName();

                    // The database name and file path are passed as parameters @0 and @1, each
                    // with its string length. WITH FORMAT makes the backup overwrite the target
                    // file instead of appending another backup set to it.
                    baza.PolBezW(@"backup database @0 to disk = @1 with format", 
                            pNameDB, DbType.AnsiString, pNameDB . Length,
                            pathTmp, DbType.AnsiString, pathTmp.Length);

                    // Dropping a leftover work table throws when none exists, and that error is
                    // swallowed. This lets the CREATE on the next line always start from a fresh
                    // table.
                    try {baza.PolBezW("drop table _tymczasowa");} catch { ;}
                    // The work table has a single image column meant to hold the whole backup file
                    // as one value.
                    baza.PolBezW("CREATE TABLE _Tymczasowa (Plik image)");

                    // OPENROWSET BULK with SINGLE_BLOB reads the file as one row with one column
                    // named BulkColumn. The path is embedded as a literal, so any single quote in
                    // it is doubled.
                    baza.PolBezW(@"INSERT INTO _Tymczasowa (Plik) SELECT BulkColumn FROM OPENROWSET(BULK 
                                  N'" + pathTmp.Replace("'", "''") + "', SINGLE_BLOB) Pimage");

                    // odczytanie tabeli na serwer i zapisanie jej w katalogu lokalnym
                    // utwórz połączenie z bazą
                    SqlConnection cn = new SqlConnection(baza.DajConnectionString());
                    // The bytes are read again from the server-side file with the same OPENROWSET,
                    // this time over a separate SqlConnection opened from baza's connection
                    // string. That connection allows the result to be streamed through a data
                    // reader.
                    SqlCommand cmd = new SqlCommand(
                           "SELECT BulkColumn FROM OPENROWSET(BULK N'" + pathTmp.Replace("'", "''") +
                           "', SINGLE_BLOB) image"
                           , cn);

                    FileStream fs;
                    BinaryWriter bw;
                    // rozmiar czytanego bloku danych
                    int bufferSize = 100;
                    // One buffer is reused for every GetBytes call, so the local file is written
                    // in pieces of 100 bytes.
                    byte[] outByte = new byte[bufferSize];
                    long retval;
                    long startIndex = 0;
                    cn.Open();
                    // With SequentialAccess, GetBytes reads the blob in order without loading it
                    // whole. This works only if each call's startIndex is not smaller than the
                    // previous one, which the loop below keeps.
                    SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess);
                    while (reader.Read())
                    {
                        // otwórz plik na lokalnym dysku
                        fs = new FileStream(pBackupFileName, FileMode.Create, FileAccess.Write);
                        bw = new BinaryWriter(fs);
                        // The offset is reset for each row. OPENROWSET with SINGLE_BLOB returns a
                        // single row, so the local file is created and written once.
                        startIndex = 0;
                        // odczytaj blok danych
                        retval = reader.GetBytes(0, startIndex, outByte, 0, bufferSize);
                        // odczyt i zapis całego pliku do lokalnego katalogu
                        while (retval == bufferSize)
                        {
                            // A full chunk is written whole. Example: a 250-byte backup yields
                            // reads of 100, 100 and 50 bytes, so this loop runs twice and the
                            // 50-byte tail is written after it.
                            bw.Write(outByte);
                            bw.Flush();
                            // The offset moves forward by one chunk so the next GetBytes continues
                            // exactly where the previous one stopped.
                            startIndex += bufferSize;
                            retval = reader.GetBytes(0, startIndex, outByte, 0, bufferSize);
                        }
                        // A short final read writes only retval bytes. When the file size is an
                        // exact multiple of 100, the last read returns 0 and nothing more is
                        // written here.
                        if (retval > 0)
                        {
                            bw.Write(outByte, 0, (int)retval);
                        }
                        //wyrzuć zawartość buforów na dysk
                        bw.Flush();
                        bw.Close();
                        fs.Close();
                    }
                    reader.Close();
                    cn.Close();
                }
                catch (Exception exb)
                {
                    // An error message appears only when the waiting window is enabled. Otherwise
                    // the caller just gets false, and ostatniKomunikat is not updated.
                    if (pWyswietlajOknoCzekania)
                    {
                        split.Hide();
                        MessageBox.Show("Błąd:" + exb.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }
            }
            // baza lokalna
            else
            {
                // For a local server the backup goes straight to pBackupFileName. That path is
                // opened by the SQL Server service itself, not by this process.
                string cmdSQL = @"backup database @0 to disk = @1 with format";
               
                try
                {
                    baza.PolBezW(cmdSQL, pNameDB, DbType.AnsiString, pNameDB.Length, pBackupFileName, DbType.AnsiString, pBackupFileName.Length);

                }
                catch (Exception exb)
                {
                    if (pWyswietlajOknoCzekania)
                    {
                        split.Hide();
                        MessageBox.Show("Błąd:" + exb.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }
            }
            // The confirmation is shown only when the waiting window is enabled, so silent callers
            // learn the outcome from the return value alone.
            if (pWyswietlajOknoCzekania)
            {
                split.Hide();
                MessageBox.Show("Wykonano kopię bazy danych do pliku:" + Environment.NewLine + pBackupFileName, "Zrobione", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            return true;
        }
        /// <summary>
        /// wczytuje do bazy backup i przywraca stan bazy z tego backupu.
        /// procedura zakłada że pRestoreFileName jest na tym samym serwerze co dostęp do
        /// bazy danych (backup lokalny)
        /// </summary>
        /// <param name="pNameDB">nazwa bazy danych</param>
        /// <param name="pBackupFileName">nazwa pliku binarnego</param>
        /// <param name="pWyswietlajOknoCzekania">stuje wyświetlenie okna z informacją </param>
        /// <returns></returns>
        public bool RestoreDataBase(string pNameDB, string pBackupFileName, bool pWyswietlajOknoCzekania)
        {
            // The original connection string is kept so the method can reconnect to the database
            // afterwards, on success and on failure alike.
            string connstring = baza.DajConnectionString();
            // RESTORE cannot run while connected to the target database, so the catalog is
            // switched to master by plain text replacement. Example: "Initial Catalog=Firma;..."
            // becomes "Initial Catalog=master;...". If the exact text "Initial Catalog=" followed
            // by pNameDB does not appear, cs stays identical to connstring.
            string cs = connstring.Replace("Initial Catalog=" + pNameDB, "Initial Catalog=master");
            SplashDialog split = new SplashDialog("Backup","Proszę czekać...");
            if (pWyswietlajOknoCzekania)
            {
                split.Show();
            }
            string pLogName;    // nazwa logiczna bazy danych
            string pPhisicalFileName_mdf;    // nazwa fizyczna pliku mdf z nazwą, rozszerzeniem i pełną ścieżką
            string pPhisicalFileName_ldf;    // nazwa fizyczna pliku ldf z nazwą, rozszerzeniem i pełną ścieżką
            string pLogName_ldf;    // nazwa logiczna bazy danych
            // RESTORE FILELISTONLY lists the files stored in the backup, one row per file,
            // including LogicalName and Type (D for data, L for log).
            string q = @"restore filelistonly from disk = @0";
            DataTable dts = new DataTable();
            dts = baza.PolDajDT_DA(q, pBackupFileName, DbType.AnsiString, pBackupFileName.Length);

            try
            {
                dts = baza.PolDajDT_DA(q, pBackupFileName, DbType.AnsiString, pBackupFileName.Length);
                // Logical names are taken by position from the first two rows: if row 0 is the
                // data file, row 1 is taken as the log, and the other way round. A backup with
                // fewer than two file rows throws here and ends in the catch.
                if (dts.Rows[0]["Type"].ToString() == "D")
                {  
                    pLogName = dts.Rows[0]["LogicalName"].ToString();
                    pLogName_ldf = dts.Rows[1]["LogicalName"].ToString();
                }
                else
                {  
                    pLogName = dts.Rows[1]["LogicalName"].ToString();
                    pLogName_ldf = dts.Rows[0]["LogicalName"].ToString();
                }
                // The MOVE targets are the file paths of the database currently connected. They
                // are read before the connection is closed, so the restore places its files over
                // the files the live database uses.
                pPhisicalFileName_mdf = DajNazweFizycznaBazy_mdf();
                pPhisicalFileName_ldf = DajNazweFizycznaBazy_log();
                // The connection to the target database is closed and all pooled connections
                // cleared, so no session of this process keeps the database in use while RESTORE
                // replaces it.
                baza.ZamknijPolaczenie();
                try
                {
                    // A failure while clearing the pools is ignored, and the restore is still
                    // attempted.
                    SqlConnection.ClearAllPools();
                }
                catch (System.Exception)
                {
                }
                // From here on, baza points at master. This replaces the field, so any other
                // method of this instance called meanwhile would query master.
                baza = Infra.Bazy.FabrykaDostepu.DajDostepBd(cs);
                baza.OtworzPolaczenie();
                // WITH REPLACE overwrites the existing database. Each MOVE maps a logical file
                // name from the backup (@2 for data, @4 for log) to a physical path (@3, @5).
                q = @"restore database @0 from disk=@1
                              with replace,
                                   move @2 to @3,
                                   move @4 to @5";
                baza.PolBezW(q, 
                               pNameDB, DbType.AnsiString, pNameDB.Length,  // nazwa bazy do tworzenia
                               pBackupFileName, DbType.AnsiString, pBackupFileName.Length ,  // nazwa pliku bazowego
                               pLogName, DbType.AnsiString, pLogName.Length,    // nazwa logiczna bazy danych
                               pPhisicalFileName_mdf, DbType.AnsiString, pPhisicalFileName_mdf.Length,  // nazwa fizyczna pliku mdf z nazwą, rozszerzeniem i pełną ścieżką
                               pLogName_ldf, DbType.AnsiString, pLogName_ldf.Length,    // nazwa logiczna 
                               pPhisicalFileName_ldf, DbType.AnsiString, pPhisicalFileName_ldf.Length    // nazwa fizyczna 
                              );
                // Reconnects to the original database with the saved string. The catch block does
                // the same, so baza returns to the original connection string on both paths.
                baza = Infra.Bazy.FabrykaDostepu.DajDostepBd(connstring);
                baza.OtworzPolaczenie();
            }
            catch (System.Exception ex)
            {
                baza = Infra.Bazy.FabrykaDostepu.DajDostepBd(connstring);
                baza.OtworzPolaczenie();
                if (pWyswietlajOknoCzekania)
                {
                    split.Hide();
                }
                // Unlike the backup method, a restore error is shown even when the waiting window
                // is off, and ostatniKomunikat is not updated.
                MessageBox.Show(ex.Message, "Błąd restore", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (pWyswietlajOknoCzekania)
            {
                split.Hide();
            }
            return true;
        }
        /// <summary>
        /// zwraca listę nazw tabel
        /// </summary>
        /// <returns></returns>
        public ArrayList DajNazwyTabel()
        {
            ArrayList nazwy = new ArrayList();
            // INFORMATION_SCHEMA.TABLES also lists views, so the result contains views too.
            // database_firewall_rules is excluded in SQL, and dtproperties is excluded in code in
            // any letter case.
            string q = "select TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_NAME <> 'database_firewall_rules' order by TABLE_NAME";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                if (row[0].ToString().ToLower() != "dtproperties")
                    nazwy.Add(row.ItemArray[0].ToString());
            }
            return nazwy;
        }
        /// <summary>
        /// zwraca listę nazw tabel w postaci generic List
        /// </summary>
        /// <returns></returns>
        public List<string> DajNazwyTabelGeneric()
        {
            List<string> nazwy = new List<string>();
            // Same listing as DajNazwyTabel, but without the database_firewall_rules filter, so
            // that name can appear in this list.
            string q = "select TABLE_NAME from INFORMATION_SCHEMA.TABLES order by TABLE_NAME";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                if (row[0].ToString().ToLower() != "dtproperties")
                    nazwy.Add(row.ItemArray[0].ToString());
            }
            return nazwy;
        }
        /// <summary>
        /// zwraca listę nazw tabel ktore maja sufix (tabela) '_LOG'
        /// </summary>
        /// <returns></returns>
        public ArrayList DajNazwyTabelKtoreMajaLOG()
        {
            ArrayList nazwy = new ArrayList();
            // Only base tables count. A name qualifies when "_LOG" occurs after its first
            // character (case-sensitive), and the part before the last "_LOG" is returned; for
            // example, Klienci_LOG gives Klienci.
            string q = "select TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_TYPE = 'BASE TABLE' order by TABLE_NAME";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                if (row[0].ToString().ToLower() != "dtproperties" && row[0].ToString().IndexOf("_LOG") > 0)
                    {
                        string rn = row.ItemArray[0].ToString();
                        nazwy.Add(rn.Substring( 0,rn.LastIndexOf("_LOG")));
                    }
            }
            return nazwy;
        }
        /// <summary>
        /// sprawdza czy w bazie istnieje tabela o podanej nazwie
        /// </summary>
        /// <param name="pTabela"></param>
        /// <returns></returns>
        public bool CzyJestTabela(string pTabela)
        {
            // Only base tables count, so a view with the requested name gives false. Any non-empty
            // value returned by PolDajStr is treated as the table being found.
            string q = "select TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_TYPE = 'BASE TABLE' and TABLE_NAME='" + pTabela.Replace("'", "''") + "' ";
            q = baza.PolDajStr(q);
            return q.Length > 0;
        }
      
        /// <summary>
        /// zwraca definicje pola jako List-a pol
        /// </summary>
        /// <param name="tabela"></param>
        /// <returns></returns>
        public List<DefPolTabeli> DajDefPolTabeliGeneric(string tabela)
        {
            // Converts the untyped list to a List by casting each element. DajDefPolTabeli adds
            // only DefPolTabeli entries, so every cast matches.
            return DajDefPolTabeli(tabela).Cast<DefPolTabeli>().ToList();
        }
        /// <summary>
        /// Zwraca definicję pola tabeli dla podanej nazwy tabali
        /// </summary>
        /// <param name="tabela"></param>
        /// <returns></returns>
        public ArrayList DajDefPolTabeli(string tabela)
        {
            DefPolTabeli dpt = new DefPolTabeli();
            ArrayList defTab = new ArrayList();
            // Columns come in ORDINAL_POSITION order. The IsIdentity column property gives 1 for
            // an identity column and 0 otherwise.
            string q = @"SELECT ORDINAL_POSITION, COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH,
                        NUMERIC_PRECISION,  NUMERIC_SCALE, COLUMN_DEFAULT, IS_NULLABLE, 
                        columnproperty(object_id(TABLE_NAME), COLUMN_NAME,'IsIdentity') IS_IDENTITY 
                        FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '" + tabela.Replace("'", "''") + "' order by ORDINAL_POSITION";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                dpt.pozycja = int.Parse(row[0].ToString());
                dpt.nazwa = row[1].ToString();
                dpt.typ = row[2].ToString();
                // Metadata that does not apply, such as length for int or precision for varchar,
                // arrives as NULL. ToString turns it into an empty string, which is stored as 0.
                // For varchar(max), CHARACTER_MAXIMUM_LENGTH is -1, and that -1 is kept.
                if (row[3].ToString().Length == 0)
                    dpt.rozmiar = 0;
                else
                    dpt.rozmiar = int.Parse(row[3].ToString());
                if (row[4].ToString().Length == 0)
                    dpt.precyzja = 0;
                else
                    dpt.precyzja = int.Parse(row[4].ToString());
                if (row[5].ToString().Length == 0)
                    dpt.skala = 0;
                else
                    dpt.skala = int.Parse(row[5].ToString());
                dpt.wartoscDomyslna = row[6].ToString();
                // IS_NULLABLE holds YES or NO, and any value other than YES (in any case) counts
                // as not nullable.
                dpt.nullable = (row[7].ToString().ToUpper().Equals("YES"));
                try
                {
                    // The unboxing cast succeeds only for an int value. A NULL, which arrives as
                    // DBNull, or any other type throws and is stored as 0.
                    dpt.isIdentity = (int)row[8];
                }
                catch
                {
                    dpt.isIdentity = 0;
                }
                defTab.Add(dpt);
            }
            return defTab;
        }
        /// <summary>
        /// zwraca typed List definicji pol tabeli
        /// </summary>
        /// <param name="tabela"></param>
        /// <returns></returns>
        public List<DefPolTabeli> DajDefPolTabeliTyped(string tabela)
        {
            // Copies the untyped list into a typed List in the same order. The foreach cast would
            // throw on any element that is not a DefPolTabeli.
            ArrayList atr = DajDefPolTabeli(tabela);
            List<DefPolTabeli> ltr = new List<DefPolTabeli>();
            foreach (DefPolTabeli dpt in atr)
            {
                ltr.Add(dpt);
            }
            return ltr;
        }
        /// <summary>
        /// Zwraca definicję pola tabeli dla pól wchodzących w skład PK podanej tabeli
        /// </summary>
        /// <param name="tabela"></param>
        /// <returns></returns>
        public List<DefPolTabeli> DajDefPolPKTabeliTyped(string tabela)
        {
            // Same conversion as DajDefPolTabeliTyped, applied to the primary-key columns only.
            ArrayList atr = DajDefPolPKTabeli(tabela);
            List<DefPolTabeli> ltr = new List<DefPolTabeli>();
            foreach (DefPolTabeli dpt in atr)
            {
                ltr.Add(dpt);
            }
            return ltr;
        }
        /// <summary>
        /// Zwraca definicję pola tabeli dla pól wchodzących w skład PK podanej tabeli
        /// </summary>
        /// <param name="tabela"></param>
        /// <returns></returns>
        public ArrayList DajDefPolPKTabeli(string tabela)
        {
            // Primary-key column names are fetched first so each column row can be tested against
            // them. DajPKTabeli adds only strings, so ToArray(typeof(string)) succeeds.
            List<string> pkl = new List<string>((string[])DajPKTabeli(tabela).ToArray(typeof(string)));
            DefPolTabeli dpt = new DefPolTabeli();
            ArrayList defTab = new ArrayList();
            string q = @"SELECT ORDINAL_POSITION, COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH,
                        NUMERIC_PRECISION,  NUMERIC_SCALE, COLUMN_DEFAULT, IS_NULLABLE, 
                        columnproperty(object_id(TABLE_NAME), COLUMN_NAME,'IsIdentity') IS_IDENTITY 
                        FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '" + tabela.Replace("'", "''") + "' order by ORDINAL_POSITION";
            // Results keep table column order (ORDINAL_POSITION), not key order. For a key
            // declared as (B, A) on a table with columns A then B, the entries come back as A, B.
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                
                // Exact, case-sensitive comparison; both sides come from the catalog, so the names
                // are spelled alike.
                if(pkl.Any(p=> p == row[1].ToString()))
                {
                    dpt.pozycja = int.Parse(row[0].ToString());
                    dpt.nazwa = row[1].ToString();
                    dpt.typ = row[2].ToString();
                    if (row[3].ToString().Length == 0)
                        dpt.rozmiar = 0;
                    else
                        dpt.rozmiar = int.Parse(row[3].ToString());
                    if (row[4].ToString().Length == 0)
                        dpt.precyzja = 0;
                    else
                        dpt.precyzja = int.Parse(row[4].ToString());
                    if (row[5].ToString().Length == 0)
                        dpt.skala = 0;
                    else
                        dpt.skala = int.Parse(row[5].ToString());
                    dpt.wartoscDomyslna = row[6].ToString();
                    dpt.nullable = (row[7].ToString().ToUpper().Equals("YES"));
                    try
                    {
                        dpt.isIdentity = (int)row[8];
                    }
                    catch
                    {
                        dpt.isIdentity = 0;
                    }
                    defTab.Add(dpt);
                }
            }
            return defTab;
        }
        /// <summary>
        /// Builds a map from each table name to its column definitions with one query for the whole
        /// database. It relies on the rows being sorted by TABLE_NAME so that each table's columns
        /// arrive together.
        /// </summary>
        public Dictionary<string, ArrayList> DajDefPolTabel()
        {
            Dictionary<string,ArrayList> tabele = new Dictionary<string,ArrayList>();
            DefPolTabeli dpt = new DefPolTabeli();
            ArrayList atr = null;
            string q = @"SELECT ORDINAL_POSITION, COLUMN_NAME, DATA_TYPE, CHARACTER_MAXIMUM_LENGTH,
                        NUMERIC_PRECISION,  NUMERIC_SCALE, COLUMN_DEFAULT, IS_NULLABLE, 
                        columnproperty(object_id(TABLE_NAME), COLUMN_NAME,'IsIdentity') IS_IDENTITY, 
                        TABLE_NAME FROM INFORMATION_SCHEMA.COLUMNS where TABLE_NAME<>'database_firewall_rules' order by TABLE_NAME, ORDINAL_POSITION";
            // Null until the first row. Each change of TABLE_NAME stores the list gathered so far
            // and starts a new one. Example: rows for A, A, B store A with two columns when B
            // begins, and B is stored after the loop.
            string tabelaAktualna = null;
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                string tabelaData = row[9].ToString();
                if (tabelaAktualna==null || tabelaData != tabelaAktualna)
                {
                    if(tabelaAktualna!=null)
                        tabele.Add(tabelaAktualna, atr);
                    atr = new ArrayList();
                    tabelaAktualna = tabelaData;
                }
                dpt.pozycja = int.Parse(row[0].ToString());
                dpt.nazwa = row[1].ToString();
                dpt.typ = row[2].ToString();
                if (row[3].ToString().Length == 0)
                    dpt.rozmiar = 0;
                else
                    dpt.rozmiar = int.Parse(row[3].ToString());
                if (row[4].ToString().Length == 0)
                    dpt.precyzja = 0;
                else
                    dpt.precyzja = int.Parse(row[4].ToString());
                if (row[5].ToString().Length == 0)
                    dpt.skala = 0;
                else
                    dpt.skala = int.Parse(row[5].ToString());
                dpt.wartoscDomyslna = row[6].ToString();
                dpt.nullable = (row[7].ToString().ToUpper().Equals("YES"));
                try
                {
                    dpt.isIdentity = (int)row[8];
                }
                catch
                {
                    dpt.isIdentity = 0;
                }
                atr.Add(dpt);
            }
            // The last table is stored here because no following row triggers its store. With no
            // rows at all, the map stays empty.
            if (tabelaAktualna != null)
                tabele.Add(tabelaAktualna, atr);
            return tabele;
        }
        /// <summary>
        /// Zwraca definicję PK tabeli
        /// </summary>
        /// <param name="tabela">nazwa tabeli</param>
        /// <returns></returns>
        public ArrayList DajPKTabeli(string tabela)
        {
            ArrayList pk = new ArrayList();
            // Returns the columns of the constraint of type PRIMARY KEY in key order
            // (ORDINAL_POSITION within the constraint). A table without a primary key gives an
            // empty list.
            String q = "SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE WHERE TABLE_NAME = '" + tabela.Replace("'", "''") + "' and CONSTRAINT_NAME IN (select CONSTRAINT_NAME from INFORMATION_SCHEMA.TABLE_CONSTRAINTS where TABLE_NAME='" + tabela.Replace("'", "''") + "'  and CONSTRAINT_TYPE='PRIMARY KEY' ) order by ORDINAL_POSITION";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                pk.Add(row[0].ToString());
            }
            return pk;
        }
        /// <summary>
        /// zwraca pola klucza podanego indeksu
        /// </summary>
        /// <param name="tabela"></param>
        /// <param name="pConnstraint_Name"></param>
        /// <returns></returns>
        public ArrayList DajKolumnyIndeksu(string tabela, string pConnstraint_Name)
        {
            ArrayList pk = new ArrayList();
            // Returns the columns of the named constraint in key order. KEY_COLUMN_USAGE holds
            // only key constraints (primary, unique, foreign), so the name of a plain index gives
            // an empty list.
            String q = "SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE WHERE TABLE_NAME = '" + tabela.Replace("'", "''") + "' and CONSTRAINT_NAME ='" + pConnstraint_Name.Replace("'", "''") + "' order by ORDINAL_POSITION";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                pk.Add(row[0].ToString());
            }
            return pk;
        }
        /// <summary>
        /// Zwraca nazwę PK tabeli
        /// </summary>
        /// <param name="tabela">nazwa tabeli</param>
        /// <returns></returns>
        public string DajNazwePKTabeli(string tabela)
        {
            string pk;
            // Only the first PRIMARY KEY row is used. The empty string set below is the result
            // when the table has no primary key.
            string q = "select CONSTRAINT_NAME from INFORMATION_SCHEMA.TABLE_CONSTRAINTS where TABLE_NAME='" + tabela.Replace("'", "''") + "'  and CONSTRAINT_TYPE='PRIMARY KEY'";
            DataTable dt = baza.PolDajDT_DA(q);
            pk = "";
            foreach (DataRow row in dt.Rows)
            {
                pk = row[0].ToString();
                break;
            }
            return pk;
        }
        /// <summary>
        /// Zwraca definicję FK tabeli
        /// </summary>
        /// <param name="tabela"></param>
        /// <returns></returns>
        public List<KluczeObce> DajFKTabeliGeneric(string tabela)
        {
            return DajFKTabeli(tabela).Cast<KluczeObce>().ToList();
        }
        /// <summary>
        /// Zwraca definicję FK tabeli
        /// </summary>
        /// <param name="tabela"></param>
        /// <returns></returns>
        public ArrayList DajFKTabeli(string tabela)
        {
            ArrayList nazwyFK = new ArrayList();
            ArrayList fkdef = new ArrayList();
            string q;
            // First pass: collect the names of every foreign key declared on this table.
            q = "select CONSTRAINT_NAME from INFORMATION_SCHEMA.TABLE_CONSTRAINTS where TABLE_NAME='" + tabela.Replace("'", "''") + "'  and CONSTRAINT_TYPE='FOREIGN KEY'";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                nazwyFK.Add(row[0].ToString());
            }
            ArrayList tmp = new ArrayList();
            // Each column of each key becomes one entry. Until the second pass resolves it, tabela
            // holds the key name, which is how that pass finds the entries belonging to each key.
            KluczeObce kctmp = new KluczeObce();
            foreach (string nfk in nazwyFK)
            {
                q = "SELECT COLUMN_NAME FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE WHERE TABLE_NAME = '" + tabela.Replace("'", "''") + "' and CONSTRAINT_NAME ='" + nfk.Replace("'", "''") + "' order by ORDINAL_POSITION";
                foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
                {
                    kctmp.pole = row[0].ToString();
                    kctmp.tabela = nfk;
                    kctmp.nazwaKlucza = nfk;
                    tmp.Add(kctmp);
                }
            }
            // dla wszystkich kluczy obcych uzupełnij wg. INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS
            foreach (string nfk in nazwyFK)
            {
                    // REFERENTIAL_CONSTRAINTS gives the unique or primary constraint the key
                    // points at, plus its update and delete rules. CONSTRAINT_TABLE_USAGE then
                    // turns that constraint name into the referenced table.
                    q = "SELECT UNIQUE_CONSTRAINT_NAME, UPDATE_RULE, DELETE_RULE FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS WHERE CONSTRAINT_NAME = '" + nfk.Replace("'", "''") + "' ";
                string strNazwa = "";
                string strUpdRule = "";
                string strDelRule = "";
                    DataTable dt = baza.PolDajDT_DA(q);
                bool znaleziono = false;
                        foreach (DataRow row in dt.Rows)
                        {
                            strNazwa = row[0].ToString();
                            strUpdRule = row[1].ToString();
                            strDelRule = row[2].ToString();
                            znaleziono = true;
                            break;
                        }
                        if (znaleziono)
                        {
                            q = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.CONSTRAINT_TABLE_USAGE WHERE CONSTRAINT_NAME = '" + strNazwa.Replace("'", "''") + "' ";
                            strNazwa = "";
                            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
                            {
                                strNazwa = row[0].ToString();
                                break;                                
                            }
                }
                // When the referenced table is found, entries of this key get tabela replaced by
                // that table name. If it is not found, those entries keep the key name in tabela.
                if (strNazwa.Length > 0)
                {
                    for (int i = 0; i < tmp.Count; i++)
                    {
                        kctmp = (KluczeObce)tmp[i];
                        kctmp.updateRule = strUpdRule;
                        kctmp.deleteRule = strDelRule;
                        if (kctmp.tabela == nfk)
                        {
                            kctmp.tabela = strNazwa;
                            tmp[i] = kctmp;
                        }
                    }
                }
            }
            fkdef = tmp;
            return fkdef;
        }
        /// <summary>
        /// Zwraca definicje FK wskazujących na tabelę 'tabela'
        /// </summary>
        /// <param name="tabela">tablela która jest wskazywana w FK innych tabel</param>
        /// <returns></returns>
        public ArrayList DajFKDoTabeli(string tabela,bool usunDoSamejSiebie=true)
        {
            // usunDoSamejSiebie defaults to true. In that case, incoming keys that also appear
            // among this table's own foreign keys, such as a self-reference, are removed from the
            // result.
            ArrayList nazwyFK = new ArrayList();
            ArrayList fkdef = new ArrayList();
            string pkname = "";
            string q;
            DataTable dtt;
            ArrayList uniqueconstr = new ArrayList();
            ArrayList usunfk = new ArrayList();
            KluczeObce xkc;
          
            // Incoming keys are found through the table's primary key name. A table without a
            // primary key returns an empty list immediately.
            q = "select CONSTRAINT_NAME from INFORMATION_SCHEMA.TABLE_CONSTRAINTS where TABLE_NAME='" + tabela.Replace("'", "''") + "' " +
                "and CONSTRAINT_TYPE='PRIMARY KEY'";
            DataTable dtd = baza.PolDajDT_DA(q);
            bool pustydataset = false;
            KluczeObce tmp = new KluczeObce();
            foreach (DataRow row in dtd.Rows)
            {
                pkname = row[0].ToString();
                pustydataset = true;
                break;
            }
            if (!pustydataset)
            {
                return fkdef;
            }
            // Foreign keys whose UNIQUE_CONSTRAINT_NAME equals that primary key name are the ones
            // pointing at this table. Keys that reference a separate unique constraint are not
            // found this way.
            q = "select CONSTRAINT_NAME from INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS where UNIQUE_CONSTRAINT_NAME='" + pkname.Replace("'", "''") + "'";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                nazwyFK.Add(row[0].ToString());
            }
            // dla wszystkich kluczy obcych uzupełnij wg. INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS
            foreach (string nfk in nazwyFK)
            {
                // Each referencing column becomes one entry. The update and delete rules are read
                // for every column, and Rows[0] requires the key to be listed in
                // REFERENTIAL_CONSTRAINTS.
                q = "SELECT COLUMN_NAME, TABLE_NAME FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE WHERE CONSTRAINT_NAME ='" + nfk.Replace("'", "''") + "' order by ORDINAL_POSITION";
                foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
                {
                    q = "SELECT UNIQUE_CONSTRAINT_NAME, UPDATE_RULE, DELETE_RULE FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS WHERE CONSTRAINT_NAME = '" + nfk.Replace("'", "''") + "' ";
                    dtt = baza.PolDajDT_DA(q);
                    tmp.updateRule = dtt.Rows[0][1].ToString();
                    tmp.deleteRule = dtt.Rows[0][2].ToString();
                    tmp.pole = row[0].ToString();
                    // Here tabela is the referencing (child) table, unlike DajFKTabeli, where it
                    // holds the referenced table.
                    tmp.tabela = row[1].ToString();
                    tmp.nazwaKlucza = nfk;
                    fkdef.Add(tmp);
                }
            }
            // This table's own outgoing keys are loaded so self-references can be filtered. An
            // incoming entry is skipped when KluczeObce.Equals reports it equal to one of them.
            usunfk = DajFKTabeli(tabela);
            uniqueconstr.Clear();
            foreach (KluczeObce kc in fkdef)
            {
                xkc = (KluczeObce)kc;
                if (!usunfk.Contains(xkc) || !usunDoSamejSiebie)	//kontrola tabela do samej siebie
                    uniqueconstr.Add(xkc);
            }
            // The filtered entries are copied back into fkdef, so the list object created at the
            // start is the one returned.
            fkdef.Clear();
            foreach (KluczeObce kc in uniqueconstr)
            {
                xkc = (KluczeObce)kc;
                fkdef.Add(xkc);
            }
            return fkdef;

        }
        /// <summary>
        /// sprawdza czy tabela ma choć jeden indeks
        /// </summary>
        /// <param name="tabela"></param>
        /// <returns></returns>
        public bool CzyTabelaMaIndeks(string tabela)
        {
            // Index names are matched by naming convention in sysindexes, not by owning table,
            // compared in upper case. LIKE treats _ as any single character, so for Klient the
            // pattern KLIENT_% matches any name that starts with KLIENT and has at least one more
            // character.
            string q= "select name from sysindexes where upper(name) like '" + tabela.ToUpper().Replace("'", "''") + "_%'";                 
            DataTable dt = baza.PolDajDT_DA(q);
            if (dt == null || dt.Rows.Count == 0)
                return false;
            return true;
        }
        /// <summary>
        /// sprawdza czy tabela ma wskazany index
        /// </summary>
        /// <param name="tabela"></param>
        /// <param name="nazwaIndeksu"></param>
        /// <returns></returns>
        public bool CzyTabelaMaIndeks(string tabela,string nazwaIndeksu)
        {
            // Uses the same name pattern, then requires an exact case-insensitive match on
            // nazwaIndeksu.
            string q = "select name from sysindexes where upper(name) like '" + tabela.ToUpper().Replace("'", "''") + "_%'";                 
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                if (nazwaIndeksu.ToUpper() == row[0].ToString().ToUpper())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Zwraca listę nazw indeksów tabeli
        /// </summary>
        /// <param name="pTabela"></param>
        /// <returns></returns>
        public ArrayList DajNazwyIndeksowTabeli(string pTabela)
        {
            // Collects names starting with TABLE_ or ending with _TABLE. Because LIKE treats _ as
            // a wildcard, the names are then rechecked in C# to require TABLE_ or _TABLE literally
            // somewhere in the name.
            string q = "select name from sysindexes where upper(name) like '" + pTabela.ToUpper().Replace("'", "''") + "_%'" + " or upper(name) like '%_" + pTabela.ToUpper().Replace("'", "''") + "'";                 
            DataTable dt = baza.PolDajDT_DA(q);
            ArrayList nazwy = new ArrayList();
            foreach (DataRow row in dt.Rows)
            {
                if (row[0].ToString().ToUpper().LastIndexOf(pTabela.ToUpper() + "_") >= 0 || row[0].ToString().ToUpper().LastIndexOf("_" + pTabela.ToUpper()) >= 0)
                {
                    nazwy.Add(row[0].ToString());
                }
            }
            // usunąć ewentualny PK z listy
            string PK = "";
            foreach (string s in nazwy)
            {
                // Any name containing _PK or PK_ (case-sensitive) is taken as the primary key. If
                // several match, the last one in the list wins and only that one is moved.
                if (s.LastIndexOf("_PK") >= 0 || s.LastIndexOf("PK_") >= 0)
                    PK = s;
            }
            if (PK.Length>0)
            {
                nazwy.Remove(PK);
            }
            // dodać PK na początek tablicy
            ArrayList result = new ArrayList();
            // Element 0 always holds the primary key name, or an empty string when none matched,
            // so callers must expect an empty first entry.
            result.Add(PK);
            foreach(string s in nazwy)
            {
                result.Add(s);
            }
            return result;
        }
        
        /// <summary>
        /// Lists the key columns of one index as text lines: each column name is padded to a common
        /// width and followed by ASC or DESC, in key_ordinal order.
        /// </summary>
        public ArrayList DajNazwyCzlonowIndeksuTabeli(string pTabela, string pNazwaIndeksu)
        {
            string q = @"select AC.name, IC.is_descending_key from sys.indexes I 
            INNER JOIN sys.index_columns IC ON I.object_id = IC.object_id AND I.index_id = IC.index_id 
            INNER JOIN sys.all_columns AC ON IC.object_id = AC.object_id AND IC.column_id = AC.column_id 
            JOIN sys.objects o ON i.object_id = o.object_id
            where I.name = '" + pNazwaIndeksu.Replace("'", "''") + @"'
                and object_name(o.object_id)='"+ pTabela.Replace("'", "''")+@"' ORDER BY I.index_id, IC.key_ordinal ";
            DataTable dt = baza.PolDajDT_DA(q);
            ArrayList catr = new ArrayList();
            // The first pass finds the longest name and then adds 2 for the gap. Example: with Id
            // and Nazwa, w becomes 7, so one line reads "Id" plus five spaces followed by "  ASC".
            int w = -1;
            foreach (DataRow row in dt.Rows)
            {
                if (row[0].ToString().Length > w)
                    w = row[0].ToString().Length;
            }
            w += 2;
            foreach (DataRow row in dt.Rows)
            {
                // is_descending_key arrives as a bit whose text form is True or False and is
                // parsed back to bool. Identical lines are added only once.
                string tmps = row[0].ToString().PadRight(w) + (bool.Parse(row[1].ToString()) ? "  DESC" : "  ASC");
                if (!catr.Contains(tmps))
                    catr.Add(tmps);
            }
            return catr;
        }
        /// <summary>
        /// zwraca listę nazw unikalnych indeksów
        /// </summary>
        /// <param name="pTabela"></param>
        /// <returns></returns>
        public ArrayList DajNazwyUnikalnychIndeksow(string pTabela)
        {
            // is_unique is also set on the indexes behind primary keys and unique constraints, so
            // the primary key index appears in this list. Only user tables (type U) are searched.
            string q = @"
                SELECT IndexName = i.Name, SchemaName = schema_name(schema_id), TableName = object_name(o.object_id) 
                    FROM   sys.indexes i 
                        JOIN sys.objects o ON i.object_id = o.object_id 
                    WHERE  object_name(o.object_id) = '" + pTabela.Replace("'", "''") +@"' AND is_unique = 1 AND o.object_id IN (SELECT object_id 
                                                         FROM   sys.objects 
                                                         WHERE  TYPE = 'U') 
                    ORDER  BY SchemaName, IndexName;  ";
            DataTable dt = baza.PolDajDT_DA(q);
            ArrayList catr = new ArrayList();
            foreach (DataRow row in dt.Rows)
            {
                catr.Add(row[0].ToString());
            }
            return catr;
        }
        
        /// <summary>
        /// kasuje FK prowadzące z tabeli pChild do tabeli pParent
        /// </summary>
        /// <param name="pParent"></param>
        /// <param name="pChild"></param>
        public ArrayList UsunFKMiedzyTabelami(string pParent, string pChild)
        {
            ArrayList wyejscieFK = new ArrayList();
            // DajFKTabeli puts the referenced table in tabela, so a case-insensitive comparison
            // with pParent picks the child's keys that point at the parent.
            ArrayList wykazFKDoSkasowania = DajFKTabeli(pChild);
            wyejscieFK.Clear();
            foreach (KluczeObce kc in wykazFKDoSkasowania)
            {
                if (kc.tabela.ToUpper() == pParent.ToUpper()) wyejscieFK.Add(kc);
            }

            // null signals that dropping failed. On success the dropped key entries are returned,
            // and they can be given back to DodajFK to recreate them.
            if (!UsunFK(pChild, wyejscieFK))
                return null;

            return wyejscieFK;

        }
        /// <summary>
        /// zwraca listę nazw procedur składowanych
        /// </summary>
        /// dajWbudowaneSQL w wypadku false nie zwraca wbudowanych procedur typu dt_
        /// <returns></returns>
        public ArrayList DajNazwyProcedur(bool dajWbudowaneSQL)
        {
            ArrayList nazwy = new ArrayList();
            // ROUTINES lists functions as well as procedures, which is why UsunFunkcje searches
            // this same list.
            string q = "select ROUTINE_NAME, ROUTINE_TYPE from INFORMATION_SCHEMA.ROUTINES order by ROUTINE_NAME";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                // Padding to MAX_DL_NAZWY_PROC keeps Substring(0, 3) valid for names shorter than
                // three characters. The returned names keep that padding.
                string nazwaPrc = row.ItemArray[0].ToString().PadRight(MAX_DL_NAZWY_PROC, ' ');
                // The dt_ test ignores case. With dajWbudowaneSQL true, every routine is returned.
                if (dajWbudowaneSQL || nazwaPrc.Substring(0, 3).ToLower()!="dt_") 
                    nazwy.Add(nazwaPrc);
            }
            return nazwy;
        }
        /// <summary>
        /// zwraca liste nazw widoków
        /// </summary>
        /// <returns></returns>
        public ArrayList DajNazwyWidokow()
        {
            ArrayList nazwy = new ArrayList();
            string q = "select TABLE_NAME from INFORMATION_SCHEMA.VIEWS order by TABLE_NAME";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                string nazwaPrc = row.ItemArray[0].ToString();
                nazwy.Add(nazwaPrc);
            }
            return nazwy;
        }
        /// <summary>
        /// zwraca liste nazw triggerow powiązanych z tablica
        /// </summary>
        /// <returns></returns>
        public ArrayList DajNazwyTriggerowTablicy(string tabela)
        {
            ArrayList nazwy = new ArrayList();
            // sp_helptrigger takes the table name, quoted in square brackets with any ] inside
            // doubled. The first column of each result row is the trigger name.
            string q = "exec sp_helptrigger [" + tabela.Replace("]", "]]") + "]";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                nazwy.Add(row.ItemArray[0].ToString());
            }
            return nazwy;
        }

        /// <summary>
        /// zwraca liste nazw procedur składowanych utworzonych po określonej dacie
        /// </summary>
        /// <returns></returns>
        public ArrayList DajNazwyProcedur(DateTime poDacie)
        {
            ArrayList nazwy = new ArrayList();
            string q = "select ROUTINE_NAME, ROUTINE_TYPE, CREATED from INFORMATION_SCHEMA.ROUTINES order by ROUTINE_NAME";
            foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
            {
                // Padding is used only to keep Substring valid for short names; this overload
                // returns the names unpadded. CREATED is parsed from its text form, and a routine
                // created exactly at poDacie is included.
                if (row.ItemArray[0].ToString().PadRight(MAX_DL_NAZWY_PROC, ' ').Substring(0, 3).ToLower() != "dt_" && DateTime.Parse(row.ItemArray[2].ToString()) >= poDacie)
                    nazwy.Add(row.ItemArray[0].ToString());
            }
            return nazwy;
        }
        /// <summary>
        /// zwraca definicję procedury
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public string DajDefProcedury(string s)
        {
            // object_definition returns the module's CREATE text. The rebuild methods save trigger
            // texts this way and run them again afterwards. Trim removes padding such as that
            // added by DajNazwyProcedur.
            string q = "select object_definition(object_id('" + s.Trim().Replace("'", "''") + "'))";
            return baza.PolDajStr(q);
        }
        /// <summary>
        /// Odczytuje element tabeli
        /// </summary>
        /// <param name="tabela">nazwa tabeli</param>
        /// <param name="kolumna">nazwa kolumny</param>
        /// <returns></returns>
        public bool CzyTabelaMaKolumne(string tabela, string kolumna)
        {
            // Loads the full column list and compares names case-insensitively. A table that does
            // not exist yields an empty list and therefore false.
            string skolumna = kolumna.ToUpper();
            foreach (DefPolTabeli dpt in DajDefPolTabeli(tabela))
            {
                if (skolumna == dpt.nazwa.ToUpper())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Odczytuje dane o kolumnie tabeli
        /// </summary>
        /// <param name="tabela">nazwa tabeli</param>
        /// <param name="kolumna">nazwa kolumny</param>
        /// <returns></returns>
        public DefPolTabeli DajDefKolumnyTabeli(string tabela, string kolumna)
        {
            // When no column matches, a new DefPolTabeli is returned instead of null, so callers
            // cannot detect a miss by testing for null.
            string skolumna = kolumna.ToUpper();
            foreach (DefPolTabeli dpt in DajDefPolTabeli(tabela))
            {
                if (skolumna == dpt.nazwa.ToUpper())
                {
                    return dpt;
                }
            }
            DefPolTabeli d;
            d = new DefPolTabeli();
            return d;
        }
        /// <summary>
        /// Odczytuje wersję aktualnie zainstalowanej bazy
        /// </summary>
        public void DajWersjeBazy(ref int liczba1, ref int liczba2,out DateTime dataModyf)
        {
            // dataModyf is an out parameter, so it gets a value before anything below can throw.
            dataModyf = DateTime.Today;
            try
            {
                DajWersjeDb(ref liczba1,ref liczba2,ref dataModyf);
                // Versions are compared as first*1000+second. A stored 5.12 gives 5012 and the
                // required 6.6 gives 6006, so the structure upgrade runs. The encoding holds only
                // while second numbers stay below 1000.
                if (liczba1 * 1000 + liczba2 < AnalizaBazySql.WERSJAL1 * 1000 + AnalizaBazySql.WERSJAL2)
                {
                    // The connection is closed before baza is handed to ZmianaStruktury. The
                    // version is read again afterwards, so the caller receives the numbers after
                    // the upgrade.
                    baza.ZamknijPolaczenie();
                    ZmianaStruktur.ZmianaStruktury(AnalizaBazySql.WERSJAL1, AnalizaBazySql.WERSJAL2, AnalizaBazySql.WERSJAL3,baza);
                    DajWersjeDb(ref liczba1, ref liczba2,ref dataModyf);
                }
            }
            catch (Exception ex)
            {
                // The short message is stored in ostatniKomunikat, and the full exception text is
                // shown when messages are enabled. liczba1 and liczba2 keep their last assigned
                // values.
                ostatniKomunikat = ex.Message;
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ex.ToString(), "Wystąpił błąd");
                }
            }
        }
        /// <summary>
        /// Odczytuje wersję aktualnie zainstalowanej bazy
        /// </summary>
        public void DajWersjeDb(ref int liczba1,ref int liczba2,ref System.DateTime dataModyf)
        {
            string q = "";
            // When XWersjaDb has a ModulDll column, the database version is the row whose ModulDll
            // is empty, which keeps it apart from the PROC row read by DajWersjeProc. Without that
            // column, the first row is read.
            if (CzyTabelaMaKolumne("XWersjaDb", "ModulDll"))
                q = "Select * from XWersjaDb where ModulDll=''";
            else
                q = "SELECT * FROM XWersjaDb";
            try
            {
                // Only the first row is read. DataRow resolves column names case-insensitively
                // when no exact match exists, so both Numer1 and numer2 are found.
                foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
                {
                    liczba1 = int.Parse(row["Numer1"].ToString());
                    liczba2 = int.Parse(row["numer2"].ToString());
                    dataModyf = DateTime.Parse(row["DataAktual"].ToString());
                    break;
                }
            }
            catch
            {
                // Any failure, including a missing XWersjaDb table, resets the result to 0.0 and
                // today's date. If the table exists but has no matching row, the caller's values
                // stay as they were.
                liczba1 = 0;
                liczba2 = 0;
                dataModyf = DateTime.Today;
            }
        }
        /// <summary>
        /// Overload for callers that do not need the modification date. The date is read into a
        /// local variable and discarded.
        /// </summary>
        public void DajWersjeDb(ref int liczba1, ref int liczba2)
        {
            DateTime dt = new DateTime();
            DajWersjeDb(ref liczba1, ref liczba2, ref dt);
        }
        /// <summary>
        /// Without a ModulDll column there is no PROC row, so the procedure version is 0 and
        /// ZmienWersjeProc starts loading from the first script section.
        /// </summary>
        public void  DajWersjeProc(ref int liczba1)
        {
            string q = "";
            if ( CzyTabelaMaKolumne("XWersjaDb", "ModulDll"))
                q = "Select * from XWersjaDb where ModulDll='PROC'";
            else
            {
                liczba1 = 0;
                return; 
            }
            try
            {
                foreach (DataRow row in baza.PolDajDT_DA(q).Rows)
                {
                    liczba1 = int.Parse(row["Numer1"].ToString());
                    break;
                }
            }
            catch
            {
                liczba1 = 0;
            }
        }
        
        /// <summary>
        /// Modyfikacja pól istniejącej tabeli
        /// </summary>
        /// <param name="tabela"></param>
        /// <param name="zmienianePola"></param>
        /// <returns></returns>
        public bool ZmienDefPol(string tabela, ArrayList zmienianePola)
        {
            // Codes used by PrivZmienDefTabeli: 0 alters columns, 1 adds columns, 2 renames the
            // table and 3 drops columns.
            return (PrivZmienDefTabeli(0, tabela, zmienianePola, ""));
        }
        /// <summary>
        /// Dodanie pól do istniejącej tabeli
        /// </summary>
        /// <param name="tabela"></param>
        /// <param name="zmienianePola"></param>
        /// <returns></returns>
        public bool DodajPolaDoTabeli(string tabela, ArrayList zmienianePola)
        {
            return (PrivZmienDefTabeli(1, tabela, zmienianePola, ""));
        }
        /// <summary>
        /// Usunięcie kolumn tabeli 
        /// </summary>
        /// <param name="tabela"></param>
        /// <param name="zmienianePola"></param>
        /// <returns></returns>
        public bool UsunPolaTabeli(string tabela, ArrayList zmienianePola)
        {
            // Default constraints named DF__... are dropped first, because SQL Server refuses to
            // drop a column that still has a default constraint bound to it.
            UsunConstraintKolumnTabeli(tabela);
            return (PrivZmienDefTabeli(3, tabela, zmienianePola, ""));
        }
        /// <summary>
        /// Usunięcie procedury
        /// </summary>
        /// <param name="pProcedura"></param>
        /// <returns></returns>
        public bool UsunProcedure(string pProcedura)
        {
            // Existence is checked against the padded routine list, trimmed and compared
            // case-insensitively. A procedure that does not exist is treated as already dropped,
            // and true is returned.
            ArrayList pa = DajNazwyProcedur(false);
            bool istnieje = false;
            for (int i = 0; i < pa.Count && !istnieje; i++)
                istnieje = ( pa[i].ToString().Trim().ToUpper() == pProcedura.ToUpper() );
            if (istnieje)
            {
                try
                {
                    baza.PolBezW("drop procedure " + pProcedura);
                }
                catch (Exception ex)
                {
                    ostatniKomunikat = ex.Message;
                    if (pokazujKomunikaty)
                    {
                        MessageBox.Show(ostatniKomunikat);
                    }
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Usunięcie funkcji
        /// </summary>
        /// <param name="pFunkcja"></param>
        /// <returns></returns>
        public bool UsunFunkcje(string pFunkcja)
        {
            // Same existence check as UsunProcedure, over the same ROUTINES list. A function that
            // does not exist is treated as already dropped.
            ArrayList pa = DajNazwyProcedur(false);
            bool istnieje = false;
            for (int i = 0; i < pa.Count && !istnieje; i++)
                istnieje = (pa[i].ToString().Trim().ToUpper() == pFunkcja.ToUpper());
            if (istnieje)
            {
                try
                {
                    baza.PolBezW("drop function " + pFunkcja);
                }
                catch (Exception ex)
                {
                    ostatniKomunikat = ex.Message;
                    if (pokazujKomunikaty)
                    {
                        MessageBox.Show(ostatniKomunikat);
                    }
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Usunięcie constraintów kolumn tabeli 
        /// </summary>
        /// <param name="pTabela"></param>
        public bool UsunConstraintKolumnTabeli(string pTabela)
        {
            // Each query reads sys.objects for defaults on the table whose names start with DF__
            // plus a prefix of the table name, trying 9 and then 8 characters. For Zamowienia, the
            // patterns begin DF__Zamowieni_ and DF__Zamowien_.
            try
            {
                // w zależności od nazwy tabeli (długość) nazwa jest nieco inna
                // dotyczy postfiksa domyślnej wartości pola
                foreach (DataRow n in baza.PolDajDT_DA(@"select OBJECT_NAME(OBJECT_ID) FROM sys.objects WHERE type_desc LIKE '%CONSTRAINT' and 
                         object_name(parent_object_id)=" + "'" + pTabela.Replace("'", "''") + "' and object_name(object_id) like 'DF__"+pTabela.Substring(0,pTabela.Length>9?9:pTabela.Length).Replace("'", "''")+"_%'").Rows)
                    baza.PolBezW(@" alter table " + pTabela + " drop constraint " + n[0]);
                // A constraint matching both prefixes is dropped in the first pass. It no longer
                // exists when this query runs, because each query reads sys.objects fresh.
                foreach (DataRow n in baza.PolDajDT_DA(@"select OBJECT_NAME(OBJECT_ID) FROM sys.objects WHERE type_desc LIKE '%CONSTRAINT' and 
                         object_name(parent_object_id)=" + "'" + pTabela.Replace("'", "''") + "' and object_name(object_id) like 'DF__" + pTabela.Substring(0, pTabela.Length>8 ? 8 : pTabela.Length).Replace("'", "''") + "_%'").Rows)
                    baza.PolBezW(@" alter table " + pTabela + " drop constraint " + n[0]);
                //to samo dla log-a
                foreach (DataRow n in baza.PolDajDT_DA(@"select OBJECT_NAME(OBJECT_ID) FROM sys.objects WHERE type_desc LIKE '%CONSTRAINT' and 
                                 object_name(parent_object_id)=" + "'" + pTabela.Replace("'", "''") + "_LOG' and object_name(object_id) like 'DF__" + pTabela.Substring(0, pTabela.Length > 9 ? 9 : pTabela.Length).Replace("'", "''") + "_%'").Rows)
                    baza.PolBezW(@" alter table " + pTabela + "_LOG drop constraint " + n[0]);
                // The _LOG table is searched with the base table's name prefix. When no _LOG table
                // exists, these queries return no rows and nothing is dropped.
                foreach (DataRow n in baza.PolDajDT_DA(@"select OBJECT_NAME(OBJECT_ID) FROM sys.objects WHERE type_desc LIKE '%CONSTRAINT' and 
                         object_name(parent_object_id)=" + "'" + pTabela.Replace("'", "''") + "_LOG' and object_name(object_id) like 'DF__" + pTabela.Substring(0, pTabela.Length>8 ? 8 : pTabela.Length).Replace("'", "''") + "_%'").Rows)
                    baza.PolBezW(@" alter table " + pTabela + "_LOG drop constraint " + n[0]);
                return true;
            }
            catch
            {
                // Any failing query or DROP ends the method with false, and constraints dropped
                // before that point stay dropped.
                return false;
            }
        }

 /// <summary>
        /// Zmiana nazwy tabli
        /// </summary>
        /// <param name="tabelaOld">istniejąca nazwa tabeli</param>
        /// <param name="tabelaNew">nowa nazwa tabeli</param>
        /// <returns></returns>
        public bool ZmianaNazwyTabeli(string tabelaOld, string tabelaNew)
        {
            // Renaming passes no column list; the new name is given in tabelaNew.
            return(PrivZmienDefTabeli(2, tabelaOld, null, tabelaNew));
        }

        /// <summary>
        /// Applies one of four change kinds to a table and its _LOG copy. It filters the requested
        /// columns against the current definition, saves keys and trigger texts, and runs one batch
        /// that drops keys, applies the change and recreates keys. It then regenerates the log
        /// trigger and replays lost triggers. Entries needing no change are removed from the
        /// caller's zmienianePola.
        /// </summary>
        private bool PrivZmienDefTabeli(int typZmiany, string tabela, ArrayList zmienianePola, string tabelaNew)
        {
            string q;
            string tabelaOld = tabela;
            bool logExists;
            ArrayList pk = new System.Collections.ArrayList();
            ArrayList fk = new System.Collections.ArrayList();
            ArrayList fkDoTabeli = new System.Collections.ArrayList();
            ArrayList nazwyTabel = new System.Collections.ArrayList();
            ArrayList aktualnaDefPol = new System.Collections.ArrayList();
            // zmianaDefPol is a separate list to iterate over, because entries are removed from
            // zmienianePola inside the loop, and removing from the list being enumerated would
            // throw.
            ArrayList zmianaDefPol = new System.Collections.ArrayList();
            DajStringSQL dajdefsql = new DajStringSQL(this);
            q = "";
            nazwyTabel = DajNazwyTabel();
            aktualnaDefPol = DajDefPolTabeli(tabela);
            if (typZmiany == 2)  // zmiana nazwy tabeli
            {
                // Renaming to a name that already exists is treated as done and returns true
                // without changes. ArrayList.Contains compares strings case-sensitively.
                if (nazwyTabel.Contains(tabelaNew))
                {
                    return true;
                }
            }
            // Only the column-based kinds (0, 1 and 3) filter the request, since renaming has no
            // column list.
            if (typZmiany < 2 || typZmiany == 3)
            {
                zmianaDefPol.Clear();
                foreach (DefPolTabeli zmp in zmienianePola)
                {
                    zmianaDefPol.Add(zmp);
                }
                foreach (DefPolTabeli zmp in zmianaDefPol)
                {
                    // Alter: a requested column that matches the current one in every compared
                    // property, including the default text, is removed from the request.
                    if (typZmiany == 0)
                    {
                        foreach (DefPolTabeli zmpp in aktualnaDefPol)
                        {
                            if (
                                (zmp.nazwa == zmpp.nazwa) && (zmp.typ == zmpp.typ) &&
                                (zmp.nullable == zmpp.nullable) && (zmp.precyzja == zmpp.precyzja) &&
                                (zmp.rozmiar == zmpp.rozmiar) && (zmp.skala == zmpp.skala) &&
                                (zmp.isIdentity == zmpp.isIdentity) && (zmp.wartoscDomyslna == zmpp.wartoscDomyslna)
                               )
                            {
                                zmienianePola.Remove(zmp);
                                break;
                            }
                        }
                    }
                    else if (typZmiany == 1)
                    {
                        // Add: a column whose name already exists is removed from the request, so
                        // running the same addition again does nothing.
                        foreach (DefPolTabeli zmpp in aktualnaDefPol)
                        {
                            if (zmp.nazwa == zmpp.nazwa)
                            {
                                zmienianePola.Remove(zmp);
                                break;
                            }
                        }
                    }
                    else if (typZmiany == 3)
                    {
                        // Drop: only columns that still exist remain in the request.
                        bool istnieje = false;
                        foreach (DefPolTabeli zmpp in aktualnaDefPol)
                        {
                            if (zmp.nazwa == zmpp.nazwa)
                            {
                                istnieje = true;
                                break;
                            }
                        }
                        if (!istnieje)
                        {
                            zmienianePola.Remove(zmp);
                        }
                    }
                }
            }
            // When nothing is left to do, the method returns here before any DDL runs. Renaming
            // always continues.
            if (typZmiany != 2 && zmienianePola.Count == 0)
            {
                return true;
            }
            // Keys are read before the batch drops them, so they can be recreated with the same
            // columns after the change.
            pk = DajPKTabeli(tabela);

            string PK_name = DajNazwePKTabeli(tabela);

            fk = DajFKTabeli(tabela);
            fkDoTabeli = DajFKDoTabeli(tabela);
            // ArrayList.IndexOf does an exact, case-sensitive match on the table name plus _LOG.
            logExists = nazwyTabel.IndexOf(tabela + "_LOG") >= 0;
            #region Sprawdzanie definicji tabeli LOG
            if (logExists)
            {
                // A _LOG table without a LogId column is treated as an older layout. Its trigger
                // is removed, then the log table and trigger are generated again. Errors from
                // these two steps are caught and kept only in q, so the rebuild goes on.
                if (!CzyTabelaMaKolumne(tabela + "_LOG", "LogId"))
                {
                    q = dajdefsql.UsunLogTrigger(tabela);
                    baza.PolBezW(q);
                    q = dajdefsql.GenerujLog(tabela);
                    baza.OtworzPolaczenie();

                    try
                    {
                        baza.PolBezW(q);
                    }
                    catch (Exception ex1)
                    {
                        q = ex1.Message;
                    }
                    q = dajdefsql.GenerujTrigger(tabela);
                    baza.OtworzPolaczenie();

                    try
                    {
                        baza.PolBezW(q);
                    }
                    catch (Exception ex1)
                    {
                        q = ex1.Message;
                    }
                }
            }
            #endregion
            // usunąć tryger/y jeżeli istnieją dla tabeli
            if (logExists)
            {
                // The log trigger is dropped here and generated again after the batch succeeds. An
                // error, for example when there is no trigger, is ignored.
                q = dajdefsql.UsunTrigger(tabela);
                try
                {
                    baza.PolBezW(q);
                }
                catch (Exception ex1)
                {
                    q = ex1.Message;
                }
            }
            // dodatkowy trigger
            ArrayList trgs = DajNazwyTriggerowTablicy(tabela);
            ArrayList dfrtgs=new ArrayList();
            for (int i = 0; i < trgs.Count; i++)
            {
                dfrtgs.Add(DajDefProcedury(trgs[i].ToString()));
            }
            // skasowanie PK, FK 
            q = dajdefsql.DajStartSQLErrorTran();
            // Foreign keys, both outgoing and incoming, are removed before the primary key,
            // because SQL Server refuses to drop a primary key that a foreign key still
            // references.
            q += dajdefsql.UsunFKE(tabela, fk);
            q += dajdefsql.UsunFKDoTabeliE(tabela, fkDoTabeli);
            q += dajdefsql.UsunPK(tabela, PK_name);
            q += dajdefsql.DodajErrorDoE();            
            if (typZmiany == 0)
            {
                q += dajdefsql.AlterColumnE(tabela, zmienianePola);
            }
            else if (typZmiany == 1)
            {
                q += dajdefsql.InsertColumnE(tabela, zmienianePola);
            }
            else if (typZmiany == 2) //zmiana nazwy tabeli
            {
                // Renaming copies the table to a new one and drops the old. tabela then holds the
                // new name, so keys and triggers below are created on it.
                q += dajdefsql.KopiujTabeleDoNowej(tabela, tabelaNew);
                q += dajdefsql.UsunTabele(tabela);
                tabela = tabelaNew;
            }
            else if (typZmiany == 3)
            {
                q += dajdefsql.DropColumnE(tabela, zmienianePola);
            }
            if (pk.Count > 0)
            {
                q += dajdefsql.TworzPK(tabela, pk);
                q += dajdefsql.DodajErrorDoE();
            }
            if (fk.Count > 0)
            {
                q += dajdefsql.TworzFKE(tabela, fk);
            }
            if (fkDoTabeli.Count > 0)
            {
                // Incoming keys are rebuilt against pk, the columns of this table that they
                // reference.
                q += dajdefsql.TworzFKDoTabeliE(tabela, pk, fkDoTabeli);
            }
            // zmiany pól w tablicy LOG
            if (logExists)
            {
                string PK_name_log;
                ArrayList pk_log = new ArrayList();
                // The log table's key name is read under the old table name, because within this
                // batch its key is still dropped under that name.
                PK_name_log = DajNazwePKTabeli(tabelaOld + "_LOG");
                pk_log = DajPKTabeli(tabelaOld + "_LOG");
                // skasuj PK
                q += dajdefsql.UsunPK(tabelaOld + "_LOG", PK_name_log);
                q += dajdefsql.DodajErrorDoE();
                if (typZmiany == 0)
                {
                    q += dajdefsql.AlterColumnE(tabelaOld + "_LOG", zmienianePola);
                }
                else if (typZmiany == 1)
                {
                    q += dajdefsql.InsertColumnE(tabelaOld + "_LOG", zmienianePola);
                }
                else if (typZmiany == 2)
                {
                    q += dajdefsql.KopiujTabeleDoNowej(tabelaOld + "_LOG", tabelaNew + "_LOG");
                }
                else if (typZmiany == 3)
                {
                    q += dajdefsql.DropColumnE(tabelaOld + "_LOG", zmienianePola);
                }
                // The log key is the table's key columns plus Oper, DataCzas, Akcja and LogId. For
                // example, key (Id) gives the log key (Id, Oper, DataCzas, Akcja, LogId).
                pk_log.Clear();
                foreach (String spk in pk)
                    pk_log.Add(spk);
                pk_log.Add("Oper");
                pk_log.Add("DataCzas");
                pk_log.Add("Akcja");
                pk_log.Add("LogId");
                q += dajdefsql.TworzPK(tabela + "_LOG", pk_log);
                q += dajdefsql.DodajErrorDoE();
            }
            q += dajdefsql.DajEndSQLErrorTran();
            try
            {
                baza.PolBezW(q);
            }
            catch (Exception ex1)
            {
                // The table name is prefixed to the message, so a caller processing many tables
                // can tell which one failed.
                AnalizaBazySql.ostatniKomunikat = tabela + ":" + ex1.Message;
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(AnalizaBazySql.ostatniKomunikat);
                }
                return false;

            }
            if (logExists)
            {
                // The log trigger is generated for the final table name. If this fails, false is
                // returned even though the structure change itself has already gone through.
                q = dajdefsql.GenerujTrigger(tabela);
                try
                {
                    baza.PolBezW(q);
                }
                catch (Exception ex1)
                {
                    q = ex1.Message;
                    return false;
                }
            }
            // Each saved trigger whose name is now missing is run again from its saved text. Index
            // i pairs trgs with dfrtgs, which were filled in the same order. Failures here are
            // reported but do not change the true result.
            ArrayList trgs2 = DajNazwyTriggerowTablicy(tabela);
            for (int i = 0; i < trgs.Count; i++)
            {
                string s = trgs[i].ToString();
                if (!trgs2.Contains(s))
                {
                    q = dfrtgs[i].ToString();
                    try
                    {
                        baza.PolBezW(q);
                    }
                    catch(Exception ex)
                    {
                        q = ex.Message;
                        ostatniKomunikat = ex.Message;
                        if (pokazujKomunikaty)
                        {
                            MessageBox.Show(ostatniKomunikat);
                        }

                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Zmiana nazwy kolumny istniejącej tabeli i jej wszystkiego zależności
        /// </summary>
        /// <param name="tabela"></param>
        /// <param name="nazwaKolumnyOld"></param>
        /// <param name="nazwaKolumnyNew"></param>
        /// <returns></returns>
        public bool ZmienNazweKolumny(string tabela, string nazwaKolumnyOld, string nazwaKolumnyNew)
        
        {
            string q;
            bool logExists;
            ArrayList pk = new System.Collections.ArrayList();
            ArrayList fk = new System.Collections.ArrayList();
            ArrayList fkDoTabeli = new System.Collections.ArrayList();
            ArrayList defPol = new ArrayList();
            ArrayList defPolNew = new ArrayList();
            ArrayList trgs = new ArrayList();
            ArrayList dfrtrgs = new ArrayList();
            DajStringSQL dajdefsql = new DajStringSQL(this);
            q = "";
            defPol = DajDefPolTabeli(tabela);
            defPolNew.Clear();
            bool znalezionoKolumne = false;
            DefPolTabeli tmpt = new DefPolTabeli();
            defPolNew.Clear();
            bool wyjatek = false;
            // defPolNew is built as the full column list with the matched column renamed. Matching
            // ignores case.
            foreach (DefPolTabeli defp in defPol)
            {
                tmpt = defp;
                // A name given in square brackets is compared without them, so [Nr dok] matches
                // the column Nr dok, and wyjatek records this case. An empty nazwaKolumnyOld
                // throws here.
                if (nazwaKolumnyOld.Substring(0, 1) == "[")
                {
                    string nazwaKolumnyOld1 = nazwaKolumnyOld.Substring(1, nazwaKolumnyOld.Length - 2);
                    if (defp.nazwa.ToLower() == nazwaKolumnyOld1.ToLower())
                    {
                        tmpt.nazwa = nazwaKolumnyNew;
                        znalezionoKolumne = true;
                        wyjatek = true;
                    }
                }
                else
                {
                    if (defp.nazwa.ToLower() == nazwaKolumnyOld.ToLower())
                    {
                        tmpt.nazwa = nazwaKolumnyNew;
                        znalezionoKolumne = true;
                    }
                }
                defPolNew.Add(tmpt);
            }
            // A column that does not exist is treated as already renamed, and true is returned.
            if (!znalezionoKolumne)
                return true;
            // For a bracketed name the definitions are read again and the matched column gets the
            // bracketed form, so RenameColumnE receives the old name written as the caller gave
            // it.
            if (wyjatek)
            {
                defPol = DajDefPolTabeli(tabela);
                string nazwaKolumnyOld1 = nazwaKolumnyOld.Substring(1, nazwaKolumnyOld.Length - 2);
                for(int i=0;i<defPol.Count;i++)
                {
                    DefPolTabeli defp = (DefPolTabeli)defPol[i];
                    if (defp.nazwa.ToLower() == nazwaKolumnyOld1.ToLower())
                    {
                        defp.nazwa = nazwaKolumnyOld;
                        defPol[i] = defp;
                    }
                }
            }
            pk = DajPKTabeli(tabela);
            string PK_name = DajNazwePKTabeli(tabela);
            fk = DajFKTabeli(tabela);
            fkDoTabeli = DajFKDoTabeli(tabela);
            logExists = false;
            // Unlike PrivZmienDefTabeli, the log table is detected with CzyJestTabela, so only a
            // base table named TABLE_LOG counts.
            logExists = CzyJestTabela(tabela + "_LOG");
            if (logExists)
            {
                q = dajdefsql.UsunTrigger(tabela);
                try
                {
                    baza.PolBezW(q);
                }
                catch (Exception ex1)
                {
                    q = ex1.Message;
                }
            }
            trgs = DajNazwyTriggerowTablicy(tabela);
            for (int i = 0; i < trgs.Count; i++)
            {
                dfrtrgs.Add(DajDefProcedury(trgs[i].ToString()));
            }
            // skasowanie PK, FK 
            q = dajdefsql.DajStartSQLErrorTran();
            q += dajdefsql.UsunFKE(tabela, fk);
            q += dajdefsql.UsunFKDoTabeliE(tabela, fkDoTabeli);
            q += dajdefsql.UsunPK(tabela, PK_name);
            q += dajdefsql.DodajErrorDoE();
            q += dajdefsql.RenameColumnE(tabela, defPol, defPolNew);
            // The primary key is read again, and any entry equal to the old name (case-sensitive)
            // is replaced, so the key is recreated on the renamed column.
            pk.Clear();
            
            foreach (string s in DajPKTabeli(tabela))
            {
                string ns = s;
                if (ns == nazwaKolumnyOld)
                {
                    ns = nazwaKolumnyNew;
                }
                pk.Add(ns);
            }

            if (pk.Count > 0)
            {
                q += dajdefsql.TworzPK(tabela, pk);
                q += dajdefsql.DodajErrorDoE();
            }
            // Outgoing keys are read again the same way, and their local column is renamed before
            // TworzFKE recreates them.
            fk.Clear();
            foreach (KluczeObce kc in DajFKTabeli(tabela))
            {
                KluczeObce nkc = kc;
                if (nkc.pole == nazwaKolumnyOld)
                    nkc.pole = nazwaKolumnyNew;
                fk.Add(nkc);
            }
            q += dajdefsql.TworzFKE(tabela, fk);
            // The referencing tables keep the keys read above on their own column names; the new
            // name reaches them through pk, the columns they point at.
            q += dajdefsql.TworzFKDoTabeliE(tabela, pk, fkDoTabeli);
            if (logExists)
            {
                ArrayList pk_log = new ArrayList();
                // The log table's columns are renamed by exact, case-sensitive match. Its key is
                // rebuilt from its own current key columns with the same substitution; defPolNew
                // is reused to hold those key names.
                defPol = DajDefPolTabeli(tabela + "_LOG");
                defPolNew.Clear();
                defPolNew.Clear();
                foreach (DefPolTabeli defp in defPol)
                {
                    tmpt = defp;
                    if (defp.nazwa == nazwaKolumnyOld)
                    {
                        tmpt.nazwa = nazwaKolumnyNew;
                    }
                    defPolNew.Add(tmpt);
                }
                string PK_name_log = DajNazwePKTabeli(tabela + "_LOG");
                pk_log = DajPKTabeli(tabela + "_LOG");
                q += dajdefsql.UsunPK(tabela + "_LOG", PK_name_log);
                q += dajdefsql.DodajErrorDoE();
                q += dajdefsql.RenameColumnE(tabela + "_LOG", defPol, defPolNew);
                defPolNew.Clear();
                foreach (string s in pk_log)
                {
                    string ns = s;
                    if (ns == nazwaKolumnyOld)
                    {
                        ns = nazwaKolumnyNew;
                    }
                    defPolNew.Add(ns);
                }
                q += dajdefsql.TworzPK(tabela + "_LOG", defPolNew);
                q += dajdefsql.DodajErrorDoE();
            }
            q += dajdefsql.DajEndSQLErrorTran();
            try
            {
                baza.PolBezW(q);
            }
            catch (Exception ex1)
            {
                // Any failure of the batch returns false, the trigger steps below are skipped, and
                // only the message is kept.
                ostatniKomunikat = ex1.Message;
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            if (logExists)
            {
                q = dajdefsql.GenerujTrigger(tabela);
                try
                {
                    baza.PolBezW(q);
                }
                catch (Exception ex1)
                {
                    ostatniKomunikat = ex1.Message;
                    if (pokazujKomunikaty)
                    {
                        MessageBox.Show(ex1.Message);
                    }
                    return false;
                }
            }
            // Same replay as in PrivZmienDefTabeli: triggers saved before the batch and now
            // missing are run again from their texts.
            ArrayList trgs2 = DajNazwyTriggerowTablicy(tabela);
            for (int i = 0; i < trgs.Count; i++)
            {
                string s = trgs[i].ToString();
                if (!trgs2.Contains(s))
                {
                    q = dfrtrgs[i].ToString();
                    try
                    {
                        baza.PolBezW(q);
                    }
                    catch (Exception ex2)
                    {
                        q = ex2.Message;
                        ostatniKomunikat = ex2.Message;
                        if (pokazujKomunikaty)
                        {
                            MessageBox.Show(ostatniKomunikat);
                        }

                    }
                }
            }

            return true;
        }
        /// <summary>
        /// dodaje do istniejącej tabeli klucze obce
        /// </summary>
        /// <param name="tabela"></param>
        /// <param name="defFK"></param>
        /// <returns></returns>
        public bool DodajFK(string tabela, ArrayList defFK)
        {
            string strsql = "";
            DajStringSQL dajdefsql = new DajStringSQL(this);
            // Keys whose nazwaKlucza already exists on the table are removed from defFK, which is
            // the caller's list, so only new keys are created. If none remain, nothing runs and
            // true is returned.
            foreach (KluczeObce kc in DajFKTabeli(tabela))
            {
                foreach (KluczeObce kc2 in defFK)
                {
                    if (kc.nazwaKlucza == kc2.nazwaKlucza)
                    {
                        // break right after Remove leaves the inner loop before its enumerator
                        // would notice the modified list.
                        defFK.Remove(kc2);
                        break;
                    }
                }
            }
            if (defFK.Count > 0)
            {
                strsql = "";
                strsql = dajdefsql.TworzFK(tabela, defFK);
                try
                {
                    baza.PolBezW(strsql);
                }
                catch (Exception ex1)
                {
                    ostatniKomunikat = ex1.Message;
                    if (pokazujKomunikaty)
                    {
                        MessageBox.Show(ostatniKomunikat);
                    }
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// dodaje do istniejącej tabeli indeks. Indeks jest definiowany przez
        /// nazwę i listę pól wchodzących w skład indeksu oraz atrybut wskazujący
        /// czy ten indeks ma być unikalny czy dowolny
        /// </summary>
        /// <param name="tabela"></param>
        /// <param name="nazwaIndeksu"></param>
        /// <param name="polaIndeksu"></param>
        /// <param name="unikalny"></param>
        /// <returns></returns>
        public bool DodajIndex(string tabela,string nazwaIndeksu,ArrayList polaIndeksu,bool unikalny=false)
        {
            string strsql = "";
            DajStringSQL dajdefsql = new DajStringSQL(this);
            strsql = "";
            // unikalny defaults to false. The CREATE statement from DajStringSQL.TworzIndeks runs
            // as one call, and any error returns false.
            strsql = dajdefsql.TworzIndeks(tabela, nazwaIndeksu, polaIndeksu, unikalny);
            try
            {
                baza.PolBezW(strsql);
            }
            catch (Exception ex1)
            {
                ostatniKomunikat = ex1.Message;
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// usuwa klucze obce w istniejącej tabeli
        /// </summary>
        /// <param name="tabela"></param>
        /// <param name="defFK"></param>
        /// <returns></returns>
        public bool UsunFK(string tabela, ArrayList defFK)
        {
            DajStringSQL dajdefsql = new DajStringSQL(this);
            string strsql = ""; 
            strsql = dajdefsql.UsunFK(tabela, defFK);
            // An empty statement means there is nothing to drop and counts as success. A failure
            // returns false without setting ostatniKomunikat or showing a message.
            if (strsql.Length == 0)
                return true;
            try
            {
                baza.PolBezW(strsql);
            }
            catch (Exception ex)
            {
                strsql = ex.ToString();
                return false;
            }
            return true;
        }
        /// <summary>
        /// zmienia PK tabeli
        /// </summary>
        /// <param name="tabela"></param>
        /// <param name="polaPK"></param>
        /// <returns></returns>
        public bool ZmienPKTabeli(string tabela, ArrayList polaPK)
        {
            string strsql, PK_name;
            ArrayList pk = new System.Collections.ArrayList();
            DajStringSQL dajdefsql = new DajStringSQL(this);

            pk = DajPKTabeli(tabela);
            // The same columns in the same order, ignoring case, mean there is nothing to change.
            // The same columns in a different order count as a change, and the key is rebuilt.
            if (pk.Count == polaPK.Count)
            {
                bool ten = true;
                for (int i = 0; ten && i < pk.Count; i++)
                {
                    ten = (pk[i].ToString().ToUpper() == polaPK[i].ToString().ToUpper());
                }
                if (ten)
                    return true;
            }
            strsql = "";
            // Dropping and creating the key go into one batch, framed by the start and end pieces
            // from DajStringSQL.
            strsql = dajdefsql.DajStartSQLErrorTran();
            PK_name = DajNazwePKTabeli(tabela);
            strsql += dajdefsql.UsunPK(tabela, PK_name);
            strsql += dajdefsql.DodajErrorDoE();
            strsql += dajdefsql.TworzPK(tabela, polaPK);
            strsql += dajdefsql.DodajErrorDoE();
            strsql += dajdefsql.DajEndSQLErrorTran();
            try
            {
                baza.PolBezW(strsql);
            }
            catch (Exception ex1)
            {
                ostatniKomunikat = ex1.Message;
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // With a _LOG table, each new key column must also be non-nullable there, since
            // primary key columns cannot be nullable. Nullable ones are altered through a second
            // instance's ZmienDefPol.
            if (DajNazwyTabel().IndexOf(tabela + "_LOG") >= 0)
            {
                AnalizaBazySql azp = new AnalizaBazySql(baza);
                
                for (int i = 0; i < polaPK.Count; i++)
                {
                    DefPolTabeli pola = azp.DajDefKolumnyTabeli(tabela+"_LOG", polaPK[i].ToString());
                    if (pola.nullable == true)
                    {
                        pola.nullable = false;
                        ArrayList al = new System.Collections.ArrayList();
                        al.Clear();
                        al.Add(pola);
                        try
                        {
                            azp.ZmienDefPol(tabela + "_LOG", al);
                        }
                        catch
                        {
                            // If ZmienDefPol throws, the log trigger is removed and the log table
                            // generated again, and a notice says the log was recreated.
                            strsql = dajdefsql.UsunLogTrigger(tabela);
                            baza.PolBezW(strsql);
                            strsql = dajdefsql.GenerujLog(tabela);
                            baza.PolBezW(strsql);
                            ostatniKomunikat = "Log do tabeli " + tabela + " został skasowany i ponownie utworzony.";
                            if (pokazujKomunikaty)
                            {
                                MessageBox.Show(ostatniKomunikat, "Uwaga", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }
                }
                strsql = "";
                strsql = dajdefsql.DajStartSQLErrorTran();
                PK_name = DajNazwePKTabeli(tabela + "_LOG");
                strsql += dajdefsql.UsunPK(tabela + "_LOG", PK_name);
                strsql += dajdefsql.DodajErrorDoE();
                // polaPK is the caller's list, so the four log columns appended here stay in it
                // after the call returns.
                polaPK.Add("Oper");
                polaPK.Add("DataCzas");
                polaPK.Add("Akcja");
                polaPK.Add("LogId");
                strsql += dajdefsql.TworzPK(tabela + "_LOG", polaPK);
                strsql += dajdefsql.DodajErrorDoE();
                strsql += dajdefsql.DajEndSQLErrorTran();
                try
                {
                    baza.PolBezW(strsql);
                }
                catch (Exception ex1)
                {
                    ostatniKomunikat = ex1.Message;
                    if (pokazujKomunikaty)
                    {
                        MessageBox.Show(ostatniKomunikat);
                    }
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Odtwarza FK wskazujące na tabelę w klauzuli NO ACTION i CASCADE
        /// </summary>
        /// <param name="tabela">nazwa tabeli</param>
        /// <param name="noAction">true-ustaw klauzulę 'NO ACTION' false-ustaw CASCADE</param>
        /// <returns></returns>
        public bool ZmienFKDoTabeli(string tabela, bool noAction)
        {
            // Rebuilds every foreign key that points at this table, using the chosen rule for both
            // update and delete.
            ArrayList pk = new System.Collections.ArrayList();
            ArrayList wyejscieFK = new System.Collections.ArrayList();
            pk = DajPKTabeli(tabela);
            wyejscieFK = DajFKDoTabeli(tabela);
            return PrivZmienFKDoTabeli(tabela, noAction, pk,wyejscieFK);
        }

        public bool ZmienFKDoTabeli(string tabelaParent, string tabelaChild, bool noAction)
        {
            ArrayList pkParent = new System.Collections.ArrayList();
            ArrayList fk = new System.Collections.ArrayList();
            ArrayList wykazFK = new System.Collections.ArrayList();
            KluczeObce kc;
            pkParent = DajPKTabeli(tabelaParent);
            fk=DajFKTabeli(tabelaChild);
            wykazFK.Clear();
            for(int i=0;i<fk.Count;i++)
            {
                kc=(KluczeObce)fk[i];
                if(kc.tabela.ToUpper()==tabelaParent.ToUpper())
                {
                    // DajFKTabeli puts the referenced table in tabela. It is overwritten with the
                    // child name to match the shape of DajFKDoTabeli entries, where tabela is the
                    // referencing table.
                    kc.tabela=tabelaChild;
                    wykazFK.Add(kc);
               }
            }
            return PrivZmienFKDoTabeli(tabelaParent, noAction, pkParent, wykazFK);
        }

        private bool PrivZmienFKDoTabeli(string tabela, bool noAction,ArrayList polaPK,ArrayList wykazFKDoTabeli)
        {
            string q;
            DajStringSQL dajdefsql = new DajStringSQL(this);
            ArrayList wykazFKDoSkasowania = new System.Collections.ArrayList();
            KluczeObce kc;

            // jedna transakcja to DROP, ADD 
            baza.OtworzPolaczenie();
            // The drop and the re-creation run in one transaction on one open connection. Each
            // failure ends it with ZamknijTransakcje(false) and closes the connection; success
            // ends it with true.
            baza.OtworzTransakcje();
            q = dajdefsql.UsunFKDoTabeli(tabela, wykazFKDoTabeli);
            try
            {
                baza.PolBezW(q);
            }
            catch (Exception ex1)
            {
                ostatniKomunikat = ex1.Message;
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ex1.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                return false;
            }
            // Each key entry is given NO ACTION or CASCADE for both rules and collected for
            // TworzFKDoTabeli, which recreates the keys with the same columns.
            wykazFKDoSkasowania.Clear();
            for (int i = 0; i < wykazFKDoTabeli.Count; i++)
            {
                kc = (KluczeObce)wykazFKDoTabeli[i];
                if (noAction)
                {
                    kc.updateRule = "NO ACTION";
                    kc.deleteRule = "NO ACTION";
                }
                else
                {
                    kc.updateRule = "CASCADE";
                    kc.deleteRule = "CASCADE";
                }
                wykazFKDoSkasowania.Add(kc);
            }
            q = dajdefsql.TworzFKDoTabeli(tabela, polaPK, wykazFKDoSkasowania);
            try
            {
                baza.PolBezW(q);
            }
            catch (Exception ex1)
            {
                ostatniKomunikat = ex1.Message;
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ex1.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                return false;
            }
            baza.ZamknijTransakcje(true);
            baza.ZamknijPolaczenie();
            return true;
        }

        public bool GenerujLog(string tabela)
        {
            string q = "";
            DajStringSQL dajdefsql = new DajStringSQL(this);
            // The log table and its trigger are created only when no table named TABLE_LOG exists;
            // an existing log leaves everything unchanged and returns true. If trigger creation
            // fails, the new log table stays in place.
            if (DajNazwyTabel().IndexOf(tabela + "_LOG") < 0)
            {
                q = dajdefsql.GenerujLog(tabela);
                try
                {
                    baza.PolBezW(q);
                }
                catch (Exception ex1)
                {
                    ostatniKomunikat = ex1.Message;
                    if (pokazujKomunikaty)
                    {
                        MessageBox.Show(ostatniKomunikat);
                    }
                    return false;
                }
                q = dajdefsql.GenerujTrigger(tabela);
                try
                {
                    baza.PolBezW(q);
                }
                catch (Exception ex1)
                {
                    ostatniKomunikat = ex1.Message;
                    if (pokazujKomunikaty)
                    {
                        MessageBox.Show(ex1.Message);
                    }
                    return false;
                }
            }
            return true;
        }
       /// <summary>
       /// Tryb pracy jednego użytkownika: nic nie przełącza i zawsze zwraca true, więc krok, który
       /// kończy się przed DajSingleMode(false), niczego nie zostawia zablokowanym.
       /// </summary>
       public bool DajSingleMode(bool wlacz)
       {
            return true;
        }
       /// <summary>
       /// uaktualnia wersję procedur składowanych w bazie do wymaganej
       /// </summary>
       /// <param name="wersjaDo"></param>
       /// <returns></returns>
        public bool ZmienWersjeProc(int wersjaDo)
        {
            int wersjaWPliku = 0;
            // SQL.TXT is read from the current working directory. Its header gives the file's
            // version and whether it is a release or a debug file.
            bool releaseFileExist = CzyWersjaRelease(System.Environment.CurrentDirectory + "\\SQL.TXT", out wersjaWPliku);
            // A file older than the required version returns false before the database is read. A
            // missing file counts as version 0, so it fails unless wersjaDo is 0 or less.
            if (wersjaWPliku < wersjaDo)
                return false;
            int wp = 0;
            // wp is the procedure version stored in the PROC row of XWersjaDb.
            DajWersjeProc(ref wp);
            // plik release - procedury ustawić na najwyższą
            if (releaseFileExist)
            {
                // A release file runs only when the database is behind. A debug file also runs
                // when wp equals wersjaDo, because UpgradeProcedur then loads one section further
                // and stores wersjaDo again, so those debug scripts are reloaded on each call.
                if (wp < wersjaDo)
                {
                    if (!UpgradeProcedur(wp, wersjaDo, System.Environment.CurrentDirectory + "\\SQL.TXT"))
                        return false;
                }
            }
            // plik debug - wersja procedur jest zasadniczo niższa
            else
            {
                if (wp <= wersjaDo)
                {
                    if (!UpgradeProcedur(wp, wersjaDo, System.Environment.CurrentDirectory + "\\SQL.TXT"))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Aktualizacja procedur
        /// </summary>
        /// <param name="odWersji1"></param>
        /// <param name="doWersji1"></param>
        /// <returns></returns>
        private bool UpgradeProcedur(int odWersji1, int doWersji1, string sciezka)
        {
            bool release = false;
            string cm = "";
            if (File.Exists(sciezka))
            {
                try
                {
                    StreamReader x = new StreamReader(sciezka);
                    cm = x.ReadToEnd();
                    x.Close();
                }
                catch (Exception ex)
                {
                    ostatniKomunikat = "Nie można otworzyć pliku " + sciezka + "\n" + ex.Message;
                    if (pokazujKomunikaty)
                    {
                        OknaDialogowe.ErrorSzablon(ostatniKomunikat);
                    }
                    return false;
                }
            }
            else
            {
                return false;
            }
            // The header is the first line. It must be at least 10 characters, since Substring(0,
            // 10) is evaluated before the Debug test. A trailing carriage return from Windows line
            // ends stays in it, and int.Parse accepts it as trailing white space.
            string noglowek = cm.Substring(0, cm.IndexOf("\n"));
            if (noglowek.Substring(0, 10) == "--Release ")
            {
                release = true;
                // For a "--Release N" header, the file must contain at least version doWersji1.
                // For example, "--Release 40" with doWersji1 41 is refused.
                int wersja = int.Parse(noglowek.Substring(10, noglowek.Length - 10));
                if (doWersji1 > wersja)
                {
                    ostatniKomunikat = "Brak aktualnych definicji procedur SQL.\nWgraj aktualny plik SQL.TXT do katalogu " + Environment.CurrentDirectory;
                    if (pokazujKomunikaty)
                    {
                        OknaDialogowe.ErrorSzablon(ostatniKomunikat);
                    }
                    return false;
                }
            }
            else if (noglowek.Substring(0, 8) == "--Debug ")
            {
                // For a "--Debug N" header, N must be at least doWersji1+1; a larger N only
                // produces a warning. For example, with doWersji1 40, N 40 is refused and N 43
                // warns but continues.
                int wersja = int.Parse(noglowek.Substring(8, noglowek.Length - 8));
                if (doWersji1 > wersja - 1)
                {
                    ostatniKomunikat = "Prawdopodobnie posiadasz starszą wersję pliku z procedurami SQL.\nProgram oczekuje wersji procedur "+(doWersji1+1).ToString()+",a plik zawiera wersję "+wersja.ToString() + "!(" + Environment.CurrentDirectory + "\\SQL.TXT)";
                    if (pokazujKomunikaty)
                    {
                        OknaDialogowe.WarningSzablon(ostatniKomunikat);
                    }
                    return false;
                }
                if (doWersji1 < wersja - 1)
                {
                    ostatniKomunikat = "Prawdopodobnie uruchamiasz starszą wersję programu.\nProgram oczekuje wersji procedur " + (doWersji1 + 1).ToString() + ",a plik zawiera już wersję " + wersja.ToString() + "!(" + Environment.CurrentDirectory + "\\SQL.TXT)";
                    if (pokazujKomunikaty)
                    {
                        OknaDialogowe.WarningSzablon(ostatniKomunikat);
                    }
                }
                // A debug run goes one section further than requested; the stored version later
                // subtracts this one again.
                doWersji1 += 1;
                if (pokazujKomunikaty)
                {
                    // The confirmation is asked only when messages are enabled, so silent runs
                    // load debug procedures without asking.
                    if (OknaDialogowe.TakNie("Wczytujesz wersję procedur DEBUG!\nJeżeli nie wiesz co to znaczy odpowiedz NIE.") == DialogResult.No)
                    {
                        return false;
                    }
                }
                
            }
            else
            {
                ostatniKomunikat = "Nieprawidłowy nagłówek pliku SQL.TXT.\nWgraj aktualny plik SQL.TXT do katalogu " + Environment.CurrentDirectory;
                if (pokazujKomunikaty)
                {
                    OknaDialogowe.ErrorSzablon(ostatniKomunikat);
                }
                return false;
            }
            SplashDialog split = new SplashDialog("Przygotowanie","");
            if (pokazujKomunikaty)
            {
                split.Show();
            }
            // Script sections start with -->>WERSJA<< followed by their number. The text is cut
            // from section odWersji1+1 up to, but not including, section doWersji1+1; for example,
            // from 38 to 40 keeps sections 39 and 40. The starting section must exist in the file,
            // or Substring throws.
            string naglowekWersji = "-->>WERSJA<<" + (odWersji1 + 1).ToString();
            int index = cm.IndexOf(naglowekWersji);
            cm = cm.Substring(index,cm.Length - index);
            naglowekWersji = "-->>WERSJA<<" + (doWersji1 + 1).ToString();
            index = cm.IndexOf(naglowekWersji);
            // The end marker cannot sit at position 0 after the first cut. When it is absent, the
            // text runs to the end of the file.
            if (index > 0)
            {
                cm = cm.Substring(0, index);
            }
            bool przerwij = false;
            // All sections run in one transaction on one open connection, together with the
            // version update below.
            baza.OtworzPolaczenie();
            baza.OtworzTransakcje();
            while ((cm != "") && !przerwij)
            {
                index =cm.IndexOf("-->>WERSJA<<");
                cm =cm.Substring(index,cm.Length - index);
                string s = cm.Substring(0, cm.IndexOf("\n"));
                // The section number is read after the 12-character marker and is used only for
                // the progress text.
                s = s.Substring(12, s.Length - 12);
                int wersja = int.Parse(s);
                split.ChangeText("Wersja " + wersja.ToString());
                cm =cm.Substring(cm.IndexOf("\n"), cm.Length - cm.IndexOf("\n"));
                string cm1 = "";
                // A section's body runs up to the next marker, or to the end of the text for the
                // last section.
                if (cm.IndexOf("-->>WERSJA<<")>0)
                {
                    cm1 = cm.Substring(0, cm.IndexOf("-->>WERSJA<<"));
                    cm = cm.Substring(cm.IndexOf("-->>WERSJA<<"));
                    
                }
                else
                {
                    cm1 = cm;
                    cm = "";
                }
                while (cm1 != "" && !przerwij)
                {
                    string cm2 = "";
                    // Batches are split at a newline followed by go, matched only in lower case.
                    // Text after the last go is not executed; for example, "A\ngo\nB" runs only A.
                    if (cm1.IndexOf("\ngo") > 0)
                    {
                        cm2 = cm1.Substring(0, cm1.IndexOf("\ngo"));
                        cm1 = cm1.Substring(cm1.IndexOf("\ngo") + 3, cm1.Length - cm1.IndexOf("\ngo") - 3);
                        try
                        {
                            baza.PolBezW(cm2);
                        }
                        catch (Exception ex)
                        {
                            ostatniKomunikat = ex.Message;
                            if (pokazujKomunikaty)
                            {
                                OknaDialogowe.ErrorSzablon(ostatniKomunikat);
                            }
                            // The first failing batch stops both loops, and later sections are not
                            // attempted.
                            przerwij = true;
                        }
                    }
                    else
                        cm1 = "";
                }
            }
            if (!przerwij)
            {
                try
                {
                    // Stores the version reached in the PROC row: doWersji1 for a release file, or
                    // doWersji1-1 for debug, since the debug range was extended by one. A failure
                    // here also ends the transaction with false.
                    baza.PolBezW(@"UPDATE XWersjaDB SET Numer1=@0, DataAktual=@1 WHERE ModulDll='PROC'",
                     (release) ? doWersji1 : doWersji1 - 1, DbType.Int16, 4,
                     DateTime.Today, DbType.DateTime, 4);
                }
                catch
                {
                    przerwij = true;
                }
            }
            if (!przerwij)
            {
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            else
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
            }
            // false when the run was rolled back; a refused batch leaves its message in
            // ostatniKomunikat.
            split.Close();
            return !przerwij;
        }
        /// <summary>
        /// Odczyt wersji pliku SQL, w przypadku niepowodzenia ustawia release
        /// i wersjaWPliku na 0.
        /// </summary>
        /// <param name="sciezka"></param>
        /// <param name="wersjaWPliku"></param>
        /// <returns></returns>
        private bool CzyWersjaRelease(string sciezka, out int wersjaWPliku)
        {
            string cm;
            string noglowek;
            bool release;
            // Only a readable file with a "--Release" header gives true. A "--Debug" header
            // returns its version with false, so ZmienWersjeProc still compares that version with
            // the required one.
            if (File.Exists(sciezka))
            {
                try
                {
                    StreamReader x = new StreamReader(sciezka);
                    cm = x.ReadToEnd();
                    x.Close();
                    noglowek = cm.Substring(0, cm.IndexOf("\n"));
                    // Same header rules as in UpgradeProcedur: at least 10 characters, then the
                    // "--Release " or "--Debug " prefix followed by a number.
                    if (noglowek.Substring(0, 10) == "--Release ")
                    {
                        string s = noglowek.Substring(10, noglowek.Length - 10);
                        wersjaWPliku = int.Parse(s);
                        release = true;
                    }
                    else if (noglowek.Substring(0, 8) == "--Debug ")
                    {
                        string s = noglowek.Substring(8, noglowek.Length - 8);
                        wersjaWPliku = int.Parse(s);
                        release = false;
                    }
                    else
                    {
                        ostatniKomunikat = "Nieprawidłowy nagłówek pliku SQL.TXT.\nWgraj aktualny plik SQL.TXT do katalogu " + Environment.CurrentDirectory;
                        if (pokazujKomunikaty)
                        {
                            OknaDialogowe.ErrorSzablon(ostatniKomunikat);
                        }
                        wersjaWPliku = 0;
                        release = false;
                    }
                }
                catch
                {
                    wersjaWPliku = 0;
                    release = false;
                }
            }
            else
            {
                wersjaWPliku = 0;
                return false;
            }
            return release;
        }
        public ArrayList AnalizaTabeli(string tabela)
        {
            // The returned list holds one element, the table's row count as text, or "0" when the
            // count query fails.
            ArrayList lista = new System.Collections.ArrayList();
            int i;
            string q = "";
            q = "select count(*) from " + tabela;
            try
            {
                i = baza.PolDajInt(q);
            }
            catch
            {
                i = 0;
            }
            lista.Add(i.ToString());
            q = "select Oper,DataCzas from " + tabela + " order by dataczas desc";
            try
            {
                i = baza.PolDajInt(q);
            }
            catch
            {
                i = 0;
            }
            return lista;
        }
        /// <summary>
        /// Konwersja typu SQL na Dbtype
        /// </summary>
        /// <param name="typ">typ SQL</param>
        /// <returns></returns>
        public DbType DBtyp(string typ)
        {
            DbType rdbType;
            // Matching ignores case. Character and text types map to DbType.String, floating-point
            // and money types to Double, and decimal to Decimal.
            switch (typ.ToLower())
            {
                case "smallint": rdbType = DbType.Int16; break;
                case "bigint": rdbType = DbType.Int64; break;
                case "nvarchar": 
                case "varchar": 
                case "char": 
                case "text": rdbType = DbType.String; break;
                case "int": rdbType = DbType.Int32; break;
                case "datetime": rdbType = DbType.DateTime; break;
                case "bit": rdbType = DbType.Boolean; break;
                case "decimal": rdbType = DbType.Decimal; break;
                case "double": 
                case "real": 
                case "float": 
                case "money": 
                    rdbType = DbType.Double; break;
                case "image":
                    rdbType = DbType.Binary; break;
                // Any other type, for example nchar, date or uniqueidentifier, records a message,
                // shows a warning when enabled and falls back to AnsiString.
                default:
                    AnalizaBazySql.ostatniKomunikat = "Niezdefiniowany w AnalizaBazySQL.DBTyp typ danych: " + typ + "!";
                    if (pokazujKomunikaty)
                    {
                        MessageBox.Show(Infra.Narzedzia.AnalizaBazySql.ostatniKomunikat, "Popraw Narzędzia.dll", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    rdbType = DbType.AnsiString; break;
            }
            return rdbType;
        }
    }
}

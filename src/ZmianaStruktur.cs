/*
 * Migrates a SQL Server database schema, step by step, from the version stored in XWersjaDb up to
 * a requested version. ZmianaStruktury first runs the fixed scripts for 1.1–1.4. It then uses
 * reflection to find the instance methods named WersjaX_Y and runs them in ascending order through
 * Wywolanie. For each step, Wywolanie skips it if the database is already at or past that version,
 * records the new version, loads that step's stored procedures from the XML-backed dtProcki table
 * and registers tables in UtilTabele. The fields baza, analBazy and splash are set once and shared
 * by every step, while the reached version and the procedure counter pass between steps through
 * ref parameters. A failed 1.1–1.4 script or version-row update only shows a message box when
 * pokazujKomunikaty is set, but a failed WersjaX_Y step or procedure load closes the splash and
 * throws ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    /// <summary>
    /// Zmiana struktur aktualizujaca XWersjaDb
    /// </summary>
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Versions are compared as x * 100 + y. For example, stored 1.7 against step 1.8 gives 107
        /// &lt; 108, so the step runs; against step 1.7 it gives 107 &lt; 107, so the step is
        /// skipped. The ref arguments carry the reached version and procedure counter back to the
        /// loop in ZmianaStruktury. newL1, newL2 and wersjaNewL2 are not read here.
        /// </summary>
        private void Wywolanie(ref int wersjaOldL1, ref int wersjaOldL2, ref int wersjaProc, int newL1, int newL2, int newNrProc, int wersjaNewL2, int x, int y, Wersjax_y wersjax_y)
        {
            // wykonuje prace zwiazane z jedna wersja bazy (x.y). Aktualizuje tabele XWersjaDb
            if (wersjaOldL1 * 100 + wersjaOldL2 < x * 100 + y)
            {
                // migracja struktury do nastepnej wersji (x.y) 
                baza.OtworzPolaczenie();
                // Everything thrown inside, including the ApplicationException raised just below
                // for a false result, ends in the catch that follows. That catch rethrows only the
                // message, so the caller sees the step's text.
                try
                {
                    // The delegate is a WersjaX_Y method bound to this instance. It runs on the
                    // connection opened just above, and a false result means the step did not
                    // succeed.
                    if (wersjax_y())
                    {
                        // Writes x.y into XWersjaDb. Because AktualizujXWersjaDb catches its own
                        // SQL errors, a failed write does not stop the migration.
                        AktualizujXWersjaDb(x, y);
                    }
                    else
                    {
                        // Any error while closing the splash is swallowed, so the step failure
                        // below is the one that surfaces.
                        try
                        {
                            splash.Close();
                        }
                        catch
                        {
                        }

                        baza.ZamknijPolaczenie();
                        throw new ApplicationException("Nie powiodła się zmiana struktur tabel do wersji " + x.ToString() + "." + y.ToString());
                    }
                }
                catch (Exception e)
                {
                    // Handles both a throwing step and the deliberate throw above. In the second
                    // case the splash and the connection are closed a second time here.
                    try
                    {
                        splash.Close();
                    }
                    catch
                    {
                    }

                    baza.ZamknijPolaczenie();
                    // Only the message is kept: the original exception type and stack are not
                    // passed on.
                    throw new ApplicationException(e.Message);
                }

                baza.ZamknijPolaczenie();
                // Setting the ref values lets later steps in the same loop compare against x.y
                // rather than the version read at start.
                wersjaOldL1 = x;
                wersjaOldL2 = y;

                try
                {
                    // Loads the procedures tied to x.y whose numbers lie above the current counter
                    // and at most newNrProc. wersjaProc comes back holding the last number loaded.
                    WczytajProceduryDla(x, y, newNrProc, ref wersjaProc);
                }
                catch (Exception e)
                {
                    try
                    {
                        // The connection needs no closing here, because WczytajProceduryDla closes
                        // its own connection before it throws.
                        splash.Close();
                    }
                    catch
                    {
                    }
                    throw new ApplicationException(e.Message);
                }

                // Runs after every applied step, so tables created by that step get an entry as
                // well.
                foreach (string tin in analBazy.DajNazwyTabel())
                {
                    // Tables whose names end in _LOG are never added to UtilTabele.
                    if (!tin.EndsWith("_LOG"))
                    {
                        // The insert runs only when UtilTabele exists as a user table and has no
                        // row for this name yet, so repeating it adds no duplicates. The name is
                        // passed twice, as @0 and @1, each as value, DbType.AnsiString and its
                        // length.
                        baza.PolBezW("if exists (select * from dbo.sysobjects where id = object_id('UtilTabele')and OBJECTPROPERTY(id,'IsUserTable') = 1) if not exists (select * from UtilTabele where NazwaTabeli = @0) insert into UtilTabele (NazwaTabeli, OpisTabeli) values (@1, '' )", tin, DbType.AnsiString, tin.Length, tin, DbType.AnsiString, tin.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Requires the XWersjaDB layout with a ModulDll column. It is called once, before the
        /// first step above 1.6, and either returns true or throws.
        /// </summary>
        private bool InitXWersjaDB()
        {
            // sprawdzenie tabeli XWersjaDB jest wykonane juz w metodzie nadrzednej
            string WersSQL = "SELECT * FROM XWersjaDB";
            // All rows are read into one DataTable, and both checks below filter that single copy
            // through its DefaultView.
            DataTable dtWersDB = baza.PolDajDT_DA(WersSQL);
            if (dtWersDB.Rows.Count == 0)
            {
                throw new ApplicationException("Tabela XWersjaDB jest niezainicjowana! Brak rekordu! Wskazany kontakt z INFRA.");
            }

            // The row with an empty ModulDll holds the database version itself. Without it the
            // migration cannot go on, so this check throws.
            dtWersDB.DefaultView.RowFilter = "ModulDll=''"; // startujemy tylko z rejestrem dla poczatkowych i koncowych procedur
            if (dtWersDB.DefaultView.Count == 0)
            {
                throw new ApplicationException("Tabela XWersjaDB jest niezainicjowana! Brak rekordu ModulDll");
            }

            // sprawdzamy czy jest rejestr procedur...
            dtWersDB.DefaultView.RowFilter = "ModulDll='PROC'";
            // A missing PROC row is created here. An existing PROC row is left as it is.
            if (dtWersDB.DefaultView.Count == 0)
            {
                // zakladamy rejestr...
                try
                {
                    // The VALUES list is positional, so it relies on the table's column order:
                    // module name, two numbers, an empty string and today's date formatted
                    // yyyy-MM-dd.
                    WersSQL = "INSERT INTO XWersjaDB VALUES('PROC',0,0,'','" + DateTime.Today.ToString("yyyy-MM-dd") + "')";
                    baza.PolBezW(WersSQL);
                }
                catch (Exception e)
                {
                    throw new ApplicationException("Nie powiodla sie inicjacja tabeli XWersjaDB!\n" + e.Message);
                }
            }

            return true;
        }

        /// <summary>
        /// Loads, in one transaction, the procedures of dtProcki tagged with version nrLog.nrTab
        /// whose NrProc lies in the range (current counter, nrProc]. It saves the last NrProc into
        /// the PROC row and returns it through nrProcRet. It returns true, or throws after rolling
        /// back.
        /// </summary>
        private bool WczytajProceduryDla(int nrLog, int nrTab, int nrProc, ref int nrProcRet)
        {
            // Overwrites nrProcRet with the counter reported by analBazy before filtering. The
            // value passed in by the caller is therefore not used as the lower bound.
            analBazy.DajWersjeProc(ref nrProcRet);

            DataView dvProc = new DataView(ZmianaStruktur.dtProcki);
            // Example: with a counter of 5 and nrProc 9 for step 1.8, the filter keeps rows with
            // NrLog=1, NrTab=8 and NrProc from 6 to 9.
            dvProc.RowFilter = " NrLog=" + nrLog.ToString() + " AND NrTab=" + nrTab.ToString() + " AND NrProc<=" + nrProc.ToString() + " AND NrProc>" + nrProcRet.ToString();

            // If no row matches, the counter keeps its starting value, and the UPDATE below writes
            // that same value back.
            int nrProcN = nrProcRet;
            string NzProc = "";
            string TextProc = "";
            string ProcFun = "";

            baza.OtworzPolaczenie();
            // The transaction covers every DROP, every CREATE and the counter update, so a failure
            // anywhere rolls back the whole set.
            baza.OtworzTransakcje();

            try
            {
                for (int i = 0; i < dvProc.Count; i++)
                {
                    NzProc = dvProc[i]["NzProc"].ToString();
                    TextProc = dvProc[i]["TextProc"].ToString();
                    ProcFun = dvProc[i]["ProcFun"].ToString();

                    // ProcFun supplies the object kind between DROP and the name. The drop only
                    // runs when OBJECT_ID finds the object, so a procedure loaded for the first
                    // time needs no prior version.
                    string s1 = "IF OBJECT_ID('" + NzProc + "') IS NOT NULL \n" + "DROP " + ProcFun + " " + NzProc;

                    // A row with an empty name or empty text runs no SQL, but it still advances
                    // the counter below.
                    if (!(NzProc == "") & !(TextProc == ""))
                    {
                        baza.PolBezW(s1);
                        baza.PolBezW(TextProc);
                    }
                    // The counter ends at the NrProc of the last row visited. The view has no
                    // Sort, so that is the last row in the table's own order.
                    nrProcN = int.Parse(dvProc[i]["NrProc"].ToString());
                }

                try
                {
                    // Numer1 of the PROC row serves as the stored procedure counter.
                    baza.PolBezW("UPDATE XWersjaDB SET Numer1=" + nrProcN.ToString() + " WHERE ModulDll='PROC'");
                }
                catch (Exception e)
                {
                    baza.ZamknijTransakcje(false);
                    baza.ZamknijPolaczenie();
                    // This exception is caught by the outer catch below. That catch rolls back and
                    // closes again, then wraps the text with the procedure identifier.
                    throw new ApplicationException("Nie udał się zapis do XWersjaDb " + nrProcN.ToString() + "\n" + e.Message);
                }
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                // The message names the version, the upper procedure number and the last procedure
                // name attempted, followed by the inner error text.
                throw new ApplicationException("Nie udało się wczytanie procedury (" + nrLog.ToString() + "." + nrTab.ToString() + "." + nrProc.ToString() + ") " + NzProc + "\n" + e.Message);
            }

            baza.ZamknijTransakcje(true);
            baza.ZamknijPolaczenie();
            // The ref result is only updated after a successful commit.
            nrProcRet = nrProcN;

            return true;
        }

        /// <summary>
        /// Runs one of the 1.1–1.4 scripts. On failure it only shows a message box when
        /// pokazujKomunikaty is set and never throws, so ZmianaStruktury goes on to the next
        /// script. The ref parameters are not changed, and newL1/newL2 only feed the message.
        /// </summary>
        private void Zmiana(ref int liczba1, ref int liczba2, int newL1, int newL2, string sSQL)
        {
            try
            {
                baza.PolBezW(sSQL);
            }
            catch
            {
                if (pokazujKomunikaty)
                {
                    // The cursor is made visible before the modal box appears.
                    Cursor.Show();
                    MessageBox.Show("Zmiana struktury bazy danych do wersji " + newL1.ToString() + "." + newL2.ToString() + " nie powiodła się!",
                            "Zawiadom ZUI INFRA",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Records version liczba1.liczba2 in XWersjaDb. SQL errors are reported through a message
        /// box when pokazujKomunikaty is set and are never rethrown.
        /// </summary>
        private void AktualizujXWersjaDb(int liczba1, int liczba2)
        {
            string sSQL;

            //zmiana wersji tabel dla wersji a.b
            if ((liczba1 < 2) && (liczba2 <= 5))
            {
                // Covers versions up to 1.5. The table layout created by the 1.1 script has no
                // ModulDll column, so the UPDATE has no WHERE clause and changes every row.
                sSQL = "update XWersjaDb set Numer1=" + liczba1.ToString() +
                                           (", Numer2=" + liczba2.ToString() + ", DataAktual=getdate()");
            }
            else
            {
                // From 1.6 on, only the row with an empty ModulDll, the database version row, is
                // updated.
                sSQL = "update XWersjaDb set Numer1=" + liczba1.ToString() +
                                          (", Numer2=" + liczba2.ToString() + ", DataAktual=getdate()") +
                                          ", ModulDll='', Oper='' where ModulDll=''";
            }

            try
            {
                baza.PolBezW(sSQL);
            }
            catch
            {
                if (pokazujKomunikaty)
                {
                    Cursor.Show();
                    MessageBox.Show("Zmiana struktury bazy danych do wersji " + liczba1.ToString() + "." + liczba2.ToString() + " nie powiodła się!",
                            "Zawiadom ZUI INFRA",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                }
            }

            // The same condition as the else branch above. Versions up to 1.5 have no PROC row to
            // reset.
            if ((liczba1 >= 2) || (liczba2 > 5))
            {
                // Resets Numer1 of the PROC row, the counter that WczytajProceduryDla later reads
                // and writes, to 0 for the new version.
                sSQL = "update XWersjaDb set Numer1=0" +
                                          (", DataAktual=getdate()") +
                                          ", ModulDll='PROC', Oper='' where ModulDll='PROC'";

                try
                {
                    baza.PolBezW(sSQL);
                }
                catch
                {
                    // Only this failure also stores its text in ostatniKomunikat.
                    ostatniKomunikat = "Zmiana struktury bazy danych do wersji " + liczba1.ToString() + "." + liczba2.ToString() + " nie powiodła się!";

                    if (pokazujKomunikaty)
                    {
                        Cursor.Show();
                        MessageBox.Show(ostatniKomunikat,
                                "Zawiadom ZUI INFRA",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Doprowadza bazę od zapisanej wersji do newL1.newL2: skrypty 1.1-1.4, a potem każdy krok
        /// WersjaX_Y po kolei przez Wywolanie (newNrProc to górny numer procedur wczytywanych w
        /// kroku). Rejestr procedur w XWersjaDb zakłada InitXWersjaDB, gdy tabela ma już układ z
        /// ModulDll (od 1.6), a procedury czyta się z pliku PLIK w bieżącym katalogu. Nieudany krok
        /// kończy zmianę wyjątkiem z jego komunikatem.
        /// </summary>
        public static void ZmianaStruktury(int newL1, int newL2, int newNrProc, DostepBd baza)
        {
            ZmianaStruktur zs = new ZmianaStruktur();
            zs.baza = baza;
            zs.analBazy = new AnalizaBazySql(baza);
            zs.splash = new SplashDialog("Zmiana struktur", "");
            DaneInstalacyjne.baza = baza;
            DataSet procedury = new DataSet();
            // The XML file is read from the process's current directory, not from the assembly's
            // location. Its first table becomes the shared static dtProcki, which
            // WczytajProceduryDla filters.
            procedury.ReadXml(Environment.CurrentDirectory + "\\" + PLIK);
            dtProcki = procedury.Tables[0];

            // All three counters start at 0. DajWersjeDb then fills in the version, while
            // wersjaProc is set later by WczytajProceduryDla.
            int wersjaL1 = 0, wersjaL2 = 0, wersjaProc = 0;
            string sSQL;
            zs.analBazy.DajWersjeDb(ref wersjaL1, ref wersjaL2);
            // Each threshold is checked against the version read before the scripts run. For
            // example, a database at 1.2 (102) skips 1.1 and 1.2 and runs only the 1.3 and 1.4
            // scripts.
            if (wersjaL1 * 100 + wersjaL2 < 101) { DajStringSql1_1(out sSQL); zs.Zmiana(ref wersjaL1, ref wersjaL2, 1, 1, sSQL); }
            if (wersjaL1 * 100 + wersjaL2 < 102) { DajStringSql1_2(out sSQL); zs.Zmiana(ref wersjaL1, ref wersjaL2, 1, 2, sSQL); }
            if (wersjaL1 * 100 + wersjaL2 < 103) { DajStringSql1_3(out sSQL); zs.Zmiana(ref wersjaL1, ref wersjaL2, 1, 3, sSQL); }
            if (wersjaL1 * 100 + wersjaL2 < 104) { DajStringSql1_4(out sSQL); zs.Zmiana(ref wersjaL1, ref wersjaL2, 1, 4, sSQL); }
            // skrypty 1.1-1.4 same zapisują swoją wersję
            zs.analBazy.DajWersjeDb(ref wersjaL1, ref wersjaL2);

            bool zainicjowana = false;
            // KrokiWersji returns the steps sorted by key, so they always run in ascending version
            // order.
            foreach (KeyValuePair<int, MethodInfo> krok in KrokiWersji())
            {
                // Steps above the target end the loop. For example, a target of 1.9 stops at a
                // step keyed 110.
                if (krok.Key > newL1 * 100 + newL2)
                    break;
                // The first step above 1.6 triggers a single InitXWersjaDB call. That call must
                // happen before AktualizujXWersjaDb touches the PROC row.
                if (krok.Key > 106 && !zainicjowana)
                {
                    zs.InitXWersjaDB();
                    zainicjowana = true;
                }
                // CreateDelegate binds the method to zs, so the step uses the same baza and
                // analBazy as the rest of the run. It throws if the method's signature does not
                // match Wersjax_y.
                Wersjax_y wersja = (Wersjax_y)Delegate.CreateDelegate(typeof(Wersjax_y), zs, krok.Value);
                // The key is split back into x and y. For example, 112 gives 112 / 100 = 1 and 112
                // % 100 = 12.
                zs.Wywolanie(ref wersjaL1, ref wersjaL2, ref wersjaProc, newL1, newL2, newNrProc, newL2, krok.Key / 100, krok.Key % 100, wersja);
            }
            // The splash is closed only on success. Failure paths close it before throwing.
            zs.splash.Close();
        }

        /// <summary>
        /// Kroki WersjaX_Y według wersji x * 100 + y (jak w Wywolanie), rosnąco.
        /// </summary>
        private static SortedList<int, MethodInfo> KrokiWersji()
        {
            SortedList<int, MethodInfo> kroki = new SortedList<int, MethodInfo>();
            // Only non-public instance methods are searched, so a public or static WersjaX_Y would
            // not become a step.
            foreach (MethodInfo m in typeof(ZmianaStruktur).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                Match w = Regex.Match(m.Name, @"^Wersja(\d+)_(\d+)$");
                // Two names that map to the same key, such as Wersja1_5 and Wersja1_05, make
                // SortedList.Add throw ArgumentException. A y of 100 or more would overlap with
                // the next major number.
                if (w.Success)
                    kroki.Add(int.Parse(w.Groups[1].Value) * 100 + int.Parse(w.Groups[2].Value), m);
            }
            return kroki;
        }

        /// <summary>
        /// Aktualizacja dll w bazie: wiersz XWersjaDb tej biblioteki (ModulDll = nazwa dll) dostaje
        /// jej wersję AnalizaBazySql.WERSJAL1.WERSJAL2 i datę; brakujący wiersz jest dopisywany.
        /// </summary>
        private void WpiszDLLdoSQL()
        {
            // The assembly's simple name is the ModulDll key of this library's row.
            string modul = typeof(ZmianaStruktur).Assembly.GetName().Name;
            // The update and the insert share one statement, so a single call works whether or not
            // the row exists. The versions are sent as Int16, matching the smallint Numer1/Numer2
            // columns.
            baza.PolBezW(@"if exists (select * from XWersjaDb where ModulDll=@0)
    update XWersjaDb set Numer1=@1, Numer2=@2, DataAktual=getdate() where ModulDll=@0
else
    insert into XWersjaDb (ModulDll, Numer1, Numer2, Oper, DataAktual) values (@0, @1, @2, '', getdate())",
                modul, DbType.AnsiString, modul.Length,
                AnalizaBazySql.WERSJAL1, DbType.Int16, 2,
                AnalizaBazySql.WERSJAL2, DbType.Int16, 2);
        }

        #region metody statyczne zwracajace zapytania SQL
        #region zapytania SQL

        private static void DajStringSql1_1(out string sSQL)
        {
            //==================================
            // Zwraca aktualny stan struktury do wersji 1.1, tylko tabele
            //==================================
            //
            // Wykona logiczne bloki kodu (SQLowe) wewnetrzne i wszystkie sie powioda totez drugi tez sie uda
            sSQL = @"
declare @e1 int, @e2 int, @e3 int, @e4 int
select @e4=0
begin tran
create table dbo.XWersjaDb (
	Numer1 smallint not null,
	Numer2 smallint not null,
	DataAktual datetime not null) ON 'PRIMARY'

select @e1 = @@error

alter table dbo.XWersjaDb
	add constraint XWersjaDb_PK primary key clustered (Numer1, Numer2)

select @e2=@@error

insert into XWersjaDb values(1,0,GETDATE())

select @e3=@@error

if @e1+@e2+@e3 = 0
begin
 create table dbo.KPParGlob ( 
	OkresO smallint not null,
	SyParam varchar(10) not null,
	Typ char(1) not null,
	Tekst varchar(50) default '''''' not null,
	NaParam varchar(30) default '''''' not null,
	DodOpis varchar(60) not null,
	Status varchar(2) default '''''' not null,
	Aktywna bit not null,
	Oper varchar(10) not null,
	DataCzas datetime not null) ON 'PRIMARY'  

 select @e4 = @@error

 alter table dbo.KPParGlob
	add constraint KPParGlog_PK primary key clustered (OkresO, SyParam)   
end

if @@error+@e1+@e2+@e3+@e4 > 0
	rollback tran
else
begin
	update XWersjaDb set Numer1=1, Numer2=1, DataAktual=getdate()
	if @@error>0
		rollback tran
	else
		commit tran
end
";
        }

        private static void DajStringSql1_2(out string sSQL)
        {
            //==================================
            // Zwraca aktualny stan struktury do wersji 1.2, tylko tabele KadrPlac
            //==================================

            sSQL = @"
declare @e int
select @e=0

begin tran

create table XSlPow ( 
	NPowiat varchar(50) not null,
	SyWoj varchar(2) not null,
	LpPow smallint not null,
	Status char(1) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
select @e=@e+@@error

alter table XSlPow
	add constraint XSlPow_PK primary key (LpPow)   
select @e=@e+@@error

create table XSlWoj ( 
	NWojew varchar(50) not null,
	Status char(1) not null,
	SyWoj varchar(2) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
select @e=@e+@@error

alter table XSlWoj
	add constraint XSlWoj_PK primary key (SyWoj)   
select @e=@e+@@error

create table XSlMiast ( 
	NrMiasta smallint not null,
	NMiasta varchar(50) not null,
	LpGmina smallint null,
	SyKraj varchar(2) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
select @e=@e+@@error

alter table XSlMiast
	add constraint XSlMiast_PK primary key (NrMiasta)   
select @e=@e+@@error

create table KPKOP ( 
	NrEwid int not null,
	SySlow varchar(2) not null,
	StatusUm char(1) not null,
	ImieOjca varchar(15) not null,
	ImieMatki varchar(15) not null,
	NazRodMatki varchar(30) not null,
	NazRodowe varchar(30) not null,
	MiejsceUrodz varchar(30) not null,
	Plec char(1) not null,
	KodWykszt varchar(7) null,
	TytulNauk varchar(7) null,
	EmRen char(1) not null,
	DataEmRen datetime null,
	DataAtual datetime not null,
	OperAkual varchar(10) not null,
	OperKadr varchar(10) not null,
	OperPlac varchar(10) not null,
	StanCyw char(1) not null,
	ObywKraj varchar(2) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
select @e=@e+@@error

alter table KPKOP
	add constraint KPKOP_PK primary key (NrEwid)   
select @e=@e+@@error

create table XKOP ( 
	SySlow varchar(2) not null,
	NrEwid int not null,
	Status char(1) not null,
	Nazwisko varchar(50) not null,
	Imie1 varchar(15) not null,
	Imie2 varchar(15) not null,
	PESEL char(10) not null,
	NIP char(13) not null,
	AdStNrMiasta smallint null,
	AdStNrPoczta smallint null,
	AdStKod varchar(15) not null,
	AdStUlica varchar(50) not null,
	AdStNrDomu varchar(10) not null,
	AdStNrMiesz varchar(10) not null,
	AdTNrMiasta smallint null,
	AdTNrPoczta smallint null,
	AdTKod varchar(15) not null,
	AdTUlica varchar(50) not null,
	AdTNrDomu varchar(10) not null,
	AdTNrMiesz varchar(10) not null,
	AdKNrMiasta smallint null,
	AdNrKPoczta smallint null,
	AdKKod varchar(15) not null,
	AdKUlica varchar(50) not null,
	AdKNrDomu varchar(10) not null,
	AdKNrMiesz varchar(10) not null,
	NrUS varchar(3) null,
	DataUrodz datetime not null,
	NrAkt varchar(10) not null,
	DataZaloz datetime not null,
	OperZaloz varchar(10) not null,
	ZgodaNaPrzetw char(1) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
select @e=@e+@@error

alter table XKOP
	add constraint XKOP_PK primary key (NrEwid, SySlow)   
select @e=@e+@@error


create table XSlGmin ( 
	NGmina varchar(50) not null,
	Status char(1) not null,
	LpGmina smallint not null,
	LpPow smallint not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
select @e=@e+@@error

alter table XSlGmin
	add constraint XSlGmin_PK primary key (LpGmina)   
select @e=@e+@@error


create table XSlUS ( 
	NrUS varchar(3) not null,
	NzUS1 varchar(54) not null,
	NzUS2 varchar(54) not null,
	KodPoczt varchar(15) not null,
	NrMiasta smallint not null,
	Ulica varchar(50) not null,
	NrDomu varchar(10) not null,
	NrMieszk varchar(10) not null,
	KontoPDOF varchar(54) not null,
	KontoPDOP varchar(54) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
select @e=@e+@@error

alter table XSlUS
	add constraint XSlUS_PK primary key (NrUS)   
select @e=@e+@@error


alter table XSlPow
	add constraint XSlWoj_XSlPow_FK1 foreign key (SyWoj)
	 references XSlWoj (SyWoj) on update no action on delete no action  
select @e=@e+@@error

alter table XSlMiast
	add constraint XSlGmin_XSlMiast_FK1 foreign key (LpGmina)
	 references XSlGmin (LpGmina) on update no action on delete no action  
select @e=@e+@@error

alter table XSlMiast
	add constraint XPanstwa_XSlMiast_FK1 foreign key (SyKraj)
	 references dbo.XPanstwa (SyKraj) on update no action on delete no action  
select @e=@e+@@error

alter table KPKOP
	add constraint XKOP_KPKOP_FK1 foreign key (NrEwid,SySlow)
	 references XKOP (NrEwid,SySlow) on update no action on delete no action  
select @e=@e+@@error

alter table KPKOP
	add constraint XPanstwa_KPKOP_FK1 foreign key (ObywKraj)
	 references dbo.XPanstwa (SyKraj) on update no action on delete no action  
select @e=@e+@@error

alter table XKOP
	add constraint XSlMiast_XKOP_FK1 foreign key (AdStNrMiasta)
	 references XSlMiast (NrMiasta) on update no action on delete no action  
select @e=@e+@@error

alter table XKOP
	add constraint XSlMiast_XKOP_FK2 foreign key (AdTNrMiasta)
	 references XSlMiast (NrMiasta) on update no action on delete no action  
select @e=@e+@@error

alter table XKOP
	add constraint XSlMiast_XKOP_FK3 foreign key (AdKNrMiasta)
	 references XSlMiast (NrMiasta) on update no action on delete no action  
select @e=@e+@@error

alter table XKOP
	add constraint XSlMiast_XKOP_FK4 foreign key (AdStNrPoczta)
	 references XSlMiast (NrMiasta) on update no action on delete no action  
select @e=@e+@@error

alter table XKOP
	add constraint XSlMiast_XKOP_FK5 foreign key (AdNrKPoczta)
	 references XSlMiast (NrMiasta) on update no action on delete no action  
select @e=@e+@@error

alter table XKOP
	add constraint XSlMiast_XKOP_FK6 foreign key (AdTNrPoczta)
	 references XSlMiast (NrMiasta) on update no action on delete no action  
select @e=@e+@@error

alter table XKOP
	add constraint XNagObEw_XKOP_FK1 foreign key (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action  
select @e=@e+@@error

alter table XKOP
	add constraint XSlUS_XKOP_FK1 foreign key (NrUS)
	 references XSlUS (NrUS) on update no action on delete no action  
select @e=@e+@@error

alter table XSlGmin
	add constraint XSlPow_XSlGmin_FK1 foreign key (LpPow)
	 references XSlPow (LpPow) on update no action on delete no action  
select @e=@e+@@error

alter table XSlUS
	add constraint XSlMiast_XSlUS_FK1 foreign key (NrMiasta)
	 references XSlMiast (NrMiasta) on update no action on delete no action  
select @e=@e+@@error

if @e > 0
	rollback tran
else
begin
	update XWersjaDb set Numer1=1, Numer2=2, DataAktual=getdate()
	if @@error>0
		rollback tran
	else
      commit tran
end
";
        }

        /// <summary>
        /// Creates the header and item tables ISVATUENag and ISVATUEPoz with their keys. The items
        /// are linked both to the header and to WNTNagDok, which must already exist. Any
        /// accumulated error rolls back, otherwise the script sets 1.3.
        /// </summary>
        private static void DajStringSql1_3(out string sSQL)
        {
            sSQL = @"
declare @e int
select @e=0

begin tran
create table ISVATUEPoz ( 
	Rok smallint not null,
	Kwartal smallint not null,
	NrDekl smallint not null,
	WersjaDekl smallint not null,
	OkresO smallint not null,
	Mies smallint not null,
	TypObr char(1) not null,
	NrKpl smallint not null,
	SyRoDok varchar(6) not null,
	NrDok varchar(20) not null,
	Str3 bit not null,
	KrajKth varchar(2) not null,
	NIP varchar(20) not null,
	WarPodstVAT decimal(11,2) not null,
	WarPLZ decimal(11,2) not null,
	WEdycji bit not null,
	OperEd varchar(10) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
select @e=@e+@@error

alter table ISVATUEPoz
	add constraint ISVATUEPoz_PK primary key (Rok, Kwartal, NrDekl, WersjaDekl)   
select @e=@e+@@error


create table ISVATUENag ( 
	Rok smallint not null,
	Kwartal smallint not null,
	NrDekl smallint not null,
	WersjaDekl smallint not null,
	Generacja char(1) not null,
	NaZobow1 varchar(30) not null,
	NaZobow2 varchar(30) not null,
	NaZobow3 varchar(30) not null,
	UlicaZobow varchar(30) not null,
	KodPocztZobow varchar(15) not null,
	NIPZobow varchar(20) not null,
	RodzPod char(1) not null,
	DataUrodz datetime null,
	UrzadSkarb varchar(100) not null,
	KrajZobow varchar(30) not null,
	WojZobow varchar(30) not null,
	PowiatZobow varchar(30) not null,
	GminaZobow varchar(30) not null,
	NrDomuZobow varchar(10) not null,
	NrLokaluZobow varchar(10) not null,
	MiejscZobow varchar(30) not null,
	PocztaZobow varchar(30) not null,
	Imie varchar(20) not null,
	Nazwisko varchar(50) not null,
	Tel varchar(20) not null,
	IloUEA smallint not null,
	IloUEB smallint not null,
	DzDeklar datetime null,
	Status varchar(2) not null,
	Wydrukowano smallint not null,
	Potw bit not null,
	PrzekazUS bit not null,
	OperEd varchar(10) not null,
	WEdycji bit not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
select @e=@e+@@error

alter table ISVATUENag
	add constraint ISVATUENag_PK primary key (Rok, Kwartal, NrDekl, WersjaDekl)   
select @e=@e+@@error


alter table ISVATUEPoz
	add constraint ISVATUENag_ISVATUEPoz_FK1 foreign key (
		Rok,
		Kwartal,
		NrDekl,
		WersjaDekl)
	 references ISVATUENag (
		Rok,
		Kwartal,
		NrDekl,
		WersjaDekl) on update no action on delete no action  
select @e=@e+@@error


alter table ISVATUEPoz
	add constraint WNTNagDok_ISVATUEPoz_FK1 foreign key (
		OkresO,
		Mies,
		TypObr,
		NrKpl,
		SyRoDok,
		NrDok,
		Rok)
	 references WNTNagDok (
		OkresO,
		Mies,
		TypObr,
		NrKpl,
		SyRoDok,
		NrDok,
		Rok) on update no action on delete no action  
select @e=@e+@@error


if @e > 0
	rollback tran
else
begin
	update XWersjaDb set Numer1=1, Numer2=3, DataAktual=getdate()
	if @@error>0
		rollback tran
	else
		commit tran
end
";
        }

        /// <summary>
        /// Rebuilds ISVATUEPoz with a new Lp column. Existing rows are copied to ISVATUEPoz_tmp,
        /// the constraints and the table are dropped, and the table is recreated. The rows are then
        /// copied back with Lp = 0, after which the foreign keys are restored and the primary key
        /// is widened to include Lp. Rows that were unique under the old four-column key stay
        /// unique with Lp 0. OperEd from the 1.3 layout is not carried over.
        /// </summary>
        private static void DajStringSql1_4(out string sSQL)
        {
            #region SQLe
            sSQL = @"
declare @e int
select @e=0

begin tran
select * into ISVATUEPoz_tmp from ISVATUEPoz
select @e=@e+@@error

alter table ISVATUEPoz
	drop constraint ISVATUENag_ISVATUEPoz_FK1 
select @e=@e+@@error

alter table ISVATUEPoz
	drop constraint WNTNagDok_ISVATUEPoz_FK1 
select @e=@e+@@error

drop table ISVATUEPoz
select @e=@e+@@error

create table ISVATUEPoz ( 
	Rok smallint not null,
	Kwartal smallint not null,
	NrDekl smallint not null,
	WersjaDekl smallint not null,
	Lp smallint not null,
	OkresO smallint not null,
	Mies smallint not null,
	TypObr char(1) not null,
	NrKpl smallint not null,
	SyRoDok varchar(6) not null,
	NrDok varchar(20) not null,
	Str3 bit not null,
	KrajKth varchar(2) not null,
	NIP varchar(20) not null,
	WarPodstVAT decimal(11,2) not null,
	WarPLZ decimal(11,2) not null,
	WEdycji bit not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
select @e=@e+@@error

insert into ISVATUEPoz 
    select Rok, 
           Kwartal, 
           NrDekl, 
           WersjaDekl, 
           0,
           OkresO, 
           Mies, 
           TypObr, 
           NrKpl, 
           SyRoDok, 
           NrDok, 
           Str3, 
           KrajKth, 
           NIP, 
           WarPodstVAT, 
           WarPLZ, 
           WEdycji, 
           Oper, 
           DataCzas  
    from ISVATUEPoz_tmp
select @e=@e+@@error

drop table ISVATUEPoz_tmp
select @e=@e+@@error

alter table ISVATUEPoz
	add constraint ISVATUENag_ISVATUEPoz_FK1 foreign key (
		Rok,
		Kwartal,
		NrDekl,
		WersjaDekl)
	 references ISVATUENag (
		Rok,
		Kwartal,
		NrDekl,
		WersjaDekl) on update no action on delete no action  
select @e=@e+@@error

alter table ISVATUEPoz
	add constraint WNTNagDok_ISVATUEPoz_FK1 foreign key (
		OkresO,
		Mies,
		TypObr,
		NrKpl,
		SyRoDok,
		NrDok,
		Rok)
	 references WNTNagDok (
		OkresO,
		Mies,
		TypObr,
		NrKpl,
		SyRoDok,
		NrDok,
		Rok) on update no action on delete no action  
select @e=@e+@@error

alter table ISVATUEPoz
	add constraint ISVATUEPoz_PK primary key (Rok, Kwartal, NrDekl, WersjaDekl, Lp)   
select @e=@e+@@error

if @e > 0
	rollback tran
else
begin
	update XWersjaDb set Numer1=1, Numer2=4, DataAktual=getdate()
	if @@error>0
		rollback tran
	else
		commit tran
end";
            #endregion SQLe
        }

        #endregion
        #endregion
    }
}

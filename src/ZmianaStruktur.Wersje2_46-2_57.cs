/*
 * Brings a database schema up through versions 2.46 to 2.57, with one private method per version;
 * each returns true on success and false on the first step that fails. Every method shows its step
 * on the splash, calls analBazy.DajSingleMode(true), does its work, and ends with
 * DajSingleMode(false). Column changes and foreign keys are handed to analBazy as ArrayLists of
 * DefPolTabeli or KluczeObce entries, and whole tables are created with raw SQL run through baza.
 * The raw SQL blocks share one pattern: open a transaction, commit on success, or on an exception
 * roll back, store the text in ostatniKomunikat, show it when pokazujKomunikaty is set, and return
 * false. Steps within a version run in order, because later steps need columns, tables or dropped
 * keys from earlier ones.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    /// <summary>
    /// Pozwala zmieniac struktury bazy danych w trakcie zmiany wersji programu
    /// </summary>
    public partial class ZmianaStruktur
    {

        /// <summary>
        /// zmiany wersji 2.46
        /// </summary>
        private bool Wersja2_46()
        {
            // The splash text is updated first so the user sees which version step is running if a
            // later step fails or blocks.
            splash.Napis = "Zmieniam struktury do wersji 2.46";
            // Every change below runs between this call and the matching DajSingleMode(false) at
            // the end. A false return here stops the version before anything is changed.
            if (!analBazy.DajSingleMode(true)) return false;

            // defs is reused for every batch and cleared before each one, so a batch never carries
            // entries from the one before it.
            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();
            DataTable dt = new DataTable();

            //dodanie pol SyZak, SyZakWybierane do kadr plac
            defs.Clear();
            // SyZak is added as a nullable varchar(3) column. The fill below writes at most three
            // characters to match that width.
            defs.Add(new DefPolTabeli(27, "SyZak", "varchar", 3, 0, 0, "", true, "null"));
            // The column must exist before the update loop below writes to KPPodatki.SyZak.
            if (!analBazy.DodajPolaDoTabeli("KPPodatki", defs)) return false;

            //wypelnianie pola KPPodatki.SyZak
            string zapytanie = @"            
                select * from KPPodatki
                ";
            // The whole fill runs in one transaction. A parse error, a query error or a failed
            // update rolls back every row already updated.
            try
            {
                // All KPPodatki rows are read into memory before the transaction opens, so the
                // loop walks a fixed snapshot while it updates the same table.
                dt = baza.PolDajDT_DA(zapytanie);
                baza.OtworzTransakcje();
                string _syZakDefSys = "";
                try
                {
                    // This is the fallback plant code: SyZak from XZaklady for dictionary XSZ,
                    // ordered so the newest OkresO comes first. If the query throws, the fallback
                    // becomes an empty string and the fill continues.
                    _syZakDefSys = baza.PolDajStr("select SyZak from XZaklady where SySlow='XSZ' order by OkresO desc, SyZak");
                }
                catch
                {
                    _syZakDefSys = "";
                }
                foreach (DataRow r in dt.Rows)
                {
                    // The key columns are parsed with int.Parse. A value that is not an integer
                    // throws, and the outer catch then rolls back the whole fill.
                    int nrListy = int.Parse(r["NrListy"].ToString());
                    int nrEwid = int.Parse(r["NrEwid"].ToString());
                    int lpZapisu = int.Parse(r["LpZapisu"].ToString());
                    // Each row starts with the fallback. Only rows with a payroll list number
                    // above zero can get another value.
                    string syZak = _syZakDefSys;
                    // With NrListy of zero or less, the row keeps the fallback code and skips the
                    // lookup in KPWyplatyOsoby.
                    if (nrListy > 0)
                    {
                        //odmiana dla wyplaconych
                        DataTable tw = baza.PolDajDT_DA("select * from KPWyplatyOsoby where RejestrLP=@0 and RokObrach=@1 " +
                            "and McObrach=@2 and NrListy=@3 and NrEwid=@4",
                            r["RejestrLP"].ToString()[0], DbType.StringFixedLength, 1,
                            int.Parse(r["RokObrach"].ToString()), DbType.Int16, 16,
                            int.Parse(r["McObrach"].ToString()), DbType.Int16, 16,
                            nrListy, DbType.Int16, 16,
                            nrEwid, DbType.Int32, 32);
                        // A null table leaves syZak at the fallback. With an empty table, the
                        // checks below still run on the fallback value.
                        if (tw != null)
                        {
                            if (tw.Rows.Count > 0)
                            {
                                // The plant comes from the first matching payout row and is cut to
                                // three characters for the varchar(3) column. For example, "ABCD"
                                // becomes "ABC".
                                syZak = tw.Rows[0]["Zaklad"].ToString();
                                if (syZak.Length > 3)
                                    syZak = syZak.Substring(0, 3);
                            }
                            // An empty plant from the payout row, or an empty fallback, is
                            // replaced by the fallback.
                            if (syZak.Length == 0)
                                syZak = _syZakDefSys;
                            try
                            {
                                // Only codes that parse as a non-zero integer are kept. "0" or
                                // "000" parse to 0 and are replaced, "ABC" throws and is replaced
                                // in the catch, and "012" parses to 12 and is stored as "012".
                                if (int.Parse(syZak) == 0)
                                    syZak = _syZakDefSys;
                            }
                            catch
                            {
                                syZak = _syZakDefSys;
                            }
                        }
                    }
                    // Rows are matched only by NrEwid and LpZapisu, and each update stamps Oper
                    // and DataCzas. The parameter size is the string's current length.
                    baza.PolBezW("update KPPodatki set SyZak=@0, Oper='GenerSQL', DataCzas=GetDate() " +
                        "where NrEwid=@1 and LpZapisu=@2", syZak, DbType.AnsiString, syZak.Length,
                        nrEwid, DbType.Int32, 32,
                        lpZapisu, DbType.Int32, 32);
                }
                // Commit happens once, after every row is written.
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                // Any exception from the read, the lookups or the updates ends here. The failure
                // text is kept in ostatniKomunikat for the caller and shown only when
                // pokazujKomunikaty is set.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //algorytm 20 na WaryKPWyliczZasilek dostaje jako domyslna wartosc parametru2 -1
            //to ma spowodowac, ze przy zasilkach chorobowych powinny byc uwzgledniane inne extunitsy
            try
            {
                baza.OtworzTransakcje();
                // The update runs in its own transaction, so a failure here does not undo the
                // SyZak fill already committed above.
                baza.PolBezW("update KPAlgorytmy set Wart_Par2='-1' where NrAlgorytmu=20");
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //tabele do parametrow kalkulatora kp
            //KPTPowEKPLPZaklad
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPTPowEKPLPZaklad') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPTPowEKPLPZaklad (
                SyZak varchar(3) not null,
                RodzajGodzin char(1) not null,
                KodGodz0 varchar(8) not null,
                KodGodz1_50 varchar(8) not null,
                KodGodz1_100 varchar(8) not null,
                KodGodz1_Noc varchar(8) not null,
                KodGodz2 varchar(8) not null,
                KodGodz3 varchar(8) not null,
                KodGodzWolne varchar(8) not null,
                KodGodzSiN varchar(8) not null,
                KodGodzSwBranz varchar(8) not null,
                KodGodz2Zm varchar(8) not null,
                KodGodz3Zm varchar(8) not null,
                KodGodzSzk1 varchar(8) not null,
                KodGodzSzk2 varchar(8) not null,
                KodGodzSzk3 varchar(8) not null,
                KodGodzSzk4 varchar(8) not null,
                KodGodzNiebezp varchar(8) not null,
                CzyDniWolneJakNiedziele bit not null,
                NrTabSkladkiWypadkowej smallint not null,
                LimitGodzNadliczRok smallint not null,
                Kod_20 varchar(8) not null,
                Kod_21 varchar(8) not null,
                Kod_22 varchar(8) not null,
                Kod_23 varchar(8) not null,
                Kod_24 varchar(8) not null,
                Kod_25 varchar(8) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPTPowEKPLPZaklad
                add constraint KPTPowEKPLPZaklad_PK primary key clustered 
                (SyZak, RodzajGodzin)
            end
            ";
            // The script is guarded by a check in sysobjects for a user table of that name, so
            // running it again on an upgraded database does nothing. The primary key (SyZak,
            // RodzajGodzin) allows one row of hour codes per plant and hour kind.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //KPParZaklad
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPParZaklad') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPParZaklad (
                OkresO smallint not null,
                SyParam varchar(30) not null,
                SyZak varchar(3) not null,
                TekstParam varchar(512) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPParZaklad
                add constraint KPParZaklad_PK primary key clustered 
                (OkresO, SyParam, SyZak)
            alter table KPParZaklad
                add constraint XOkresy_KPParZaklad_FK1 foreign key 
                    (OkresO)
                    references XOkresy
                    (OkresO)
                    on update cascade on delete cascade
            end
            ";
            // KPParZaklad keys on period, parameter and plant. Its foreign key to XOkresy cascades
            // both ways, so changing or deleting a period changes or deletes its plant parameters
            // with it.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //KPLimityZUSNiepelnosp
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPLimityZUSNiepelnosp') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPLimityZUSNiepelnosp (
                RokMiesiac smallint not null,
                StanZatrAllEtatyMcLimit decimal(10,3) not null,
                StanZatrAllEtatyMcReal decimal(10,3) not null,
                StanZatrInwalEtatyMcReal decimal(10,3) not null,
                WskZatrInwalMcLimit decimal(5,2) not null,
                WskZatrInwalMcReal decimal(5,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPLimityZUSNiepelnosp
                add constraint KPLimityZUSNiepelnosp_PK primary key clustered 
                (RokMiesiac)
            end
            ";
            // The key RokMiesiac is created as smallint here. Wersja2_54 widens it to int.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //KPPodatkiOswiadczRok.CzyPodnosicStopePodatkuUC
            defs.Clear();
            // A non-null bit column is added with 0 as its value, so existing rows get a defined
            // flag.
            defs.Add(new DefPolTabeli(27, "CzyPodnosicStopePodatkuUC", "bit", 1, 0, 0, "0", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("KPPodatkiOswiadczRok", defs)) return false;

            //KPWyplatyOsoby.NazwiskoImie
            defs.Clear();
            // NazwiskoImie is added as not null with a single space as its value, so rows the fill
            // below does not touch still hold a non-null value.
            defs.Add(new DefPolTabeli(16, "NazwiskoImie", "varchar(50)", 1, 0, 0, "", false, "' '"));
            if (!analBazy.DodajPolaDoTabeli("KPWyplatyOsoby", defs)) return false;
            //uzupelnienie nazwisko i imie na kp osoby
            dt = baza.PolDajDT_DA("select distinct NrEwid from KPWyplatyOsoby");
            foreach (DataRow r in dt.Rows)
            {
                // s holds one person's text, built in SQL as surname, first name and second name
                // joined by single spaces. For example, "A", "B" and "C" give "A B C", and "A",
                // "B" and "" give "A B " with a trailing space.
                string s = "";
                zapytanie = "select Nazwisko + ' ' + Imie1 + ' '+ Imie2 as NazwiskoImie from XKOP " +
                    "where SySlow='XKP' and NrEwid = @0";
                s = baza.PolDajStr(zapytanie, int.Parse(r["NrEwid"].ToString()), DbType.Int32, 32);
                // All KPWyplatyOsoby rows for that NrEwid get the same text, and each update
                // stamps Oper and DataCzas.
                baza.PolBezW("update KPWyplatyOsoby set NazwiskoImie=@0, Oper='GenerSQL', DataCzas=GetDate() " +
                    "where NrEwid=@1", s, DbType.AnsiString, s.Length, int.Parse(r["NrEwid"].ToString()), DbType.Int32, 32);
            }

            // Leaving the mode is the last step, and only after it does the method report success.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_46()

        /// <summary>
        /// zmiany wersji 2.47
        /// </summary>
        private bool Wersja2_47()
        {
            // This version makes no schema changes. It only updates the splash and enters and
            // leaves the mode, so the upgrade chain can pass through 2.47.
            splash.Napis = "Zmieniam struktury do wersji 2.47";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();
            DataTable dt = new DataTable();

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_47()

        /// <summary>
        /// zmiany wersji 2.48
        /// </summary>
        private bool Wersja2_48()
        {
            // Like 2.47, this version makes no schema changes and only enters and leaves the mode.
            splash.Napis = "Zmieniam struktury do wersji 2.48";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();
            DataTable dt = new DataTable();

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_48()

        /// <summary>
        /// zmiany wersji 2.49
        /// </summary>
        private bool Wersja2_49()
        {
            // Each group below (columns, then keys, then type changes, then more columns and keys)
            // depends on the earlier groups, so their order must be kept.
            splash.Napis = "Zmieniam struktury do wersji 2.49";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();
            DataTable dt = new DataTable();

            //serwitut na grunta/rejestr
            //FKGruntyRejestr.StatusDecyzji
            defs.Clear();
            // StatusDecyzji is not null with '' as its value. SymbolKlasyfikacji is built with the
            // shorter constructor, which gives the nullable form used elsewhere in this file.
            defs.Add(new DefPolTabeli(6, "StatusDecyzji", "varchar", 4, 0, 0, "", false, "''"));
            defs.Add(new DefPolTabeli(8, "SymbolKlasyfikacji", "varchar", 4, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("FKGruntyRejestr", defs)) return false;

            //FKGruntyRejestr.SymbolKlasyfikacji
            defs.Clear();
            defs.Add(new KluczeObce("FKGruntyKlasyfikacja_FKGruntyRejestr_FK1", "FKGruntyKlasyfikacja",
                "SymbolKlasyfikacji", "no action", "no action"));
            if (!analBazy.DodajFK("FKGruntyRejestr", defs)) return false;

            //FKGruntyOplaty.Kwoty
            defs.Clear();
            // ZmienDefPol changes the existing KwotaOplaty column to decimal(12,2) rather than
            // adding a column.
            defs.Add(new DefPolTabeli(0, "KwotaOplaty", "decimal", 0, 12, 2, "", false, "0"));
            if (!analBazy.ZmienDefPol("FKGruntyOplaty", defs)) return false;

            //FKGruntyOplaty.KwotaNetto
            defs.Clear();
            // The five new columns are added in one batch. OkresO and PozVat must exist before the
            // key below refers to them.
            defs.Add(new DefPolTabeli(6, "KwotaNetto", "decimal", 0, 12, 2, "", false, "0"));
            defs.Add(new DefPolTabeli(7, "KwotaVat", "decimal", 0, 12, 2, "", false, "0"));
            defs.Add(new DefPolTabeli(8, "PozVat", "varchar", 5, 0, 0, "", true));
            defs.Add(new DefPolTabeli(9, "ProcVat", "smallint", 2, 0, 0, "", false, "0"));
            defs.Add(new DefPolTabeli(10, "OkresO", "smallint", 2, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("FKGruntyOplaty", defs)) return false;

            //FKGruntyOplaty.klucze
            defs.Clear();
            // Both entries share one constraint name, so together they describe one key on
            // (OkresO, PozVat) pointing at XTabVat.
            defs.Add(new KluczeObce("XTabVat_FKGruntyOplaty_FK1", "XTabVat",
                "OkresO", "no action", "no action"));
            defs.Add(new KluczeObce("XTabVat_FKGruntyOplaty_FK1", "XTabVat",
                "PozVat", "no action", "no action"));
            if (!analBazy.DodajFK("FKGruntyOplaty", defs)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_49()

        /// <summary>
        /// zmiany wersji 2.50
        /// </summary>
        private bool Wersja2_50()
        {
            // Only column widths change in this version, so no transaction or raw SQL is used.
            splash.Napis = "Zmieniam struktury do wersji 2.50";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();

            //FKRDekretyRozliczeniaTemp NrRozliczenia uzytkownik-> 50 znakow
            defs.Clear();
            // NrRozliczenia is widened to varchar(50) in the temporary table and the main table
            // alike, so values copied between them are not cut.
            defs.Add(new DefPolTabeli(0, "NrRozliczenia", "varchar", 50, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("FKRDekretyRozliczeniaTemp", defs)) return false;
            defs.Clear();
            defs.Add(new DefPolTabeli(0, "NrRozliczenia", "varchar", 50, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("FKRDekretyRozliczenia", defs)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_50()

        /// <summary>
        /// zmiany wersji 2.51
        /// </summary>
        private bool Wersja2_51()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.51";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();

            //usuwanie FK miedzy FKGruntyOplaty a XTabVat, bo OkresO polem komputerowym ma byc
            analBazy.UsunFKMiedzyTabelami("XTabVat", "FKGruntyOplaty");
            defs.Clear();
            defs.Add(new DefPolTabeli(0, "OkresO", "smallint", 0, 1, 0, "", false, "''"));
            if (!analBazy.UsunPolaTabeli("FKGruntyOplaty", defs)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_51()

        /// <summary>
        /// zmiany wersji 2.52
        /// </summary>
        private bool Wersja2_52()
        {
            // This version adds one table through raw SQL, guarded so it is created only once.
            splash.Napis = "Zmieniam struktury do wersji 2.52";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();

            //XTabKonwXNagObEw dodanie tabelki
            string zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XTabKonwXNagObEw') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XTabKonwXNagObEw (
                SySlow varchar(3) not null,
                SySlowWe varchar(10) not null,
                TypGrupyWeMagic char(1) not null,
                TabelaWe varchar(50) not null,
                SySlowWy varchar(10) not null,
                TypGrupyWyMagic char(1) not null,
                TabelaWy varchar(50) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XTabKonwXNagObEw
                add constraint XTabKonwXNagObEw_PK primary key clustered 
                (SySlow)
            end
            ";
            // XTabKonwXNagObEw keys on SySlow alone, so each dictionary symbol has at most one
            // input-to-output conversion row.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_52()

        /// <summary>
        /// zmiany wersji 2.53
        /// </summary>
        private bool Wersja2_53()
        {
            // The three tables are created in order because FKWyborObEwDef references
            // FKWyborObEwPytania. If the first block fails, the method returns before the second
            // block runs.
            splash.Napis = "Zmieniam struktury do wersji 2.53";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();

            //dodanie tabelki FKWyborObEwPytania
            string zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKWyborObEwPytania') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKWyborObEwPytania (
                NrPytania smallint not null,
                Grupa1Pytania char(1) not null,
                Grupa2Pytania varchar(25) not null,
                Grupa3Pytania varchar(25) not null,
                Grupa4Pytania varchar(25) not null,
                TabelaObEw varchar(5) not null,
                TabelaPytania varchar(20) not null,
                KolumnaPytania varchar(250) not null,
                WyborWg1 varchar(50) not null,
                WyborWg2 varchar(50) not null,
                Aktywne bit not null,
                Format varchar(10) not null,
                RodzajDef varchar(10) not null,
                KolumnaOpis varchar(500) not null,
                KolumnaSort varchar(15) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKWyborObEwPytania
                add constraint FKWyborObEwPytania_PK primary key clustered 
                (NrPytania)
            end
            ";
            // FKWyborObEwPytania keys on NrPytania, the column FKWyborObEwDef points to in the
            // next block.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //dodanie tabelki FKWyborObEwDef
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKWyborObEwDef') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKWyborObEwDef (
                OkresO smallint not null,
                OperDef varchar(10) not null,
                WyborObEwSymbDef varchar(30) not null,
                WyborObEwLpGrupy smallint not null,
                NrPytania smallint not null,
                WyborObEwLpDef smallint not null,
                WyborObEwDzialanie char(1) not null,
                WyborObEwRodzDef char(1) not null,
                WyborObEwKlucz varchar(30) not null,
                WyborObEwKluczOd varchar(30) not null,
                WyborObEwKluczDo varchar(30) not null,
                WyborObEwKluczMaska varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKWyborObEwDef
                add constraint FKWyborObEwDef_PK primary key clustered 
                (OkresO, OperDef, WyborObEwSymbDef, WyborObEwLpGrupy, NrPytania, WyborObEwLpDef)
            alter table FKWyborObEwDef
                add constraint XOkresy_FKWyborObEwDef_FK1 foreign key 
                    (OkresO)
                    references XOkresy
                    (OkresO)
                    on update no action on delete no action
            alter table FKWyborObEwDef
                add constraint FKWyborObEwPytania_FKWyborObEwDef_FK1 foreign key 
                    (NrPytania)
                    references FKWyborObEwPytania
                    (NrPytania)
                    on update no action on delete no action
            end
            ";
            // The definition table has a six-column key, and its foreign keys to XOkresy and
            // FKWyborObEwPytania use no action, so a referenced period or question cannot be
            // deleted while definitions use it.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //dodanie tabelki FKWyborObEwWyk
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKWyborObEwWyk') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKWyborObEwWyk (
                OkresO smallint not null,
                OperDef varchar(10) not null,
                WyborObEwSymbDef varchar(30) not null,
                WyborObEwNzDef varchar(12) not null,
                WyborObEwDefOpis varchar(512) not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKWyborObEwWyk
                add constraint FKWyborObEwWyk_PK primary key clustered 
                (OkresO, OperDef, WyborObEwSymbDef)
            alter table FKWyborObEwWyk
                add constraint XOkresy_FKWyborObEwWyk_FK1 foreign key 
                    (OkresO)
                    references XOkresy
                    (OkresO)
                    on update no action on delete no action
            end
            ";
            // FKWyborObEwWyk keys on (OkresO, OperDef, WyborObEwSymbDef). Wersja2_55 uses those
            // same columns to link FKWyborObEwDef to it.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_53()

        /// <summary>
        /// zmiany wersji 2.54
        /// </summary>
        private bool Wersja2_54()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.54";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();

            //KPLimityZUSNiepelnosp.RokMiesiac na int zamiast smallint
            defs.Add(new DefPolTabeli(0, "RokMiesiac", "int", 0, 0, 0, "", false));
            // Only the type of the key column changes. smallint stops at 32767, and int allows
            // larger RokMiesiac values. defs was just created, so it holds only this entry.
            if (!analBazy.ZmienDefPol("KPLimityZUSNiepelnosp", defs)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_54()

        /// <summary>
        /// zmiany wersji 2.55
        /// </summary>
        private bool Wersja2_55()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.55";
            // The foreign key must be added before the new XSlOdsetek table is created. If it
            // fails, the method returns before the table is created.
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();

            //FK miedzy FKWyborObEwWyk oraz FKWyborObEwDef - ale bez usuwania tabeli FKWyborObEwWyk
            defs.Clear();
            // The three entries share one name, so they form one key from FKWyborObEwDef (OkresO,
            // OperDef, WyborObEwSymbDef) to the matching three-column primary key of
            // FKWyborObEwWyk.
            defs.Add(new KluczeObce("FKWyborObEwWyk_FKWyborObEwDef_FK1", "FKWyborObEwWyk",
                "OkresO", "no action", "no action"));
            defs.Add(new KluczeObce("FKWyborObEwWyk_FKWyborObEwDef_FK1", "FKWyborObEwWyk",
                "OperDef", "no action", "no action"));
            defs.Add(new KluczeObce("FKWyborObEwWyk_FKWyborObEwDef_FK1", "FKWyborObEwWyk",
                "WyborObEwSymbDef", "no action", "no action"));
            if (!analBazy.DodajFK("FKWyborObEwDef", defs)) return false;

            //XSlOdsetek dodanie tabelki
            string zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSlOdsetek') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSlOdsetek (
                RodzajStawek char(1) not null,
                DataOd datetime not null,
                NrKol smallint not null,
                SySlow varchar(3) null,
                SyKth varchar(15) null,
                NrEwid int null,
                Opis varchar(50) not null,
                Aktywne bit not null,
                Domyslne bit not null,
                Stawka decimal(6,4) not null,
                ProgOd decimal(12,2) not null,
                ZaokrOdsetek smallint not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XSlOdsetek
                add constraint XSlOdsetek_PK primary key clustered 
                (RodzajStawek, DataOd, NrKol)
            alter table XSlOdsetek
                add constraint XSlKth_XSlOdsetek_FK1 foreign key 
                    (SySlow, SyKth)
                    references XSlKth
                    (SySlow, SyKth)
                    on update no action on delete no action
            alter table XSlOdsetek
                add constraint XKOP_XSlOdsetek_FK1 foreign key 
                    (NrEwid, SySlow)
                    references XKOP
                    (NrEwid, SySlow)
                    on update no action on delete no action
            end
            ";
            // XSlOdsetek keys on rate kind, start date and column number. SySlow, SyKth and NrEwid
            // are nullable, and under SQL Server rules a row with any null column in a composite
            // foreign key is not checked against XSlKth or XKOP.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_55()

        /// <summary>
        /// zmiany wersji 2.56
        /// </summary>
        private bool Wersja2_56()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.56";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();

            //FKWyborObEwWyk.WyborObEwNzDef na varchar(120)
            defs.Add(new DefPolTabeli(0, "WyborObEwNzDef", "varchar", 120, 0, 0, "", false));
            // WyborObEwNzDef was created as varchar(12) in Wersja2_53 and is widened here to
            // varchar(120). The call is made with the table it belongs to, FKWyborObEwWyk.
            if (!analBazy.ZmienDefPol("FKWyborObEwWyk", defs)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_56()

        /// <summary>
        /// zmiany wersji 2.57
        /// </summary>
        private bool Wersja2_57()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.57";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defs = new ArrayList();
            ArrayList defsId = new ArrayList();

            //wymiana FK bo "no action" ogranicza definicje synchro
            analBazy.UsunFKMiedzyTabelami("FKWyborObEwWyk", "FKWyborObEwDef");
            defs.Clear();
            // The same three-column key is added again with cascade for both actions. Changing or
            // deleting a FKWyborObEwWyk row now changes or deletes its FKWyborObEwDef rows instead
            // of being blocked.
            defs.Add(new KluczeObce("FKWyborObEwWyk_FKWyborObEwDef_FK1", "FKWyborObEwWyk",
                "OkresO", "cascade", "cascade"));
            defs.Add(new KluczeObce("FKWyborObEwWyk_FKWyborObEwDef_FK1", "FKWyborObEwWyk",
                "OperDef", "cascade", "cascade"));
            defs.Add(new KluczeObce("FKWyborObEwWyk_FKWyborObEwDef_FK1", "FKWyborObEwWyk",
                "WyborObEwSymbDef", "cascade", "cascade"));
            if (!analBazy.DodajFK("FKWyborObEwDef", defs)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }//Wersja2_57()

    }//klasa
}//namespace

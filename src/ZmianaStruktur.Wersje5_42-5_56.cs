/*
 * Upgrades the database structure step by step through versions 5.42 to 5.56, with one private
 * method per version in the partial ZmianaStruktur class. Most methods follow the same frame: set
 * the splash caption, show it when pokazujKomunikaty is set, switch the database into single mode
 * through analBazy, apply the changes, then hide the splash and leave single mode. Each returns
 * true only when every checked step succeeded. Changes go through analBazy helpers fed with one
 * reused ArrayList of column, key or name entries, or through raw T-SQL run by baza. New tables
 * are created in their own transaction behind an existence check. Later methods build on earlier
 * ones; for example, 5.47 renames columns that 5.46 adds. The methods therefore depend on being
 * applied in version order.
 */
using System;
using System.Data;
using Infra.Bazy;
using System.Windows.Forms;
using System.Collections;
using Infra.Formy;

namespace Infra.Narzedzia
    {
    public partial class ZmianaStruktur
        {
        /// <summary>
        /// Adds the contract type to KPCZPPodzKosz and rebuilds its key, adds PIT0 date and bit
        /// columns to KPPodatkiOswiadczRok, adds contract and remote-work columns to
        /// KPPlanPracaZdalna with a new key, and adds two columns to KPKHP. Every analBazy call
        /// that returns false makes the method return false at once, before the closing
        /// DajSingleMode(false) call.
        /// </summary>
        private bool Wersja5_42()
            {
            // The caption is always set, but the splash is shown only when pokazujKomunikaty is
            // true; Hide at the end is called in both cases.
            splash.Napis = "Zmieniam struktury do wersji 5.42";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();

            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            //------------------------------------------

            #region KPCZPPodzKosz
            polaTabeli.Clear();
            // TypUmowy is added first because the primary key rebuilt below includes it, and
            // ZmienPKTabeli can only name a column that already exists.
            polaTabeli.Add(new DefPolTabeli(6, "TypUmowy", "char", 1, 0, 0, "' '", false, "' '"));
            // DodajPolaDoTabeli receives the DefPolTabeli items currently in the list; a false
            // result ends the step here, before any later table is touched.
            if (!analBazy.DodajPolaDoTabeli("KPCZPPodzKosz", polaTabeli))
                return false;
            //------------------------------------------
            polaTabeli.Clear();
            // ZmienDefPol gets both definitions in one list; NrEwid passes its own bare name as
            // the final expression, while NrUmowy below passes a conversion.
            polaTabeli.Add(new DefPolTabeli(0, "NrEwid", "int", 0, 32, 0, "", false, "NrEwid"));
            // The final argument CONVERT(varchar(10),NrUmowy) is applied to the current values, so
            // a stored number 123 becomes the text '123' in the new varchar(10) column.
            polaTabeli.Add(new DefPolTabeli(0, "NrUmowy", "varchar", 10, 0, 0, "''", false, "CONVERT(varchar(10),NrUmowy)")); // Wcześniej było int 
            if (!analBazy.ZmienDefPol("KPCZPPodzKosz", polaTabeli))
                return false;
            //------------------------------------------
            polaTabeli.Clear();
            // Links KPCZPPodzKosz.NrEwid to KPKOP under the constraint name
            // KPKOP_KPCZPPodzKosz_FK1, with 'cascade' passed for both rule arguments.
            polaTabeli.Add(new KluczeObce("KPKOP_KPCZPPodzKosz_FK1", "KPKOP", "NrEwid", "cascade", "cascade"));
            if (!analBazy.DodajFK("KPCZPPodzKosz", polaTabeli))
                return false;
            //------------------------------------------
            polaTabeli.Clear();
            // The list is cleared so the KluczeObce entry does not stay in it; from here it holds
            // plain column names in key order, as ZmienPKTabeli expects.
            polaTabeli.Add("NrEwid");
            polaTabeli.Add("RokObrach");
            polaTabeli.Add("McObrach");
            polaTabeli.Add("RejestrLP");
            polaTabeli.Add("NrUmowy");
            polaTabeli.Add("TypUmowy");
            polaTabeli.Add("LpZapisu");
            // The new key has seven columns, so every row must be unique across all seven. NrUmowy
            // enters the key as text after the type change above.
            if (!analBazy.ZmienPKTabeli("KPCZPPodzKosz", polaTabeli))
                return false;
            #endregion KPCZPPodzKosz

            #region KPPodatkiOswiadczRok
            polaTabeli.Clear();
            // Datetime columns here pass true as the eighth argument and omit the ninth, while the
            // bit columns pass false with '0' both as default and as final argument; datetime and
            // bit columns follow this pattern throughout the file.
            polaTabeli.Add(new DefPolTabeli(7, "DataDoZaniechaniaPodatku", "datetime", 10, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(37, "PIT0RodzinaDoDnia", "datetime", 10, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(38, "PIT0Senior", "bit", 1, 0, 0, "0", false, "0"));
            polaTabeli.Add(new DefPolTabeli(39, "PIT0SeniorOdDnia", "datetime", 10, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(40, "PIT0SeniorDoDnia", "datetime", 10, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(41, "PIT0Powrot", "bit", 1, 0, 0, "0", false, "0"));
            polaTabeli.Add(new DefPolTabeli(42, "PIT0PowrotOdDnia", "datetime", 10, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(43, "PIT0PowrotDoDnia", "datetime", 10, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("KPPodatkiOswiadczRok", polaTabeli))
                return false;
            #endregion KPPodatkiOswiadczRok

            #region KPPlanPracaZdalna
            polaTabeli.Clear();
            // TypUmowy and NrUmowy join the primary key set below, so they are added before
            // ZmienPKTabeli runs, each with ' ' or '' as its default.
            polaTabeli.Add(new DefPolTabeli(2, "TypUmowy", "char", 1, 0, 0, "' '", false, "' '"));
            polaTabeli.Add(new DefPolTabeli(4, "NrUmowy", "varchar", 10, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(8, "ZlecajacyStrona", "char", 1, 0, 0, "'0'", false, "'0'"));
            polaTabeli.Add(new DefPolTabeli(10, "AdresPracyZdalnej", "varchar", 80, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("KPPlanPracaZdalna", polaTabeli))
                return false;


            polaTabeli.Clear();
            // The new key is NrEwid, TypUmowy, GrupaUmow, NrUmowy, DataPracy. GrupaUmow is not
            // added in this method, so it must already exist in KPPlanPracaZdalna.
            polaTabeli.Add("NrEwid");
            polaTabeli.Add("TypUmowy");
            polaTabeli.Add("GrupaUmow");
            polaTabeli.Add("NrUmowy");
            polaTabeli.Add("DataPracy");
            if (!analBazy.ZmienPKTabeli("KPPlanPracaZdalna", polaTabeli))
                return false;
            #endregion KPPlanPracaZdalna

            #region KPKHP
            polaTabeli.Clear();
            // The pair matches the remote-work pair added to KPPlanPracaZdalna above: a
            // one-character marker defaulting to ' ' and an 80-character address defaulting to ''.
            polaTabeli.Add(new DefPolTabeli(31, "PracaNaOdleglosc", "char", 1, 0, 0, "' '", false, "' '"));              
            polaTabeli.Add(new DefPolTabeli(32, "AdresPracyNaOdleglosc", "varchar", 80, 0, 0, "''", false, "''")); 
            if (!analBazy.DodajPolaDoTabeli("KPKHP", polaTabeli))
                return false;
            #endregion KPKHP

            // The splash is hidden before single mode is left, so it is already hidden if
            // DajSingleMode(false) then fails and the method returns false.
            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }

        /// <summary>
        /// Creates RCPEksportHarmonogram and RCPEksportLog, each through its own guarded script and
        /// its own transaction. If the second one fails, the first table stays committed and the
        /// method returns false.
        /// </summary>
        private bool Wersja5_43()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.43";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();

            #region RCPEksportHarmonogram
            // The script can be run again: sysobjects is checked for a user table of this name,
            // and both CREATE TABLE and the primary key on Plik run only inside the begin/end when
            // the table is absent. With Plik as the whole key, each file name can appear only
            // once.
            String sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('RCPEksportHarmonogram')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table RCPEksportHarmonogram(
                    Plik varchar(100) not null,
                    GodzRozpoczecia datetime not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table RCPEksportHarmonogram
                        add constraint RCPEksportHarmonogram_PK primary key clustered(Plik)
                end
            ";

            // The script runs in its own transaction. It is committed with ZamknijTransakcje(true)
            // and rolled back with ZamknijTransakcje(false) in the catch, so a failed create
            // leaves no half-built table behind.
            try
                {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
                }
            catch (Exception ex)
                {
                baza.ZamknijTransakcje(false);
                // ostatniKomunikat keeps the table name and the full exception text, stack trace
                // included, so callers can read the reason even when pokazujKomunikaty suppresses
                // the message box.
                ostatniKomunikat = "RCPEksportHarmonogram: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
                }
            #endregion RCPEksportHarmonogram

            #region RCPEksportLog
            // The key is Plik plus DataStart, so one file can have many log rows as long as their
            // start times differ, e.g. two runs of the same file started at 08:00 and 09:00.
            sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('RCPEksportLog')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table RCPEksportLog(
                    Plik varchar(100) not null,
                    DataStart datetime not null,
                    DataKoniec datetime not null,
                    Komunikat varchar(250) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table RCPEksportLog
                        add constraint RCPEksportLog_PK primary key clustered(Plik, DataStart)
                end
            ";

            try
                {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
                }
            catch (Exception ex)
                {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "RCPEksportLog: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
                }
            #endregion RCPEksportLog

            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }

                #region Wersja5_44
        /// <summary>
        /// Creates SRKosztyPlac through a guarded script in its own transaction, then adds
        /// KluczSkladnikowKosztowPlac to SRKEKPSzablon through analBazy. The second step runs only
        /// if the first one succeeded.
        /// </summary>
        private bool Wersja5_44()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.44";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();

            #region SRKosztyPlac
            // The clustered key spans seven columns: year, month, Szablon and the two
            // SySlow/SyAnal pairs. Every column is not null and has no default, so each insert
            // must supply all of them.
            String sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('SRKosztyPlac')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table SRKosztyPlac(
                    RokObrach smallint not null,
                    McObrach smallint not null,
                    Szablon varchar(7) not null,
                    SySlowNosnik1 varchar(3) not null,
                    SyAnalNosnik1 varchar(15) not null,
                    SySlowNosnik2 varchar(3) not null,
                    SyAnalNosnik2 varchar(15) not null,
                    IleWykonanoNosnik1 int not null,
                    IloscWykonanaWJednNormyDec decimal(15,3) not null,
                    CzasWykonaniaGodz decimal(15,3) not null,
                    KosztyWynagrodzenMc decimal(15,2) not null,
                    SumaEtatowMc decimal(8,3) not null,
                    Koszt1Rbg decimal(8,3) not null,
                    KosztJednNosnik1 decimal(15,3) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table SRKosztyPlac
                        add constraint SRKosztyPlac_PK primary key clustered(RokObrach, McObrach, Szablon, SySlowNosnik1, SyAnalNosnik1, SySlowNosnik2, SyAnalNosnik2)
                end
            ";

            try
                {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
                }
            catch (Exception ex)
                {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "SRKosztyPlac " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
                }
            #endregion SRKosztyPlac

            #region SRKEKPSzablon
            polaTabeli.Clear();
            // The 7 passed here equals the varchar(7) width of Szablon in SRKosztyPlac, created
            // just above.
            polaTabeli.Add(new DefPolTabeli(10, "KluczSkladnikowKosztowPlac", "varchar", 7, 0, 0, "''", false, "''"));           
            if (!analBazy.DodajPolaDoTabeli("SRKEKPSzablon", polaTabeli)) 
                return false;
            #endregion SRKEKPSzablon

            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }
        #endregion Wersja5_44

        /// <summary>
        /// Creates UtilDefinicjeKolumn keyed by Login, Okno and Zestaw, so each login keeps at most
        /// one DefinicjaKolumn text per window name and set name.
        /// </summary>
        private bool Wersja5_45()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.45";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();

            #region UtilDefinicjeKolumn
            // DefinicjaKolumn is varchar(max), so its text is not bound by the 8000-character
            // limit of sized varchar columns; the other columns have fixed widths.
            String sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('UtilDefinicjeKolumn')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table UtilDefinicjeKolumn(
                   [Login] [varchar](10) NOT NULL,
                   [Okno] [varchar](256) NOT NULL,
                   [Zestaw] [varchar](128) NOT NULL,
                   [DefinicjaKolumn] [varchar](max) NOT NULL,
                   [Oper] [varchar](10) NOT NULL,
                   [DataCzas] [datetime] NOT NULL)

                    alter table UtilDefinicjeKolumn
                        add constraint UtilDefinicjeKolumn_PK primary key clustered(Login, Okno, Zestaw)
                end
            ";

            try
                {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
                }
            catch (Exception ex)
                {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "UTILDefinicjeKolumn: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
                }

            #endregion UtilDefinicjeKolumn

            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }

        /// <summary>
        /// Adds the same eight columns to MDTDecyzje, MDTDecyzjeW and MDTDecyzjeWITD. Only the
        /// first argument differs between the lists: it starts at 38 for MDTDecyzje and at 40 for
        /// the other two tables.
        /// </summary>
        private bool Wersja5_46()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.46";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();

            #region MDTDecyzje
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(38, "DataKoniecOdsetek", "datetime", 10, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(39, "NrPostSad", "varchar", 128, 0, 0, "''", false, "''"));
            // Wersja5_47 renames UwagiPom to UwagiUpom in all three tables, so code running
            // against later versions sees only the new name.
            polaTabeli.Add(new DefPolTabeli(40, "UwagiPom", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(41, "UwagiGITD", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(42, "UwagiSad", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(43, "UwagiUlga", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(44, "UwagiTytul", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(45, "DataPrzedawnienia", "datetime", 10, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("MDTDecyzje", polaTabeli))
                return false;
            #endregion MDTDecyzje

            #region MDTDecyzjeW -----------------------------------------
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(40, "DataKoniecOdsetek", "datetime", 10, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(41, "NrPostSad", "varchar", 128, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(42, "UwagiPom", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(43, "UwagiGITD", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(44, "UwagiSad", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(45, "UwagiUlga", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(46, "UwagiTytul", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(47, "DataPrzedawnienia", "datetime", 10, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("MDTDecyzjeW", polaTabeli))
                return false;
            #endregion MDTDecyzjeW 

            #region MDTDecyzjeWITD -----------------------------------------
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(40, "DataKoniecOdsetek", "datetime", 10, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(41, "NrPostSad", "varchar", 128, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(42, "UwagiPom", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(43, "UwagiGITD", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(44, "UwagiSad", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(45, "UwagiUlga", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(46, "UwagiTytul", "varchar", 8000, 0, 0, "''", false, "''"));
            polaTabeli.Add(new DefPolTabeli(47, "DataPrzedawnienia", "datetime", 10, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("MDTDecyzjeWITD", polaTabeli))
                return false;
            #endregion MDTDecyzjeWITD 

            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }

        /// <summary>
        /// Renames UwagiPom to UwagiUpom in the three MDTDecyzje tables and relies on Wersja5_46
        /// having added the column. It stops at the first rename that fails, and renames already
        /// done stay in place.
        /// </summary>
        private bool Wersja5_47()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.47";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();
            //-------------------------------------
            if (!analBazy.ZmienNazweKolumny("MDTDecyzje","UwagiPom","UwagiUpom"))
                return false;
            if (!analBazy.ZmienNazweKolumny("MDTDecyzjeW", "UwagiPom", "UwagiUpom"))
                return false;
            if (!analBazy.ZmienNazweKolumny("MDTDecyzjeWITD", "UwagiPom", "UwagiUpom"))
                return false;
            //-------------------------------------
            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }
        /// <summary>
        /// Seeds the 2022 PIT-11 form, number 29, by copying the 2021 form 27 rows of KPTPrzychPIT
        /// and renumbering their NrPolaPrzych values. Once any 2022/29 row exists, the whole block
        /// is skipped, so a repeated run changes nothing.
        /// </summary>
        private bool Wersja5_48()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.48";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();

  
            //-------------------------------------
            DataTable data = new DataTable();

            data = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2022 and SymbPit='PIT-11' and NumerWzoru=29");
            // Rows.Count <= 0 is the only gate: if even one 2022/29 row exists, no row is copied
            // and the form entry is not looked at.
            if (data.Rows.Count <= 0)
                {
                // The form row is inserted only if XSlFormularzePodatkowe does not have it yet, so
                // an entry left by an earlier partial run does not get a second copy.
                String sql = @"if not exists 
                (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-11' and Rok = 2022 and NumerWzoru = 29)
                insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, 
                    McOd, Opis, ProgramObslugi, Oper, DataCzas) 
                values
                ('PIT-11', 2022, 29, 1, 'Inf. o dochodach z innych źródeł oraz o doch. i pobranych zalicz. na pod. doch.', 
                  'ePodatnik', 'Instalacja', getdate())";
                baza.PolBezW(sql);

                // select into creates temp20221222 with the same columns in the same order as
                // KPTPrzychPIT, which is what lets the later insert use select * without a column
                // list. The table name must not already exist for select into to succeed.
                baza.PolBezW("select * into temp20221222 from KPTPrzychPIT where SymbPIT = 'PIT-11' and Rok = 2021 and NumerWzoru = 27");

                // Every copied row is retagged as 2022, form 29, before renumbering; the source
                // 2021/27 rows in KPTPrzychPIT are left untouched.
                baza.PolBezW(@"update temp20221222 set Rok=2022, NumerWzoru=29");
                // The order matters here: 70 moves to 90 before 59 moves to 70, so a row that
                // starts at 59 ends at 70 and stays there. In reverse order that row would move on
                // to 90 as well. The other moves (51 to 58, 47 to 54, 87 to 104, 85 to 102, 83 to
                // 100, 81 to 98) have targets that no later update touches.
                baza.PolBezW(@"update temp20221222 set NrPolaPrzych=90 
                                  where NrPolaPrzych=70");
                baza.PolBezW(@"update temp20221222 set NrPolaPrzych=70 
                                  where NrPolaPrzych=59");
                baza.PolBezW(@"update temp20221222 set NrPolaPrzych=58 
                                  where NrPolaPrzych=51");
                baza.PolBezW(@"update temp20221222 set NrPolaPrzych=54 
                                  where NrPolaPrzych=47");
                baza.PolBezW(@"update temp20221222 set NrPolaPrzych=104 
                                  where NrPolaPrzych=87");
                baza.PolBezW(@"update temp20221222 set NrPolaPrzych=102 
                                  where NrPolaPrzych=85");
                baza.PolBezW(@"update temp20221222 set NrPolaPrzych=100 
                                  where NrPolaPrzych=83");
                baza.PolBezW(@"update temp20221222 set NrPolaPrzych=98 
                                  where NrPolaPrzych=81");
                // Copies the reworked rows into KPTPrzychPIT as 2022/29 and drops the helper
                // table, so the name is free again.
                baza.PolBezW("insert into KPTPrzychPIT select * from temp20221222");
                baza.PolBezW("drop table temp20221222");   
                }
            //------------------------------------------
            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }

        /// <summary>
        /// Creates MDTOkresyNieprzedawniajace keyed by DataOd, so only one period may start on a
        /// given date. Unlike the other methods, the create script runs before DajSingleMode(true);
        /// single mode is entered only afterwards, just before it is left again.
        /// </summary>
        private bool Wersja5_49()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.49";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();
            //-------------------------------------

            #region MDTOkresyNieprzedawniajace
            String sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTOkresyNieprzedawniajace')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table MDTOkresyNieprzedawniajace(
                              DataOd  datetime NOT NULL,
                              DataDo  datetime NOT NULL,
                              Opis varchar(128) NOT NULL,
              	             Oper varchar(10) not null,
            	             DataCzas datetime not null)

                    alter table MDTOkresyNieprzedawniajace
                        add constraint MDTOkresyNieprzedawniajace_PK primary key clustered(DataOd)
                end
            ";

            try
                {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
                }
            catch (Exception ex)
                {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FARejNrSyst: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
                }

            #endregion MDTOkresyNieprzedawniajace

            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            polaTabeli = new ArrayList();
            dodColKey = new ArrayList();
            dodFK = new ArrayList();
            //-------------------------------------
 
            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }

        /// <summary>
        /// Adds NrProtokolu to MDTDecyzje, MDTDecyzjeW and MDTDecyzjeWITD, each with '' as default.
        /// </summary>
        private bool Wersja5_50()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.50";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();
            #region MDTDecyzje
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(38, "NrProtokolu", "varchar", 64, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("MDTDecyzje", polaTabeli))
                return false;
            #endregion MDTDecyzje

            #region MDTDecyzjeW -----------------------------------------
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(40, "NrProtokolu", "varchar", 64, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("MDTDecyzjeW", polaTabeli))
                return false;
            #endregion MDTDecyzjeW 

            #region MDTDecyzjeWITD -----------------------------------------
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(40, "NrProtokolu", "varchar", 64, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("MDTDecyzjeWITD", polaTabeli))
                return false;
            #endregion MDTDecyzjeWITD 

            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }

        /// <summary>
        /// Adds seven RCP columns to KPCzPEwid: the datetime columns RCPGodzWE and RCPGodzWY and
        /// five decimal columns defaulting to 0. It then runs the same NrProtokolu definitions as
        /// Wersja5_50 for MDTDecyzjeW and MDTDecyzjeWITD.
        /// </summary>
        private bool Wersja5_51()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.51";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();
            #region KPCzPEwid 
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(28, "RCPGodzWE", "datetime", 10, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(29, "RCPGodzWY", "datetime", 10, 0, 0, "", true));
            // Decimal entries pass 0 as the fourth argument and put two numbers in the fifth and
            // sixth places, whereas char and varchar entries carry their width in the fourth.
            polaTabeli.Add(new DefPolTabeli(30, "RCPCzasWyWe", "decimal", 0, 6, 2, "0", false, "0"));
            polaTabeli.Add(new DefPolTabeli(31, "RCPCzasPracy", "decimal", 0, 6, 2, "0", false, "0"));
            polaTabeli.Add(new DefPolTabeli(32, "RCPCzasPrzerw", "decimal", 0, 6, 2, "0", false, "0"));
            polaTabeli.Add(new DefPolTabeli(33, "RCPBilansDnia", "decimal", 0, 6, 2, "0", false, "0"));
            polaTabeli.Add(new DefPolTabeli(34, "RCPCzasPracyNarast", "decimal", 0, 6, 2, "0", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("KPCzPEwid", polaTabeli))
                return false;
            #endregion KPCzPEwid

            #region MDTDecyzjeW -----------------------------------------
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(40, "NrProtokolu", "varchar", 64, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("MDTDecyzjeW", polaTabeli))
                return false;
            #endregion MDTDecyzjeW 

            #region MDTDecyzjeWITD -----------------------------------------
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(40, "NrProtokolu", "varchar", 64, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("MDTDecyzjeWITD", polaTabeli))
                return false;
            #endregion MDTDecyzjeWITD 

            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }

        /// <summary>
        /// Creates KPWnioskiPracaZdalna in one guarded script together with its primary key and a
        /// foreign key to KPKUPiC, so both constraints are added only when this script creates the
        /// table.
        /// </summary>
        private bool Wersja5_52()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.52";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();
            #region KPWnioskiPracaZdalna
            // DataWniosku is part of the key, so the same contract and PodstDodat can hold several
            // requests with different dates. Only TrybUdzielenia, NrWniosku, ZlecajacyStrona and
            // ZlecajacyNazwa have defaults; inserts must give every other not-null column. The
            // foreign key needs a primary or unique key on KPKUPiC over TypUmowy, NrEwid and
            // NrUmowy. It cascades updates and deletes, so deleting a KPKUPiC row also deletes its
            // requests.
            String sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('KPWnioskiPracaZdalna')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table KPWnioskiPracaZdalna(
                    NrEwid int  not null,
                    TypUmowy char(1) not null,               
                    NrUmowy varchar(10) not null,  
                    PodstDodat char(1) not null,      
                    DataWniosku datetime not null,

                    TrybUdzielenia varchar(1) not null default ' ',
                    OdDnia datetime not null,
                    DoDnia datetime null,
                    NrWniosku varchar(20) not null default '',
                    ZlecajacyStrona char(1) not null default '0',
                    ZlecajacyNazwa varchar(50) not null default '',
                    AdresPracyZdalnej varchar(80) not null,
                    Zaakceptowany char(1) not null,
                    DataAkceptacji datetime null,
                    DataZakonczenia datetime null,
                    OperAkcept varchar(10) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table KPWnioskiPracaZdalna
                        add constraint KPWnioskiPracaZdalna_PK primary key clustered(NrEwid, TypUmowy, NrUmowy, PodstDodat, DataWniosku)

                    alter table KPWnioskiPracaZdalna
                        add constraint KPWnioskiPracaZdalna_KPKUPiC_FK1 foreign key 
                            (TypUmowy, NrEwid, NrUmowy)
                        references KPKUPiC
                            (TypUmowy, NrEwid, NrUmowy)
                            on update cascade on delete cascade
                end
            ";

            try
                {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
                }
            catch (Exception ex)
                {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FARejNrSyst: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
                }
            #endregion KPWnioskiPracaZdalna

            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }



        /// <summary>
        /// Redefines ProcZasilku in KPZasChor as a decimal, then sets a display format on the
        /// KPSlAlgorytm row whose NrAlgorytmu is 8.
        /// </summary>
        private bool Wersja5_53()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.53";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();
            #region KPZasChorE14
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(0, "ProcZasilku", "decimal", 0, 5, 1, "0", false, "0")); 
            if (!analBazy.ZmienDefPol("KPZasChor", polaTabeli))
                return false;
            #endregion KPZasChorE14
            // '999,9' has one digit after the separator. The update writes the same value each
            // time, so a repeated run leaves the row unchanged.
            baza.PolBezW("update KPSlAlgorytm set Par6_Format='999,9' where NrAlgorytmu=8");
            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }

        /// <summary>
        /// Adds the CzyPracaZdalna bit column, default 0, to KPPlanPracaZdalna.
        /// </summary>
        private bool Wersja5_54()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.54";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();
            #region KPPlanPracaZdalna
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(11, "CzyPracaZdalna", "bit", 1, 0, 0, "0", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("KPPlanPracaZdalna", polaTabeli))
                return false;
            #endregion KPPlanPracaZdalna
            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }

        /// <summary>
        /// Changes XSlSkPl and KPOpisKlZal only when component AUOR exists. It sets AUOR's KodZUSP,
        /// gives AUOR the keys of the TypSkPl 'N' components if AUOR has none yet, and aligns the
        /// KolejnoscOblicz of three SPIT components with SPIT0261.
        /// </summary>
        private bool Wersja5_55()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.55";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();
            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();
            #region 
            DataTable data = new DataTable();

            data = baza.PolDajDT_DA("select * from XSlSkPl  where KodSkl='AUOR'");
            // AUOR's existence gates all three steps below; without an AUOR row the method only
            // toggles single mode and the splash.
            if (data.Rows.Count > 0)
                {
                // The update runs on every pass but always writes the same code, so reruns change
                // nothing.
                baza.PolBezW("update XSlSkPl set KodZUSP='131' where KodSkl='AUOR'");
                //--------------------------------------------------
                //-- Dodaj w opisach klucza oblicz słiadki dla nowej składki

                data.Clear();
                data = baza.PolDajDT_DA("select * from KPOpisKlZal where KodSkl='AUOR'");
                // Keys are copied only when AUOR has no KPOpisKlZal rows yet, so a second run does
                // not add them twice.
                if (data.Rows.Count == 0)
                    {
                    // AUOR gets the same keys as every component whose TypSkPl is 'N'. If a key
                    // appears under several of those components, it is inserted only once.
                    data = baza.PolDajDT_DA("select distinct KodKlucza from KPOpisKlZal where exists (select * from XSlSkPl where TypSkPl='N' and XSlSkPl.KodSkl=KPOpisKlZal.KodSkl)");
                    // Each key is written as a string literal with its single quotes doubled, so a
                    // key O'X becomes 'O''X'. The insert has no column list, so it relies on
                    // KPOpisKlZal having four columns in the order the values are given.
                    foreach (DataRow row in data.Rows)
                        baza.PolBezW("insert into KPOpisKlZal values('" + row["KodKlucza"].ToString().Replace("'", "''") + "','AUOR','Instalacja',getdate())");
                    }
                //--------------------------------------------------
                // Uporządkuj kolejność obliczania ekonomicznych składek na ubezpieczenia
                data.Clear();
                // SPIT0601, SPIT04R1 and SPIT0UP1 take SPIT0261's KolejnoscOblicz only where
                // theirs is still 0. For example, if SPIT0261 has 15, a component at 0 becomes 15
                // while one already at 7 stays 7. If SPIT0261 is missing, nothing changes.
                data = baza.PolDajDT_DA("select * from XSlSkPl where KodSkl='SPIT0261'");
                if (data.Rows.Count > 0)
                    baza.PolBezW("update XSlSkPl set KolejnoscOblicz=" + data.Rows[0]["KolejnoscOblicz"].ToString() + " where (KodSkl='SPIT0601' or KodSkl='SPIT04R1' or KodSkl='SPIT0UP1') and KolejnoscOblicz=0");
                //--------------------------------------------------
                }
            #endregion 


            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }

        /// <summary>
        /// Adds NieLiczZaliczkiPodatku to KPPodatkiOswiadczRok and three decimal columns to
        /// KPPodstChorMc. It then lets DaneInstalacyjne.DopiszWersja5_56 write its data through the
        /// same baza while still in single mode; a false from that call ends the method before
        /// single mode is left.
        /// </summary>
        private bool Wersja5_56()
            {
            splash.Napis = "Zmieniam struktury do wersji 5.56";
            if (pokazujKomunikaty)
                if (splash != null)
                    splash.Show();

            //------------------------------------------
            // Wejdź w single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(true))
                return false;
            //------------------------------------------
            ArrayList polaTabeli = new ArrayList();
            ArrayList dodColKey = new ArrayList();
            ArrayList dodFK = new ArrayList();


            #region KPPodatkiOswiadczRok
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(44, "NieLiczZaliczkiPodatku", "bit", 1, 0, 0, "0", false, "0"));


            if (!analBazy.DodajPolaDoTabeli("KPPodatkiOswiadczRok", polaTabeli))
                return false;
            #endregion KPPodatkiOswiadczRok

            #region KPPodstChorMc
            polaTabeli.Clear();
            // The three new columns share one shape: 0 as the fourth argument, then 13 and 2, with
            // 0 as both default and final argument.
            polaTabeli.Add(new DefPolTabeli(22, "PodstawaZleceniaBrutto", "decimal", 0, 13, 2, "0", false, "0"));
            polaTabeli.Add(new DefPolTabeli(23, "PodstawaZUSZlecenia", "decimal", 0, 13, 2, "0", false, "0"));
            polaTabeli.Add(new DefPolTabeli(23, "SkladkiZUSZlecenia", "decimal", 0, 13, 2, "0", false, "0"));

            if (!analBazy.DodajPolaDoTabeli("KPPodstChorMc", polaTabeli))
                return false;
            #endregion KPPodstChorMc


            if (!DaneInstalacyjne.DopiszWersja5_56(baza))
                return false;

            splash.Hide();
            //------------------------------------------
            // Zamknij single mode
            //------------------------------------------
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
            }
        }
    }

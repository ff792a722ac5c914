/*
 * Schema upgrades that bring the database from one numbered version to the next, with one private
 * method per version. Every method follows the same pattern. It sets the splash caption, shows the
 * splash only when pokazujKomunikaty is set, and calls analBazy.DajSingleMode(true). It then
 * applies its changes through analBazy helpers or raw SQL run on baza. Finally it hides the splash
 * and calls DajSingleMode(false). A false result from any step returns false at once and skips the
 * rest of the method. Some steps depend on earlier versions: 5.30 extends FKRSAquaZaplaty from
 * 5.28, 5.38 reshapes the SRK tables from 5.37, and 5.40 adds to KPCZPPodzKosz from 5.38.
 */
using System;
using Infra.Bazy;
using System.Collections;
using System.Data;
using Infra.Formy;
using System.Windows.Forms;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Adds the BlokadaOdroczeniapodatku2022 bit column to KPPodatkiOswiadczRok, then works out
        /// a component code and passes that code with "2" appended to
        /// DaneInstalacyjne.DopiszKodOdroczenia2022. If no code can be found, the column is still
        /// added but nothing is written.
        /// </summary>
        private bool Wersja5_27()
        {
            DefPolTabeli defPol;
            // One ArrayList is reused for each batch of column definitions; it is cleared before
            // every batch so that definitions already sent are not sent again.
            ArrayList lista = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 5.27";
            if (pokazujKomunikaty)
                    splash.Show();

            // The remaining work runs only if DajSingleMode(true) succeeds; the matching
            // DajSingleMode(false) call comes at the end of the method.
            if (!this.analBazy.DajSingleMode(true))
                return false;

            lista.Clear();
            defPol = new DefPolTabeli(31, "BlokadaOdroczeniapodatku2022", "bit", 1, 0, 0, "0", false, "0");
            lista.Add(defPol);
            // DodajPolaDoTabeli receives the table name and the list of DefPolTabeli entries; a
            // false result ends the upgrade step here.
            if (!this.analBazy.DodajPolaDoTabeli("KPPodatkiOswiadczRok", lista))
                return false;

            //automatyczne wpisanie odroczenia w 2022 do pracownikow, ktorzy maja skladniki z algorytmem 10
            string kodOdroczenia = "";
            // The first source for the code is the TekstParam of the KPParGlob row whose syparam
            // is PrzychWynagr.
            kodOdroczenia = this.baza.PolDajStr("select TekstParam from KPParGlob where syparam='PrzychWynagr'");
            // IsNullOrWhiteSpace covers both a null result and a blank parameter, and either one
            // leads to the fallback lookup.
            if (string.IsNullOrWhiteSpace(kodOdroczenia))
            {
                DataTable dataTab = new DataTable();
                // Fallback: KPSlRodzPrzy rows with RejestrLP 'P', TypKup 'S' and TypPodatku 'Z'
                // whose KodSklPodatku has an entry in KPAlgorytmy with NrAlgorytmu 10.
                dataTab = this.baza.PolDajDT_DA("select * from KPSlRodzPrzy where RejestrLP='P' and TypKup='S' and TypPodatku='Z' and exists (select * from KPAlgorytmy where KPAlgorytmy.KodSkladn=KPSLRodzPrzy.KodSklPodatku and KPAlgorytmy.NrAlgorytmu=10)");
                if (dataTab.Rows.Count > 0)
                {
                    // Only the first returned row is used; when the query returns nothing,
                    // kodOdroczenia stays blank and the write below is skipped.
                    kodOdroczenia = dataTab.Rows[0]["KodSklPodatku"].ToString();
                }
            }

            if(!string.IsNullOrWhiteSpace(kodOdroczenia))
            {
                // The written code is the found code with "2" appended; for example, a found code
                // "ABC" is passed on as "ABC2".
                string kodSkladnika = kodOdroczenia + "2";
                new DaneInstalacyjne();
                DaneInstalacyjne.DopiszKodOdroczenia2022(baza, kodSkladnika);
            }

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds the Zaliczka decimal column to CRMZlecNag. It then adds IdKth, Oper and DataCzas to
        /// FKRSAquaZaplaty in one batch, where DataCzas is given getdate() as its default.
        /// Wersja5_30 later adds more columns and keys to FKRSAquaZaplaty.
        /// </summary>
        private bool Wersja5_28()
        {
            DefPolTabeli defPol;
            ArrayList lista = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 5.28";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            lista.Clear();
            defPol = new DefPolTabeli(42, "Zaliczka", "decimal", 0, 12, 2, "0", false, "0");
            lista.Add(defPol);
            if (!this.analBazy.DodajPolaDoTabeli("CRMZlecNag", lista))
                return false;

            // The list is cleared so the Zaliczka definition sent for CRMZlecNag is not sent again
            // for FKRSAquaZaplaty.
            lista.Clear();
            defPol = new DefPolTabeli(16, "IdKth", "bigint", 0, 9, 0, "0", false, "0");
            lista.Add(defPol);
            defPol = new DefPolTabeli(17, "Oper", "varchar", 10, 0, 0, "''", false, "''");
            lista.Add(defPol);
            defPol = new DefPolTabeli(18, "DataCzas", "datetime", 10, 0, 0, "getdate()", false, "getdate()");
            lista.Add(defPol);
            if (!this.analBazy.DodajPolaDoTabeli("FKRSAquaZaplaty", lista))
                return false;

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Refreshes the query statistics of XTPKOpis and makes no change to the structure.
        /// </summary>
        private bool Wersja5_29()
        {

            splash.Napis = "Zmieniam struktury do wersji 5.29";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            // This statement is not inside a try block, so any exception it raises is not caught
            // in this method.
            baza.PolBezW("UPDATE STATISTICS XTPKOpis");

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Redefines LpZap in FKRSAquaZaplaty, adds the Przekazano, SySlowERP and SyKthERP columns,
        /// and then links the two ERP columns to XSlKth through a foreign key. The columns must
        /// exist before DodajFK can reference them, so this order is required.
        /// </summary>
        private bool Wersja5_30()
        {
            DefPolTabeli defPol;
            KluczeObce fkefined;
            ArrayList lista = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 5.30";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            // ZmienDefPol changes the definition of an existing column instead of adding one; here
            // it is applied to LpZap.
            lista.Add(new DefPolTabeli(0, "LpZap", "int", 0, 6, 1, "", false));
            if (!analBazy.ZmienDefPol("FKRSAquaZaplaty", lista))
                return false;

            lista.Clear();

            defPol = new DefPolTabeli(17, "Przekazano", "bit", 1, 0, 0, "0", false, "0");
            lista.Add(defPol);
            // SySlowERP and SyKthERP are defined with true in the argument where the other columns
            // pass false, and with no final argument.
            defPol = new DefPolTabeli(18, "SySlowERP", "varchar", 3, 0, 0, "", true);
            lista.Add(defPol);
            defPol = new DefPolTabeli(19, "SyKthERP", "varchar", 15, 0, 0, "", true);
            lista.Add(defPol);
            if (!this.analBazy.DodajPolaDoTabeli("FKRSAquaZaplaty", lista))
                return false;

            lista.Clear();
            // Both KluczeObce entries carry the same constraint name, one for each ERP column, so
            // DodajFK receives the pair of columns under a single name, together with the action
            // strings "cascade" and "set  null".
            fkefined = new KluczeObce("XSlKth_FKRSAquaZaplaty_FK1", "XSlKth", "SySlowERP", "cascade", "set  null");
            lista.Add(fkefined);
            fkefined = new KluczeObce("XSlKth_FKRSAquaZaplaty_FK1", "XSlKth", "SyKthERP", "cascade", "set  null");
            lista.Add(fkefined);
            if (!this.analBazy.DodajFK("FKRSAquaZaplaty", lista))
                return false;

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds three columns to KASA tables: a bit column to KPWyplatyWzorce and one to
        /// KASARodzajeDok, and the SyKlasyfPoz column to KASADokumentyPozycje. It then creates the
        /// KASAPozycjeSchematy table if it does not exist yet. The script checks sysobjects first,
        /// so a rerun skips the CREATE.
        /// </summary>
        private bool Wersja5_31()
        {
            DefPolTabeli defPol;
            ArrayList lista = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 5.31";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            lista.Clear();
            defPol = new DefPolTabeli(12, "BezOdroczeniaPodatku2022", "bit", 1, 0, 0, "0", false, "0");
            lista.Add(defPol);
            if (!this.analBazy.DodajPolaDoTabeli("KPWyplatyWzorce", lista))
                return false;

            lista.Clear();
            defPol = new DefPolTabeli(8, "CzySchematDekDoPozycji", "bit", 1, 0, 0, "0", false, "0");
            lista.Add(defPol);
            if (!this.analBazy.DodajPolaDoTabeli("KASARodzajeDok", lista))
                return false;

            lista.Clear();
            defPol = new DefPolTabeli(8, "SyKlasyfPoz", "varchar", 15, 0, 0, "", true);
            lista.Add(defPol);
            if (!this.analBazy.DodajPolaDoTabeli("KASADokumentyPozycje", lista))
                return false;

            // The primary key of KASAPozycjeSchematy is (OkresO, SyRejestru, SyRodzDokumentu,
            // SyKlasyfPoz), so each of these combinations can hold only one SySchematu.
            string tekst = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('KASAPozycjeSchematy')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table KASAPozycjeSchematy(
                    OkresO smallint not null,
                    SyRejestru varchar(6) not null,
                    SyRodzDokumentu varchar(4) not null,
                    SyKlasyfPoz varchar(15) not null,
                    SySchematu varchar(6) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table KASAPozycjeSchematy
                        add constraint KASAPozycjeSchematy_PK primary key clustered(OkresO, SyRejestru, SyRodzDokumentu, SyKlasyfPoz)
                end
            ";
            try
            {
                // The script runs inside its own transaction: it is committed with
                // ZamknijTransakcje(true) on success and rolled back with ZamknijTransakcje(false)
                // in the catch block.
                baza.OtworzTransakcje();
                baza.PolBezW(tekst);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                this.baza.ZamknijTransakcje(false);
                // The table name is put in front of the exception text so that ostatniKomunikat
                // shows which script failed; the message box appears only when messages are
                // enabled.
                ostatniKomunikat = "KASAPozycjeSchematy: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds the Ilosc decimal column to CRMZlecPozDodatki. Its definition passes "0" and "1" in
        /// the two value arguments, where the other decimal columns in this file pass "0" for both.
        /// </summary>
        private bool Wersja5_32()
        {
            DefPolTabeli defPol;
            ArrayList lista = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 5.32";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            lista.Clear();
            defPol = new DefPolTabeli(9, "Ilosc", "decimal", 0, 12, 3, "0", false, "1");
            lista.Add(defPol);
            if (!this.analBazy.DodajPolaDoTabeli("CRMZlecPozDodatki", lista))
                return false;

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Creates the KPKOPWojsko table if it does not exist, keyed by (NrEwid, SySlow). That key
        /// is also a foreign key to XKOP with cascading update and delete, so changing or removing
        /// an XKOP row carries over to its KPKOPWojsko row.
        /// </summary>
        private bool Wersja5_33()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.33";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            // The column defaults in the script ('XKP' for SySlow, a single space for the char
            // columns, and an empty string for StopienWojskowy) apply to inserts that leave those
            // columns out.
            string tekst = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('KPKOPWojsko')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table KPKOPWojsko(
                    NrEwid int not null,
                    SySlow varchar(3) not null default 'XKP',
                    StosunekDoObrony char(1) not null default ' ',
                    Kategoria char(1) not null default ' ',
                    StopienWojskowy varchar(7) not null default '',
                    NrKsiazeczki varchar(30) not null,
                    DataWystawienia datetime null,
                    OrganWydajacy varchar(40) not null,
                    WKU varchar(40) not null,
                    PrzydzialWojskowy varchar(40) not null,
                    SluzbaZasadniczaOd datetime null,
                    SluzbaZasadniczaDo datetime null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table KPKOPWojsko
                        add constraint KPKOPWojsko_PK primary key clustered(NrEwid, SySlow)

                    alter table KPKOPWojsko
                        add constraint XKOP_KPKOPWojsko_FK1 foreign key 
                            (NrEwid, SySlow)
                        references XKOP
                            (NrEwid, SySlow)
                            on update cascade on delete cascade
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(tekst);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                this.baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPKOPWojsko: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Removes KPLimityMc and KPLimityRok rows that carry one fixed DataZmiany value, along
        /// with KPLimityRok rows whose MinRok is at or above the given threshold. It then creates
        /// the IX_FKDekretyKlucz_WgDekretu index on FKDekretyKlucz. The statements run in order
        /// with no OtworzTransakcje call, so an exception stops the ones that follow but does not
        /// undo the ones already run.
        /// </summary>
        private bool Wersja5_34()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.34";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            try
            {
                // @0 is bound to the value that follows, using the given DbType and size.
                baza.PolBezW("delete from KPLimityMc where DataZmiany=@0", new DateTime(2022,1,7), DbType.DateTime, 10);
                baza.PolBezW("delete from KPLimityRok where DataZmiany=@0 or MinRok>=1200000", new DateTime(2022,1,7), DbType.DateTime, 10);
                // The index columns follow the order OkresO, Rok, Mies, DowodNr, NrPozycjiKs,
                // NrDekretu, so lookups that filter on the leading columns of that list can use
                // it.
                baza.PolBezW(@"CREATE NONCLUSTERED INDEX [IX_FKDekretyKlucz_WgDekretu] ON [dbo].[FKDekretyKlucz] 
                            (
                               [OkresO] ASC,
                               [Rok] ASC,
                               [Mies] ASC,
                               [DowodNr] ASC,
                               [NrPozycjiKs] ASC,
                               [NrDekretu] ASC
                            )
                        ON [PRIMARY]");
            }
            catch (Exception ex)
            {
                this.baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// For each KPSlRodzPrzy row with RejestrLP 'C' and a non-empty SklProcPodatku, reads that
        /// component's NrTablicyKP from XSlSkPl. If the value is above 1, it makes sure KPLimityMc
        /// holds a row for that table at the fixed DataZmiany with MinMc and MaxMc both set to 12.
        /// Existing rows are updated and a missing row is inserted, so running the step again
        /// leaves the same result.
        /// </summary>
        private bool Wersja5_35()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.35";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            try
            {
                DataTable pracodawcy = new DataTable();
                pracodawcy = this.baza.PolDajDT_DA("select * from KPSlRodzPrzy where RejestrLP='C' and SklProcPodatku<>''");
                for (int i = 0; i < pracodawcy.Rows.Count; i++)
                {
                    // Only the first XSlSkPl row for the component code is used; a component with
                    // no XSlSkPl row is skipped.
                    DataTable podatki = this.baza.PolDajDT_DA("select * from XSlSkPl where KodSkl=@0", pracodawcy.Rows[i]["SklProcPodatku"].ToString(), DbType.String, 50);
                    if(podatki.Rows.Count > 0)
                    {
                        int nrTablicyKP = 0;
                        // A NULL NrTablicyKP leaves the value at 0, and TryParse also leaves it at
                        // 0 when the text is not an integer, so both cases fail the check below.
                        if(!podatki.Rows[0].IsNull("NrTablicyKP"))
                        {
                            int.TryParse(podatki.Rows[0]["NrTablicyKP"].ToString(), out nrTablicyKP);
                        }
                        // Only NrTablicyKP values of 2 or more are processed. For example, "3" is
                        // processed, while "1", NULL and non-numeric text are skipped.
                        if(nrTablicyKP > 1)
                        {
                            DataTable stawkiPodst = new DataTable();
                            // @0 is bound to the table number and @1 to the fixed change date,
                            // each with its own DbType and size.
                            stawkiPodst = this.baza.PolDajDT_DA("select * from KPLimityMc where NrTablicyKP=@0 and DataZmiany=@1", nrTablicyKP, DbType.Int16, 16, new DateTime(2022, 7, 1), DbType.DateTime, 10);
                            if(stawkiPodst.Rows.Count == 0)
                            {
                                // The inserted row has Lp 1, CzyPrzedzial 0, an empty Kateg, Stopa
                                // 0, MinMc and MaxMc both 12, StalaKorektaWyniku 0, and Oper
                                // 'Instal'.
                                this.baza.PolBezW("insert into KPLimityMc (NrTablicyKP, DataZmiany, Lp, CzyPrzedzial, Kateg, Stopa, MinMc, MaxMc, StalaKorektaWyniku, Oper, DataCzas) values (@0,@1,1,0,'',0,12,12,0,'Instal',getdate())", nrTablicyKP, DbType.Int16, 16, new DateTime(2022,7,1), DbType.DateTime, 10);
                            }
                            else
                            {
                                // Every existing row for that table number and date gets MinMc and
                                // MaxMc set to 12; its other columns are left as they are.
                                this.baza.PolBezW("update KPLimityMc set MinMc=12, MaxMc=12 where NrTablicyKP=@0 and DataZmiany=@1", nrTablicyKP, DbType.Int16, 16, new DateTime(2022,7,1), DbType.DateTime, 10);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Creates the XLog table if it does not exist. Its Id column is IDENTITY(1,1) and is the
        /// clustered primary key, so each inserted entry gets the next number and inserts do not
        /// supply Id.
        /// </summary>
        private bool Wersja5_36()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.36";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            // Wiadomosc is varchar(8000), so any longer message must be cut down before it is
            // inserted.
            string tekst = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XLog')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table XLog(
                    Id int NOT NULL IDENTITY (1, 1),
                    Zrodlo varchar(50) NOT NULL,
                    Typ varchar(20) NOT NULL,
                    Grupa varchar(100) NOT NULL,
                    Wiadomosc varchar(8000) NOT NULL,
                    OperPrac varchar(10) NOT NULL,
                    DataCzas datetime NOT NULL)

                    alter table XLog
                        add constraint XLog_PK primary key clustered(Id)
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(tekst);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                this.baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XLog: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Creates three SRK tables in sequence: SRKEKPSzablon, SRKCzynnosci and
        /// SRKProceduryCzynnosci. Each table has its own if-not-exists script and its own
        /// transaction, so a failure leaves the tables already created in place and skips the rest.
        /// Every table references XNagObEw.SySlow with no action on update or delete.
        /// </summary>
        private bool Wersja5_37()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.37";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            // SRKEKPSzablon has two foreign keys to XNagObEw, one for each cost-carrier column;
            // SySlowZlecenProduk is nullable and has no key.
            string tekst = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('SRKEKPSzablon')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table SRKEKPSzablon(
                    Symbol varchar(2) not null,
                    Nazwa varchar(30) not null,
                    SySlowNosnikKosztow1 varchar(3) not null,
                    TytulNosnikKosztow1 varchar(20) not null,
                    SySlowNosnikKosztow2 varchar(3) not null,
                    TytulNosnikKosztow2 varchar(20) not null,
                    CzyRejestracjaCzynnosci bit not null,
                    CzyRejestracjaZlecenProduk bit not null,
                    SySlowZlecenProduk varchar(3) null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table SRKEKPSzablon
                        add constraint SRKEKPSzablon_PK primary key clustered(Symbol)

                    alter table SRKEKPSzablon
                        add constraint XNagObEw_SRKEKPSzablon_FK1 foreign key 
                            (SySlowNosnikKosztow1)
                        references XNagObEw
                            (SySlow)
                            on update no action on delete no action
                    alter table SRKEKPSzablon
                        add constraint XNagObEw_SRKEKPSzablon_FK2 foreign key 
                            (SySlowNosnikKosztow2)
                        references XNagObEw
                            (SySlow)
                            on update no action on delete no action
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(tekst);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                this.baza.ZamknijTransakcje(false);
                ostatniKomunikat = "SRKEKPSzablon: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // SRKCzynnosci is keyed by (SySlowNosnikKosztow1, IdCzynnosci, DataNormy); Wersja5_38
            // later changes this key and drops several of these columns.
            tekst = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('SRKCzynnosci')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table SRKCzynnosci(
                    SySlowNosnikKosztow1 varchar(3) not null,
                    IdCzynnosci int not null,
                    DataNormy datetime not null,
                    NazwaCzynnosci varchar(100) not null,
                    RodzajNormy char(1) not null default 'C',
                    JednNormy varchar(5) not null,
                    Norma decimal(6,3) not null,
                    KatSzkodl char(1) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table SRKCzynnosci
                        add constraint SRKCzynnosci_PK primary key clustered(SySlowNosnikKosztow1, IdCzynnosci, DataNormy)

                    alter table SRKCzynnosci
                        add constraint XNagObEw_SRKCzynnosci_FK1 foreign key 
                            (SySlowNosnikKosztow1)
                        references XNagObEw
                            (SySlow)
                            on update no action on delete no action
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(tekst);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                this.baza.ZamknijTransakcje(false);
                ostatniKomunikat = "SRKCzynnosci: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // In this table DataNormy is nullable and is not part of the key; Wersja5_38 makes it
            // non-null and adds it to the key.
            tekst = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('SRKProceduryCzynnosci')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table SRKProceduryCzynnosci(
                    SySlowNosnikKosztow1 varchar(3) not null,
                    SyAnalNosnikKosztow1 varchar(15) not null,
                    LpCzynnosci int not null,
                    IdCzynnosci int not null,
                    NazwaCzynnosci varchar(100) not null,
                    RodzajNormy char(1) not null,
                    JednNormy varchar(5) not null,
                    IloscJednNormy decimal(6,3) not null,
                    Uwagi varchar(100) not null,
                    DataNormy datetime null,
                    KatSzkodl char(1) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table SRKProceduryCzynnosci
                        add constraint SRKProceduryCzynnosci_PK primary key clustered(SySlowNosnikKosztow1, SyAnalNosnikKosztow1, LpCzynnosci)

                    alter table SRKProceduryCzynnosci
                        add constraint XNagObEw_SRKProceduryCzynnosci_FK1 foreign key 
                            (SySlowNosnikKosztow1)
                        references XNagObEw
                            (SySlow)
                            on update no action on delete no action
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(tekst);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                this.baza.ZamknijTransakcje(false);
                ostatniKomunikat = "SRKProceduryCzynnosci: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Clears one fixed EMATSQL value, redefines GrupaTresci in FKTresciDekrety, and creates
        /// FKOpisyDekrety. It then rebuilds SRKCzynnosci and the key of SRKProceduryCzynnosci, and
        /// finally creates KPCZPPodzKosz. listaPK holds the column names of a new primary key and
        /// is cleared before each use.
        /// </summary>
        private bool Wersja5_38()
        {
            DefPolTabeli defPol;
            ArrayList lista = new ArrayList();
            ArrayList listaPK = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 5.38";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            // EMATSQL in FAParGlob is emptied only when its stored value is exactly this literal;
            // any other value is left as it is. The statement is not inside a try block.
            baza.PolBezW("update FAParGlob set WartoscParam = '' where SyParam = 'EMATSQL' and WartoscParam = 'Data Source=dbserver.example\\sqlexpress;Password=<password>;Persist Security Info=True;User ID=sa;Initial Catalog=EM_SQL_Klient_Centr'");

            lista.Clear();
            defPol = new DefPolTabeli(0, "GrupaTresci", "varchar", 6, 0, 0, "''", false, "''");
            lista.Add(defPol);
            if (!this.analBazy.ZmienDefPol("FKTresciDekrety", lista))
                return false;

            string tekst = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FKOpisyDekrety')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE FKOpisyDekrety
                    (
                           SyRejestru VARCHAR(6) NOT NULL,
                           OpisTresc VARCHAR(255) NOT NULL,
                           OpisDowod BIT NOT NULL,
                           OpisDekret BIT NOT NULL,
                           OpisDokument BIT NOT NULL,
                           OperZaloz VARCHAR(10) NOT NULL,
                           DataCzasZaloz DATETIME NOT NULL,
                           Oper VARCHAR(10) NOT NULL,
                           DataCzas DATETIME NOT NULL
                    )

                    ALTER TABLE FKOpisyDekrety ADD CONSTRAINT FKOpisyDekrety_PK PRIMARY KEY(SyRejestru, OpisTresc)
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(tekst);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                this.baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKOpisyDekrety: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            listaPK.Clear();
            listaPK.Add("SySlowNosnikKosztow1");
            listaPK.Add("NazwaCzynnosci");
            // The key of SRKCzynnosci is changed to (SySlowNosnikKosztow1, NazwaCzynnosci) before
            // the columns are removed. SQL Server does not allow dropping a column that is part of
            // a constraint, and IdCzynnosci and DataNormy belong to the old key.
            if (!this.analBazy.ZmienPKTabeli("SRKCzynnosci", listaPK))
                return false;

            lista.Clear();
            // For removal only the column names matter here; the other DefPolTabeli arguments are
            // passed as empty or zero.
            defPol = new DefPolTabeli(0, "IdCzynnosci", "", 0, 0, 0, "", false);
            lista.Add(defPol);
            defPol = new DefPolTabeli(0, "DataNormy", "", 0, 0, 0, "", false);
            lista.Add(defPol);
            defPol = new DefPolTabeli(0, "RodzajNormy", "", 0, 0, 0, "", false);
            lista.Add(defPol);
            defPol = new DefPolTabeli(0, "JednNormy", "", 0, 0, 0, "", false);
            lista.Add(defPol);
            defPol = new DefPolTabeli(0, "Norma", "", 0, 0, 0, "", false);
            lista.Add(defPol);
            defPol = new DefPolTabeli(0, "KatSzkodl", "", 0, 0, 0, "", false);
            lista.Add(defPol);
            if (!this.analBazy.UsunPolaTabeli("SRKCzynnosci", lista))
                return false;

            lista.Clear();
            // DataNormy was created nullable in Wersja5_37, and SQL Server accepts only non-null
            // columns in a primary key. This redefinition, with a final argument that is a SQL
            // datetime expression, therefore has to run before ZmienPKTabeli below adds DataNormy
            // to the key.
            defPol = new DefPolTabeli(0, "DataNormy", "datetime", 10, 0, 0, "''", false, "CONVERT(DATETIME, '2000-01-01', 120)");
            lista.Add(defPol);
            if (!this.analBazy.ZmienDefPol("SRKProceduryCzynnosci", lista))
                return false;

            // The new key (SySlowNosnikKosztow1, SyAnalNosnikKosztow1, DataNormy, IdCzynnosci)
            // drops LpCzynnosci, so one activity can appear once per carrier and date.
            listaPK.Clear();
            listaPK.Add("SySlowNosnikKosztow1");
            listaPK.Add("SyAnalNosnikKosztow1");
            listaPK.Add("DataNormy");
            listaPK.Add("IdCzynnosci");
            if (!this.analBazy.ZmienPKTabeli("SRKProceduryCzynnosci", listaPK))
                return false;


            // KPCZPPodzKosz is keyed by (NrEwid, RokObrach, McObrach, RejestrLP, NrUmowy), so
            // there can be only one row per employee, month, register and contract until
            // Wersja5_40 adds more columns.
            tekst = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('KPCZPPodzKosz')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE KPCZPPodzKosz
                    (
                            NrEwid smallint not null,
                            RokObrach smallint not null,
                            McObrach smallint not null,
                            RejestrLP char(1) not null,
                            NrUmowy int not null,
                            SZABLON varchar(2) not null,
                            SySlowNosnika1 varchar(3) not null,
                            SyAnalNosnika1 varchar(15) not null,
                            SyslowNosnika2 varchar(3) not null,
                            SyAnalNosnika2 varchar(15) not null,
                            IdCzynnosci int not null,
                            SySlowZlecProd varchar(3) not null,
                            SyZlecProd varchar(15) not null,
                            LiczbaWykonanaNosnik1 int not null,
                            LiczbaWykonanaCzynnosci int not null,
                            CzasWykonaniaNorma decimal(7,3) not null,
                            CzasWykonaniaReal decimal (7,3) not null,
                            KontoMPK varchar(40) not null,
                            Oper VARCHAR(10) NOT NULL,
                            DataCzas DATETIME NOT NULL
                    )

                    ALTER TABLE KPCZPPodzKosz ADD CONSTRAINT KPCZPPodzKosz_PK PRIMARY KEY(NrEwid, RokObrach, McObrach, RejestrLP, NrUmowy)
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(tekst);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                this.baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPCZPPodzKosz: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Redefines the existing PrzychNazwa column of KPImportZLA as varchar(100).
        /// </summary>
        private bool Wersja5_39()
        {
            DefPolTabeli defPol;
            ArrayList lista = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 5.39";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;

            lista.Clear();
            defPol = new DefPolTabeli(0, "PrzychNazwa", "varchar", 100, 0, 0, "''", false, "''");
            lista.Add(defPol);
            if (!this.analBazy.ZmienDefPol("KPImportZLA", lista))
                return false;

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds six columns to KPCZPPodzKosz, the table created in Wersja5_38, so this step
        /// requires that version to have run first. RodzajNormy, JednNormy and KatSzkodl are the
        /// same names that Wersja5_38 removed from SRKCzynnosci. OdDnia and DoDnia are defined with
        /// true in the argument where the other columns pass false, and with no final argument.
        /// </summary>
        private bool Wersja5_40()
        {
            DefPolTabeli defPol;
            ArrayList lista = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 5.40";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;


            lista.Clear();
            defPol = new DefPolTabeli(6, "LpZapisu", "int", 0, 6, 0, "0", false, "0");
            lista.Add(defPol);
            defPol = new DefPolTabeli(8, "OdDnia", "datetime", 10, 0, 0, "''", true);
            lista.Add(defPol);
            defPol = new DefPolTabeli(9, "DoDnia", "datetime", 10, 0, 0, "''", true);
            lista.Add(defPol);
            defPol = new DefPolTabeli(17, "RodzajNormy", "char", 1, 0, 0, "' '", false, "' '");
            lista.Add(defPol);
            defPol = new DefPolTabeli(18, "JednNormy", "varchar", 5, 0, 0, "''", false, "''");
            lista.Add(defPol);
            defPol = new DefPolTabeli(23, "KatSzkodl", "char", 1, 0, 0, "' '", false, "' '");
            lista.Add(defPol);
            if (!this.analBazy.DodajPolaDoTabeli("KPCZPPodzKosz", lista))
                return false;

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds the TylkoGodzinowa bit column to XSlSkPl, the table that Wersja5_35 reads
        /// NrTablicyKP from.
        /// </summary>
        private bool Wersja5_41()
        {
            DefPolTabeli defPol;
            ArrayList lista = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 5.41";
            if (pokazujKomunikaty)
                    splash.Show();

            if (!this.analBazy.DajSingleMode(true))
                return false;


            lista.Clear();
            defPol = new DefPolTabeli(28, "TylkoGodzinowa", "bit", 1, 0, 0, "0", false, "0");
            lista.Add(defPol);
            if (!this.analBazy.DodajPolaDoTabeli("XSlSkPl", lista))
                return false;

            this.splash.Hide();
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }
    }
}

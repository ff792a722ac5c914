/*
 * Upgrades the database schema one version at a time, from 3.24 to 3.37, with one private method
 * per version that returns true on success and false as soon as a step fails. Every method follows
 * the same frame: it sets the splash text and shows it when pokazujKomunikaty is true, enters
 * single mode with DajSingleMode(true), makes its changes, hides the splash and leaves single mode
 * with DajSingleMode(false). Changes go either through analBazy helpers, fed an ArrayList of
 * DefPolTabeli column definitions, column-name strings or KluczeObce key parts, or as raw T-SQL
 * through baza.PolBezW inside OtworzTransakcje and ZamknijTransakcje. When a SQL batch fails, the
 * error text is kept in ostatniKomunikat for the caller. Later steps depend on earlier ones: 3.32
 * redefines columns added in 3.30 and drops the table created in 3.31, and 3.34 adds a column to
 * the table 3.32 creates, so the methods must run in version order.
 */
using System;
using Infra.Bazy;
using System.Data.SqlClient;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Rebuilds the KPSlStPr key on KPSlWarSzczeg_StanowSl, adds NrKonta to FKDokKontrahenci
        /// and then fills that table with contractor data for documents that have no row in it yet.
        /// </summary>
        private bool Wersja3_24()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.24";
            // The splash appears only when pokazujKomunikaty is true.
            if (pokazujKomunikaty) splash.Show();

            // Single mode is taken before any change and released only on the success path at the
            // end; each helper below reports failure by returning false, and the method then stops
            // at once.
            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();
            String sql;

            // Drops the existing keys between KPSlStPr and KPSlWarSzczeg_StanowSl; the returned
            // list is ignored because the key is rebuilt below from explicitly named columns.
            analBazy.UsunFKMiedzyTabelami("KPSlStPr", "KPSlWarSzczeg_StanowSl");

            pola.Clear();
            // Both entries carry the same constraint name, which is how one two-column key
            // (SySlow, KodStPr) is described to DodajFK, with no action on update or delete.
            pola.Add(new KluczeObce("KPSlStPr_KPSlWarSzczeg_StanowSl_FK1", "KPSlStPr",
                "SySlow", "no action", "no action"));
            pola.Add(new KluczeObce("KPSlStPr_KPSlWarSzczeg_StanowSl_FK1", "KPSlStPr",
                "KodStPr", "no action", "no action"));
            if (!analBazy.DodajFK("KPSlWarSzczeg_StanowSl", pola)) return false;

            pola.Clear();
            // NrKonta has to exist before the INSERT below writes it; it is added as nullable with
            // no default.
            pola.Add(new DefPolTabeli(20, "NrKonta", "varchar", 60, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("FKDokKontrahenci", pola))
                return false;

            // The LEFT JOIN on FKDokKontrahenci with DK.OkresO IS NULL keeps only documents that
            // have no contractor row yet, so rerunning the batch adds no duplicates. The INNER
            // JOIN on XSlKth skips documents whose contractor is not found, and only documents
            // with JakKth = 'L' are copied. The NIP column takes the country code, a space and
            // NIPUE when the country is not PL and is flagged CzyUE = 1, so SyKraj 'DE' with NIPUE
            // '123' gives 'DE 123'; a missing XPanstwa row leaves CzyUE NULL and falls back to
            // Nip. A city that is not found becomes ''.
            sql = @"            
INSERT INTO FKDokKontrahenci(OkresO, Rok, Mies, DowodNr, DokLp, SyKraj, NaSkrKth, NaKth1, NaKth2, NaKth3, NaKth4, KodPoczt, NMiasta, NrMiasta, Ulica, NrDomu, NrLokalu, NIP, NIPKlucz, NrKonta, OperZaloz, DataCzasZaloz, Oper, DataCzas)
SELECT	Dok.OkresO,
		Dok.Rok,
		Dok.Mies,
		Dok.DowodNr,
		Dok.DokLp,
		Kth.SyKraj,
		Kth.NaSkrKth,
		Kth.NaKth1,
		Kth.NaKth2,
		Kth.NaKth3,
		Kth.NaKth4,
		Kth.KodPoczt,
		COALESCE(MiastoKth.NMiasta, ''),
		Kth.IdMiejscowosc,
		Kth.Ulica,
		Kth.NrDomu,
		Kth.NrLokalu,
		CASE WHEN Kth.SyKraj IS NOT NULL AND Kth.SyKraj <> 'PL' AND KrajKth.CzyUE = 1 THEN Kth.SyKraj + ' ' + Kth.NIPUE ELSE Kth.Nip END,
		Kth.NIPKlucz,
		Dok.NrKonta,
		Dok.OperZaloz,
		Dok.DataCzasZaloz,
		Dok.Oper,
		Dok.DataCzas
FROM	FKDokNag Dok
INNER JOIN XSlKth Kth
	ON	Kth.SySlow = Dok.SySlow
	AND	Kth.SyKth = Dok.Analityka
LEFT OUTER JOIN XSlMiast MiastoKth
	ON	MiastoKth.NrMiasta = Kth.IdMiejscowosc
LEFT OUTER JOIN XPanstwa KrajKth
	ON	KrajKth.SyKraj = Kth.SyKraj
LEFT OUTER JOIN FKDokKontrahenci DK
	ON	DK.OkresO = Dok.OkresO
	AND	DK.Rok = Dok.Rok
	AND	DK.Mies = Dok.Mies
	AND	DK.DowodNr = Dok.DowodNr
	AND	DK.DokLp = Dok.DokLp
WHERE	Dok.JakKth = 'L'
	AND	DK.OkresO IS NULL
            ";
            // The batch runs in its own transaction: ZamknijTransakcje(true) follows a successful
            // PolBezW, and the catch closes the transaction with false.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception er)
            {
                baza.ZamknijTransakcje(false);
                // The message is kept in ostatniKomunikat so the caller can report it even when
                // pokazujKomunikaty is false and no message box appears.
                ostatniKomunikat = "FKDokKontrahenci NrKonta: " + er.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Only takes and releases single mode around the splash; no structure is changed for this
        /// version.
        /// </summary>
        private bool Wersja3_25()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.25";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Same frame as 3.25 with no structural change between entering and leaving single mode.
        /// </summary>
        private bool Wersja3_26()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.26";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds the KategoriaKolor column to CRMZlecNag.
        /// </summary>
        private bool Wersja3_27()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.27";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();

            pola.Clear();
            // Added as not nullable with the default '', so existing rows receive an empty string
            // instead of failing the NOT NULL rule.
            pola.Add(new DefPolTabeli(22, "KategoriaKolor", "varchar", 16, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("CRMZlecNag", pola))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Creates the CRMZlecHistoria table for order change history if it does not exist yet.
        /// </summary>
        private bool Wersja3_28()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.28";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();

            pola.Clear();

            // The sysobjects check makes the batch a no-op on a database that already has the
            // table, and the PK and FK are inside the same begin/end so they are only added
            // together with the new table. The identity column gives each history row its own key,
            // and the cascading FK to CRMZlecNag removes history rows when their order is deleted
            // and follows a changed NrZlec.
            String sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMZlecHistoria') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZlecHistoria(
                Identyfikator int IDENTITY(1,1) not null,
                NrZlec varchar(32) not null,
                TypZmiany varchar(16) not null,
                Opis varchar(200) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CRMZlecHistoria
                    ADD CONSTRAINT CRMZlecHistoria_PK PRIMARY KEY CLUSTERED 
                    (Identyfikator)
            alter table CRMZlecHistoria
                add constraint CRMZlecNag_CRMZlecHistoria_FK1 foreign key 
                    (NrZlec)
                references CRMZlecNag
                    (NrZlec)
                    on update cascade on delete cascade
            end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception er)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "CRMZamHistoria: " + er.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Removes every stored row for the latest year found in KPSTARCHD from three tables.
        /// </summary>
        private bool Wersja3_29()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.29";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();

            pola.Clear();

            // @rokMax comes only from KPSTARCHD: if its latest DataStanu is 2020-03-31, @rokMax is
            // 2020 and all rows dated in 2020 are deleted from all three tables, KPSTARCHD last.
            // If KPSTARCHD is empty, MAX returns NULL, no comparison matches and nothing is
            // deleted. Each run recomputes the year from the rows that remain, so a second run
            // would remove the next latest year.
            String sql =
                @"DECLARE @rokMax INT
                            SELECT @rokMax = DATEPART(YEAR, MAX(DataStanu)) FROM KPSTARCHD

                            DELETE FROM KPSTZATRSoD WHERE DATEPART(YEAR, DataStanu) = @rokMax
                            DELETE FROM KPSTZATRD WHERE DATEPART(YEAR, DataStanu) = @rokMax
                            DELETE FROM KPSTARCHD WHERE DATEPART(YEAR, DataStanu) = @rokMax";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception er)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = er.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds the ObowOd date to the key of both XTabWskWart and XTabWskSymbole, rebuilds the key
        /// between them to match, and links XTabWskWyk to FKEtykietyFunkcjeWyk through two new
        /// columns.
        /// </summary>
        private bool Wersja3_30()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.30";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();

            pola.Clear();
            // ObowOd defaults to getdate(), so existing rows get the time of the upgrade; the
            // column has to exist before it can join the primary key below.
            pola.Add(new DefPolTabeli(3, "ObowOd", "datetime", 10, 0, 0, "", false, "getdate()"));
            if (!analBazy.DodajPolaDoTabeli("XTabWskSymbole", pola))
                return false;

            pola.Clear();
            // ZmienPKTabeli takes plain column names, not DefPolTabeli objects, which is why pola
            // is cleared before being reused with a different element type.
            pola.Add("OkresO");
            pola.Add("SyTabWsk");
            pola.Add("ObowOd");
            pola.Add("LpWartWsk");
            pola.Add("LpSymb");
            if (!analBazy.ZmienPKTabeli("XTabWskSymbole", pola))
                return false;

            pola.Clear();
            pola.Add(new DefPolTabeli(3, "ObowOd", "datetime", 10, 0, 0, "", false, "getdate()"));
            if (!analBazy.DodajPolaDoTabeli("XTabWskWart", pola))
                return false;
            // The key from XTabWskSymbole to XTabWskWart is dropped before the primary key of
            // XTabWskWart changes, since SQL Server does not drop a primary key that a foreign key
            // still references; the returned parts are kept to rebuild the key.
            klucze = analBazy.UsunFKMiedzyTabelami("XtabWskWart", "XTabWskSymbole");
            pola.Clear();
            pola.Add("OkresO");
            pola.Add("SyTabWsk");
            pola.Add("ObowOd");
            pola.Add("LpWartWsk");
            if (!analBazy.ZmienPKTabeli("XTabWskWart", pola))
                return false;
            pola.Clear();
            // The indexes assume UsunFKMiedzyTabelami returned at least three key parts; the
            // ArrayList indexer throws ArgumentOutOfRangeException otherwise. The rebuilt key
            // keeps the parts at 0, 1 and 2 and adds a part whose column is ObowOd, matching the
            // new four-column key of XTabWskWart.
            pola.Add(klucze[0]);
            pola.Add(klucze[1]);
            KluczeObce klucz = (KluczeObce)klucze[1];
            klucz.pole = "ObowOd";
            pola.Add(klucz);
            pola.Add(klucze[2]);
            // Existing symbol rows take the ObowOd of their value row, so both tables agree.
            String sql = @"update S set S.ObowOd = W.ObowOd from XTabWskSymbole S
                inner join XTabWskWart W on W.OkresO = S.OkresO and W.SyTabWsk = S.SyTabWsk and W.LpWartWsk = S.LpWartWsk";
            // The update runs before DodajFK so that the symbol rows already match their value
            // rows on ObowOd when the new key is checked; with separate getdate() defaults the two
            // tables could hold different times.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception er)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XTabWskSymbole ObowOd: " + er.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            if (!analBazy.DodajFK("XTabWskSymbole", pola))
                return false;

            pola.Clear();
            // Both columns start nullable so existing rows need no parent label function. Version
            // 3.32 later declares them nullable as well.
            pola.Add(new DefPolTabeli(7, "GrupaEtykiet", "varchar", 30, 0, 0, "", true));
            pola.Add(new DefPolTabeli(8, "KodFunkcjiEtykiet", "varchar", 30, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("XTabWskWyk", pola))
                return false;
            pola.Clear();
            // The three entries share one constraint name and so form one composite key over
            // OkresO, GrupaEtykiet and KodFunkcjiEtykiet.
            pola.Add(new KluczeObce("FKEtykietyFunkcjeWyk_XTabWskWyk_FK1", "FKEtykietyFunkcjeWyk",
                "OkresO", "no action", "no action"));
            pola.Add(new KluczeObce("FKEtykietyFunkcjeWyk_XTabWskWyk_FK1", "FKEtykietyFunkcjeWyk",
                "GrupaEtykiet", "no action", "no action"));
            pola.Add(new KluczeObce("FKEtykietyFunkcjeWyk_XTabWskWyk_FK1", "FKEtykietyFunkcjeWyk",
                "KodFunkcjiEtykiet", "no action", "no action"));
            if (!analBazy.DodajFK("XTabWskWyk", pola)) return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds four posting-definition columns to FKGeneratorPKDef and creates the
        /// XSlFormularzePodatkowePozDef table for tax form field definitions.
        /// </summary>
        private bool Wersja3_31()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.31";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();

            pola.Clear();
            // Each new column is not nullable with the default '', so existing rows are filled
            // with empty strings.
            pola.Add(new DefPolTabeli(16, "PKAlgDokNr", "varchar", 10, 0, 0, "", false, "''"));
            pola.Add(new DefPolTabeli(17, "PKAlgDokDtWys", "varchar", 10, 0, 0, "", false, "''"));
            pola.Add(new DefPolTabeli(18, "PKKontoWN", "varchar", 30, 0, 0, "", false, "''"));
            pola.Add(new DefPolTabeli(19, "PKKontoMA", "varchar", 30, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FKGeneratorPKDef", pola))
                return false;

            // The table is created only when absent, together with its key on (SymbolDeklaracji,
            // Rok, NumerWzoru, NazwaPola) and two keys into the VAT sum tables. The referencing
            // columns are nullable, and SQL Server does not check a composite foreign key while
            // any of its columns is NULL, so a field may stay unlinked.
            String sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSlFormularzePodatkowePozDef') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE XSlFormularzePodatkowePozDef
                (           
                SymbolDeklaracji VARCHAR(10) NOT NULL,
                Rok SMALLINT NOT NULL,
                NumerWzoru SMALLINT NOT NULL,
                NazwaPola VARCHAR(15) NOT NULL,
                NumerPola VARCHAR(10) NOT NULL,
                OpisPola VARCHAR(255) NOT NULL,
                TypWartosci CHAR(1) NOT NULL,
                
                OkresO SMALLINT NULL,
                RokObOd SMALLINT NULL,
                McObOd SMALLINT NULL,
                WzorzecSumyVat VARCHAR(10) NULL,
                SySumyVat VARCHAR(10) NULL,
                LpSumyWgStawek SMALLINT NULL,
                
                Oper VARCHAR(10) NOT NULL,
                DataCzas DATETIME NOT NULL
                )

            ALTER TABLE XSlFormularzePodatkowePozDef 
                ADD CONSTRAINT XSlFormularzePodatkowePozDef_PK PRIMARY KEY CLUSTERED
                    (SymbolDeklaracji, Rok, NumerWzoru, NazwaPola)
            ALTER TABLE XSlFormularzePodatkowePozDef 
                ADD CONSTRAINT FKVatSumy_XSlFormularzePodatkowePozDef FOREIGN KEY
                    (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat)
                REFERENCES FKVatSumy
                    (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat)
                    on update no action on delete no action
            ALTER TABLE XSlFormularzePodatkowePozDef 
                ADD CONSTRAINT FKRejVatSumyStawki_XSlFormularzePodatkowePozDef_FK1 FOREIGN KEY 
                    (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat, LpSumyWgStawek)
                REFERENCES FKRejVatSumyStawki
                    (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat, LpSumyWgStawek)
                    on update no action on delete no action
            end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception er)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XSlFormularzePodatkowePozDef: " + er.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Redefines the two XTabWskWyk columns from 3.30, then replaces
        /// XSlFormularzePodatkowePozDef with FKFormularzePodatkowePozDef, whose key starts with a
        /// required OkresO.
        /// </summary>
        private bool Wersja3_32()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.32";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();

            pola.Clear();
            pola.Add(new DefPolTabeli(7, "GrupaEtykiet", "varchar", 30, 0, 0, "", true));
            pola.Add(new DefPolTabeli(8, "KodFunkcjiEtykiet", "varchar", 30, 0, 0, "", true));
            // ZmienDefPol receives the same definitions that 3.30 used when adding these columns.
            if (!analBazy.ZmienDefPol("XTabWskWyk", pola))
                return false;



            try
            {
                baza.OtworzTransakcje();
                // DROP TABLE has no existence check, so a missing table raises an error that the
                // catch turns into a false result; rows of the old table are not copied to the new
                // one.
                baza.PolBezW("drop table XSlFormularzePodatkowePozDef");
                baza.ZamknijTransakcje(true);
            }
            catch (Exception er)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XSlFormularzePodatkowePozDef: " + er.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // Unlike the dropped table, OkresO is NOT NULL and leads the primary key, so every
            // definition belongs to one OkresO. Both VAT keys start with OkresO, and they remain
            // unchecked while any of the other nullable columns in them is NULL.
            String sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKFormularzePodatkowePozDef') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE FKFormularzePodatkowePozDef
                (           
                OkresO smallint not null,
                SymbolDeklaracji VARCHAR(10) NOT NULL,
                Rok SMALLINT NOT NULL,
                NumerWzoru SMALLINT NOT NULL,
                NazwaPola VARCHAR(15) NOT NULL,
                NumerPola VARCHAR(10) NOT NULL,
                OpisPola VARCHAR(255) NOT NULL,
                TypWartosci CHAR(1) NOT NULL,
                
                RokObOd SMALLINT NULL,
                McObOd SMALLINT NULL,
                WzorzecSumyVat VARCHAR(10) NULL,
                SySumyVat VARCHAR(10) NULL,
                LpSumyWgStawek SMALLINT NULL,
                
                Oper VARCHAR(10) NOT NULL,
                DataCzas DATETIME NOT NULL
                )

            ALTER TABLE FKFormularzePodatkowePozDef 
                ADD CONSTRAINT FKFormularzePodatkowePozDef_PK PRIMARY KEY CLUSTERED
                    (OkresO, SymbolDeklaracji, Rok, NumerWzoru, NazwaPola)
            ALTER TABLE FKFormularzePodatkowePozDef 
                ADD CONSTRAINT FKVatSumy_FKFormularzePodatkowePozDef FOREIGN KEY
                    (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat)
                REFERENCES FKVatSumy
                    (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat)
                    on update no action on delete no action
            ALTER TABLE FKFormularzePodatkowePozDef 
                ADD CONSTRAINT FKRejVatSumyStawki_FKFormularzePodatkowePozDef_FK1 FOREIGN KEY 
                    (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat, LpSumyWgStawek)
                REFERENCES FKRejVatSumyStawki
                    (OkresO, RokObOd, McObOd, WzorzecSumyVat, SySumyVat, LpSumyWgStawek)
                    on update no action on delete no action
            end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception er)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKFormularzePodatkowePozDef: " + er.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        private bool Wersja3_33()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.33";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();

            String sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokPismaPozOdsetki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokPismaPozOdsetki (
                OkresO smallint not null,
                GrupaDok varchar(6) not  null,
                SymbDok varchar(10) not null,
                NrDok varchar(15) not null,
                NrKol smallint not null,
                NrPozycjiOds smallint not null,
                Kwota decimal(10,4) not null,
                IloscDni smallint not null,
                DataOd datetime null,
                DataDo datetime null,
                RodzajStawek char(1) not null,
                Stawka decimal(6,4) not null,
                ProgOd decimal(12,2) not null,
                ZakrOds smallint not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokPismaPozOdsetki
                add constraint FKDokPismaPozOdsetki_PK primary key clustered 
                (OkresO, GrupaDok, SymbDok, NrDok, NrKol, NrPozycjiOds)
            alter table FKDokPismaPozOdsetki
                add constraint FKDokPismaPoz_FKDokPismaPozOdsetki_FK1 foreign key 
                (OkresO, GrupaDok, SymbDok, NrDok, NrKol)
                references FKDokPismaPoz
                    (OkresO, GrupaDok, SymbDok, NrDok, NrKol)
                    on update cascade on delete cascade
            end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception er)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKDokPismaPozOdsetki: " + er.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds StalaNum to FKDokPismaRejestry and RdWartosci to FKFormularzePodatkowePozDef, then
        /// marks four 2016 VAT-7 fields with 'V'.
        /// </summary>
        private bool Wersja3_34()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.34";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();

            pola.Clear();
            pola.Add(new DefPolTabeli(8, "StalaNum", "varchar", 4, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FKDokPismaRejestry", pola))
                return false;  
            
            pola.Clear();
            // The 'N' default is what every existing row gets; only the rows matched by the update
            // below change to 'V'.
            pola.Add(new DefPolTabeli(14, "RdWartosci", "char", 1, 0, 0, "", false, "'N'"));
            // FKFormularzePodatkowePozDef must already exist here, which holds only after 3.32 has
            // run.
            if (!analBazy.DodajPolaDoTabeli("FKFormularzePodatkowePozDef", pola))
                return false; 

            // NazwaPola is a varchar, so the field numbers are compared as strings; rows for other
            // years or other forms are left at 'N'.
            String sql = @"update FKFormularzePodatkowePozDef set RdWartosci='V' where SymbolDeklaracji='VAT-7' and Rok=2016 and (NazwaPola='16' or NazwaPola='18' or NazwaPola='20' or NazwaPola='24') ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception er)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKFormularzePodatkowePozDef: " + er.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Redefines SyJmGUS in XJeMiary as a nullable varchar(10).
        /// </summary>
        private bool Wersja3_35()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.35";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();


            pola.Clear();
            pola.Add(new DefPolTabeli(0,"SyJmGUS", "varchar", 10, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("XJeMiary", pola))
                return false;  

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Links FKEtykietyFunkcjeJakKonta to XTabWskWyk, makes KontoDocelowe nullable, and turns
        /// the keys from four label-function tables to FKEtykietyFunkcjeWyk into cascading keys.
        /// </summary>
        private bool Wersja3_36()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.36";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            System.Collections.ArrayList pola = new System.Collections.ArrayList();
            System.Collections.ArrayList klucze = new System.Collections.ArrayList();

            pola.Clear();
            pola.Add(new DefPolTabeli(10, "Wskaznik", "char", 1, 0, 0, "' '", false, "' '"));
            // SyTabWsk is nullable, so existing rows need no XTabWskWyk entry: the two-column key
            // below is not checked while SyTabWsk is NULL.
            pola.Add(new DefPolTabeli(11, "SyTabWsk", "varchar", 30, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("FKEtykietyFunkcjeJakKonta", pola))
                return false;
            pola.Clear();
            // One constraint name for both parts gives a single key on (OkresO, SyTabWsk) into
            // XTabWskWyk.
            pola.Add(new KluczeObce("XTabWskWyk_FKEtykietyFunkcjeJakKonta_FK1", "XTabWskWyk",
                "OkresO", "no action", "no action"));
            pola.Add(new KluczeObce("XTabWskWyk_FKEtykietyFunkcjeJakKonta_FK1", "XTabWskWyk",
                "SyTabWsk", "no action", "no action"));
            if (!analBazy.DodajFK("FKEtykietyFunkcjeJakKonta", pola))
                return false;


            pola.Clear();
            pola.Add(new DefPolTabeli(0, "KontoDocelowe", "varchar",30, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("FKEtykietyFunkcjeJakKonta", pola))
                return false;               
                                 
            pola.Clear();
            pola.Add(new DefPolTabeli(12, "Wskaznik", "char", 1, 0, 0, "' '", false, "' '"));
            if (!analBazy.DodajPolaDoTabeli("FKEtykietyFunkcjeJakSlowniki", pola))
                return false;
            pola.Clear();
            klucze.Clear();
            // Each dropped key part comes back with both rules set to cascade, so deleting or
            // renaming a row in FKEtykietyFunkcjeWyk carries over to FKEtykietyFunkcjeJakSlowniki;
            // the key columns themselves are taken unchanged from the dropped key.
            klucze = analBazy.UsunFKMiedzyTabelami("FKEtykietyFunkcjeWyk", "FKEtykietyFunkcjeJakSlowniki");
            for (int nr = 0; nr < klucze.Count; nr++)
            {
                KluczeObce ko = (KluczeObce)klucze[nr];
                ko.deleteRule = "cascade";
                ko.updateRule = "cascade";
                pola.Add(ko);
            }
            if (!analBazy.DodajFK("FKEtykietyFunkcjeJakSlowniki", pola))
                return false;

            pola.Clear();
            klucze.Clear();
            // Same drop-and-rebuild with cascade for FKEtykietyFunkcjeJakKonta; this drops only
            // its key to FKEtykietyFunkcjeWyk, not the XTabWskWyk key added above.
            klucze = analBazy.UsunFKMiedzyTabelami("FKEtykietyFunkcjeWyk", "FKEtykietyFunkcjeJakKonta");
            for (int nr = 0; nr < klucze.Count; nr++)
            {
                KluczeObce ko = (KluczeObce)klucze[nr];
                ko.deleteRule = "cascade";
                ko.updateRule = "cascade";
                pola.Add(ko);
            }
            if (!analBazy.DodajFK("FKEtykietyFunkcjeJakKonta", pola))
                return false;
     
            pola.Clear();
            klucze.Clear();
            // Same drop-and-rebuild with cascade for FKEtykietyFunkcjeGdzie.
            klucze = analBazy.UsunFKMiedzyTabelami("FKEtykietyFunkcjeWyk", "FKEtykietyFunkcjeGdzie");
            for (int nr = 0; nr < klucze.Count; nr++)
            {
                KluczeObce ko = (KluczeObce)klucze[nr];
                ko.deleteRule = "cascade";
                ko.updateRule = "cascade";
                pola.Add(ko);
            }
            if (!analBazy.DodajFK("FKEtykietyFunkcjeGdzie", pola))
                return false;

            pola.Clear();
            klucze.Clear();
            // Same drop-and-rebuild with cascade for FKEtykietyFunkcjeParam, the last of the four
            // tables.
            klucze = analBazy.UsunFKMiedzyTabelami("FKEtykietyFunkcjeWyk", "FKEtykietyFunkcjeParam");
            for (int nr = 0; nr < klucze.Count; nr++)
            {
                KluczeObce ko = (KluczeObce)klucze[nr];
                ko.deleteRule = "cascade";
                ko.updateRule = "cascade";
                pola.Add(ko);
            }
            if (!analBazy.DodajFK("FKEtykietyFunkcjeParam", pola))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Takes and releases single mode around the splash without changing any structure.
        /// </summary>
        private bool Wersja3_37()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.37";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;



            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
    }
}

/*
 * Upgrades the database structure one product version at a time, from 5.97 to 6.06. Each private
 * WersjaX_Y method sets the splash caption, switches the database to single mode through analBazy,
 * applies its changes, and switches single mode off before returning true. Column changes go
 * through analBazy helpers, which are given ArrayLists of DefPolTabeli or KluczeObce definitions.
 * New tables are created by raw T-SQL batches run through baza.PolBezW, each inside its own
 * transaction. A failed call makes the method return false at once, and in most paths the error
 * text is left in the shared static ostatniKomunikat. The steps depend on each other's results:
 * 6.01 drops the EM tables, 6.02 recreates them, and 6.04 to 6.06 alter those new tables, so
 * running them out of version order would fail or undo work.
 */
using System.Windows.Forms;
using System;
using System.Collections;
using Infra.Formy;
using System.Data;
using System.Linq;
using Infra.Narzedzia;
using Infra.Bazy;

namespace Infra.Narzedzia
{ 
    /// <summary>
	/// Klasa realizująca przeprowadzenie modyfikacji struktury bazy danych
	/// w związku z zadaną wersją produktu
	/// </summary>
	public partial class ZmianaStruktur
	{
        /// <summary>
        /// This flag is static, so it is shared by every caller. When it is false, the splash is
        /// never shown and errors from the T-SQL batches and the EM drop loop are only stored in
        /// ostatniKomunikat; no MessageBox is shown.
        /// </summary>
        public static bool pokazujKomunikaty = true;
        /// <summary>
        /// Holds the text of the latest failure recorded here: either the EM drop message or an
        /// exception text prefixed with a table name. It is set before the method returns false, so
        /// a caller can read it even when pokazujKomunikaty is false.
        /// </summary>
        public static string ostatniKomunikat = "";
        private static string PLIK = "SQL2.XML";
        private static DataTable dtProcki = null;

        /// <summary>
        /// Enlarges the Tresc2 column to varchar(40) in AMDokOper and then in dokoperk. Each change
        /// happens only when the table exists and its Tresc2 column is shorter than 40. The method
        /// returns false as soon as single mode or a column change fails.
        /// </summary>
        private bool Wersja5_97()
        {
            // The caption is always set; only showing the splash depends on pokazujKomunikaty.
            splash.Napis = "Zmieniam struktury do wersji 5.97";
            if (pokazujKomunikaty) splash.Show();

            // wprowadzenie trybu single - stan na true - zablokowanie wszystkich programów
            // korzystających z bazy
            if (!analBazy.DajSingleMode(true)) return false;

            // One list is reused for both tables. It first receives the current column
            // definitions, then is cleared and refilled with the single change to apply, so its
            // Count decides whether ZmienDefPol runs.
            ArrayList defPolTab = new ArrayList();

            ArrayList defPolIDX = new ArrayList();
            ArrayList kluczeObceNowe = new ArrayList();
            ArrayList definicjeZmian = new ArrayList();
            ArrayList polaKFwTabelach = new ArrayList();

            // Clearing here leaves Count at zero when AMDokOper does not exist, so the check after
            // the block skips the change for a missing table.
            defPolTab.Clear();
            // AMDokOper - tresc2 - powiększenie do 40
            if (analBazy.CzyJestTabela("AMDokOper"))
            {
                defPolTab = analBazy.DajDefPolTabeli("AMDokOper");
                // This flag is inverted: it stays true, meaning no change, unless a Tresc2 column
                // with rozmiar below 40 is found. For example, Tresc2 at size 33 sets it to false
                // and queues a varchar(40) definition. At 40 or 60, or with no Tresc2 column,
                // nothing is queued, so the column is never shrunk.
                bool czyPowieksz33 = true;
                foreach (DefPolTabeli defPol in defPolTab)
                {
                    // Names are compared after ToUpper, so Tresc2, TRESC2 and tresc2 all match.
                    if (defPol.nazwa.ToUpper() == "TRESC2")
                        if (defPol.rozmiar < 40)
                        {
                            czyPowieksz33 = false;
                            break;
                        }
                }
                // Discards the fetched definitions, so only the replacement Tresc2 definition, if
                // any, is passed to ZmienDefPol.
                defPolTab.Clear();
                if (!czyPowieksz33)
                {
                    defPolTab.Add(new DefPolTabeli(0, "Tresc2", "varchar", 40, 0, 0, "", false));
                }
            }
            // Count is non-zero only when the loop found a short Tresc2. A failed alteration
            // returns false here, before dokoperk is examined.
            if (defPolTab.Count > 0)
                if (!analBazy.ZmienDefPol("AMDokOper", defPolTab)) return false;


            // Repeats the AMDokOper check-and-enlarge sequence for dokoperk, with its own local
            // flag and the same size threshold of 40.
            defPolTab.Clear();
            // DOKOPERK - tresc2 - powiększenie do 40
            if (analBazy.CzyJestTabela("dokoperk"))
            {
                defPolTab = analBazy.DajDefPolTabeli("dokoperk");
                bool czyPowieksz33 = true;
                foreach (DefPolTabeli defPol in defPolTab)
                {
                    if (defPol.nazwa.ToUpper() == "TRESC2")
                        if (defPol.rozmiar < 40)
                        {
                            czyPowieksz33 = false;
                            break;
                        }
                }
                defPolTab.Clear();
                if (!czyPowieksz33)
                {
                    defPolTab.Add(new DefPolTabeli(0, "Tresc2", "varchar", 40, 0, 0, "", false));
                }
            }
            if (defPolTab.Count > 0)
                if (!analBazy.ZmienDefPol("dokoperk", defPolTab)) return false;
            
            // Hide runs whether or not the splash was shown. Single mode is switched off only on
            // this success path, and if that switch fails the whole step reports false even though
            // the column changes were already applied.
            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
        /// <summary>
        /// Sets OpisDok to varchar(60) with default '' in FKDokPismaWyk, KPDokPrac and KPZDokU, in
        /// that order, stopping at the first table whose change fails.
        /// </summary>
        private bool Wersja5_98()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.98";
            if (pokazujKomunikaty) splash.Show();

            // wprowadzenie trybu single - stan na true - zablokowanie wszystkich programów
            // korzystających z bazy
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defPolTab = new ArrayList();
            
            ArrayList defPolIDX = new ArrayList();
            ArrayList kluczeObceNowe = new ArrayList();
            ArrayList definicjeZmian = new ArrayList();
            ArrayList polaKFwTabelach = new ArrayList();

            defPolTab.Clear();
            // Unlike the 5.97 step, there is no existence or size check here; the definition goes
            // straight to ZmienDefPol. The default is the SQL literal '' (two quote characters),
            // not an empty C# string.
            defPolTab.Add(new DefPolTabeli(0, "OpisDok", "varchar", 60, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("FKDokPismaWyk", defPolTab))
                return false;

            // Clearing before each Add keeps exactly one definition in the list per call. Without
            // it, KPDokPrac would receive OpisDok twice and KPZDokU three times.
            defPolTab.Clear();
            defPolTab.Add(new DefPolTabeli(0, "OpisDok", "varchar", 60, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("KPDokPrac", defPolTab)) return false;

            defPolTab.Clear();
            defPolTab.Add(new DefPolTabeli(0, "OpisDok", "varchar", 60, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("KPZDokU", defPolTab)) return false;

            
            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        // 2006.03.28
        private bool Wersja5_99()
        {
            // The 5.99 step makes no structural change. It only shows and hides the splash and
            // switches single mode on and off, so it succeeds whenever both DajSingleMode calls
            // do.
            splash.Napis = "Zmieniam struktury do wersji 5.99";
            if (pokazujKomunikaty) splash.Show();

            // wprowadzenie trybu single - stan na true - zablokowanie wszystkich programów
            // korzystających z bazy
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defPolTab = new ArrayList();
            
            ArrayList defPolIDX = new ArrayList();
            ArrayList kluczeObceNowe = new ArrayList();
            ArrayList definicjeZmian = new ArrayList();
            ArrayList polaKFwTabelach = new ArrayList();

            splash.Hide();
            
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }


        // 2007.02.27
        private bool Wersja6_01()
        {
            // Removes every table whose name starts with EM (StartsWith is case-sensitive). It
            // works in passes, so a table whose drop is refused because of foreign keys can be
            // dropped once the tables referencing it are gone.
            splash.Napis = "Zmieniam struktury do wersji 6.01";
            if (pokazujKomunikaty) splash.Show();

            // wprowadzenie trybu single - stan na true - zablokowanie wszystkich programów
            // korzystających z bazy
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defPol = new ArrayList();

            ArrayList tabele;
            int iloscTabel;
            // Set to true only when a pass finds no EM table at all; it is the sole success signal
            // read after the loop.
            bool usunieteWszystkie = false;
            do
            {

                // usuniecie tabel EM
                tabele = analBazy.DajNazwyTabel();
                // Each pass re-reads the table names, so tables dropped in the previous pass are
                // no longer listed. For example, if EMB references EMA and EMA is listed first,
                // pass 1 fails on EMA but drops EMB, pass 2 drops EMA, and pass 3 finds nothing
                // and sets the success flag.
                ArrayList tabeleDoUsuniecia = new ArrayList();
                foreach (string tabela in tabele)
                {
                    if (tabela.StartsWith("EM"))
                    {
                        tabeleDoUsuniecia.Add(tabela);
                    }
                }
                // No EM table left means success. The break skips the while test, so iloscTabel is
                // read only after the else branch has assigned it.
                if (tabeleDoUsuniecia.Count == 0)
                {
                    usunieteWszystkie = true;
                    break;
                }
                else
                {
                    // Counts successful drops in the current pass. The loop repeats only while
                    // this is above zero, so a pass in which every drop fails ends the loop with
                    // EM tables still present.
                    iloscTabel = 0;
                    foreach (string tabela in tabeleDoUsuniecia)
                        try
                        {
                            // Each drop runs alone, outside a transaction. A failure, such as a
                            // table still referenced by a foreign key, is swallowed so the
                            // remaining names in this pass are still tried.
                            baza.PolBezW("drop table " + tabela);
                            iloscTabel++;
                        }
                        catch { }
                }
            }
            while (iloscTabel != 0);
            // Reached when a pass dropped nothing. The message points to references from tables
            // outside EM, which further passes cannot clear.
            if (!usunieteWszystkie)
            {
                ostatniKomunikat = "Nie udało się usunąć tabel EM (prawdopodobnie relacje z tabelami spoza EM).";
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        // 2007.04.12
        private bool Wersja6_02()
        {
            // Adds BDO to XFirmaCechy, then creates twelve EM tables, one T-SQL batch each, with
            // referenced tables before the tables that point to them: EMSlZak, EMSlMag, EMParGlob,
            // EMSlGrupAsort, EMSlJeMi, EMSlRoAs, EMSlDok, EMKAIM, EMDokOper, EMPozP, EMPozR and
            // EMDokMM.
            splash.Napis = "Zmieniam struktury do wersji 6.02";
            if (pokazujKomunikaty) splash.Show();

            // wprowadzenie trybu single - stan na true - zablokowanie wszystkich programów
            // korzystających z bazy
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defPol = new ArrayList();

            defPol.Clear();
            // BDO is set as varchar(30) through ZmienDefPol, the same helper used to widen Tresc2
            // in the 5.97 step.
            defPol.Add(new DefPolTabeli(0, "BDO", "varchar", 30, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("XFirmaCechy", defPol))
                return false;



            // create tabela EMSlZak


            string IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlZak')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            // Each batch is built from fragments. The guard opens with begin, then come the
            // create, the primary key and the index, and the last fragment carries the closing
            // end. All statements therefore run only when the table is absent, and rerunning the
            // step leaves an existing table and its constraints untouched.
            string cr_tabl = @"
                create table EMSlZak(
                    Id int IDENTITY(1,1),
                    SyZak int not null,
                    Nazwa varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            // Id is an identity column and the clustered primary key. SyZak gets the unique index
            // EMSlZak_IN1, so a duplicate SyZak is rejected even though Id differs.
            string primak = @"
                    alter table EMSlZak
                        add constraint EMSlZak_PK primary key clustered(Id)";
            string index1 = @"
                    CREATE UNIQUE INDEX EMSlZak_IN1
                        ON EMSlZak (SyZak);
                end
            ";

            // The concatenation order matters. The begin in IF_exis must come first and the end
            // inside index1 must come last; otherwise the batch does not parse, or later
            // statements run outside the guard.
            string sqlCom = IF_exis + cr_tabl + primak + index1;
            try
            {
                // Each table gets its own transaction. A failed batch is rolled back with
                // ZamknijTransakcje(false) and the step returns false, while tables created by
                // earlier batches stay committed.
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                // ex.ToString() includes the exception type and stack trace, and the prefix names
                // the table whose batch failed.
                ostatniKomunikat = "EMSlZak: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


        // create table EMSlMag

            IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlMag')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            // EMSlMag is created after EMSlZak because EMSlZak_EMSlMag_FK1 references EMSlZak(Id).
            // With no action on delete, an EMSlZak row still used by an EMSlMag row cannot be
            // deleted.
            cr_tabl = @"
                create table EMSlMag(
                    Id int identity(1,1) not null, 
                    IdEMSlZak int not null, 
                    SyMag smallint not null,
                    Nazwa varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            primak = @"
                    alter table EMSlMag
                        add constraint EMSlMag_PK primary key clustered(Id)";
            // The index is unique on the pair. The same SyMag may appear under different IdEMSlZak
            // values, but not twice under one.
            index1 = @"
                    CREATE UNIQUE INDEX EMSlMag_IN1
                        ON EMSlMag (IdEMSlZak, SyMag);";
            // Here the closing end sits in the foreign key fragment, because that fragment is
            // appended last.
            string collin = @"
                    alter table EMSlMag
                        add constraint EMSlZak_EMSlMag_FK1 foreign key 
                            (IdEMSlZak)
                        references EMSlZak
                            (Id)
                            on update no action on delete no action

                end
            ";
            sqlCom = IF_exis + cr_tabl + primak + index1 + collin;
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSlMag: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // table EMParGlob - parametry globalne

            string crTable = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('EMParGlob') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table EMParGlob (
                SyParam varchar(30) not null,
                LpPrezentacji smallint not null,
                NaParam varchar(80) not null,
                WartoscParam varchar(512) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table EMParGlob
                add constraint EMParGlob_PK primary key clustered 
                (SyParam)
            end
            ";
            // EMParGlob is written as one literal with its own guard and begin/end. Its clustered
            // key is the text column SyParam rather than an identity Id, and its error text
            // carries no table prefix.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(crTable);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


            IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlGrupAsort')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            cr_tabl = @"
                create table EMSlGrupAsort(
                    Id int identity(1,1) not null, 
                    SyGrupy varchar(6) not null,
                    Nazwa varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            primak = @"
                    alter table EMSlGrupAsort
                        add constraint EMSlGrupAsort_PK primary key clustered(Id)";
            index1 = @"
                    CREATE UNIQUE INDEX EMSlGrupAsort_IN1
                        ON EMSlGrupAsort (SyGrupy);

                end
            ";
            // EMSlGrupAsort, EMSlJeMi and EMSlRoAs must be committed before the EMKAIM batch,
            // whose foreign keys reference their Id columns.
            sqlCom = IF_exis + cr_tabl + primak + index1;
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSlGrupAsort: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // table EMSlJeMi

            IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlJeMi')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            cr_tabl = @"
                create table EMSlJeMi(
                    Id int identity(1,1) not null, 
                    SyJeMi varchar(6) not null,
                    KodGus int not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            primak = @"
                    alter table EMSlJeMi
                        add constraint EMSlJeMi_PK primary key clustered(Id)";
            index1 = @"
                    CREATE UNIQUE INDEX EMSlJeMi_IN1
                        ON EMSlJeMi (SyJeMi);

                end
            ";
            // SyJeMi is unique, while KodGus has no index, so two units may share a KodGus value.
            sqlCom = IF_exis + cr_tabl + primak + index1;
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSlJeMi: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // table EMSlRoas

            IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlRoAs')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            cr_tabl = @"
                create table EMSlRoAs(
                    Id int identity(1,1) not null, 
                    SyRoAs varchar(6) not null,
                    Nazwa varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            primak = @"
                    alter table EMSlRoAs
                        add constraint EMSlRoAs_PK primary key clustered(Id)";
            index1 = @"
                    CREATE UNIQUE INDEX EMSlRoAs_IN1
                        ON EMSlRoas (SyRoAs);

                end
            ";
            sqlCom = IF_exis + cr_tabl + primak + index1;
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSlRoAs: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // table EMSlDok

            IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMSlDok')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            cr_tabl = @"
                create table EMSlDok(
                    Id int identity(1,1) not null, 
                    SyDok varchar(6) not null,
                    Nazwa varchar(50) not null,
                    Przych bit not null,
                    Rozch bit not null,
                    MM bit not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            primak = @"
                    alter table EMSlDok
                        add constraint EMSlDok_PK primary key clustered(Id)";
            index1 = @"
                    CREATE UNIQUE INDEX EMSlDok_IN1
                        ON EMSlDok (SyDok);
                end
            ";
            sqlCom = IF_exis + cr_tabl + primak + index1;
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSlDok: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // EMKAIM

            IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMKAIM')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            // IdEMSlGrupAsort, IdEMSlRoAs, IdEMSlJeMi2 and IdEMSlJeMi3 are nullable, so an EMKAIM
            // row needs only IdEMSlJeMi. SQL Server does not check a foreign key whose column is
            // null.
            cr_tabl = @"
                create table EMKAIM(
                    Id int identity(1,1) not null, 
                    SyMat varchar(20) not null, 
                    Nazwa varchar(60) not null,
                    Opis varchar(120) not null,
                    IdEMSlGrupAsort int null,
                    IdEMSlRoAs int null,      
                    Typ varchar(15) not null,
                    NrKatal varchar(50) not null,
                    IdEMSlJeMi int not null,
                    IdEMSlJeMi2 int null,
                    IdEMSlJeMi3 int null,
                    Przel12 decimal(12,5) not null,
                    Przel13 decimal(12,5) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            primak = @"
                    alter table EMKAIM
                        add constraint EMKAIM_PK primary key clustered(Id)";
            index1 = @"
                    CREATE UNIQUE INDEX EMKAIM_IN1
                        ON EMKAIM (SyMat);";
            // Five foreign keys follow, three of them to EMSlJeMi through IdEMSlJeMi, IdEMSlJeMi2
            // and IdEMSlJeMi3. All use no action, and only fk5 carries the closing end.
            string fk1 =  @"
                    alter table EMKAIM
                        add constraint EMSlGrupAsort_EMKAIM_FK1 foreign key 
                            (IdEMSlGrupAsort)
                        references EMSlGrupAsort
                            (Id)
                            on update no action on delete no action
            ";
            string fk2 = @"
                    alter table EMKAIM
                        add constraint EMSlRoAs_EMKAIM_FK1 foreign key 
                            (IdEMSlRoAs)
                        references EMSlRoAs
                            (Id)
                            on update no action on delete no action
            ";
            string fk3 = @"
                    alter table EMKAIM
                        add constraint EMSlJeMi_EMKAIM_FK1 foreign key 
                            (IdEMSlJeMi)
                        references EMSlJeMi
                            (Id)
                            on update no action on delete no action
            ";
            string fk4 = @"
                    alter table EMKAIM
                        add constraint EMSlJeMi_EMKAIM_FK2 foreign key 
                            (IdEMSlJeMi2)
                        references EMSlJeMi
                            (Id)
                            on update no action on delete no action
            ";
            string fk5 = @"
                    alter table EMKAIM
                        add constraint EMSlJeMi_EMKAIM_FK3 foreign key 
                            (IdEMSlJeMi3)
                        references EMSlJeMi
                            (Id)
                            on update no action on delete no action

                end
            ";

            sqlCom = IF_exis + cr_tabl + primak + index1 + fk1 + fk2 + fk3 + fk4 + fk5;
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMKAIM: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // table EMDokOper

            IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMDokOper')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            // SyKthSySlow and SyKth are nullable and together form a composite foreign key to
            // XSlKth(SySlow, SyKth). XSlKth must already exist with those columns, or this batch
            // fails and is rolled back.
            cr_tabl = @"
                create table EMDokOper(
                    Id int identity(1,1) not null, 
                    IdEMSlMag int not null,
                    IdEMSlDok int not null,
                    NrDok int not null,
                    Mies smallint not null,      
                    Rok smallint not null,
                    Przetran  bit not null,
                    Tresc varchar(100) not null,
                    DzWyst datetime not null,
                    DzReal datetime not null,
                    SyKthSySlow varchar(3) null,
                    SyKth varchar(15) null,
                    DowodKTH varchar(25) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            primak = @"
                    alter table EMDokOper
                        add constraint EMDokOper_PK primary key clustered(Id)";
            // NrDok is unique within each (IdEMSlMag, IdEMSlDok) pair, so the same number can
            // repeat for another pair.
            index1 = @"
                    CREATE UNIQUE INDEX EMDokOper_IN1
                        ON EMDokOper (IdEMSlMag, IdEMSlDok, NrDok);";
            fk1 = @"
                    alter table EMDokOper
                        add constraint EMSlMag_EMDokOper_FK1 foreign key 
                            (IdEMSlMag)
                        references EMSlMag
                            (Id)
                            on update no action on delete no action
            ";
            fk2 = @"
                    alter table EMDokOper
                        add constraint EMSlDok_EMDokOper_FK1 foreign key 
                            (IdEMSlDok)
                        references EMSlDok
                            (Id)
                            on update no action on delete no action
            ";
            fk3 = @"
                    alter table EMDokOper
                        add constraint XSlKth_EMDokOper_FK1 foreign key 
                            (SyKthSySlow, SyKth)
                        references XSlKth
                            (SySlow, SyKth)
                            on update no action on delete no action
                end
            ";

            sqlCom = IF_exis + cr_tabl + primak + index1 + fk1 + fk2 + fk3;
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMDokOper: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // table EMPozP

            IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMPozP')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            cr_tabl = @"
                create table EMPozP(
                    Id int identity(1,1) not null, 
                    IdEMDokOper int not null,
                    IdEMKAIM int not null,      
                    Ilosc decimal(15,3) not null,
                    CenaEw decimal(18,2) not null,
                    Wartosc decimal(18,2) not null,
            	    OperZaloz varchar(10) not null,
            	    DataCzasZaloz datetime not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            primak = @"
                    alter table EMPozP
                        add constraint EMPozP_PK primary key clustered(Id)";
            // With cascade, deleting an EMDokOper row deletes its EMPozP rows, and changing its Id
            // updates them. EMKAIM_EMPozP_FK1 uses no action, so an EMKAIM row used by any EMPozP
            // row cannot be deleted.
            fk1 = @"
                    alter table EMPozP
                        add constraint EMDokOper_EMPozP_FK1 foreign key 
                            (IdEMDokOper)
                        references EMDokOper
                            (Id)
                            on update cascade on delete cascade
            ";
            fk2 = @"
                    alter table EMPozP
                        add constraint EMKAIM_EMPozP_FK1 foreign key 
                            (IdEMKAIM)
                        references EMKAIM
                            (Id)
                            on update no action on delete no action

                end
            ";

            sqlCom = IF_exis + cr_tabl + primak + fk1 + fk2;
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMpozP: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }



            // table EMPozR

            IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMPozR')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            // EMPozR references both EMDokOper and EMPozP. No unique index is created here, so
            // several EMPozR rows may point at the same EMPozP row.
            cr_tabl = @"
                create table EMPozR(
                    Id int identity(1,1) not null, 
                    IdEMDokOper int not null,
                    IdEMPozP int not null,
                    Ilosc decimal(15,3) not null,
                    Wartosc decimal(18,2) not null,
            	    OperZaloz varchar(10) not null,
            	    DataCzasZaloz datetime not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            primak = @"
                    alter table EMPozR
                        add constraint EMPozR_PK primary key clustered(Id)";
            fk1 = @"
                    alter table EMPozR
                        add constraint EMDokOper_EMPozR_FK1 foreign key 
                            (IdEMDokOper)
                        references EMDokOper
                            (Id)
                            on update cascade on delete cascade
            ";
            // Deleting an EMPozP row that any EMPozR row still references is refused. Deleting the
            // EMDokOper row removes its own EMPozR rows by cascade.
            fk2  = @"
                    alter table EMPozR
                        add constraint EMPozP_EMPozR_FK1 foreign key 
                            (IdEMPozP)
                        references EMPozP
                            (Id)
                            on update no action on delete no action

                end
            ";


            sqlCom = IF_exis + cr_tabl + primak + fk1 + fk2;
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMpozP: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // table EMDokMM

            IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMDokMM')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            // EMDokMM links one EMPozP row to one EMPozR row and is created last, because both
            // referenced tables are made by the batches above.
            cr_tabl = @"
                create table EMDokMM(
                    Id int identity(1,1) not null, 
                    IdEMPozP int not null,
                    IdEMPozR int not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            primak = @"
                    alter table EMDokMM
                        add constraint EMDokMM_PK primary key clustered(Id)";
            fk1 = @"
                    alter table EMDokMM
                        add constraint EMPozP_EMDokMM_FK1 foreign key 
                            (IdEMPozP)
                        references EMPozP
                            (Id)
                            on update no action on delete no action
            ";
            // Delete cascades from EMPozR, so removing an EMPozR row also removes its EMDokMM
            // rows, while a change to EMPozR.Id is refused. The EMPozP side uses no action for
            // both.
            fk2 = @"
                    alter table EMDokMM
                        add constraint EMPozR_EMDokMM_FK1 foreign key 
                            (IdEMPozR)
                        references EMPozR
                            (Id)
                            on update no action on delete cascade
                end
            ";
            sqlCom = IF_exis + cr_tabl + primak + fk1 + fk2;
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMSlRoAs: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Reached only when the BDO change and all twelve table batches succeeded.
            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        // 2007.05.17
        private bool Wersja6_03()
        {
            // Adds the bit column PracaPozaKrajem to KPPodstChorMc through DodajPolaDoTabeli, with
            // "0" as its value string, and returns false if that call fails.
            splash.Napis = "Zmieniam struktury do wersji 6.03";
            if (pokazujKomunikaty) splash.Show();

            // wprowadzenie trybu single - stan na true - zablokowanie wszystkich programów
            // korzystających z bazy
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defPolStruk = new ArrayList();

            //dodawanie PracaPozaKrajem
            defPolStruk.Clear();
            defPolStruk.Add(new DefPolTabeli(25, "PracaPozaKrajem", "bit", 1, 0, 0, "0", false));
            if (!analBazy.DodajPolaDoTabeli("KPPodstChorMc", defPolStruk))
                return false;


            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        // 2007.05.28
        private bool Wersja6_04()
        {
            // Widens EMDokOper.DowodKth to varchar(50), adds VATProcent to EMKAIM and creates
            // EMDokOperFK. It relies on EMDokOper, EMKAIM and EMPozP made by the 6.02 step.
            splash.Napis = "Zmieniam struktury do wersji 6.04";
            if (pokazujKomunikaty) splash.Show();

            // wprowadzenie trybu single - stan na true - zablokowanie wszystkich programów
            // korzystających z bazy
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defPolStruk = new ArrayList();


            defPolStruk.Clear();
            defPolStruk.Add(new DefPolTabeli(0, "DowodKth", "varchar", 50, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("EMDokOper", defPolStruk))
                return false;

            defPolStruk.Clear();
            defPolStruk.Add(new DefPolTabeli(14, "VATProcent", "decimal", 0, 4, 1, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("EMKAIM", defPolStruk))
                return false;




            // table EMDokOperFK
            string IF_exis = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('EMDokOperFK')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin";
            // IdEMPozP is nullable and tied to EMPozP with cascade on update and delete, so
            // deleting an EMPozP row removes its EMDokOperFK rows. The 6.06 step replaces this
            // link with one to EMDokOper.
            string cr_tabl = @"
                create table EMDokOperFK(
                    Id int IDENTITY(1,1),
                    IdEMPozP int null,
                    KontoMPK varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)";
            string primak = @"
                    alter table EMDokOperFK
                        add constraint EMDokOperFK_PK primary key clustered(Id)";
            string FK1 = @"
                    alter table EMDokOperFK
                        add constraint EMPozP_EMDokOperFK_FK1 foreign key 
                            (IdEMPozP)
                        references EMPozP
                            (Id)
                            on update cascade on delete cascade
                end
            ";

            // Uses the same guard-and-end pattern as the 6.02 batches, so an existing EMDokOperFK
            // table is left as it is.
            string sqlCom = IF_exis + cr_tabl + primak + FK1;
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlCom);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "EMDokOperFK: " + ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        // 2007.06.07
        private bool Wersja6_05()
        {
            // Adds IdEmSlJeMiWydania and IloscJeMiWydania to EMPozR in one DodajPolaDoTabeli call,
            // passing both definitions in the same list.
            splash.Napis = "Zmieniam struktury do wersji 6.05";
            if (pokazujKomunikaty) splash.Show();

            // wprowadzenie trybu single - stan na true - zablokowanie wszystkich programów
            // korzystających z bazy
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defPolStruk = new ArrayList();

            
            defPolStruk.Clear();
            // definicja tabeli: EMPozR
            defPolStruk.Add(new DefPolTabeli(6, "IdEmSlJeMiWydania", "int", 50, 0, 0, "", true));
            defPolStruk.Add(new DefPolTabeli(7, "IloscJeMiWydania", "decimal", 0, 18, 5, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("EMPozR", defPolStruk))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        // 2007.07.07
        private bool Wersja6_06()
        {
            // Adds TypParam to EMParGlob, then moves the EMDokOperFK link from EMPozP to
            // EMDokOper. The old foreign key and the IdEMPozP column are removed, IdEMDokOper is
            // added, and a cascading key to EMDokOper is created.
            splash.Napis = "Zmieniam struktury do wersji 6.06";
            if (pokazujKomunikaty) splash.Show();

            // wprowadzenie trybu single - stan na true - zablokowanie wszystkich programów
            // korzystających z bazy
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList defPolStruk = new ArrayList();

            defPolStruk.Clear();
            // definicja tabeli: EMParGlob
            defPolStruk.Add(new DefPolTabeli(4, "TypParam", "varchar", 128, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("EMParGlob", defPolStruk))
                return false;


            // definicja tabeli: EMDokOperFK
            analBazy.UsunFKMiedzyTabelami("EMPozP", "EMDokOperFK");
            // The foreign key is removed before its column, because SQL Server refuses to drop a
            // column still used by a constraint. The results of UsunFKMiedzyTabelami and
            // UsunPolaTabeli are not checked, so their failure does not stop the step.
            defPolStruk.Clear();
            defPolStruk.Add(new DefPolTabeli(0, "IdEMPozP", "", 0, 0, 0, "", false));
            analBazy.UsunPolaTabeli("EMDokOperFK", defPolStruk);

            defPolStruk.Clear();
            // The new column must exist before DodajFK below can reference it; a failure here
            // returns false before any key is added.
            defPolStruk.Add(new DefPolTabeli(2, "IdEMDokOper", "int", 32, 6, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("EMDokOperFK", defPolStruk))
                return false;


            // szkielet FK
            defPolStruk.Clear();
            // The reused list now holds a KluczeObce rather than a DefPolTabeli. Its arguments
            // name the key, the referenced table EMDokOper, the column IdEMDokOper, and two
            // cascade rules.
            defPolStruk.Add(new KluczeObce("EMDokOper_EMDokOperFK_FK1", "EMDokOper", "IdEMDokOper", "cascade", "cascade"));
            if (!analBazy.DodajFK("EMDokOperFK", defPolStruk))
                return false;

            // On success, as in every step here, the splash is hidden and single mode is released
            // last.
            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
    }

    /// <summary>
    /// Matches the signature of each WersjaX_Y method above (no parameters, bool result), so any of
    /// them can be held in a variable and invoked through it.
    /// </summary>
    public delegate bool Wersjax_y();

}

/*
 * Upgrades the database schema step by step from version 1.75 to 1.80, one private method per
 * version, each returning true only if every change it makes succeeds. Each step updates the
 * splash text, asks analBazy for single mode, applies its changes, and then asks analBazy to leave
 * single mode. Changes are made either as guarded T-SQL batches run through baza.PolBezW or
 * through analBazy helpers fed with lists of DefPolTabeli column definitions. On an exception from
 * a batch, the full exception text goes into ostatniKomunikat, is shown in a MessageBox when
 * pokazujKomunikaty is set, and the step returns false. Later steps alter tables created by
 * earlier ones, so the steps must run in version order.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        #region Dodanie tabel na potrzeby obrotówsald i wartości domyślnych

        //=========================================================================
        //=========================================================================
        private bool Wersja1_75()
        {
            // The progress text is set first so the user sees which version is being applied while
            // the step waits for single mode.
            splash.Napis = "Zmieniam struktury do wersji 1.75";
            // If single mode cannot be obtained, nothing in the schema is touched and the step
            // reports false at once.
            if (!this.analBazy.DajSingleMode(true))
                return false;
            // Each block checks sysobjects for a user table of that name, so running this batch
            // again on an upgraded database creates nothing. The constraints sit inside the same
            // begin/end, so they are added only together with a newly created table.
            // FKWyborKontWyk must be created first because FKWyborKontDef's foreign key points at
            // its (OkresO, WyborKontSymbDef) key. For example, a definition row (3, 'A', 1) needs
            // a header row (3, 'A'), and that header row needs period 3 in XOkresy.
            string sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKWyborKontWyk') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKWyborKontWyk (
                OkresO smallint not null,
                WyborKontSymbDef varchar(30) not null,
                WyborKontNzDef varchar(120) not null,
                WyborKontDefOpis varchar(512) not null,
                FKWyborKontNrKol smallint not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKWyborKontWyk
                add constraint FKWyborKontWyk_PK primary key clustered 
                (OkresO, WyborKontSymbDef)
            alter table FKWyborKontWyk
                add constraint XOkresy_FKWyborKontWyk_FK1 foreign key 
                    (OkresO)
                 references XOkresy
                    (OkresO) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKWyborKontDef') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKWyborKontDef (
                OkresO smallint not null,
                WyborKontSymbDef varchar(30) not null,
                WyborKontLpDef smallint not null,
                WyborKontRodzDef char(1) not null,
                WyborKontDzialanie char(1) not null,
                WyborKontKluczMaska varchar(30) not null,
                WyborKontPrzedzOd varchar(30) not null,
                WyborKontPrzedzDo varchar(30) not null,
                WyborKontKontoZTPK varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKWyborKontDef
                add constraint FKWyborKontDef_PK primary key clustered 
                (OkresO, WyborKontSymbDef, WyborKontLpDef)
            alter table FKWyborKontDef
                add constraint FKWyborKontWyk_FKWyborKontDef_FK1 foreign key 
                    (OkresO, WyborKontSymbDef)
                 references FKWyborKontWyk
                    (OkresO, WyborKontSymbDef) 
                    on update NO ACTION on delete NO ACTION
            end

            ";
            try
            {
                // The whole batch goes to the server in one call, so an error in either block
                // surfaces here as a single exception.
                this.baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                // ex.ToString() keeps the exception type, message and stack trace, so the caller
                // can read the full detail from ostatniKomunikat even when no message box is
                // shown.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Failing to leave single mode is reported as a failed step, even though the tables
            // above have already been created.
            if (this.analBazy.DajSingleMode(false) == false) return false;
            return true;
        }

        //=========================================================================
        //=========================================================================
        private bool Wersja1_76()
        {
            // Version 1.76 relies on the two tables created by Wersja1_75.
            splash.Napis = "Zmieniam struktury do wersji 1.76";
            if (!this.analBazy.DajSingleMode(true))
                return false;
            ArrayList def = new ArrayList();
            def.Clear();
            // Works on the foreign key between FKWyborKontWyk and FKWyborKontDef that Wersja1_75
            // created. A false result stops the step before any of the tables below are created.
            if (!analBazy.ZmienFKDoTabeli("FKWyborKontWyk", "FKWyborKontDef", false))
                return false;
            // FKObrotySaldaFunkcje has no OkresO, so its function symbols are shared by all
            // periods, while the pattern tables are keyed per period. The pattern rows cascade
            // from their pattern, so deleting pattern (3, 'X') also removes rows (3, 'X', 1), (3,
            // 'X', 2) and so on. The function link is NO ACTION, so a function still used by a row
            // cannot be deleted. FKObrotySaldaWzorceSzablony is created last because it references
            // both of the earlier tables.
            string sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKObrotySaldaFunkcje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKObrotySaldaFunkcje (
                FunObrSaldaSymb varchar(30) not null,
                FunObrSaldaNrKol smallint not null,
                FunObrSaldaDlaRodzRapK bit not null,
                FunObrSaldaDlaRodzRapW bit not null,
                FunObrSaldaDlaOkresR bit not null,
                FunObrSaldaDlaOkresK bit not null,
                FunObrSaldaNzRaport1 varchar(30) not null,
                FunObrSaldaNzRaport2 varchar(30) not null,
                FunObrSaldaNz varchar(60) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKObrotySaldaFunkcje
                add constraint FKObrotySaldaFunkcje_PK primary key clustered 
                (FunObrSaldaSymb)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKObrotySaldaWzorce') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKObrotySaldaWzorce (
                OkresO smallint not null,
                WzrObrSaldaSymb varchar(30) not null,
                WzrObrSaldaDla char(1) not null,
                WzrObrSaldaRodzRap char(1) not null,
                WzrObrSaldaJakOkres char(1) not null,
                WzrObrSaldaNz varchar(120) not null,
                WzrObrSaldaOpis varchar(512) not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKObrotySaldaWzorce
                add constraint FKObrotySaldaWzorce_PK primary key clustered 
                (OkresO, WzrObrSaldaSymb)
            alter table FKObrotySaldaWzorce
                add constraint XOkresy_FKObrotySaldaWzorce_FK1 foreign key 
                    (OkresO)
                 references XOkresy
                    (OkresO) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKObrotySaldaWzorceSzablony') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKObrotySaldaWzorceSzablony (
                OkresO smallint not null,
                WzrObrSaldaSymb varchar(30) not null,
                WzrObrSaldaNrKolWiersza smallint not null,
                FunObrSaldaSymb varchar(30) not null,
                WzrObrSaldaOkresDomRokOd smallint not null,
                WzrObrSaldaOkresDomMcOd smallint not null,
                WzrObrSaldaOkresDomRokDo smallint not null,
                WzrObrSaldaOkresDomMcDo smallint not null,
                WzrObrSaldaOkresDomWybMce varchar(120) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKObrotySaldaWzorceSzablony
                add constraint FKObrotySaldaWzorceSzablony_PK primary key clustered 
                (OkresO, WzrObrSaldaSymb, WzrObrSaldaNrKolWiersza)
            alter table FKObrotySaldaWzorceSzablony
                add constraint FKObrotySaldaWzorce_FKObrotySaldaWzorceSzablony_FK1 foreign key 
                    (OkresO, WzrObrSaldaSymb)
                 references FKObrotySaldaWzorce
                    (OkresO, WzrObrSaldaSymb) 
                    on update CASCADE on delete CASCADE
            alter table FKObrotySaldaWzorceSzablony
                add constraint FKObrotySaldaFunkcje_FKObrotySaldaWzorceSzablony_FK1 foreign key 
                    (FunObrSaldaSymb)
                 references FKObrotySaldaFunkcje
                    (FunObrSaldaSymb) 
                    on update NO ACTION on delete NO ACTION
            end

            ";
            try
            {
                // Runs the three guarded blocks in one call. Tables created before a failing block
                // stay in place, and a rerun skips them.
                this.baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                // This is the same failure path as in the other steps: the message is stored,
                // shown only on request, and the step returns false.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            if (this.analBazy.DajSingleMode(false) == false) return false;
            return true;
        }

        //=========================================================================
        //=========================================================================
        private bool Wersja1_77()
        {
            // Version 1.77 changes FKObrotySaldaWzorceSzablony from Wersja1_76, so it must follow
            // that step.
            splash.Napis = "Zmieniam struktury do wersji 1.77";
            if (!this.analBazy.DajSingleMode(true))
                return false;
            #region Definicja pól dla tabeli o(FKObrotySaldaWzorceSzablony)
            // Only the column name is filled in for each entry. The five names are the
            // default-period columns of the pattern rows.
            ArrayList def = new ArrayList();
            def.Clear();
            def.Add(new DefPolTabeli(0, "WzrObrSaldaOkresDomRokOd", "", 0, 0, 0, "", false));
            def.Add(new DefPolTabeli(0, "WzrObrSaldaOkresDomMcOd", "", 0, 0, 0, "", false));
            def.Add(new DefPolTabeli(0, "WzrObrSaldaOkresDomRokDo", "", 0, 0, 0, "", false));
            def.Add(new DefPolTabeli(0, "WzrObrSaldaOkresDomMcDo", "", 0, 0, 0, "", false));
            def.Add(new DefPolTabeli(0, "WzrObrSaldaOkresDomWybMce", "", 0, 0, 0, "", false));
            #endregion
            // Drops those five columns. The same five columns appear below in
            // FKWartDomObrotyOkresy, whose key adds Operator, so these values are held per
            // operator rather than per pattern row.
            if (!analBazy.UsunPolaTabeli("FKObrotySaldaWzorceSzablony", def))
                return false;
            // FKWartDomyslnePar references FKWartDomyslneFun through (OkresO, WDomSymbFun), so the
            // function table is created first. Its key adds WDomOperator and WDomSymbPar, so each
            // operator can hold its own value of each parameter. FKWartDomObrotyOkresy cascades
            // from the pattern rows: deleting pattern (3, 'X') removes its rows, and the cascade
            // then removes the period settings of every operator for those rows.
            string sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKWartDomyslneFun') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKWartDomyslneFun (
                OkresO smallint not null,
                WDomSymbFun varchar(30) not null,
                WDomNzFun varchar(120) not null,
                UprawnienieFun varchar(60) not null,
                WDomGrupa varchar(30) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKWartDomyslneFun
                add constraint FKWartDomyslneFun_PK primary key clustered 
                (OkresO, WDomSymbFun)
            alter table FKWartDomyslneFun
                add constraint XOkresy_FKWartDomyslneFun_FK1 foreign key 
                    (OkresO)
                 references XOkresy
                    (OkresO) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKWartDomyslnePar') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKWartDomyslnePar (
                OkresO smallint not null,
                WDomSymbFun varchar(30) not null,
                WDomOperator varchar(10) not null,
                WDomSymbPar varchar(30) not null,
                WDomWartPar varchar(512) not null,
                WDomNzPar varchar(120) not null,
                WDomOpisPar varchar(512) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKWartDomyslnePar
                add constraint FKWartDomyslnePar_PK primary key clustered 
                (OkresO, WDomSymbFun, WDomOperator, WDomSymbPar)
            alter table FKWartDomyslnePar
                add constraint FKWartDomyslneFun_FKWartDomyslnePar_FK1 foreign key 
                    (OkresO, WDomSymbFun)
                 references FKWartDomyslneFun
                    (OkresO, WDomSymbFun) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKWartDomObrotyOkresy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKWartDomObrotyOkresy (
                OkresO smallint not null,
                Operator varchar(10) not null,
                WzrObrSaldaSymb varchar(30) not null,
                WzrObrSaldaNrKolWiersza smallint not null,
                FunObrSaldaSymb varchar(30) not null,
                WzrObrSaldaOkresDomRokOd smallint not null,
                WzrObrSaldaOkresDomMcOd smallint not null,
                WzrObrSaldaOkresDomRokDo smallint not null,
                WzrObrSaldaOkresDomMcDo smallint not null,
                WzrObrSaldaOkresDomWybMce varchar(120) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKWartDomObrotyOkresy
                add constraint FKWartDomObrotyOkresy_PK primary key clustered 
                (OkresO, Operator, WzrObrSaldaSymb, WzrObrSaldaNrKolWiersza)
            alter table FKWartDomObrotyOkresy
                add constraint FKObrotySaldaWzorceSzablony_FKWartDomObrotyOkresy_FK1 foreign key 
                    (OkresO, WzrObrSaldaSymb, WzrObrSaldaNrKolWiersza)
                 references FKObrotySaldaWzorceSzablony
                    (OkresO, WzrObrSaldaSymb, WzrObrSaldaNrKolWiersza) 
                    on update CASCADE on delete CASCADE
            end

            ";
            try
            {
                // If this batch fails, the columns dropped above stay dropped. A rerun then works
                // against a table that no longer has them.
                this.baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            if (this.analBazy.DajSingleMode(false) == false) return false;
            return true;
        }

        //=========================================================================
        //=========================================================================
        private bool Wersja1_78()
        {
            // Version 1.78 creates the colour-parameter table that Wersja1_79 then widens.
            splash.Napis = "Zmieniam struktury do wersji 1.78";
            if (!this.analBazy.DajSingleMode(true))
                return false;
            // The key is (OkresO, SyParam), so each parameter symbol appears once per period. The
            // widths set here for SyParam, SyGrupy, NaParam and NaGrupy are redefined by the next
            // step.
            string sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKParKolory') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKParKolory (
                OkresO smallint not null,
                SyParam varchar(10) not null,
                Typ char(1) not null,
                NaParam varchar(64) not null,
                SyGrupy varchar(10) not null,
                NaGrupy varchar(30) not null,
                PARKolorStosowany varchar(512) not null,
                PARKolorInstalacyjny varchar(512) not null,
                PARKolorUzytkownika varchar(512) not null,
                DodOpisParam varchar(512) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKParKolory
                add constraint FKParKolory_PK primary key clustered 
                (OkresO, SyParam)
            alter table FKParKolory
                add constraint XOkresy_FKParKolory_FK1 foreign key 
                    (OkresO)
                 references XOkresy
                    (OkresO) 
                    on update NO ACTION on delete NO ACTION
            end
            ";
            try
            {
                // There is one guarded block, so a rerun after success is a no-op apart from
                // switching modes.
                this.baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            if (this.analBazy.DajSingleMode(false) == false) return false;
            return true;
        }

        //=========================================================================
        //=========================================================================
        private bool Wersja1_79()
        {
            // Version 1.79 gives the same four naming columns the same definition in seven
            // parameter tables, including FKParKolory from Wersja1_78.
            splash.Napis = "Zmieniam struktury do wersji 1.79";
            if (!this.analBazy.DajSingleMode(true))
                return false;
            // One list is reused for all seven tables. It is cleared and refilled before each
            // ZmienDefPol call, so every call receives exactly these four entries.
            ArrayList def = new ArrayList();
            def.Clear();
            // For FKParKolory these entries give NaGrupy 50, NaParam 80, SyGrupy 15 and SyParam
            // 30, against the 30, 64, 10 and 10 created in Wersja1_78.
            def.Add(new DefPolTabeli(0, "NaGrupy", "varchar", 50, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "NaParam", "varchar", 80, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyGrupy", "varchar", 15, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyParam", "varchar", 30, 0, 0, "", false, "''"));
            // The tables are processed in a fixed order, and the first failure ends the step.
            // Tables already changed before that failure are not reverted here.
            if (!analBazy.ZmienDefPol("EMParGlob", def))
                return false;

            def.Clear();
            def.Add(new DefPolTabeli(0, "NaGrupy", "varchar", 50, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "NaParam", "varchar", 80, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyGrupy", "varchar", 15, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyParam", "varchar", 30, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("FKParGlob", def))
                return false;

            def.Clear();
            def.Add(new DefPolTabeli(0, "NaGrupy", "varchar", 50, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "NaParam", "varchar", 80, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyGrupy", "varchar", 15, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyParam", "varchar", 30, 0, 0, "", false, "''"));
            // This call requires FKParKolory to exist, which holds only if Wersja1_78 ran first.
            if (!analBazy.ZmienDefPol("FKParKolory", def))
                return false;

            def.Clear();
            def.Add(new DefPolTabeli(0, "NaGrupy", "varchar", 50, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "NaParam", "varchar", 80, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyGrupy", "varchar", 15, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyParam", "varchar", 30, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("KPParGlob", def))
                return false;

            def.Clear();
            def.Add(new DefPolTabeli(0, "NaGrupy", "varchar", 50, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "NaParam", "varchar", 80, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyGrupy", "varchar", 15, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyParam", "varchar", 30, 0, 0, "", false, "''"));
            // XParGlob gets the same four definitions as the tables above, so the naming columns
            // match across these parameter tables.
            if (!analBazy.ZmienDefPol("XParGlob", def))
                return false;

            def.Clear();
            def.Add(new DefPolTabeli(0, "NaGrupy", "varchar", 50, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "NaParam", "varchar", 80, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyGrupy", "varchar", 15, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyParam", "varchar", 30, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("XWydrukiPar", def))
                return false;

            def.Clear();
            def.Add(new DefPolTabeli(0, "NaGrupy", "varchar", 50, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "NaParam", "varchar", 80, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyGrupy", "varchar", 15, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(0, "SyParam", "varchar", 30, 0, 0, "", false, "''"));
            // This is the last of the seven tables. Only after it succeeds does the step try to
            // leave single mode.
            if (!analBazy.ZmienDefPol("XWydrukiParOpcje", def))
                return false;
            if (this.analBazy.DajSingleMode(false) == false) return false;
            return true;
        }

        //=========================================================================
        //=========================================================================
        private bool Wersja1_80()
        {
            // Version 1.80 reshapes KPSlRodzPrzy and adds per-language names for the functions
            // from Wersja1_76.
            splash.Napis = "Zmieniam struktury do wersji 1.80";
            if (!this.analBazy.DajSingleMode(true))
                return false;
            // The link between KPSlRodzPrzy and XSlSkPl is removed before the column changes. The
            // step continues whatever this call returns.
            analBazy.UsunFKMiedzyTabelami("KPSlRodzPrzy", "XSlSkPl");
            #region Zmiana definicji tabeli KPSlRodzPrzy
            ArrayList def = new ArrayList();
            def.Clear();
            // These six entries name the old columns of KPSlRodzPrzy to drop. As in Wersja1_77,
            // only the name is filled in.
            def.Add(new DefPolTabeli(0, "TyPodatku", "", 0, 0, 0, "", false));
            def.Add(new DefPolTabeli(0, "GranPodR", "", 0, 0, 0, "", false));
            def.Add(new DefPolTabeli(0, "ProcKoszt", "", 0, 0, 0, "", false));
            def.Add(new DefPolTabeli(0, "ProcPodat", "", 0, 0, 0, "", false));
            def.Add(new DefPolTabeli(0, "SklProcKoszt", "", 0, 0, 0, "", false));
            def.Add(new DefPolTabeli(0, "SklProcPodat", "", 0, 0, 0, "", false));
            // The removal must succeed before the new columns are added. On failure the step
            // stops, with the link above already gone.
            if (!analBazy.UsunPolaTabeli("KPSlRodzPrzy", def))
                return false;
            def.Clear();
            // Unlike the removal list, each entry carries a type, a length and a default text. The
            // first arguments run from 3 to 10 in the order the columns are listed.
            def.Add(new DefPolTabeli(3, "RejestrLP", "char", 1, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(4, "TypKUP", "char", 1, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(5, "TypPodatku", "char", 1, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(6, "SklProcKUP", "varchar", 8, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(7, "SklProcPodatku", "varchar", 8, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(8, "KodSklKUP", "varchar", 8, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(9, "KodSklPodatku", "varchar", 8, 0, 0, "", false, "''"));
            // This is the only numeric column in the set. It is declared as smallint with length
            // 2, and its default text is '0' where the character columns use ''.
            def.Add(new DefPolTabeli(10, "NrTablicyKPPodR", "smallint", 2, 0, 0, "", false, "'0'"));
            // Adds the eight columns in one call. A false result ends the step before the language
            // table is created.
            if (!analBazy.DodajPolaDoTabeli("KPSlRodzPrzy", def))
                return false;
            #endregion
            // The key (FunObrSaldaSymb, SyJezyka) allows one translation of the report names per
            // function and language. Updates and deletes of a function symbol cascade to its
            // translations, while a language in XJezyki that is in use cannot be removed. The
            // batch needs FKObrotySaldaFunkcje from Wersja1_76 and an existing XJezyki table.
            string sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKObrotySaldaFunkcjeJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKObrotySaldaFunkcjeJez (
                FunObrSaldaSymb varchar(30) not null,
                SyJezyka varchar(3) not null,
                FunObrSaldaNzRaport1 varchar(30) not null,
                FunObrSaldaNzRaport2 varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKObrotySaldaFunkcjeJez
                add constraint FKObrotySaldaFunkcjeJez_PK primary key clustered 
                (FunObrSaldaSymb, SyJezyka)
            alter table FKObrotySaldaFunkcjeJez
                add constraint XJezyki_FKObrotySaldaFunkcjeJez_FK1 foreign key 
                    (SyJezyka)
                 references XJezyki
                    (SyJezyka) 
                    on update NO ACTION on delete NO ACTION
            alter table FKObrotySaldaFunkcjeJez
                add constraint FKObrotySaldaFunkcje_FKObrotySaldaFunkcjeJez_FK1 foreign key 
                    (FunObrSaldaSymb)
                 references FKObrotySaldaFunkcje
                    (FunObrSaldaSymb) 
                    on update CASCADE on delete CASCADE
            end
            ";
            try
            {
                // If the batch fails, the changes to KPSlRodzPrzy made above stay in place.
                this.baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // These deletes run after the batch and outside its try, so an exception from them is
            // not caught in this method and leaves ostatniKomunikat unchanged. The first removes
            // colour parameters whose Oper is 'Instalacja'; the second removes default parameters
            // whose Oper is 'GenerSQL'.
            this.baza.PolBezW("delete from FKParKolory where Oper='Instalacja'");
            this.baza.PolBezW("delete from FKWartDomyslnePar where Oper='GenerSQL'");
            // The step reports success only if single mode is also left successfully.
            if (this.analBazy.DajSingleMode(false) == false) return false;
            return true;
        }
        #endregion Dodanie tabel na potrzeby obrotówsald i wartości domyślnych
    }
}

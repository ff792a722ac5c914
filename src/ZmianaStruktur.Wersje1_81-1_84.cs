/*
 * Upgrades a SQL Server database schema step by step from version 1.80 to 1.84, with one private
 * method per target version in this part of ZmianaStruktur. Each method updates the splash text
 * and calls DajSingleMode(true) on analBazy. It then changes columns, primary keys and foreign
 * keys through analBazy helpers, or runs guarded CREATE TABLE batches through baza.PolBezW. On
 * success it calls DajSingleMode(false). Each method returns false at the first failed step and
 * skips the rest. Later versions rely on tables created by earlier ones, so the methods must run
 * in ascending order.
 */
namespace Infra.Narzedzia
{
    using Infra.Bazy;
    using Infra.Formy;
    using System;
    using System.Collections;
    using System.Windows.Forms;

    public partial class ZmianaStruktur
    {

        /// <summary>
        /// Adds an Operator column to two groups of related tables and moves it into their primary
        /// and foreign keys. It then creates four tables for balance selections and document
        /// choices. Each foreign key is dropped before the keys it points at are rebuilt, because
        /// SQL Server will not drop a primary key that a foreign key still references. Returns true
        /// only if every step succeeds.
        /// </summary>
        private bool Wersja1_81()
        {
            // Sets the splash text before any database work, so the user sees which version is
            // being applied while the slower steps run.
            this.splash.Napis = "Zmieniam struktury do wersji 1.81";
            // All schema changes below happen between this call and DajSingleMode(false) at the
            // end. A false return here stops the upgrade before any structure is touched.
            if (!this.analBazy.DajSingleMode(true))
            {
                return false;
            }
            // Drops the link between FKWyborKontWyk and FKWyborKontDef first, because the primary
            // keys of both tables are rebuilt below. The link is re-created after the new keys
            // exist.
            this.analBazy.UsunFKMiedzyTabelami("FKWyborKontWyk", "FKWyborKontDef");
            // One list is reused for every analBazy call in this method. It holds DefPolTabeli
            // field definitions, plain column names or KluczeObce entries, depending on the call.
            // It must be cleared before each use, or the items from the previous step would be
            // passed along.
            ArrayList camposZ = new ArrayList();
            camposZ.Clear();
            // Operator is declared as varchar of length 10, matching the Operator varchar(10)
            // columns in the tables created by the SQL batches later in this method.
            camposZ.Add(new DefPolTabeli(2, "Operator", "varchar", 10, 0, 0, "", false, "''"));
            if (!this.analBazy.DodajPolaDoTabeli("FKWyborKontWyk", camposZ))
            {
                return false;
            }
            // The new key puts Operator between OkresO and the symbol. With this key, the same
            // symbol can exist once per operator within a period, instead of once per period.
            camposZ.Clear();
            camposZ.Add("OkresO");
            camposZ.Add("Operator");
            camposZ.Add("WyborKontSymbDef");
            if (!this.analBazy.ZmienPKTabeli("FKWyborKontWyk", camposZ))
            {
                return false;
            }
            // FKWyborKontDef gets the same Operator column, so it can carry the parent's full
            // three-column key in the foreign key rebuilt below.
            camposZ.Clear();
            camposZ.Add(new DefPolTabeli(2, "Operator", "varchar", 10, 0, 0, "", false, "''"));
            if (!this.analBazy.DodajPolaDoTabeli("FKWyborKontDef", camposZ))
            {
                return false;
            }
            // The child key is the parent's three columns plus WyborKontLpDef. This lets one
            // FKWyborKontWyk row own many numbered FKWyborKontDef rows.
            camposZ.Clear();
            camposZ.Add("OkresO");
            camposZ.Add("Operator");
            camposZ.Add("WyborKontSymbDef");
            camposZ.Add("WyborKontLpDef");
            if (!this.analBazy.ZmienPKTabeli("FKWyborKontDef", camposZ))
            {
                return false;
            }
            // The three entries share one constraint name and give one column each. Together they
            // match the three-column key just set on FKWyborKontWyk. The second argument names the
            // referenced table, and DodajFK receives the child table, following the
            // Parent_Child_FK1 naming used in the inline SQL.
            camposZ.Clear();
            camposZ.Add(new KluczeObce("FKWyborKontWyk_FKWyborKontDef_FK1", "FKWyborKontWyk", "OkresO", "cascade", "cascade"));
            camposZ.Add(new KluczeObce("FKWyborKontWyk_FKWyborKontDef_FK1", "FKWyborKontWyk", "Operator", "cascade", "cascade"));
            camposZ.Add(new KluczeObce("FKWyborKontWyk_FKWyborKontDef_FK1", "FKWyborKontWyk", "WyborKontSymbDef", "cascade", "cascade"));
            if (!this.analBazy.DodajFK("FKWyborKontDef", camposZ))
            {
                return false;
            }
            // Both links in the chain FKObrotySaldaWzorce, then FKObrotySaldaWzorceSzablony, then
            // FKWartDomObrotyOkresy are dropped up front. The middle table is both a parent and a
            // child, so both keys it takes part in must be free before its primary key changes.
            this.analBazy.UsunFKMiedzyTabelami("FKObrotySaldaWzorce", "FKObrotySaldaWzorceSzablony");
            this.analBazy.UsunFKMiedzyTabelami("FKObrotySaldaWzorceSzablony", "FKWartDomObrotyOkresy");
            camposZ.Clear();
            // Only the field name matters for removal, so the other DefPolTabeli arguments are
            // left empty or zero.
            camposZ.Add(new DefPolTabeli(0, "WzrObrSaldaOkresDomWybMce", "", 0, 0, 0, "", false));
            if (!this.analBazy.UsunPolaTabeli("FKWartDomObrotyOkresy", camposZ))
            {
                return false;
            }
            camposZ.Clear();
            // The removed field is replaced by two datetime fields, giving the period as a start
            // and an end value.
            camposZ.Add(new DefPolTabeli(10, "WzrObrSaldaDomDataOd", "datetime", 10, 0, 0, "", true));
            camposZ.Add(new DefPolTabeli(10, "WzrObrSaldaDomDataDo", "datetime", 10, 0, 0, "", true));
            if (!this.analBazy.DodajPolaDoTabeli("FKWartDomObrotyOkresy", camposZ))
            {
                return false;
            }
            // Operator is added to the middle table of the chain and to its parent below. The
            // order between the two does not matter here, because both foreign keys are already
            // dropped.
            camposZ.Clear();
            camposZ.Add(new DefPolTabeli(2, "Operator", "varchar", 10, 0, 0, "", false, "''"));
            if (!this.analBazy.DodajPolaDoTabeli("FKObrotySaldaWzorceSzablony", camposZ))
            {
                return false;
            }
            // The key is the parent's three columns plus WzrObrSaldaNrKolWiersza, so one template
            // in FKObrotySaldaWzorce can own many numbered rows.
            camposZ.Clear();
            camposZ.Add("OkresO");
            camposZ.Add("Operator");
            camposZ.Add("WzrObrSaldaSymb");
            camposZ.Add("WzrObrSaldaNrKolWiersza");
            if (!this.analBazy.ZmienPKTabeli("FKObrotySaldaWzorceSzablony", camposZ))
            {
                return false;
            }
            camposZ.Clear();
            camposZ.Add(new DefPolTabeli(2, "Operator", "varchar", 10, 0, 0, "", false, "''"));
            if (!this.analBazy.DodajPolaDoTabeli("FKObrotySaldaWzorce", camposZ))
            {
                return false;
            }
            camposZ.Clear();
            camposZ.Add("OkresO");
            camposZ.Add("Operator");
            camposZ.Add("WzrObrSaldaSymb");
            // Sets the parent key to (OkresO, Operator, WzrObrSaldaSymb), the three columns the
            // rebuilt foreign key below points at.
            if (!this.analBazy.ZmienPKTabeli("FKObrotySaldaWzorce", camposZ))
            {
                return false;
            }
            // The links are re-created from the top of the chain downward. Each one can only be
            // added after the referenced table's new primary key exists.
            camposZ.Clear();
            camposZ.Add(new KluczeObce("FKObrotySaldaWzorce_FKObrotySaldaWzorceSzablony_FK1", "FKObrotySaldaWzorce", "OkresO", "cascade", "cascade"));
            camposZ.Add(new KluczeObce("FKObrotySaldaWzorce_FKObrotySaldaWzorceSzablony_FK1", "FKObrotySaldaWzorce", "Operator", "cascade", "cascade"));
            camposZ.Add(new KluczeObce("FKObrotySaldaWzorce_FKObrotySaldaWzorceSzablony_FK1", "FKObrotySaldaWzorce", "WzrObrSaldaSymb", "cascade", "cascade"));
            if (!this.analBazy.DodajFK("FKObrotySaldaWzorceSzablony", camposZ))
            {
                return false;
            }
            // This link uses all four key columns of FKObrotySaldaWzorceSzablony.
            // FKWartDomObrotyOkresy must already hold columns with those names, including
            // Operator, for DodajFK to succeed.
            camposZ.Clear();
            camposZ.Add(new KluczeObce("FKObrotySaldaWzorceSzablony_FKWartDomObrotyOkresy_FK1", "FKObrotySaldaWzorceSzablony", "OkresO", "cascade", "cascade"));
            camposZ.Add(new KluczeObce("FKObrotySaldaWzorceSzablony_FKWartDomObrotyOkresy_FK1", "FKObrotySaldaWzorceSzablony", "Operator", "cascade", "cascade"));
            camposZ.Add(new KluczeObce("FKObrotySaldaWzorceSzablony_FKWartDomObrotyOkresy_FK1", "FKObrotySaldaWzorceSzablony", "WzrObrSaldaSymb", "cascade", "cascade"));
            camposZ.Add(new KluczeObce("FKObrotySaldaWzorceSzablony_FKWartDomObrotyOkresy_FK1", "FKObrotySaldaWzorceSzablony", "WzrObrSaldaNrKolWiersza", "cascade", "cascade"));
            if (!this.analBazy.DodajFK("FKWartDomObrotyOkresy", camposZ))
            {
                return false;
            }
            // The "if not exists" test on sysobjects skips the whole batch, constraints included,
            // when the table already exists. This lets the step run again on a database that was
            // partly upgraded. The new table's period column links to XOkresy with NO ACTION, so a
            // period cannot be removed while rows refer to it.
            string str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('FKObrotySaldaSelekcjaWyk') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table FKObrotySaldaSelekcjaWyk (\r\n                OkresO smallint not null,\r\n                Operator varchar(10) not null,\r\n                SelekcjaSymbFun varchar(30) not null,\r\n                SelekcjaObrSaldaSymb varchar(30) not null,\r\n                SelekcjaObrSaldaOpis varchar(512) not null,\r\n                CzyWpisInstalacyjny bit not null,\r\n                OperZaloz varchar(10) not null,\r\n                DataCzasZaloz datetime not null,  \r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n            alter table FKObrotySaldaSelekcjaWyk\r\n                add constraint FKObrotySaldaSelekcjaWyk_PK primary key clustered \r\n                (OkresO, Operator, SelekcjaObrSaldaSymb, SelekcjaSymbFun)\r\n            alter table FKObrotySaldaSelekcjaWyk\r\n                add constraint XOkresy_FKObrotySaldaSelekcjaWyk_FK1 foreign key \r\n                    (OkresO)\r\n                 references XOkresy\r\n                    (OkresO) \r\n                    on update NO ACTION on delete NO ACTION\r\n            end\r\n            ";
            // Raw SQL errors surface as exceptions rather than a false return. The catch block
            // turns them into the same false result that the analBazy steps give.
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception)
            {
                // The full exception text is kept in ostatniKomunikat even when pokazujKomunikaty
                // is off, so a caller can still read why the upgrade stopped.
                ostatniKomunikat = exception.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // Must run after FKObrotySaldaSelekcjaWyk is created, because its foreign key
            // references that table's four-column key. The extra key column SelekcjaObrSymbPar
            // allows many parameters per selection, and the CASCADE rules remove or re-key them
            // together with their parent.
            str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('FKObrotySaldaSelekcjaDef') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table FKObrotySaldaSelekcjaDef (\r\n                OkresO smallint not null,\r\n                Operator varchar(10) not null,\r\n                SelekcjaSymbFun varchar(30) not null,\r\n                SelekcjaObrSaldaSymb varchar(30) not null,\r\n                SelekcjaObrSymbPar varchar(30) not null,\r\n                SelekcjaObrWartPar varchar(512) not null,\r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n            alter table FKObrotySaldaSelekcjaDef\r\n                add constraint FKObrotySaldaSelekcjaDef_PK primary key clustered \r\n                (OkresO, Operator, SelekcjaObrSaldaSymb, SelekcjaSymbFun, SelekcjaObrSymbPar)\r\n            alter table FKObrotySaldaSelekcjaDef\r\n                add constraint FKObrotySaldaSelekcjaWyk_FKObrotySaldaSelekcjaDef_FK1 foreign key \r\n                    (OkresO, Operator, SelekcjaObrSaldaSymb, SelekcjaSymbFun)\r\n                 references FKObrotySaldaSelekcjaWyk\r\n                    (OkresO, Operator, SelekcjaObrSaldaSymb, SelekcjaSymbFun) \r\n                    on update CASCADE on delete CASCADE\r\n            end\r\n            ";
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception2)
            {
                ostatniKomunikat = exception2.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // Creates FKWyborDokWyk keyed by period, operator and symbol, following the same
            // pattern as the selection header table above.
            str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('FKWyborDokWyk') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table FKWyborDokWyk (\r\n                OkresO smallint not null,\r\n                Operator varchar(10) not null,\r\n                WyborDokSymbDef varchar(30) not null,\r\n                WyborDokNzDef varchar(120) not null,\r\n                WyborDokDefOpis varchar(512) not null,\r\n                WyborDokWgJakie varchar(120) not null,\r\n                CzyWpisInstalacyjny bit not null,\r\n                OperZaloz varchar(10) not null,\r\n                DataCzasZaloz datetime not null,  \r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n            alter table FKWyborDokWyk\r\n                add constraint FKWyborDokWyk_PK primary key clustered \r\n                (OkresO, Operator, WyborDokSymbDef)\r\n            alter table FKWyborDokWyk\r\n                add constraint XOkresy_FKWyborDokWyk_FK1 foreign key \r\n                    (OkresO)\r\n                 references XOkresy\r\n                    (OkresO) \r\n                    on update NO ACTION on delete NO ACTION\r\n            end\r\n            ";
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception3)
            {
                ostatniKomunikat = exception3.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // Created after FKWyborDokWyk for the same reason as the selection detail table. Its
            // key adds WyborDokWg and WyborDokLpDef to the parent's three columns, so each
            // definition holds numbered entries per grouping value.
            str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('FKWyborDokDef') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table FKWyborDokDef (\r\n                OkresO smallint not null,\r\n                Operator varchar(10) not null,\r\n                WyborDokSymbDef varchar(30) not null,\r\n                WyborDokWg varchar(2) not null,\r\n                WyborDokLpDef smallint not null,\r\n\r\n                WyborDokDzialanie char(1) not null,\r\n                WyborDokRodzDef char(1) not null,\r\n                WyborDokKlucz varchar(30) not null,\r\n                WyborDokKluczOd varchar(30) not null,\r\n                WyborDokKluczDo varchar(30) not null,\r\n                WyborDokKluczMaska varchar(30) not null,\r\n                OperZaloz varchar(10) not null,\r\n                DataCzasZaloz datetime not null,  \r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n            alter table FKWyborDokDef\r\n                add constraint FKWyborDokDef_PK primary key clustered \r\n                (OkresO, Operator, WyborDokSymbDef, WyborDokWg, WyborDokLpDef)\r\n            alter table FKWyborDokDef\r\n                add constraint FKWyborDokWyk_WyborDokDef_FK1 foreign key \r\n                    (OkresO, Operator, WyborDokSymbDef)\r\n                 references FKWyborDokWyk\r\n                    (OkresO, Operator, WyborDokSymbDef) \r\n                    on update CASCADE on delete CASCADE\r\n            end\r\n            ";
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception4)
            {
                ostatniKomunikat = exception4.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // Reached only when every earlier step succeeded. A false return from any step above
            // leaves this call unexecuted.
            if (!this.analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recreates the foreign keys from XWydrukiWykJez to four child tables with CASCADE rules
        /// for both delete and update. Each key keeps the columns and names returned when it was
        /// dropped.
        /// </summary>
        private bool Wersja1_82()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 1.82";
            if (!this.analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList list = new ArrayList();
            ArrayList camposZ = new ArrayList();
            // UsunFKMiedzyTabelami returns the removed keys as KluczeObce items. The list created
            // above is replaced by that result, and the loop reuses the removed keys as templates
            // for the new ones.
            list = this.analBazy.UsunFKMiedzyTabelami("XWydrukiWykJez", "XWydrukiJezykiTeksty");
            for (int i = 0; i < list.Count; i++)
            {
                KluczeObce obce;
                obce = (KluczeObce)list[i];
                // Only the two rules change. The constraint name, tables and columns come
                // unchanged from the dropped key.
                obce.deleteRule = "CASCADE";
                obce.updateRule = "CASCADE";
                // The modified local is what gets added. This works the same whether KluczeObce is
                // a class or a struct, since a struct's cast copy is the value that carries the
                // new rules. For example, a dropped two-column key gives two entries, both
                // re-added with CASCADE.
                camposZ.Add(obce);
            }
            this.analBazy.DodajFK("XWydrukiJezykiTeksty", camposZ);
            // The returned list is cleared, and camposZ must be emptied as well. Otherwise the
            // next DodajFK call would also receive the keys already re-created for
            // XWydrukiJezykiTeksty.
            list.Clear();
            camposZ.Clear();
            // The same drop, modify and re-add sequence repeats for XWydrukiPar, XWydrukiParOpcje
            // and XWydrukiWersje, each with its own cleared lists.
            list = this.analBazy.UsunFKMiedzyTabelami("XWydrukiWykJez", "XWydrukiPar");
            for (int i = 0; i < list.Count; i++)
            {
                KluczeObce obce;
                obce = (KluczeObce)list[i];
                obce.deleteRule = "CASCADE";
                obce.updateRule = "CASCADE";
                camposZ.Add(obce);
            }
            this.analBazy.DodajFK("XWydrukiPar", camposZ);
            list.Clear();
            camposZ.Clear();
            list = this.analBazy.UsunFKMiedzyTabelami("XWydrukiWykJez", "XWydrukiParOpcje");
            for (int i = 0; i < list.Count; i++)
            {
                KluczeObce obce;
                obce = (KluczeObce)list[i];
                obce.deleteRule = "CASCADE";
                obce.updateRule = "CASCADE";
                camposZ.Add(obce);
            }
            this.analBazy.DodajFK("XWydrukiParOpcje", camposZ);
            list.Clear();
            camposZ.Clear();
            list = this.analBazy.UsunFKMiedzyTabelami("XWydrukiWykJez", "XWydrukiWersje");
            for (int i = 0; i < list.Count; i++)
            {
                KluczeObce obce;
                obce = (KluczeObce)list[i];
                obce.deleteRule = "CASCADE";
                obce.updateRule = "CASCADE";
                camposZ.Add(obce);
            }
            this.analBazy.DodajFK("XWydrukiWersje", camposZ);
            // Single mode is released only after all four child tables have been handled.
            if (!this.analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Switches the KPKUPiC to KPAbsenc key to CASCADE and links FKObrotySaldaSelekcjaWyk to
        /// FKWartDomyslneFun. It then creates four tax tables in an order where every referenced
        /// table exists first. It depends on FKObrotySaldaSelekcjaWyk from version 1.81.
        /// </summary>
        private bool Wersja1_83()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 1.83";
            if (!this.analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList list = new ArrayList();
            ArrayList camposZ = new ArrayList();
            // Uses the same drop-and-recreate pattern as version 1.82. Each dropped key comes back
            // with CASCADE delete and update rules.
            list = this.analBazy.UsunFKMiedzyTabelami("KPKUPiC", "KPAbsenc");
            for (int i = 0; i < list.Count; i++)
            {
                KluczeObce obce;
                obce = (KluczeObce)list[i];
                obce.deleteRule = "CASCADE";
                obce.updateRule = "CASCADE";
                camposZ.Add(obce);
            }
            this.analBazy.DodajFK("KPAbsenc", camposZ);
            list.Clear();
            // The list is reused after Clear for a new two-column key with NO ACTION rules. Under
            // these rules, a row in FKWartDomyslneFun that is still referenced cannot be deleted
            // or re-keyed.
            list.Add(new KluczeObce("FKWartDomyslneFun_FKObrotySaldaSelekcjaWyk_FK1", "FKWartDomyslneFun", "OkresO", "NO ACTION", "NO ACTION"));
            list.Add(new KluczeObce("FKWartDomyslneFun_FKObrotySaldaSelekcjaWyk_FK1", "FKWartDomyslneFun", "SelekcjaSymbFun", "NO ACTION", "NO ACTION"));
            this.analBazy.DodajFK("FKObrotySaldaSelekcjaWyk", list);
            // Created first because KPPodatkiOdliczRR, created next, has a foreign key on
            // (TypOdliczenia, RodzajOdliczenia, Rok) that points at this table's primary key.
            string str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('KPSlRodzOdlicz') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table KPSlRodzOdlicz (\r\n                TypOdliczenia char(1) not null,\r\n                RodzajOdliczenia varchar(40) not null,\r\n                Rok smallint not null,\r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n            alter table KPSlRodzOdlicz\r\n                add constraint KPSlRodzOdlicz_PK primary key clustered \r\n                (TypOdliczenia, RodzajOdliczenia, Rok)\r\n            end\r\n            ";
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception)
            {
                ostatniKomunikat = exception.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // RodzajOdliczenia is part of the foreign key but not of the primary key (NrEwid,
            // TypOdliczenia, Rok). So each record number can hold one deduction kind per type and
            // year. Deleting the KPKOP row cascades to its deductions.
            str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('KPPodatkiOdliczRR') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table KPPodatkiOdliczRR (\r\n                NrEwid int not null,\r\n                TypOdliczenia char(1) not null,\r\n                Rok smallint not null,\r\n                RodzajOdliczenia varchar(40) not null,\r\n                KwotaOdliczenia decimal(15,2) not null,\r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n            alter table KPPodatkiOdliczRR\r\n                add constraint KPPodatkiOdliczRR_PK primary key clustered \r\n                (NrEwid, TypOdliczenia, Rok)\r\n            alter table KPPodatkiOdliczRR\r\n                add constraint KPSlRodzOdlicz_KPPodatkiOdliczRR_FK1 foreign key \r\n                    (TypOdliczenia, RodzajOdliczenia, Rok)\r\n                 references KPSlRodzOdlicz\r\n                    (TypOdliczenia, RodzajOdliczenia, Rok)\r\n                    on update NO ACTION on delete NO ACTION\r\n            alter table KPPodatkiOdliczRR\r\n                add constraint KPKOP_KPPodatkiOdliczRR_FK1 foreign key \r\n                    (NrEwid)\r\n                 references KPKOP\r\n                    (NrEwid)\r\n                    on update CASCADE on delete CASCADE\r\n            end\r\n            ";
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception2)
            {
                ostatniKomunikat = exception2.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // Relies on KPKOP and KPSlRodzPrzy already existing, because the batch adds foreign
            // keys to both. If either is absent, the batch raises an exception and the method
            // returns false. Rows are numbered per record by LpZapisu.
            str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('KPPodatki') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table KPPodatki (\r\n                NrEwid int not null,\r\n                LpZapisu smallint not null,\r\n                TypPodatku char(1) not null,\r\n                DataPrzychodu datetime not null,\r\n                RejestrLp char(1) not null,\r\n                RokObrach smallint not null,\r\n                McObrach smallint not null,\r\n                NrListy smallint not null,\r\n                KodPrzych varchar(7) not null,\r\n                Przychod decimal(15,2) not null,\r\n                SkladkiZUS decimal(15,2) not null,\r\n                KosztyUzyskania decimal(15,2) not null,\r\n                SumaOdliczOdPrzych decimal(15,2) not null,\r\n                SumaOdliczOdPodat decimal(15,2) not null,\r\n                Ulga decimal(15,2) not null,\r\n                SkladkiUZ decimal(15,2) not null,\r\n                SkladkiUZOdlicz decimal(15,2) not null,\r\n                PodatekPobrany decimal(15,2) not null,\r\n                PodatekZaniechany decimal(15,2) not null,\r\n                PodatekRozliczenie decimal(15,2) not null,\r\n                KosztyKorekta decimal(15,2) not null,\r\n                KosztyKategoria varchar(10) not null,\r\n                UlgaKorekta decimal(15,2) not null,\r\n                UlgaKategoria varchar(10) not null,\r\n                StopaPodatku decimal(5,2) not null,\r\n                TypZapisu char(1) not null,\r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n            alter table KPPodatki\r\n                add constraint KPPodatki_PK primary key clustered \r\n                (NrEwid, LpZapisu)\r\n            alter table KPPodatki\r\n                add constraint KPKOP_KPPodatki_FK1 foreign key \r\n                    (NrEwid)\r\n                 references KPKOP\r\n                    (NrEwid)\r\n                    on update CASCADE on delete CASCADE\r\n            alter table KPPodatki\r\n                add constraint KPSlRodzPrzy_KPPodatki_FK1 foreign key \r\n                    (KodPrzych)\r\n                 references KPSlRodzPrzy\r\n                    (KodPrzych)\r\n                    on update NO ACTION on delete NO ACTION\r\n            end\r\n            ";
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception3)
            {
                ostatniKomunikat = exception3.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // One statement row per record and year. DataOdZaniechaniaPodatku and DataGenerowPit
            // are the only nullable columns in this table, so they can stay empty until a value is
            // set.
            str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('KPPodatkiOswiadczRok') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table KPPodatkiOswiadczRok (\r\n                NrEwid int not null,\r\n                Rok smallint not null,\r\n                AdresDoPit char(1) not null,\r\n                CzyRozliczaZaklad bit not null,\r\n                CzyOpozniacProgi bit not null,\r\n                DataOdZaniechaniaPodatku datetime null,\r\n                KwotaZaniechaniaPodatku decimal(15,2) not null,\r\n                SkladkiZUS decimal(15,2) not null,\r\n                RodzajOdliczOdPrzych varchar(40) not null,\r\n                KwotaOdliczOdPrzych decimal(15,2) not null,\r\n                RodzajOdliczOdPodatk varchar(40) not null,\r\n                KwotaOdliczOdPodat decimal(15,2) not null,\r\n                AdKraj varchar(2) not null,\r\n                AdNrMiasta smallint not null,\r\n                AdMiasto varchar(30) not null,\r\n                AdPoczta varchar(30) not null,\r\n                AdKod varchar(15) not null,\r\n                AdUlica varchar(40) not null,\r\n                AdNrDomu varchar(10) not null,\r\n                AdNrLokalu varchar(10) not null,\r\n                AdNrGminy smallint not null,\r\n                AdGmina varchar(30) not null,\r\n                AdPowiat varchar(30) not null,\r\n                AdWojew varchar(30) not null,\r\n                DataGenerowPit datetime null,\r\n                RodzGenerowPit varchar(15) not null,\r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n            alter table KPPodatkiOswiadczRok\r\n                add constraint KPPodatkiOswiadczRok_PK primary key clustered \r\n                (NrEwid, Rok)\r\n            alter table KPPodatkiOswiadczRok\r\n                add constraint KPKOP_KPPodatkiOswiadczRok_FK1 foreign key \r\n                    (NrEwid)\r\n                 references KPKOP\r\n                    (NrEwid)\r\n                    on update CASCADE on delete CASCADE\r\n            end\r\n            ";
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception4)
            {
                ostatniKomunikat = exception4.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // As in the other versions, single mode is released only on the success path.
            if (!this.analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a name field to the selection header table from version 1.81 and creates three
        /// card-template tables and a report sort table. The order of creation lets every foreign
        /// key find its referenced table.
        /// </summary>
        private bool Wersja1_84()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 1.84";
            if (!this.analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList camposZ = new ArrayList();
            camposZ.Clear();
            // Length 120 matches the other name columns in this file, such as WyborDokNzDef and
            // WzrKartNazwa.
            camposZ.Add(new DefPolTabeli(5, "SelekcjaNzDef", "varchar", 120, 0, 0, "", false, "''"));
            if (!this.analBazy.DodajPolaDoTabeli("FKObrotySaldaSelekcjaWyk", camposZ))
            {
                return false;
            }
            // Template headers keyed by period, operator and symbol. They are tied to XOkresy with
            // NO ACTION, like the other header tables.
            string str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('FKKartotekiWzorce') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table FKKartotekiWzorce (\r\n                OkresO smallint not null,\r\n                Operator varchar(10) not null,\r\n                WzrKartSymb varchar(30) not null,\r\n                WzrKartNazwa varchar(120) not null,\r\n                WzrKartOpis varchar(512) not null,\r\n                WzrKartInfo char(1) not null,\r\n                WzrKartIlZnakow smallint not null,\r\n                WzrCzyWpisInstalacyjny bit not null,\r\n                OperZaloz varchar(10) not null,\r\n                DataCzasZaloz datetime not null,\r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n\r\n                 alter table FKKartotekiWzorce\r\n                    add constraint FKKartotekiWzorce_PK primary key clustered \r\n                    (OkresO, Operator, WzrKartSymb)\r\n\r\n                alter table FKKartotekiWzorce\r\n                    add constraint XOkresy_FKKartotekiWzorce_FK1 foreign key \r\n                        (OkresO)\r\n                     references XOkresy\r\n                        (OkresO)\r\n                        on update NO ACTION on delete NO ACTION\r\n            end\r\n            ";
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception)
            {
                ostatniKomunikat = exception.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // Holds no period or operator columns and is keyed only by (KartKol, KartWiersz). The
            // same column and row positions are therefore shared by every template.
            str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('FKKartotekiFunkcje') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table FKKartotekiFunkcje (\r\n                KartKol smallint not null,\r\n                KartWiersz smallint not null,\r\n                KartKolNzRaport1 varchar(30) not null,\r\n                KartKolNzRaport2 varchar(30) not null,\r\n                KartKolNzRaport3 varchar(30) not null,\r\n                KartKolNz varchar(60) not null,\r\n                IloscZnakow smallint not null,\r\n                OperZaloz varchar(10) not null,\r\n                DataCzasZaloz datetime not null,\r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n\r\n                 alter table FKKartotekiFunkcje\r\n                    add constraint FKKartotekiFunkcje_PK primary key clustered \r\n                    (KartKol, KartWiersz)\r\n            end\r\n            ";
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception2)
            {
                ostatniKomunikat = exception2.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // Must come after both FKKartotekiWzorce and FKKartotekiFunkcje, since it references
            // each of them. Deleting a template cascades to its rows. A position in
            // FKKartotekiFunkcje cannot be removed while a template row still uses it.
            str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('FKKartotekiWzorceSzablony') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table FKKartotekiWzorceSzablony (\r\n                OkresO smallint not null,\r\n                Operator varchar(10) not null,\r\n                WzrKartSymb varchar(30) not null,\r\n                KartKol smallint not null,\r\n                KartWiersz smallint not null,\r\n                OperZaloz varchar(10) not null,\r\n                DataCzasZaloz datetime not null,\r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n\r\n                 alter table FKKartotekiWzorceSzablony\r\n                    add constraint FKKartotekiWzorceSzablony_PK primary key clustered \r\n                    (OkresO, Operator, WzrKartSymb, KartKol, KartWiersz)\r\n\r\n                alter table FKKartotekiWzorceSzablony\r\n                    add constraint FKKartotekiWzorce_FKKartotekiWzorceSzablony_FK1 foreign key \r\n                        (OkresO, Operator, WzrKartSymb)\r\n                     references FKKartotekiWzorce\r\n                        (OkresO, Operator, WzrKartSymb)\r\n                        on update CASCADE on delete CASCADE\r\n\r\n                alter table FKKartotekiWzorceSzablony\r\n                    add constraint FKKartotekiFunkcje_FKKartotekiWzorceSzablony_FK1 foreign key \r\n                        (KartKol, KartWiersz)\r\n                     references FKKartotekiFunkcje\r\n                        (KartKol, KartWiersz)\r\n                        on update NO ACTION on delete NO ACTION\r\n            end\r\n            ";
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception3)
            {
                ostatniKomunikat = exception3.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // References FKWartDomyslneFun on (OkresO, WDomSymbFun), so that table must already
            // exist. The key includes LpZestawu and Operator, which allows several numbered sort
            // sets per function and operator.
            str = "\r\n            if not exists \r\n            (select * from dbo.sysobjects where id = object_id('FKRaportySort') \r\n            and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n            begin\r\n            create table FKRaportySort (\r\n                OkresO smallint not null,\r\n                WDomSymbFun varchar(30) not null,\r\n                LpZestawu smallint not null,\r\n                Operator varchar(10) not null,\r\n                WNzSortu varchar(120) not null,\r\n                KeySortZlozony varchar(512) not null,\r\n                Oper varchar(10) not null,\r\n                DataCzas datetime not null)  \r\n\r\n                 alter table FKRaportySort\r\n                    add constraint FKRaportySort_PK primary key clustered \r\n                    (OkresO, WDomSymbFun, LpZestawu, Operator)\r\n\r\n                alter table FKRaportySort\r\n                    add constraint FKWartDomyslneFun_FKRaportySort_FK1 foreign key \r\n                        (OkresO, WDomSymbFun)\r\n                     references FKWartDomyslneFun\r\n                        (OkresO, WDomSymbFun)\r\n                        on update CASCADE on delete CASCADE\r\n            end\r\n            ";
            try
            {
                this.baza.PolBezW(str);
            }
            catch (Exception exception4)
            {
                ostatniKomunikat = exception4.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // Ends the version 1.84 changes. The true result is returned only when all four tables
            // and the new field were handled without failure.
            if (!this.analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
    }
}

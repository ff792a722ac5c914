/*
 * Applies database schema upgrades for steps 3.03 to 3.07 as methods of a partial class, each
 * returning true only when the step completed. Every step follows the same frame: it sets the
 * splash caption, shows the splash only when pokazujKomunikaty is set, enters single mode through
 * analBazy.DajSingleMode(true), makes its changes, then hides the splash and leaves single mode.
 * Table creation runs a T-SQL batch guarded by a sysobjects existence check inside a transaction
 * on baza. On an exception it stores a table-prefixed message in ostatniKomunikat, optionally
 * shows it, and returns false. The instance members splash, analBazy, baza, pokazujKomunikaty and
 * ostatniKomunikat are shared by all steps. Within Wersja3_03 the order matters, because later
 * tables reference keys of earlier ones.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Infra.Bazy;
using Infra.Narzedzia;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Creates FKEtykietyGrupy and fills it with one row for each group code already used by
        /// FKEtykietyWyk and FKEtykietyFunkcjeWyk. It then ties both of those tables to it with
        /// foreign keys and creates six more tables in dependency order. The first failing step
        /// returns false, and everything committed before that point stays in place.
        /// </summary>
        private bool Wersja3_03()
        {
            // The caption is set whether or not the splash is shown, so it is current whenever the
            // splash does appear.
            splash.Napis = "Zmieniam struktury do wersji 3.03";
            if (pokazujKomunikaty)
                splash.Show();

            // If single mode cannot be obtained, the step stops before touching the schema and
            // reports failure.
            if (!analBazy.DajSingleMode(true))
                return false;

            // A single list is reused for each DodajFK call below, which is why it is cleared
            // before each new key is added.
            ArrayList listaDanych = new ArrayList();

            // definicje tabel
            //-------------------------------------------------
            String sqlString = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKEtykietyGrupy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE FKEtykietyGrupy(
	            GrupaEtykiet varchar(30) NOT NULL,
	            TypGrEtykiet char(1) NOT NULL,
	            NzGrupy varchar(60) NOT NULL,
	            OpisGrupy varchar(512) NOT NULL,
                OperZaloz varchar(10) not null, 
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE FKEtykietyGrupy
                    ADD CONSTRAINT FKEtykietyGrupy_PK PRIMARY KEY CLUSTERED 
                    (GrupaEtykiet)
            end
            ";

            // The begin/end block runs only when FKEtykietyGrupy is absent, so running this step
            // again skips the CREATE instead of failing on it. Wrapping the batch in a transaction
            // makes the table and its primary key part of one unit.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlString);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                // The transaction is closed with false here, whereas the success path uses true,
                // so a batch that threw is not closed the same way as a finished one.
                baza.ZamknijTransakcje(false);
                // e.ToString() carries the exception type, message and stack trace. The table-name
                // prefix tells which batch of this step failed.
                ostatniKomunikat = "FKEtykietyGrupy: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }                 
            // dodaj grupy etykiet i funkcji do wykonania
            foreach (System.Data.DataRow wiersz in this.baza.PolDajDT_DA("select * from FKEtykietyWyk").Rows)
            {
                // Each source row yields one group code. The insert is guarded by if not exists,
                // so repeated codes add nothing. For example, groups A, A, B here and B, C in the
                // next loop leave FKEtykietyGrupy with exactly A, B and C. New rows get a single
                // space as type, empty name and description, 'ZmianStruk' as operator and
                // getdate() for both timestamps.
                string etGrup = wiersz["GrupaEtykiet"].ToString();
                // The code is passed as parameter @0, typed AnsiString with its own length, which
                // matches the varchar(30) key column. These inserts run outside the explicit
                // transactions used for the DDL.
                this.baza.PolBezW("if not exists " +
                    "(select * from FKEtykietyGrupy where GrupaEtykiet = @0) " +
                    "insert into FKEtykietyGrupy " +
                    "(GrupaEtykiet, TypGrEtykiet, NzGrupy, OpisGrupy, OperZaloz, DataCzasZaloz, Oper, DataCzas) " +
                    "values (@0, ' ', '', '', 'ZmianStruk', getdate(), 'ZmianStruk', getdate() )", etGrup, System.Data.DbType.AnsiString, etGrup.Length);
            }
            // Groups already inserted from FKEtykietyWyk are skipped by the same guard, so only
            // codes found only in FKEtykietyFunkcjeWyk are added here.
            foreach (System.Data.DataRow wiersz in this.baza.PolDajDT_DA("select * from FKEtykietyFunkcjeWyk").Rows)
            {
                string etGrup = wiersz["GrupaEtykiet"].ToString();
                this.baza.PolBezW("if not exists " +
                    "(select * from FKEtykietyGrupy where GrupaEtykiet = @0) " +
                    "insert into FKEtykietyGrupy " +
                    "(GrupaEtykiet, TypGrEtykiet, NzGrupy, OpisGrupy, OperZaloz, DataCzasZaloz, Oper, DataCzas) " +
                    "values (@0, ' ', '', '', 'ZmianStruk', getdate(), 'ZmianStruk', getdate() )", etGrup, System.Data.DbType.AnsiString, etGrup.Length);
            }
            //-------------------------------------------------
            // nowe foreign key
            listaDanych.Clear();
            // The backfill above runs first so that every GrupaEtykiet already stored in
            // FKEtykietyWyk has a parent row in FKEtykietyGrupy when this key is added. The key is
            // given its constraint name, the referenced table, the column and 'no action' for both
            // rules.
            listaDanych.Add(new KluczeObce("FKEtykietyGrupy_FKEtykietyWyk", "FKEtykietyGrupy", "GrupaEtykiet", "no action", "no action"));
            // A failed DodajFK ends the step with false. No message is set or shown at this level,
            // unlike the SQL batches.
            if (!analBazy.DodajFK("FKEtykietyWyk", listaDanych))
                return false;

            listaDanych.Clear();
            // This adds the same kind of key for FKEtykietyFunkcjeWyk. The list was cleared first,
            // so only this one key is passed.
            listaDanych.Add(new KluczeObce("FKEtykietyGrupy_FKEtykietyFunkcjeWyk", "FKEtykietyGrupy", "GrupaEtykiet", "no action", "no action"));
            if (!analBazy.DodajFK("FKEtykietyFunkcjeWyk", listaDanych))
                return false;
            //-------------------------------------------------
            // definicje tabel
            //-------------------------------------------------
            sqlString = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKEtykietyFunkcjeParam') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE FKEtykietyFunkcjeParam(
                OkresO smallint not null,
	            GrupaEtykiet varchar(30) NOT NULL,
	            KodFunkcjiEtykiet varchar(30) NOT NULL,
                TypFunkcji char(1) not null,
                SymbParam varchar(30) not null,
	            WartParam varchar(512) NOT NULL,
                OperZaloz varchar(10) not null, 
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE FKEtykietyFunkcjeParam
                    ADD CONSTRAINT FKEtykietyFunkcjeParam_PK PRIMARY KEY CLUSTERED 
                    (OkresO, GrupaEtykiet, KodFunkcjiEtykiet, TypFunkcji, SymbParam)
            alter table FKEtykietyFunkcjeParam
                    add constraint FKEtykietyParamWyk_FKEtykietyFunkcjeParam_FK1 foreign key
                        (TypFunkcji, SymbParam)
                    references FKEtykietyParamWyk
                        (TypFunkcji, SymbParam)
                    on update no action on delete no action
            alter table FKEtykietyFunkcjeParam
                    add constraint FKEtykietyFunkcjeWyk_FKEtykietyFunkcjeParam_FK1 foreign key
                        (OkresO, GrupaEtykiet, KodFunkcjiEtykiet)
                    references FKEtykietyFunkcjeWyk
                        (OkresO, GrupaEtykiet, KodFunkcjiEtykiet)
                    on update no action on delete no action
            end
            ";

            // FKEtykietyFunkcjeParam references FKEtykietyParamWyk on (TypFunkcji, SymbParam) and
            // FKEtykietyFunkcjeWyk on its three-column key. Both of those tables must exist before
            // this batch runs. Its primary key adds SymbParam to the function key, so one function
            // can hold many named parameters.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlString);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKEtykietyFunkcjeParam: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            //------------------------------------------------------
            sqlString = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRozrachunkiWzorceJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE FKRozrachunkiWzorceJez(
                OkresO smallint not null,
	            Operat varchar(10) NOT NULL,
	            WzrRozrSymb varchar(30) NOT NULL,
                WzrRozrRodz varchar(10) not null,
                SyJezyka varchar(3) not null,
	            WzrRozrNazwaJez varchar(120) NOT NULL,
                OperZaloz varchar(10) not null, 
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE FKRozrachunkiWzorceJez
                    ADD CONSTRAINT FKRozrachunkiWzorceJez_PK PRIMARY KEY CLUSTERED 
                    (OkresO, Operat, WzrRozrSymb, WzrRozrRodz, SyJezyka)
            alter table FKRozrachunkiWzorceJez
                    add constraint FKRozrachunkiWzorce_FKRozrachunkiWzorceJez_FK1 foreign key
                        (OkresO, Operat, WzrRozrSymb, WzrRozrRodz)
                    references FKRozrachunkiWzorce
                        (OkresO, Operat, WzrRozrSymb, WzrRozrRodz)
                    on update no action on delete no action
            end
            ";

            // FKRozrachunkiWzorceJez holds one row per pattern and language code (SyJezyka). Its
            // first four key columns reference FKRozrachunkiWzorce, so each language row needs an
            // existing pattern with the same period, operator, symbol and kind.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlString);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKRozrachunkiWzorceJez: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // XTabWskWyk has to be created here, before FKEtykietyFunkcjeJak and XTabWskWart,
            // because both of those batches add foreign keys to (OkresO, SyTabWsk). If it were
            // missing, their ALTER statements would fail and the step would return false.
            sqlString = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XTabWskWyk') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE XTabWskWyk(
                OkresO smallint not null,
	            SyTabWsk varchar(30) NOT NULL,
	            NzTabWsk varchar(60) NOT NULL,
                OpisTabWsk varchar(512) not null,
                SyDanych varchar(6) not null,
	            RodzajWsk varchar(10) NOT NULL,
                WartDoPodzialu decimal(12,2) not null,
                ProcDoPodzialu decimal(10,5) not null,
                OperZaloz varchar(10) not null, 
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE XTabWskWyk
                    ADD CONSTRAINT XTabWskWyk_PK PRIMARY KEY CLUSTERED 
                    (OkresO, SyTabWsk)
            alter table XTabWskWyk
                    add constraint FKZrodloDanych_XTabWskWyk_FK1 foreign key
                        (OkresO, SyDanych)
                    references FKZrodloDanych
                        (OkresO, SyDanych)
                    on update no action on delete no action
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlString);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XTabWskWyk: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // FKEtykietyFunkcjeJak has four foreign keys. SySlow, SyTabKonw and SyTabWsk are
            // nullable, and SQL Server does not check a composite foreign key when any of its
            // columns is null. A row may therefore leave the dictionary, conversion table or
            // indicator table reference empty, while the link to FKEtykietyFunkcjeWyk is always
            // enforced.
            sqlString = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKEtykietyFunkcjeJak') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE FKEtykietyFunkcjeJak(
                OkresO smallint not null,
                GrupaEtykiet varchar(30) not null,
                KodFunkcjiEtykiet varchar(30) not null,
                KontoPodstawy varchar(30) not null,
                Lp smallint not null,
	            AlgZmian varchar(10) NOT NULL,
                ProcKwoty decimal(10,5) not null,
	            SySlow varchar(3) NULL,
                SyTabKonw varchar(10) null,
                SyTabWsk varchar(30) null,
	            Analityka varchar(20) NOT NULL,
                OperZaloz varchar(10) not null, 
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE FKEtykietyFunkcjeJak
                    ADD CONSTRAINT FKEtykietyFunkcjeJak_PK PRIMARY KEY CLUSTERED 
                    (OkresO, GrupaEtykiet, KodFunkcjiEtykiet, KontoPodstawy, Lp)
            alter table FKEtykietyFunkcjeJak
                    add constraint XTabKonwWyk_FKEtykietyFunkcjeJak_FK1 foreign key
                        (OkresO, SyTabKonw)
                    references XTabKonwWyk
                        (OkresO, SyTabKonw)
                    on update no action on delete no action
            alter table FKEtykietyFunkcjeJak
                    add constraint FKEtykietyFunkcjeWyk_FKEtykietyFunkcjeJak_FK1 foreign key
                        (OkresO, GrupaEtykiet, KodFunkcjiEtykiet)
                    references FKEtykietyFunkcjeWyk
                        (OkresO, GrupaEtykiet, KodFunkcjiEtykiet)
                    on update no action on delete no action
            alter table FKEtykietyFunkcjeJak
                    add constraint FKObEw_FKEtykietyFunkcjeJak_FK1 foreign key
                        (OkresO, SySlow)
                    references FKObEw
                        (OkresO, SySlow)
                    on update no action on delete no action
            alter table FKEtykietyFunkcjeJak
                    add constraint XTabWskWyk_FKEtykietyFunkcjeJak_FK1 foreign key
                        (OkresO, SyTabWsk)
                    references XTabWskWyk
                        (OkresO, SyTabWsk)
                    on update no action on delete no action
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlString);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKEtykietyFunkcjeJak: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // FKEtykietyFunkcjeGdzie numbers its rows by Lp within each RodzajInf of a function.
            // Konto and SySlow are nullable, so the XTPKOpis and FKObEw keys are only checked on
            // rows that fill them in.
            sqlString = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKEtykietyFunkcjeGdzie') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE FKEtykietyFunkcjeGdzie(
                OkresO smallint not null,
                GrupaEtykiet varchar(30) not null,
                KodFunkcjiEtykiet varchar(30) not null,
                RodzajInf char(1) not null,
                Lp smallint not null,
	            SySlow varchar(3) NULL,
                Konto varchar(30) null,
                RodzajKont varchar(30) not null,
                OperZaloz varchar(10) not null, 
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE FKEtykietyFunkcjeGdzie
                    ADD CONSTRAINT FKEtykietyFunkcjeGdzie_PK PRIMARY KEY CLUSTERED 
                    (OkresO, GrupaEtykiet, KodFunkcjiEtykiet, RodzajInf, Lp)
            alter table FKEtykietyFunkcjeGdzie
                    add constraint FKEtykietyFunkcjeWyk_FKEtykietyFunkcjeGdzie_FK1 foreign key
                        (OkresO, GrupaEtykiet, KodFunkcjiEtykiet)
                    references FKEtykietyFunkcjeWyk
                        (OkresO, GrupaEtykiet, KodFunkcjiEtykiet)
                    on update no action on delete no action
            alter table FKEtykietyFunkcjeGdzie
                    add constraint FKObEw_FKEtykietyFunkcjeGdzie_FK1 foreign key
                        (OkresO, SySlow)
                    references FKObEw
                        (OkresO, SySlow)
                    on update no action on delete no action
            alter table FKEtykietyFunkcjeGdzie
                    add constraint XTPKOpis_FKEtykietyFunkcjeGdzie_FK1 foreign key
                        (OkresO, Konto)
                    references XTPKOpis
                        (OkresO, Konto)
                    on update no action on delete no action
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlString);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKEtykietyFunkcjeGdzie: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // XWydrukiFormaty has no OkresO column. Its rows are keyed by language, module,
            // printout symbol and variant, and the first three of these must match a row in
            // XWydrukiWykJez. It stores per-variant font, zoom, margins and orientation.
            sqlString = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XWydrukiFormaty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE XWydrukiFormaty(
                SyJezyka varchar(3) not null,
                SymbolModulu varchar(10) not null,
                SymbolWydruku varchar(30) not null,
                Wariant varchar(100) not null,
                ProcentCzcionki decimal(12,2) not null,
                KrojCzcionki varchar(30) not null,
                Zoom decimal(12,2) not null,
                MarginesGora decimal(12,2) not null,
                MarginesDol decimal(12,2) not null,
                MarginesPrawo decimal(12,2) not null,
                MarginesLewo decimal(12,2) not null,
	            Orientacja char(1) not NULL,
                OperZaloz varchar(10) not null, 
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE XWydrukiFormaty
                    ADD CONSTRAINT XWydrukiFormaty_PK PRIMARY KEY CLUSTERED 
                    (SyJezyka, SymbolModulu, SymbolWydruku, Wariant)
            alter table XWydrukiFormaty
                    add constraint XWydrukiWykJez_XWydrukiFormaty_FK1 foreign key
                        (SyJezyka, SymbolModulu, SymbolWydruku)
                    references XWydrukiWykJez
                        (SyJezyka, SymbolModulu, SymbolWydruku)
                    on update no action on delete no action
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlString);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XWydrukiFormaty: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // XTabWskWart numbers values with LpWartWsk within one SyTabWsk of a period. It must
            // exist before XTabWskSymbole, whose foreign key points at this three-column primary
            // key.
            sqlString = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XTabWskwart') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE XTabWskWart(
                OkresO smallint not null,
	            SyTabWsk varchar(30) NOT NULL,
                LpWartWsk smallint not null,
	            NzWartWsk varchar(60) NOT NULL,
                OpisWartWsk varchar(512) not null,
                RodzajWartWsk varchar(10) not null,
                WartWsk decimal(12,2) not null,
                ProcWsk decimal(10,5) not null,
                OperZaloz varchar(10) not null, 
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE XTabWskWart
                    ADD CONSTRAINT XTabWskWart_PK PRIMARY KEY CLUSTERED 
                    (OkresO, SyTabWsk, LpWartWsk)
            alter table XTabWskWart
                    add constraint XTabWskWyk_XTabWskWart_FK1 foreign key
                        (OkresO, SyTabWsk)
                    references XTabWskWyk
                        (OkresO, SyTabWsk)
                    on update no action on delete no action
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlString);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XTabWskWart: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // XTabWskSymbole extends the value key with LpSymb, giving four levels. Only the
            // XTabWskWart key uses non-null columns. The keys on Konto, SySlow and SyTabKonw are
            // checked only when the row fills in the nullable column they start with.
            sqlString = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XTabWskSymbole') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE XTabWskSymbole(
                OkresO smallint not null,
	            SyTabWsk varchar(30) NOT NULL,
                LpWartWsk smallint not null,
                LpSymb smallint not null,
	            NzSymb varchar(60) NOT NULL,
                OpisSymb varchar(512) not null,
                RodzajSymb varchar(10) not null,
	            Konto varchar(30) NULL,
                SySlow varchar(3) null,
                Analityka varchar(20) null,
                SyTabKonw varchar(10) null,
                OperZaloz varchar(10) not null, 
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE XTabWskSymbole
                    ADD CONSTRAINT XTabWskSymbole_PK PRIMARY KEY CLUSTERED 
                    (OkresO, SyTabWsk, LpWartWsk, LpSymb)
            alter table XTabWskSymbole
                    add constraint XTabWskWart_XTabWskSymbole_FK1 foreign key
                        (OkresO, SyTabWsk, LpWartWsk)
                    references XTabWskWart
                        (OkresO, SyTabWsk, LpWartWsk)
                    on update no action on delete no action
            alter table XTabWskSymbole
                    add constraint XTPKOpis_XTabWskSymbole_FK1 foreign key
                        (OkresO, Konto)
                    references XTPKOpis
                        (OkresO, Konto)
                    on update no action on delete no action
            alter table XTabWskSymbole
                    add constraint FKObEw_XTabWskSymbole_FK1 foreign key
                        (OkresO, SySlow)
                    references FKObEw
                        (OkresO, SySlow)
                    on update no action on delete no action
            alter table XTabWskSymbole
                    add constraint XTabKonwWyk_XTabWskSymbole_FK1 foreign key
                        (OkresO, SyTabKonw)
                    references XTabKonwWyk
                        (OkresO, SyTabKonw)
                    on update no action on delete no action
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlString);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XTabWskSymbole: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // This point is reached only after every batch and foreign key above has succeeded.
            splash.Hide();
            // If leaving single mode fails, the step returns false even though all of its schema
            // changes are already committed.
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Makes no schema change. It only enters and leaves single mode, so it returns true
        /// exactly when both DajSingleMode calls succeed.
        /// </summary>
        private bool Wersja3_04()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.04";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Has the same empty shape as Wersja3_04. Its result depends only on the two DajSingleMode
        /// calls.
        /// </summary>
        private bool Wersja3_05()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.05";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Replaces the foreign keys between FKDekrety and FKDekretyKlucz with keys that use 'set
        /// null' on delete and 'cascade' on update. The keys that UsunFKMiedzyTabelami hands back
        /// are edited and re-added on FKDekretyKlucz through DodajFK.
        /// </summary>
        private bool Wersja3_06()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.06";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList listaDanych = new ArrayList();

            // zmiana relacji FKDekretyKlucz_FKDekrety na on delete = set null

            listaDanych = analBazy.UsunFKMiedzyTabelami("FKDekrety", "FKDekretyKlucz");
            // The ArrayList constructor fills a new list with the same elements. Replacing slots
            // of listaDanych in the loop below therefore does not change what dawneKlucze holds.
            ArrayList dawneKlucze = new ArrayList(listaDanych);
            // Every returned key gets the same new rules. For example, a key that had no action
            // for both delete and update comes out with set null on delete and cascade on update.
            for (int i = 0; i < listaDanych.Count; i++)
            {
                // The ArrayList stores object, so each element is cast back to KluczeObce before
                // its rules can be edited.
                KluczeObce kl = (KluczeObce)listaDanych[i];
                kl.deleteRule = "set null";
                kl.updateRule = "cascade";
                // Storing kl back keeps the edit whether KluczeObce is a class or a struct. For a
                // struct, the unboxed copy made by the cast would otherwise be thrown away.
                listaDanych[i] = kl;
            }

            // If this call fails, the keys removed above are restored with their original rules
            // (dawneKlucze, copied before the rules changed) before the step returns.
            if (!analBazy.DodajFK("FKDekretyKlucz", listaDanych))
            {
                // The result of this restore call is not checked. The step reports false whether
                // or not the old keys came back.
                analBazy.DodajFK("FKDekretyKlucz", dawneKlucze);
                return false;
            }


            // This is reached only when the keys with the new rules were added.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Creates CRMZlecPozDodatki, which holds numbered extra columns (NrKol) for an order line.
        /// Unlike the earlier steps, it explicitly opens and closes a connection around its
        /// transaction.
        /// </summary>
        private bool Wersja3_07()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.07";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            // definicje tabel
            //-------------------------------------------------
            String sqlString = @"
            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZlecPozDodatki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZlecPozDodatki( 
                    NrZlec varchar(32) not null, 
                    Lp smallint not null,
                    NrKol smallint not null,
                    KodSlownika varchar(3) null,
                    KodWgSlow varchar(16) null, 
                    Pozycja varchar(256) not null,
                    CenaProcent decimal(12,2) not null,
                    CenaProcTyp char(1) not null,
                    OkresOVat smallint not null,
                    PozVat varchar(5) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZlecPozDodatki
                    ADD CONSTRAINT CRMZlecPozDodatki_PK PRIMARY KEY CLUSTERED 
                        (NrZlec, Lp, NrKol)
                alter table CRMZlecPozDodatki
                    add constraint CRMZlecPoz_CRMZlecPozDodatki_FK1 foreign key 
                        (NrZlec, Lp)
                    references CRMZlecPoz
                        (NrZlec, Lp)
                    on update cascade on delete cascade
                alter table CRMZlecPozDodatki
                    add constraint CRMSlowniki_CRMZlecPozDodatki_FK1 foreign key 
                        (KodSlownika, KodWgSlow)
                    references CRMSlowniki
                        (KodSlownika, Kod)
                    on update cascade on delete set null
            end

            ";

            // Deleting or renumbering a CRMZlecPoz line cascades to its extras. The CRMSlowniki
            // key maps KodWgSlow to the referenced column Kod. Because both KodSlownika and
            // KodWgSlow are nullable, deleting a dictionary entry clears them to null instead of
            // blocking the delete.
            try
            {
                // The connection is opened before the transaction starts and closed only after the
                // transaction has been closed with true.
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(sqlString);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                // The failure path also calls ZamknijPolaczenie, matching the success path, so
                // this step closes its connection on both outcomes.
                baza.ZamknijPolaczenie();
                ostatniKomunikat = "CRMZlecPozDodatki: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Reached only after the CRMZlecPozDodatki batch completed without an exception.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }




    }
}

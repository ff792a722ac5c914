/*
 * Upgrades a SQL Server database schema step by step to versions 1.28 and 1.29, each step being a
 * private method that returns true only when every change it attempts reports success. Both
 * methods bracket their work between analBazy.DajSingleMode(true) and DajSingleMode(false), mix
 * analBazy calls that take table names, column definitions and key lists with T-SQL scripts sent
 * through baza.PolBezW, and return false at the first failed call or exception without undoing
 * earlier changes. Every CREATE TABLE in the scripts is guarded by a sysobjects check, so
 * rerunning a step skips tables that already exist. The 1.29 scripts reference tables created by
 * 1.28, so 1.28 must have completed first.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlClient;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
	public partial class ZmianaStruktur
	{
        /// <summary>
        /// Applies the 1.28 changes in an order where each step relies on the ones before it: a
        /// column is added before it appears in a new primary key or foreign key, and the T-SQL
        /// batch comes last. A false from any analBazy call, or an exception from the batch, ends
        /// the method with false at once, and the later steps do not run.
        /// </summary>
        private bool Wersja1_28()
        {
            ArrayList listaPol = new ArrayList();
            // polaDoTabeli is used in two ways: it holds DefPolTabeli objects when passed to
            // DodajPolaDoTabeli and plain column-name strings when passed to ZmienPKTabeli. It is
            // cleared before each use, otherwise entries from the previous call would be passed
            // along with the new ones.
            ArrayList polaDoTabeli = new ArrayList();
            DefPolTabeli polaPT = new DefPolTabeli();
            ArrayList listaKO = new ArrayList();
            ArrayList listaKO1 = new ArrayList();
            // polKO is a single KluczeObce whose fields are set again for each foreign key;
            // listaKO is cleared and given that one entry before every DodajFK call, so each call
            // receives exactly one key description.
            KluczeObce polKO = new KluczeObce();

            // The splash text is set before the first database call and is the only progress text
            // for the whole 1.28 step.
            splash.Napis = "Zmieniam struktury do wersji 1.28";

            
            // DajSingleMode(true) is the first database call of the step and DajSingleMode(false)
            // the last; a false here stops the upgrade before anything in the schema is touched.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            // The key description names the column, the referenced table and a constraint name in
            // the Referenced_Referencing_FKn pattern that the scripts below also use, with NO
            // ACTION for update and delete, the same rules as every constraint in the scripts.
            listaKO.Clear();
            polKO.pole = "OkresO";
            polKO.tabela = "XOkresy";
            polKO.nazwaKlucza = "XOkresy_EMParGlob_FK1";
            polKO.updateRule = "NO ACTION";
            polKO.deleteRule = "NO ACTION";
            listaKO.Add(polKO);
            // The referencing table is passed separately from the key list, while the referenced
            // table comes from polKO.tabela.
            if (!analBazy.DodajFK("EMParGlob", listaKO))
            {
                return false;
            }


            // SyZaMa is added to EMMagazyny before the key change below because ZmienPKTabeli
            // lists it as a key column, and a column must exist before it can be part of a primary
            // key.
            polaDoTabeli.Clear();
            // Unlike the SySlow definition further down, this one carries a ninth argument,
            // SyZak+SyMag, two column names joined by a plus sign; SyParRoAsCiag is defined the
            // same way with SyParRoAs+SyRoAs.
            polaPT = new DefPolTabeli(2, "SyZaMa", "varchar", 6, 0, 0, "", false, "SyZak+SyMag");
            polaDoTabeli.Add(polaPT);
            if (!analBazy.DodajPolaDoTabeli("EMMagazyny", polaDoTabeli))
            {
                return false;
            }
            // The new key of EMMagazyny is given as column names in order, OkresO then SyZaMa;
            // existing rows must have unique non-null pairs of these values, or a primary key on
            // them cannot be created.
            polaDoTabeli.Clear();
            polaDoTabeli.Add("OkresO");
            polaDoTabeli.Add("SyZaMa");
            if (!analBazy.ZmienPKTabeli("EMMagazyny", polaDoTabeli))
            {
                return false;
            }

            // SySlow is added to EMParRoAsort first and only then used in the foreign key that
            // follows, which points it at XNagObEw, the same table the scripts below reference on
            // their SySlow columns.
            polaDoTabeli.Clear();
            polaPT = new DefPolTabeli(3, "SySlow", "varchar", 3, 0, 0, "", false);
            polaDoTabeli.Add(polaPT);
            if (!analBazy.DodajPolaDoTabeli("EMParRoAsort", polaDoTabeli))
            {
                return false;
            }
            listaKO.Clear();
            polKO.pole = "SySlow";
            polKO.tabela = "XNagObEw";
            polKO.nazwaKlucza = "XNagObEw_EMParRoAsort_FK1";
            polKO.updateRule = "NO ACTION";
            polKO.deleteRule = "NO ACTION";
            listaKO.Add(polKO);
            if (!analBazy.DodajFK("EMParRoAsort", listaKO))
            {
                return false;
            }

            // SyParRoAsCiag follows the SyZaMa pattern: it is added with a ninth argument naming
            // two columns, then made the second column of the EMRoAsort primary key after OkresO.
            polaDoTabeli.Clear();
            polaPT = new DefPolTabeli(2, "SyParRoAsCiag", "varchar", 13, 0, 0, "", 
                false, "SyParRoAs+SyRoAs");
            polaDoTabeli.Add(polaPT);
            if (!analBazy.DodajPolaDoTabeli("EMRoAsort", polaDoTabeli))
            {
                return false;
            } 
            // As for EMMagazyny, the column exists before ZmienPKTabeli is called, and rows must
            // be unique on (OkresO, SyParRoAsCiag).
            polaDoTabeli.Clear();
            polaDoTabeli.Add("OkresO");
            polaDoTabeli.Add("SyParRoAsCiag");
            if (!analBazy.ZmienPKTabeli("EMRoAsort", polaDoTabeli))
            {
                return false;
            }


            // One batch that creates FKPozEwidencjiVat, FKKwotyDoDekretacji, XTabKonwWyk and
            // XTabKonwSymbole, each keyed by OkresO plus one or two more columns and tied to other
            // tables through NO ACTION foreign keys. Each CREATE and its ALTERs sit in one IF NOT
            // EXISTS block, so a table that already exists keeps its current columns and
            // constraints. Tables are created before the tables that refer to them: XTabKonwWyk
            // before XTabKonwSymbole, XJeMiaryGUS before XJeMiary. FKRejestryRodzaje, XNagObEw,
            // XTPKOpis and XOkresy must already exist.
            string skryptTabel = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKPozEwidencjiVat') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKPozEwidencjiVat (
                OkresO smallint not null,
                PozEwVat varchar(15) not null,
                DataObowOd datetime not null,
                GrupaEw varchar(8) not null,
                NzGrupyEw varchar(60) not null,
                PozEwVatSkrot varchar(10),
                NzPozEwVat1 varchar(60) not null,
                NzPozEwVat2 varchar(60) not null,
                OpiNie bit not null,
                Blokada bit not null,
                Opis255 varchar(255) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKPozEwidencjiVat
                add constraint FKPozEwidencjiVat_PK primary key clustered 
                (OkresO, PozEwVat)   
            alter table FKPozEwidencjiVat
                add constraint XOkresy_FKPozEwidencjiVat_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKKwotyDoDekretacji') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKKwotyDoDekretacji (
                OkresO smallint not null,
                KwotaKod varchar(15) not null,
                RdRejestru varchar(2) not null,
                DataObowOd datetime not null,
                NzKwotySkrot varchar(20) not null,
                NzKwoty varchar(60) not null,
                CzyPozVat bit not null,
                Blokada bit not null,
                Opis255 varchar(255) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKKwotyDoDekretacji
                add constraint FKKwotyDoDekretacji_PK primary key clustered 
                (OkresO, KwotaKod)   
            alter table FKKwotyDoDekretacji
                add constraint XOkresy_FKKwotyDoDekretacji_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action  
            alter table FKKwotyDoDekretacji
                add constraint FKRejestryRodzaje_FKKwotyDoDekretacji_FK1 foreign key 
                    (OkresO, RdRejestru)
                 references FKRejestryRodzaje (OkresO, RdRejestru) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XTabKonwWyk') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XTabKonwWyk (
                OkresO smallint not null,
                SyTabKonw varchar(10) not null,
                SySlow varchar(3) not null,
                NzTabKonw varchar(60) not null,
                AlgKonw char(1) not null,
                SySlowAnal varchar(3) null,
                Opis255 varchar(255) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XTabKonwWyk
                add constraint XTabKonwWyk_PK primary key clustered 
                (OkresO, SyTabKonw)   
            alter table XTabKonwWyk
                add constraint XOkresy_XTabKonwWyk_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action  
            alter table XTabKonwWyk
                add constraint XNagObEw_XTabKonwWyk_FK1 foreign key 
                    (SySlow)
                 references XNagObEw (SySlow) 
                    on update no action on delete no action  
            alter table XTabKonwWyk
                add constraint XNagObEw_XTabKonwWyk_FK2 foreign key 
                    (SySlowAnal)
                 references XNagObEw (SySlow) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XTabKonwSymbole') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XTabKonwSymbole (
                OkresO smallint not null,
                SyTabKonw varchar(10) not null,
                SymbolSySlow varchar(20) not null,
                NzSymbolSySlow varchar(35) not null,
                Konto varchar(30) null,
                Analityka varchar(20) null,
                NzAnalitykiKonta varchar(35) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XTabKonwSymbole
                add constraint XTabKonwSymbole_PK primary key clustered 
                (OkresO, SyTabKonw, SymbolSySlow)   
            alter table XTabKonwSymbole
                add constraint XTabKonwWyk_XTabKonwSymbole_FK1 foreign key 
                    (OkresO, SyTabKonw)
                 references XTabKonwWyk (OkresO, SyTabKonw) 
                    on update no action on delete no action  
            alter table XTabKonwSymbole
                add constraint XTPKOpis_XTabKonwSymbole_FK1 foreign key 
                    (OkresO, Konto)
                 references XTPKOpis (OkresO, Konto) 
                    on update no action on delete no action  
            end

            if exists 
            (select * from dbo.sysobjects where id = object_id('EMKAIM') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                if exists 
                (select * from dbo.sysobjects where id = object_id('ISWNTPozDok') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    drop table ISWNTPozDok
                end
                if exists 
                (select * from dbo.sysobjects where id = object_id('ISOplPozDok') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    drop table ISOplPozDok
                end
                if exists 
                (select * from dbo.sysobjects where id = object_id('EMKAIMOpis') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    drop table EMKAIMOpis
                end
                if exists 
                (select * from dbo.sysobjects where id = object_id('EMKAIMWC') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    drop table EMKAIMWC
                end
                if exists
                (select * from dbo.sysobjects where id = object_id('ISKAIM') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    drop table ISKAIM
                end
                if exists 
                (select * from dbo.sysobjects where id = object_id('EMKAIM') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    drop table EMKAIM
                end
                if exists 
                (select * from dbo.sysobjects where id = object_id('ISCN') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    drop table ISCN
                end

                if exists 
                (select * from dbo.sysobjects where id = object_id('XJeMiary') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    drop table XJeMiary
                end
                if exists 
                (select * from dbo.sysobjects where id = object_id('ISStosy') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    drop table ISStosy
                end
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XJeMiaryGUS') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XJeMiaryGUS (
                SyJmGUS varchar(10) not null,
                NaJmGUS varchar(30) not null,
                Status varchar(3) not null,
                Aktywna bit null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XJeMiaryGUS
                add constraint XJeMiaryGUS_PK primary key clustered 
                (SyJmGUS)   
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XJeMiary') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XJeMiary (
                SyJeMi varchar(10) not null,
                SyJmGUS varchar(10) not null,
                SyJmUCel varchar(10) not null,
                NaJeMi varchar(30) not null,
                Status varchar(3) not null,
                Aktywna bit null,
                MasaNetto bit not null,
                JeUzup bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XJeMiary
                add constraint XJeMiary_PK primary key clustered 
                (SyJeMi)   
            alter table XJeMiary
                add constraint XJeMiaryGUS_XJeMiary_FK1 foreign key 
                    (SyJmGUS)
                 references XJeMiaryGUS (SyJmGUS) 
                    on update no action on delete no action  
            end

            ";

            // Several foreign keys in the batch sit on nullable columns, XTabKonwWyk.SySlowAnal
            // and XTabKonwSymbole.Konto. SQL Server checks a foreign key only when all of its
            // columns are non-null, so a XTabKonwSymbole row with OkresO 5 and Konto null passes
            // the XTPKOpis check, while a row with OkresO 5 and Konto '201' needs a matching
            // XTPKOpis row (5, '201').
            try
            {
                // When EMKAIM exists, the batch drops ISWNTPozDok, ISOplPozDok, EMKAIMOpis,
                // EMKAIMWC, ISKAIM, EMKAIM, ISCN, XJeMiary and ISStosy, each only if present,
                // discarding their rows, and then recreates XJeMiary under its new definition with
                // a key to XJeMiaryGUS. If EMKAIM is absent, an existing XJeMiary is neither
                // dropped nor changed, because its CREATE is skipped by the existence check. SQL
                // Server refuses to drop a table still referenced by a foreign key, so any
                // reordering of the drops must keep referencing tables ahead of the tables they
                // reference.
                baza.PolBezW(skryptTabel);            
            }
            catch (Exception e)
            {
                e.ToString();
                return false;
            }

            // Reached only when every earlier step succeeded; a false from this call still makes
            // the whole step report failure even though the schema changes have already been
            // applied.
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the 1.29 changes: a call on the FKKlasyfikatoryPozDok columns, then two T-SQL
        /// batches. The first batch creates XStanKosz, FKRozrachTran, FKSchematyWykaz and
        /// FKSchematyDef; the second creates FKSchematyDefDU and FKSchematyDefKont, which hang off
        /// FKSchematyDef, plus the FKKragKosztowy tables. The second batch runs only after the
        /// first returned without an exception, since its foreign keys need FKSchematyDef.
        /// </summary>
        private bool Wersja1_29()
        {            
            ArrayList listaPol = new ArrayList();
            ArrayList polaDoTabeli = new ArrayList();
            DefPolTabeli polaPT = new DefPolTabeli();
            ArrayList listaKO = new ArrayList();
            ArrayList listaKO1 = new ArrayList();
            KluczeObce polKO = new KluczeObce();
            splash.Napis = "Zmieniam struktury do wersji 1.29";

            // Same bracketing as in Wersja1_28: DajSingleMode(true) first, and
            // DajSingleMode(false) only after both batches have succeeded.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            // The call gets the table FKKlasyfikatoryPozDok and the column names NaPozDpk and
            // NaPozDok, in that order; a false result ends the step before either batch runs.
            if (!analBazy.ZmienNazweKolumny("FKKlasyfikatoryPozDok", "NaPozDpk", "NaPozDok"))
            { return false; }


            // Creates its tables in dependency order: FKRozrachTran comes before FKSchematyWykaz,
            // whose nullable SyRozrachTran refers to it, and FKSchematyWykaz comes before
            // FKSchematyDef. FKSchematyDef also refers to FKPozEwidencjiVat, FKKwotyDoDekretacji
            // and XTabKonwWyk from the 1.28 batch and to XTabVat, XTPKOpis and
            // FKKlasyfikatoryPozdok, so all of those must exist when its block runs; XStanKosz in
            // turn needs XNagObEw and XZaklady.
            string skryptTabel = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XStanKosz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XStanKosz (
                OkresO smallint not null,
                SyZaStan varchar(13) not null,
                SySlow varchar(3) not null,
                SyZak varchar(3) not null,
                SyStan varchar(10) not null,
                NaStan varchar(30) not null,
                Lokalizacja varchar(50) not null,
                Zlecenie bit not null,
                Opis varchar(80) not null,
                Aktywna bit not null,
                Status varchar(3) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XStanKosz
                add constraint XStanKosz_PK primary key clustered 
                (OkresO, SyZaStan)   
            alter table XStanKosz
                add constraint XNagObEw_XStanKosz_FK1 foreign key 
                    (SySlow)
                 references XNagObEw (SySlow) 
                    on update no action on delete no action  
            alter table XStanKosz
                add constraint XZaklady_XStanKosz_FK1 foreign key 
                    (OkresO, SyZak)
                 references XZaklady (OkresO, SyZak) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRozrachTran') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRozrachTran (
                OkresO smallint not null,
                SyRozrachTran varchar(2) not null,
                NzRozrachTran varchar(33) not null,
                RozrachTran char(1) not null,
                RozrachZaplata bit not null,
                DniDoZaplaty smallint not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKRozrachTran
                add constraint FKRozrachTran_PK primary key clustered 
                (OkresO, SyRozrachTran)   
            alter table FKRozrachTran
                add constraint XOkresy_FKRozrachTran_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKSchematyWykaz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKSchematyWykaz (
                OkresO smallint not null,
                SySchematu varchar(15) not null,
                RdRejestru varchar(2) not null,
                NzSchematu varchar(80) not null,
                CzyOkresWaz bit not null,
                JakiOkresWaz char(1) not null,
                DataWaznOd datetime null,
                DataWaznDo datetime null,
                SyRozrachTran varchar(2) null,
                CzySumaKonto bit not null,
                TrescSAlg varchar(8) not null,
                TrescDoDekretu varchar(40) not null,
                Opis255 varchar(255) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKSchematyWykaz
                add constraint FKSchematyWykaz_PK primary key clustered 
                (OkresO, SySchematu)   
            alter table FKSchematyWykaz
                add constraint FKRejestryRodzaje_FKSchematyWykaz_FK1 foreign key 
                    (OkresO, RdRejestru)
                 references FKRejestryRodzaje (OkresO, RdRejestru) 
                    on update no action on delete no action  
            alter table FKSchematyWykaz
                add constraint FKRozrachTran_FKSchematyWykaz_FK1 foreign key 
                    (OkresO, SyRozrachTran)
                 references FKRozrachTran (OkresO, SyRozrachTran) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKSchematyDef') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKSchematyDef (
                OkresO smallint not null,
                SySchematu varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                Strona char(2) not null,
                RdRejestru varchar(2) not null,
                DataWaznOd datetime null,
                DataWaznDo datetime null,
                KsRownolegle bit not null,
                KwotaAlg varchar(8) not null,
                SyKlasyfPoz varchar(10) null,
                PozEwVat varchar(15) null,
                PozVat varchar(5) null,
                KwotaKod varchar(15) null,
                NzKwoty varchar(60) not null,
                KwotaStala decimal(14,2) not null,
                ProcKwoty decimal(7,4) not null,
                KwotaZPozycji smallint not null,
                KwotaZDekretu smallint not null,
                KwotaZStrony char(2) not null,
                Znak char(1) not null,
                KontoAlg varchar(8) not null,
                Konto varchar(30) null,
                KontoObraz varchar(30) not null,
                SyTabKonw varchar(10) null,
                CzyDefDU bit not null,
                TrescDAlg varchar(8) not null,
                TrescDekretu varchar(40) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKSchematyDef
                add constraint FKSchematyDef_PK primary key clustered 
                (OkresO, SySchematu, NrPozycjiKs, NrDekretu, Strona)   
            alter table FKSchematyDef
                add constraint FKSchematyWykaz_FKSchematyDef_FK1 foreign key 
                    (OkresO, SySchematu)
                 references FKSchematyWykaz (OkresO, SySchematu) 
                    on update no action on delete no action  
            alter table FKSchematyDef
                add constraint FKKlasyfikatoryPozDok_FKSchematyDef_FK1 foreign key 
                    (OkresO, RdRejestru, SyKlasyfPoz)
                 references FKKlasyfikatoryPozdok (OkresO, RdRejestru, SyKlasyfPoz) 
                    on update no action on delete no action  
            alter table FKSchematyDef
                add constraint FKPozEwidencjiVat_FKSchematyDef_FK1 foreign key 
                    (OkresO, PozEwVat)
                 references FKPozEwidencjiVat (OkresO, PozEwVat) 
                    on update no action on delete no action  
            alter table FKSchematyDef
                add constraint XTabVat_FKSchematyDef_FK1 foreign key 
                    (OkresO, PozVat)
                 references XTabVat (OkresO, PozVat) 
                    on update no action on delete no action  
            alter table FKSchematyDef
                add constraint FKKwotyDoDekretacji_FKSchematyDef_FK1 foreign key 
                    (OkresO, KwotaKod)
                 references FKKwotyDoDekretacji (OkresO, KwotaKod) 
                    on update no action on delete no action  
            alter table FKSchematyDef
                add constraint XTPKOpis_FKSchematyDef_FK1 foreign key 
                    (OkresO, Konto)
                 references XTPKOpis (OkresO, Konto) 
                    on update no action on delete no action  
            alter table FKSchematyDef
                add constraint XTabKonwWyk_FKSchematyDef_FK1 foreign key 
                    (OkresO, SyTabKonw)
                 references XTabKonwWyk (OkresO, SyTabKonw) 
                    on update no action on delete no action  
            end
            ";

            // FKSchematyDef is keyed by five columns whose first two match the FKSchematyWykaz
            // key, so one FKSchematyWykaz row, say OkresO 5 and SySchematu 'S1', can own many
            // FKSchematyDef rows, one for each distinct combination of NrPozycjiKs, NrDekretu and
            // Strona under (5, 'S1').
            try
            {
                // Most foreign keys of FKSchematyDef are on nullable columns (SyKlasyfPoz,
                // PozEwVat, PozVat, KwotaKod, Konto, SyTabKonw), so a row that fills only Konto is
                // checked against XTPKOpis alone and the other keys are skipped. The
                // FKKlasyfikatoryPozdok key includes the non-null RdRejestru, yet it is still
                // skipped whenever SyKlasyfPoz is null.
                baza.PolBezW(skryptTabel);
            }
            catch (Exception e)
            {
                // The exception text is kept in ostatniKomunikat, a field shared with the rest of
                // the class, and is shown in a message box only when pokazujKomunikaty is set;
                // with it unset, the text is still there for code that reads ostatniKomunikat
                // afterwards.
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                // Returning here skips the second batch, whose tables reference FKSchematyDef from
                // the first.
                return false;
            }

            // Reuses skryptTabel for the second batch. FKSchematyDefDU and FKSchematyDefKont each
            // extend the five-column key of FKSchematyDef with one column, SySlow or Poziom, and
            // refer back to it through the full five-column key, so one FKSchematyDef row can have
            // one DU row per SySlow and one Kont row per Poziom. Both also refer to FKObEw on
            // (OkresO, SySlow); in FKSchematyDefKont SySlow is nullable, so that check is skipped
            // for rows without it.
            skryptTabel = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKSchematyDefDU') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKSchematyDefDU (
                OkresO smallint not null,
                SySchematu varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                Strona char(2) not null,
                SySlow varchar(3) not null,
                RdRejestru varchar(2) not null,
                DUSymbol varchar(20) not null,
                DUSymbolAlg varchar(8) not  null,
                DUSymbolObraz varchar(30) not null,
                ProcKwoty decimal(7,4) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKSchematyDefDU
                add constraint FKSchematyDefDU_PK primary key clustered 
                (OkresO, SySchematu, NrPozycjiKs, NrDekretu, Strona, SySlow)   
            alter table FKSchematyDefDU
                add constraint FKSchematyDef_FKSchematyDefDU_FK1 foreign key 
                    (OkresO, SySchematu, NrPozycjiKs, NrDekretu, Strona)
                 references FKSchematyDef (OkresO, SySchematu, NrPozycjiKs, NrDekretu, Strona) 
                    on update no action on delete no action  
            alter table FKSchematyDefDU
                add constraint FKRejestryRodzaje_FKSchematyDefDU_FK1 foreign key 
                    (OkresO, RdRejestru)
                 references FKRejestryRodzaje (OkresO, RdRejestru) 
                    on update no action on delete no action  
            alter table FKSchematyDefDU
                add constraint FKObEw_FKSchematyDefDU_FK1 foreign key 
                    (OkresO, SySlow)
                 references FKObEw (OkresO, SySlow) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKSchematyDefKont') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKSchematyDefKont (
                OkresO smallint not null,
                SySchematu varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                Strona char(2) not null,
                Poziom smallint not null,
                RdRejestru varchar(2) not null,
                SymbolAlg varchar(8) not  null,
                PoziomKonto varchar(20) not null,
                PoziomKontoObraz varchar(30) not null,
                SySlow varchar(3) null,
                SyTabKonw varchar(10) null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKSchematyDefKont
                add constraint FKSchematyDefKont_PK primary key clustered 
                (OkresO, SySchematu, NrPozycjiKs, NrDekretu, Strona, Poziom)   
            alter table FKSchematyDefKont
                add constraint FKSchematyDef_FKSchematyDefKont_FK1 foreign key 
                    (OkresO, SySchematu, NrPozycjiKs, NrDekretu, Strona)
                 references FKSchematyDef (OkresO, SySchematu, NrPozycjiKs, NrDekretu, Strona) 
                    on update no action on delete no action  
            alter table FKSchematyDefKont
                add constraint FKRejestryRodzaje_FKSchematyDefKont_FK1 foreign key 
                    (OkresO, RdRejestru)
                 references FKRejestryRodzaje (OkresO, RdRejestru) 
                    on update no action on delete no action  
            alter table FKSchematyDefKont
                add constraint FKObEw_FKSchematyDefKont_FK1 foreign key 
                    (OkresO, SySlow)
                 references FKObEw (OkresO, SySlow) 
                    on update no action on delete no action  
            alter table FKSchematyDefKont
                add constraint XTabKonwWyk_FKSchematyDefKont_FK1 foreign key 
                    (OkresO, SyTabKonw)
                 references XTabKonwWyk (OkresO, SyTabKonw) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKKragKosztowyWyk') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKKragKosztowyWyk (
                OkresO smallint not null,
                SyKregu varchar(15) not null,
                NzKregu varchar(80) not null,
                KontoAnalR bit not null,
                Opis255 varchar(255) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKKragkosztowyWyk
                add constraint FKKragKosztowyWyk_PK primary key clustered 
                (OkresO, SyKregu)   
            alter table FKKragKosztowyWyk
                add constraint XOkresy_FKKragKosztowyWyk_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKKragKosztowyDef') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKKragKosztowyDef (
                OkresO smallint not null,
                SyKregu varchar(15) not null,
                KragAlg char(1) not null,
                KragGrupa varchar(4) not null,
                KragNzGrupy varchar(50) not null,
                KragAkcja char(1) not null,
                KontoMaska varchar(30) not null,
                KontoOpis varchar(35) not null,
                Konto varchar(30) null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKKragkosztowyDef
                add constraint FKKragKosztowyDef_PK primary key clustered 
                (OkresO, SyKregu)   
            alter table FKKragKosztowyDef
                add constraint FKKragKosztowyWyk_FKKragKosztowyDef_FK1 foreign key 
                    (OkresO, SyKregu)
                 references FKKragKosztowyWyk (OkresO, SyKregu) 
                    on update no action on delete no action  
            alter table FKKragKosztowyDef
                add constraint XTPKOpis_FKKragKosztowyDef_FK1 foreign key 
                    (OkresO, Konto)
                 references XTPKOpis (OkresO, Konto) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKKragKosztowyRejestry') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKKragKosztowyRejestry (
                OkresO smallint not null,
                SyRejestru varchar(6) not null,
                SyKregu varchar(15) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKKragkosztowyRejestry
                add constraint FKKragKosztowyRejestry_PK primary key clustered 
                (OkresO, SyRejestru)   
            alter table FKKragKosztowyRejestry
                add constraint FKKragKosztowyDef_FKKragKosztowyRejestry_FK1 foreign key 
                    (OkresO, SyKregu)
                 references FKKragKosztowyDef (OkresO, SyKregu) 
                    on update no action on delete no action  
            alter table FKKragKosztowyRejestry
                add constraint FKRejestry_FKKragKosztowyRejestry_FK1 foreign key 
                    (OkresO, SyRejestru)
                 references FKRejestry (OkresO, SyRejestru) 
                    on update no action on delete no action  
            end

            ";

            // Within the batch, FKKragKosztowyWyk is created before FKKragKosztowyDef and that
            // before FKKragKosztowyRejestry, each ahead of the table that refers to it; FKObEw,
            // FKRejestry and FKRejestryRodzaje must already exist.
            try
            {
                // FKKragKosztowyDef has the same primary key as FKKragKosztowyWyk and a foreign
                // key over those same columns, so each Wyk row has at most one Def row.
                // FKKragKosztowyRejestry is keyed by (OkresO, SyRejestru) and points to
                // FKKragKosztowyDef by SyKregu, so in a period a register belongs to one SyKregu
                // while one SyKregu can cover many registers, as rows (5, 'R1', 'K1') and (5,
                // 'R2', 'K1') show.
                baza.PolBezW(skryptTabel);
            }
            catch (Exception e)
            {
                // Reported the same way as for the first batch. The tables of the first batch
                // already exist at this point and stay, and on a rerun their existence checks skip
                // them, so only the missing tables of this batch get created.
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }

            // DajSingleMode(false) runs only after the column call and both batches succeeded.
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            // true means every call in the 1.29 step reported success, including the closing
            // DajSingleMode(false).
            return true;
        }
	}
}

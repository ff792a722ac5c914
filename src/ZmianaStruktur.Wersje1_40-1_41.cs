/*
 * Two steps of the schema upgrade for this class, each moving the database up one version. Each
 * step shows its version on the splash, calls DajSingleMode(true), applies column and key changes
 * through analBazy, then sends one guarded T-SQL batch that creates any missing tables, and
 * finally calls DajSingleMode(false). Every call's result is checked, and the first failure ends
 * the step with false. The steps share the class fields splash, analBazy, baza, ostatniKomunikat
 * and pokazujKomunikaty. Wersja1_41 changes column Etat of KPStZatrD, a table created in
 * Wersja1_40, so 1.40 has to run before 1.41.
 */
using System;
using Infra.Bazy;
using Infra.Formy;
using System.Windows.Forms;
using System.Collections;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Returns true only when every step succeeds. The column changes come first, and the batch
        /// of new tables comes last.
        /// </summary>
        private bool Wersja1_40()
        {
            // The same list is reused for each analBazy call. It is cleared before each use so
            // that definitions from an earlier call are not applied again.
            ArrayList pola = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.40";

            // A false result aborts the upgrade before any structure is touched.
            // DajSingleMode(false) at the end is reached only on the success path.
            if (!analBazy.DajSingleMode(true)) return false;

            pola.Clear();
            // Adds two varchar(7) columns to KPKOP. The leading numbers, 21 and 22, differ per
            // column, and the definitions for removing or redefining columns below pass 0 in that
            // place.
            pola.Add(new DefPolTabeli(21, "KodZawoduWyucz", "varchar", 7, 0, 0, "", false));
            pola.Add(new DefPolTabeli(22, "KodZawoduWykon", "varchar", 7, 0, 0, "", false));
            if (!analBazy.DodajPolaDoTabeli("KPKOP", pola)) return false;

            // Drops the foreign key between the two tables before RdRejestru is removed from
            // FKZarzadzanieDowOperKlucze. Its return value is not checked, so the step goes on
            // even if this call reports failure.
            analBazy.UsunFKMiedzyTabelami("FKRejestryRodzaje", "FKZarzadzanieDowOperKlucze");

            pola.Clear();
            // Only the column name is given in this definition; the type and length are left empty
            // and zero.
            pola.Add(new DefPolTabeli(0, "RdRejestru", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("FKZarzadzanieDowOperKlucze", pola)) return false;

            pola.Clear();
            // Redefines SyRejestru as varchar(6). This happens before the primary key is rebuilt,
            // and SyRejestru becomes part of that key.
            pola.Add(new DefPolTabeli(0, "SyRejestru", "varchar", 6, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("FKZarzadzanieDowOperKlucze", pola)) return false;

            // The new primary key runs OkresO, OperDef, SymbolAkcji, SyRejestru in the order
            // added. ZmienPKTabeli receives the names in this list order.
            ArrayList PK = new ArrayList();
            PK.Add("OkresO");
            PK.Add("OperDef");
            PK.Add("SymbolAkcji");
            PK.Add("SyRejestru");
            if (!analBazy.ZmienPKTabeli("FKZarzadzanieDowOperKlucze", PK)) return false;

            // Each table is created inside an "if not exists" test on sysobjects with IsUserTable
            // = 1, so a table that is already present is left alone and the batch can run again.
            // Tables come before the tables that reference them: KPStArchD before KPStZatrD, which
            // comes before KPStZatrSoD, and KPStArchS before KPStZatrS. The foreign keys also need
            // XKOP and KPKUPiC to exist with the listed key columns, otherwise the batch raises an
            // error.
            string extSQL =
            @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPStArchD') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPStArchD (
                SySlow varchar(3) not null,
                DataStanu datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPStArchD
                add constraint KPArchD_PK primary key clustered 
                (SySlow, DataStanu)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPStZatrD') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPStZatrD (
                SySlow varchar(3) not null,
                DataStanu datetime not null,
                TypUmowy char(1) not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                StatusZatrudn varchar(3) not null,
                KodUmowy varchar(7) not null,
                KodZwoln varchar(7) not null,
                Zaklad varchar(7) not null,
                Komorka varchar(7) not null,
                StanowPr varchar(7) not null,
                RodzStanPr char(1) not null,
                SysWynagr varchar(7) not null,
                MiejsceWyplaty varchar(7) not null,
                KodZawiesz varchar(7) not null,
                KodInwal varchar(7) not null,
                KodWykszt varchar(7) not null,
                KodWyksztGUS varchar(10) not null,
                KodZawodu varchar(7) not null,
                KodZawoduGUS varchar(10) not null,
                StatusUmowy char(1) not null,
                Wiek smallint not null,
                Plec char(1) not null,
                Etat varchar(10) not null,
                EtatDec decimal(8,6) not null,
                PodstDodat char(1) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPStZatrD
                add constraint KPStZatrD_PK primary key clustered 
                (SySlow, DataStanu, TypUmowy, NrEwid, NrUmowy)
            alter table KPStZatrD
                add constraint KPStArchD_KPStZatrD_FK1 foreign key 
                    (SySlow, DataStanu)
                 references KPStArchD (SySlow, DataStanu) 
                    on update NO ACTION on delete NO ACTION
            alter table KPStZatrD
                add constraint XKOP_KPStZatrD_FK1 foreign key
                    (NrEwid, SySlow)
                references XKOP (NrEwid, SySlow)
                    on update NO ACTION on delete NO ACTION  
            alter table KPStZatrD
                add constraint KPKUPiC_KPStZatrD_FK1 foreign key
                    (TypUmowy, NrEwid, NrUmowy)
                references KPKUPiC (TypUmowy, NrEwid, NrUmowy)
                    on update NO ACTION on delete NO ACTION  
            end


            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPStZatrSoD') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPStZatrSoD (
                SySlow varchar(3) not null,
                DataStanu datetime not null,
                TypUmowy char(1) not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                NrDef smallint not null,
                LpPrez smallint not null,
                SySlowElem varchar(3) not null,
                KodElem varchar(7) not null,
                AdresPop varchar(100) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPStZatrSoD
                add constraint KPStZatrSoD_PK primary key clustered 
                (SySlow, DataStanu, TypUmowy, NrEwid, NrUmowy, NrDef, LpPrez)
            alter table KPStZatrSoD
                add constraint KPStZatrD_KPStZatrSoD_FK1 foreign key 
                    (SySlow, DataStanu, TypUmowy, NrEwid, NrUmowy)
                 references KPStZatrD (SySlow, DataStanu, TypUmowy, NrEwid, NrUmowy) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPStArchS') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPStArchS (
                SySlow varchar(3) not null,
                LpNaliczenia int not null,
                RokStanu smallint not null,
                McStanu smallint not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPStArchS
                add constraint KPArchS_PK primary key clustered 
                (SySlow, LpNaliczenia)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPStZatrS') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPStZatrS (
                SySlow varchar(3) not null,
                LpNaliczenia int not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                TypUmowy char(1) not null,
                DataZmiany datetime not null,
                StatusZatrudn varchar(3) not null,
                KodUmowy varchar(7) not null,
                KodZwoln varchar(7) not null,
                Zaklad varchar(7) not null,
                Komorka varchar(7) not null,
                StanowPr varchar(7) not null,
                RodzStanowPr char(1) not null,
                SysWynagr varchar(7) not null,
                MiejsceWypl varchar(7) not null,
                KodZawiesz varchar(7) not null,
                Plec char(1) not null,
                DniEtatoPrac decimal(10,6) not null,
                PodstDodat char(1) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPStZatrS
                add constraint KPStZatrS_PK primary key clustered 
                (SySlow, LpNaliczenia, NrEwid, NrUmowy, TypUmowy, DataZmiany)
            alter table KPStZatrS
                add constraint KPStArchS_KPStZatrS_FK1 foreign key 
                    (SySlow, LpNaliczenia)
                 references KPStArchS (SySlow, LpNaliczenia) 
                    on update NO ACTION on delete NO ACTION
            alter table KPStZatrS
                add constraint XKOP_KPStZatrS_FK1 foreign key
                    (NrEwid, SySlow)
                references XKOP (NrEwid, SySlow)
                    on update NO ACTION on delete NO ACTION  
            alter table KPStZatrS
                add constraint KPKUPiC_KPStZatrS_FK1 foreign key
                    (TypUmowy, NrEwid, NrUmowy)
                references KPKUPiC (TypUmowy, NrEwid, NrUmowy)
                    on update NO ACTION on delete NO ACTION  
            end


            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPStZatrSoD') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPStZatrSoD (
                SySlow varchar(3) not null,
                DataStanu datetime not null,
                TypUmowy char(1) not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                NrDef smallint not null,
                LpPrez smallint not null,
                SySlowElem varchar(3) not null,
                KodElem varchar(7) not null,
                AdresPop varchar(100) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPStZatrSoD
                add constraint KPStZatrSoD_PK primary key clustered 
                (SySlow, DataStanu, TypUmowy, NrEwid, NrUmowy, NrDef, LpPrez)
            alter table KPStZatrSoD
                add constraint KPStZatrD_KPStZatrSoD_FK1 foreign key 
                    (SySlow, DataStanu, TypUmowy, NrEwid, NrUmowy)
                 references KPStZatrD (SySlow, DataStanu, TypUmowy, NrEwid, NrUmowy) 
                    on update NO ACTION on delete NO ACTION
            end

";
            // The whole script goes to the server in one PolBezW call. Any exception from it
            // becomes a false result here instead of propagating to the caller.
            try
            {
                baza.PolBezW(extSQL);
            }
            catch (Exception e)
            {
                // ToString keeps the exception type, message and stack trace. This text stays in
                // ostatniKomunikat for the caller even when no message box is shown.
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The mode is switched back only after the batch has succeeded. If this call fails,
            // the whole step reports false even though the structures were already changed.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
        /// <summary>
        /// Same pattern as Wersja1_40: column changes through analBazy first, then one guarded
        /// batch that creates two turnover tables. It returns true only when all steps succeed.
        /// </summary>
        private bool Wersja1_41()
        {
            ArrayList pola = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.41";

            // Nothing below runs unless this call returns true.
            if (!analBazy.DajSingleMode(true)) return false;

            pola.Clear();
            // Adds a char(1) column to FKSchematyDef. The extra last argument, "''", is a literal
            // empty-string SQL default, which differs from the definitions in Wersja1_40 that have
            // no such argument.
            pola.Add(new DefPolTabeli(12, "JakKwotaOpiNie", "char", 1, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FKSchematyDef", pola)) return false;
            pola.Clear();
            // Narrows Etat in KPStZatrD from the varchar(10) created in Wersja1_40 to varchar(7),
            // with the same empty-string default as above. Values longer than seven characters
            // would not fit the new definition.
            pola.Add(new DefPolTabeli(0, "Etat", "varchar", 7, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("KPStZatrD", pola)) return false;
            pola.Clear();
            // Redefines TekstParam in EMParGlob as varchar(512) with an empty-string default.
            pola.Add(new DefPolTabeli(0, "TekstParam", "varchar", 512, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("EMParGlob", pola)) return false;

            // Creates FKTPKObrotyBiezace, keyed by period, year, month and account, and a
            // per-currency version keyed additionally by SyWaluty. Their foreign keys need
            // XTPKOpis(OkresO, Konto) and FKOkresySprawozdawcze(OkresO, Rok, Mies) to exist, and
            // the currency table also needs XWykazWalut(SyWaluty). Each table is skipped when it
            // already exists, so its constraints are not added a second time.
            string extSQL =
            @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKTPKObrotyBiezace') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKTPKObrotyBiezace (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                Konto varchar(30) not null,
                ObrotyWN decimal(12,2) not null,
                ObrotyMA decimal(12,2) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKTPKObrotyBiezace
                add constraint FKTPKObrotyBiezace_PK primary key clustered 
                (OkresO, Rok, Mies, Konto)
            alter table FKTPKObrotyBiezace
                add constraint XTPKOpis_FKTPKObrytyBiezace_FK1 foreign key 
                    (OkresO, Konto)
                 references XTPKOpis (OkresO, Konto) 
                    on update NO ACTION on delete NO ACTION
            alter table FKTPKObrotyBiezace
                add constraint FKOkresySprawozdawcze_FKTPKObrotyBiezace_FK1 foreign key
                    (OkresO, Rok, Mies)
                references FKOkresySprawozdawcze (OkresO, Rok, Mies)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKTPKObrotyBiezaceWaluta') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKTPKObrotyBiezaceWaluta (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                Konto varchar(30) not null,
                SyWaluty varchar(3) not null,
                ObrotyWN decimal(12,2) not null,
                ObrotyMA decimal(12,2) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKTPKObrotyBiezaceWaluta
                add constraint FKTPKObrotyBiezaceWaluta_PK primary key clustered 
                (OkresO, Rok, Mies, Konto, SyWaluty)
            alter table FKTPKObrotyBiezaceWaluta
                add constraint XTPKOpis_FKTPKObrytyBiezaceWaluta_FK1 foreign key 
                    (OkresO, Konto)
                 references XTPKOpis (OkresO, Konto) 
                    on update NO ACTION on delete NO ACTION
            alter table FKTPKObrotyBiezaceWaluta
                add constraint FKOkresySprawozdawcze_FKTPKObrotyBiezaceWaluta_FK1 foreign key
                    (OkresO, Rok, Mies)
                references FKOkresySprawozdawcze (OkresO, Rok, Mies)
                    on update NO ACTION on delete NO ACTION  
            alter table FKTPKObrotyBiezaceWaluta
                add constraint XWykazWalut_FKTPKObrotyBiezaceWaluta_FK1 foreign key
                    (SyWaluty)
                references XWykazWalut (SyWaluty)
                    on update NO ACTION on delete NO ACTION  
            end

";
            try
            {
                // Runs the whole batch at once, as in Wersja1_40. Any error from the server comes
                // back as an exception caught below.
                baza.PolBezW(extSQL);
            }
            catch (Exception e)
            {
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                // Returns false straight away, so DajSingleMode(false) at the end is not reached
                // on this path.
                return false;
            }

            // A failure here is reported as false even though all structure changes above have
            // already been applied.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
    }
}

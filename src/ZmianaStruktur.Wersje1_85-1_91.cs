/*
 * Upgrades the database schema step by step from version 1.85 to 1.91, with one private method per
 * version that returns true only if every one of its steps succeeded. Each method does its work
 * between DajSingleMode(true) and DajSingleMode(false) on analBazy. In between it either passes
 * column, key or foreign-key lists to analBazy helpers or runs raw T-SQL through baza.PolBezW. A
 * false result from a helper, or an exception from raw SQL, makes the method return false at once.
 * The raw scripts create a table only when no user table of that name exists, so a rerun skips
 * tables already created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Infra.Bazy;
using Infra.Narzedzia;
using System.Windows.Forms;
using System.Xml.Linq;
using Infra.Formy;
using System.Collections;
using System.Data.SqlTypes;
using System.Data.SqlClient;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Adds two text columns to both XSlKth and XSlKthKoresp, then creates
        /// FKKartotekiFunkcjeJez, the header table XGrKthNag and the member table XGrSyKth. The
        /// steps run in a fixed order because later scripts reference earlier tables: the foreign
        /// key on XGrSyKth needs XGrKthNag to exist already.
        /// </summary>
        private bool Wersja1_85()
        {
            // The splash text is set before single mode is requested, so the step name is shown
            // even when that first call fails.
            splash.Napis = "Zmieniam struktury do wersji 1.85";
            // Every structural change below runs after this call; a false result stops the method
            // before any table is touched.
            if (!analBazy.DajSingleMode(true))
            {

                return false;
            }

            // One list is reused for every analBazy call and cleared before each refill, so
            // entries for one table never carry into the next call. Clear on a fresh list has no
            // effect.
            ArrayList def = new ArrayList();
            def.Clear();
            // Both columns are given identical definitions for XSlKth here and for XSlKthKoresp
            // below. The last argument is a quoted SQL literal, an empty string for these text
            // columns.
            def.Add(new DefPolTabeli(10, "NaKth5", "nvarchar", 35, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(11, "NaKth6", "nvarchar", 35, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XSlKth", def))
            {

                return false;
            }
            def.Clear();
            def.Add(new DefPolTabeli(10, "NaKth5", "nvarchar", 35, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(11, "NaKth6", "nvarchar", 35, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XSlKthKoresp", def))
            {

                return false;
            }
            // grupowanie kartotek

            String sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKKartotekiFunkcjeJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKKartotekiFunkcjeJez (
                KartKol smallint not null,
                KartWiersz smallint not null,
                SyJezyka varchar(3) not null,
                KartKolNzRaport1 varchar(30) not null,
                KartKolNzRaport2 varchar(30) not null,
                KartKolNzRaport3 varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table FKKartotekiFunkcjeJez
                    add constraint FKKartotekiFunkcjeJez_PK primary key clustered 
                    (KartKol, KartWiersz, SyJezyka)

                alter table FKKartotekiFunkcjeJez
                    add constraint XJezyki_FKKartotekiFunkcjeJez_FK1 foreign key 
                        (SyJezyka)
                     references XJezyki
                        (SyJezyka)
                        on update NO ACTION on delete NO ACTION

                alter table FKKartotekiFunkcjeJez
                    add constraint FKKartotekiFunkcje_FKKartotekiFunkcjeJez_FK1 foreign key 
                        (KartKol, KartWiersz)
                     references FKKartotekiFunkcje
                        (KartKol, KartWiersz)
                        on update CASCADE on delete CASCADE
            end
            ";
            // The primary key and both foreign keys sit inside the same begin...end as the create,
            // so a rerun skips the whole block instead of failing on duplicate constraint names.
            // The foreign keys need XJezyki and FKKartotekiFunkcje to already have those columns
            // as keys. Deleting a FKKartotekiFunkcje row cascades to its rows here, while an
            // XJezyki row still referenced here cannot be deleted or have its key changed.
            try
            {
                // Any result of PolBezW is ignored; only an exception counts as a failure of this
                // step.
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                // ToString keeps the exception type, message and stack trace, so the stored text
                // holds more than the server message alone.
                ostatniKomunikat = ex.ToString();
                // Without pokazujKomunikaty nothing is shown, and the caller must read
                // ostatniKomunikat after the false return.
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The primary key is the pair SyGrKth, SyGrKth2, so the same first code may appear
            // several times with different second codes. DataAuto is the only nullable column, and
            // no column has a default, so an insert must supply all the others.
            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XGrKthNag') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XGrKthNag (
                SyGrKth varchar(15) not null,
                SyGrKth2 varchar(15) not null,
                NzGrKth varchar(35) not null,
                OpisGrKth varchar(256) not null,
                CzyAuto bit not null,
                FunkcjaAuto varchar(15) not null,
                Czy2PoziomyGr bit not null,
                DataAuto datetime null,
                OperAuto varchar(10) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table XGrKthNag
                    add constraint XGrKthNag_PK primary key clustered 
                    (SyGrKth, SyGrKth2)
            end
            ";
            // This script must succeed before the next one, whose foreign key references
            // XGrKthNag; if the table were missing, that create would fail.
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Each row ties one (SySlow, SyKth) entry of XSlKth to one (SyGrKth, SyGrKth2) pair.
            // The four-column key lets an entry belong to several groups but only once to each.
            // Both foreign keys cascade, so changing or deleting a header or an XSlKth entry
            // updates or removes the matching rows here.
            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XGrSyKth') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XGrSyKth (
                SyGrKth varchar(15) not null,
                SyGrKth2 varchar(15) not null,
                SySlow varchar(3) not null,
                SyKth varchar(15) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table XGrSyKth
                    add constraint XGrSyKth_PK primary key clustered 
                    (SyGrKth, SyGrKth2, SySlow, SyKth)

                alter table XGrSyKth
                    add constraint XGrKthNag_XGrSyKth_FK1 foreign key 
                        (SyGrKth, SyGrKth2)
                     references XGrKthNag
                        (SyGrKth, SyGrKth2)
                        on update CASCADE on delete CASCADE

                alter table XGrSyKth
                    add constraint XSlKth_XGrSyKth_FK1 foreign key 
                        (SySlow, SyKth)
                     references XSlKth
                        (SySlow, SyKth)
                        on update CASCADE on delete CASCADE
            end
            ";
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The method reports success only if leaving single mode also succeeds.
            if (!analBazy.DajSingleMode(false))
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops WzrKartInfo from FKKartotekiWzorce, adds NrKolWyd to FKKartotekiWzorceSzablony and
        /// changes the definition of LpZapisu in KPPodatki. It then creates KPWyplatyWzorce and
        /// KPWyplatyWzorceSkladniki. The first table is created before the second because the
        /// second table's foreign key points at it.
        /// </summary>
        private bool Wersja1_86()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.86";
            if (!analBazy.DajSingleMode(true))
            {

                return false;
            }

            ArrayList def = new ArrayList();
            def.Clear();
            // The entry names the column to drop and leaves the type empty and the sizes zero, the
            // shape used for most removals in this file.
            def.Add(new DefPolTabeli(0, "WzrKartInfo", "", 0, 0, 0, "", false, "''"));
            if (!analBazy.UsunPolaTabeli("FKKartotekiWzorce", def))
            {

                return false;
            }

            def.Clear();
            def.Add(new DefPolTabeli(6, "NrKolWyd", "smallint", 4, 0, 0, "", false, "'0'"));
            if (!analBazy.DodajPolaDoTabeli("FKKartotekiWzorceSzablony", def))
            {

                return false;
            }

            def.Clear();
            // ZmienDefPol is given the column's new definition, int, rather than a column to add
            // or drop.
            def.Add(new DefPolTabeli(0, "LpZapisu", "int", 4, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("KPPodatki", def))
            {

                return false;
            }

            // Keyed by WzorzecLP alone, so each code of up to 7 characters appears once. All the
            // single-character Jak columns are not null and have no default, so an insert must
            // supply every one.
            string sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPWyplatyWzorce') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPWyplatyWzorce (
                WzorzecLP varchar(7) not null,
                RejestrLP char(1) not null,
                TytulLP varchar(40) not null,
                JakZSS_typU char(1) not null,
                JakZSS_typS char(1) not null,
                JakZSA char(1) not null,
                JakZSE char(1) not null,
                JakZSP char(1) not null,
                JakZSR char(1) not null,
                JakZSZ char(1) not null,
                JakZSU char(1) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPWyplatyWzorce
                    add constraint KPWyplatyWzorce_PK primary key clustered 
                    (WzorzecLP)
            end
            ";
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // One row per (WzorzecLP, KodSkl). The foreign key is NO ACTION for both update and
            // delete, so a KPWyplatyWzorce row that still has rows here can be neither deleted nor
            // re-keyed until those rows are removed.
            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPWyplatyWzorceSkladniki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPWyplatyWzorceSkladniki (
                WzorzecLP varchar(7) not null,
                KodSkl varchar(8) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPWyplatyWzorceSkladniki
                    add constraint KPWyplatyWzorceSkladniki_PK primary key clustered 
                    (WzorzecLP, KodSkl)

                alter table KPWyplatyWzorceSkladniki
                    add constraint KPWyplatyWzorce_KPWyplatyWzorceSkladniki_FK1 foreign key 
                        (WzorzecLP)
                     references KPWyplatyWzorce
                        (WzorzecLP)
                        on update NO ACTION on delete NO ACTION
            end
            ";
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false))
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds KeyPrezentacja to FKRaportySort, then creates XGrKthNagJez. It relies on XGrKthNag
        /// from version 1.85 and on XJezyki already being present, because the new table's foreign
        /// keys point at both.
        /// </summary>
        private bool Wersja1_87()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.87";
            if (!analBazy.DajSingleMode(true))
            {

                return false;
            }

            ArrayList def = new ArrayList();
            def.Clear();
            def.Add(new DefPolTabeli(7, "KeyPrezentacja", "varchar", 512, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FKRaportySort", def))
            {

                return false;
            }

            // Jezykowe do grup

            String sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XGrKthNagJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XGrKthNagJez (
                SyJezyka varchar(3) not null,
                SyGrKth varchar(15) not null,
                SyGrKth2 varchar(15) not null,
                NzGrKthJez varchar(35) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table XGrKthNagJez
                    add constraint XGrKthNagJez_PK primary key clustered 
                    (SyJezyka, SyGrKth, SyGrKth2)

                alter table XGrKthNagJez
                    add constraint XGrKthNag_XGrKthNagJez_FK1 foreign key 
                        (SyGrKth, SyGrKth2)
                     references XGrKthNag
                        (SyGrKth, SyGrKth2)
                        on update CASCADE on delete CASCADE

                alter table XGrKthNagJez
                    add constraint XJezyki_XGrKthNagJez_FK1 foreign key 
                        (SyJezyka)
                     references XJezyki
                        (SyJezyka)
                        on update NO ACTION on delete NO ACTION

                end
            ";
            // The key (SyJezyka, SyGrKth, SyGrKth2) allows one NzGrKthJez per language per group
            // pair. Changing or deleting an XGrKthNag row cascades here, while an XJezyki row that
            // still has rows here cannot be deleted.
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false))
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// Renames FKRaportySort to XRaportySort and then adds a foreign key from XRaportySort to
        /// XOkresy under a name built from the new table name. The foreign key between
        /// FKWartDomyslneFun and FKRaportySort is dropped before the rename.
        /// </summary>
        private bool Wersja1_88()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.88";
            if (!analBazy.DajSingleMode(true))
            {

                return false;
            }

            ArrayList def = new ArrayList();

            // Nowa struktura na raporty jako XRaportySort
            analBazy.UsunFKMiedzyTabelami("FKWartDomyslneFun", "FKRaportySort");

            // The result of the foreign-key removal just above is not checked, so the rename is
            // attempted whether or not that constraint existed. No foreign key from
            // FKWartDomyslneFun is added back in this method.
            if (!analBazy.ZmianaNazwyTabeli("FKRaportySort", "XRaportySort"))
            {

                return false;
            }

            def.Clear();
            // The same list now carries a KluczeObce entry instead of column definitions. DodajFK
            // receives it for the table under its new name, XRaportySort, linking OkresO to
            // XOkresy.
            def.Add(new KluczeObce("XOkresy_XRaportySort_FK1", "XOkresy", "OkresO", "NO ACTION", "NO ACTION"));
            if (!analBazy.DodajFK("XRaportySort", def))
            {

                return false;
            }

            if (!analBazy.DajSingleMode(false))
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// Reworks KPAlgorytmy in a fixed order: it first narrows the primary key, then renames
        /// McStartowy to McStartowyPrzesun, drops DataZmiany and adds two columns. A failed key
        /// change returns false before any column is altered.
        /// </summary>
        private bool Wersja1_89()
        {
                        splash.Napis = "Zmieniam struktury do wersji 1.89";
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }

            // The list created here is replaced below by the one DajPKTabeli returns, so the
            // table's current key columns become the starting point.
            ArrayList def = new ArrayList();

            // Nowa struktura na algorytmy

            def = analBazy.DajPKTabeli("KPAlgorytmy");
            // Only a two-column key is shortened: the second entry is removed, so a key read as
            // [first, second] is written back as [first]. Any other count reaches ZmienPKTabeli
            // unchanged.
            if (def.Count == 2)
            {
                def.Remove(def[1]);
            }
            if (!analBazy.ZmienPKTabeli("KPAlgorytmy", def))
            {

                return false;
            }

            if (!analBazy.ZmienNazweKolumny("KPAlgorytmy", "McStartowy", "McStartowyPrzesun"))
            {

                return false;
            }

            def.Clear();
            // This removal uses the constructor without the final literal argument and, like the
            // other removals, names the column with an empty type.
            def.Add(new DefPolTabeli(0, "DataZmiany", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("KPAlgorytmy", def))
            {

                return false;
            }

            def.Clear();
            // SposobSumowania is a single char with an empty literal; SklPodstawyJestMnoznikiem is
            // a bit with '0'. Both are added in one call.
            def.Add(new DefPolTabeli(22, "SposobSumowania", "char", 1, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(23, "SklPodstawyJestMnoznikiem", "bit", 1, 0, 0, "", false, "'0'"));
            if (!analBazy.DodajPolaDoTabeli("KPAlgorytmy", def))
            {
                return false;
            }

            if (!analBazy.DajSingleMode(false))
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds Etap to KPWyplatyOsoby and four numeric columns to KPWyplatySkladniki. No raw SQL
        /// runs in this step.
        /// </summary>
        private bool Wersja1_90()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.90";
            if (!analBazy.DajSingleMode(true))
            {

                return false;
            }

            ArrayList def = new ArrayList();
            def.Clear();
            // The table's single new column is added on its own before the four columns of the
            // next table.
            def.Add(new DefPolTabeli(15, "Etap", "varchar", 2, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("KPWyplatyOsoby", def))
            {

                return false;
            }

            def.Clear();
            def.Add(new DefPolTabeli(21, "KwartalNalezny", "smallint", 16, 0, 0, "", false, "'0'"));
            def.Add(new DefPolTabeli(29, "KolejnoscPotracania", "smallint", 16, 0, 0, "", false, "'0'"));
            def.Add(new DefPolTabeli(31, "DniRobAbsencji", "decimal", 0, 7, 4, "", false, "'0'"));
            def.Add(new DefPolTabeli(32, "GodzRobAbsencji", "decimal", 0, 8, 4, "", false, "'0'"));
            if (!analBazy.DodajPolaDoTabeli("KPWyplatySkladniki", def))
            {

                return false;
            }

            if (!analBazy.DajSingleMode(false))
            {

                return false;
            }

            return true;
        }

        /// <summary>
        /// Reworks KPKUPiCStKosz by adding two columns, setting its primary key to four named
        /// columns and dropping DataZmiany. It then creates seven tables: KPWyplatyPrzelewy,
        /// KPWyplatyRaport, KPStaleSkladniki, KPZasChor, KPPodstChorMc, KPPodstChorRok and
        /// KPPodstChorKwart. Each script follows the same guarded-create and catch pattern, and any
        /// failure ends the method with false before the later tables are attempted.
        /// </summary>
        private bool Wersja1_91()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.91";
            if (!analBazy.DajSingleMode(true))
            {

                return false;
            }

            ArrayList def = new ArrayList();

            // The two new columns are added before the key change below.
            def.Clear();
            def.Add(new DefPolTabeli(6, "KontoKosztow", "varchar", 30, 0, 0, "", false, "''"));
            def.Add(new DefPolTabeli(9, "SyMPK", "varchar", 30, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("KPKUPiCStKosz", def))
            {

                return false;
            }

            def.Clear();
            // Unlike version 1.89, the key is given here as plain column names in the order
            // NrEwid, TypUmowy, NrUmowy, OkresO, not read back from the table. ZmienPKTabeli is
            // therefore asked for exactly these four columns, whatever the key was before.
            def.Add("NrEwid");
            def.Add("TypUmowy");
            def.Add("NrUmowy");
            def.Add("OkresO");
            if (!analBazy.ZmienPKTabeli("KPKUPiCStKosz", def))
            {
                return false;
            }

            def.Clear();
            // DataZmiany is dropped only after the new key is set. This removal entry, unlike the
            // others, carries a type and a size and an empty literal.
            def.Add(new DefPolTabeli(0, "DataZmiany", "varchar", 10, 0, 0, "", false, ""));
            if (!analBazy.UsunPolaTabeli("KPKUPiCStKosz", def))
            {
                return false;
            }

            // nowa tabela
            String sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPWyplatyPrzelewy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPWyplatyPrzelewy (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                RokObrach smallint not null,
                McObrach smallint not null,
                NrListy smallint not null,
                NrEwid int not null,
                Rachunek varchar(60) not null,
                Bank varchar(8) not null,
                SyWaluty varchar(3) not null,
                Kwota decimal(10,2) not null,
                NazwaRachunku varchar(60) not null,
                TytulPrzelewu varchar(60) not null,
                DataPrzelewu datetime not null,
                KodSkladnika varchar(8) not null,
                KlasyfBudzet varchar(10) not null,
                NrUmowyWyplaty varchar(10) not null,
                TypUmowy char(1) not null,
                BankPlatnika varchar(8) not null,
                RachunekPlatnika varchar(60) not null,
                DostepnyDlaHB bit not null,
                PrzekazanyDoHB bit not null,
                NrWysylki int not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPWyplatyPrzelewy
                    add constraint KPWyplatyPrzelewy_PK primary key clustered 
                    (OkresO, RejestrLP, RokObrach, McObrach, NrListy, NrEwid, Rachunek)

                alter table KPWyplatyPrzelewy
                    add constraint KPWyplatyOsoby_KPWyplatyPrzelewy_FK1 foreign key 
                        (OkresO, RejestrLP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy)
                     references KPWyplatyOsoby
                        (OkresO, RejestrLP, RokObrach, McObrach, NrListy, NrEwid, NrUmowyWyplaty, TypUmowy)
                        on update CASCADE on delete CASCADE
                end
            ";
            // The key is the list identifiers plus NrEwid and Rachunek, so one person on one list
            // can have several rows only if each row has a different Rachunek. The eight-column
            // foreign key needs a primary key or unique constraint on those columns in
            // KPWyplatyOsoby, and updates or deletes there cascade here. Kwota is decimal(10,2),
            // at most 99,999,999.99.
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // nowa tabela
            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPWyplatyRaport') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPWyplatyRaport (
                RejestrLP char(1) not null,
                RokObrach smallint not null,
                McObrach smallint not null,
                NrListy smallint not null,
                DataZapisu datetime not null,
                NrBledu smallint not null,
                Komentarz varchar(50) not null,
                NrEwid int not null,
                Wartosc decimal(10,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPWyplatyRaport
                    add constraint KPWyplatyRaport_PK primary key clustered 
                    (RejestrLP, RokObrach, McObrach, NrListy, DataZapisu)

                end
            ";

            // Keyed by list plus DataZapisu, with NrEwid outside the key, so two rows for the same
            // list need different DataZapisu values even when NrEwid differs. No foreign key is
            // declared, so nothing cascades into this table.
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPStaleSkladniki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPStaleSkladniki (
                Identyfikator int IDENTITY(1,1) not null,
                TypUmowy char(1) not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                KodSkladnika varchar(8) not null,
                OdDnia datetime not null,
                DoDnia datetime not null,
                Wartosc decimal(10,2) not null,
                SyWaluty varchar(3) not null,
                IndeksK int not null,
                Kategor varchar(10) not null,
                CzyWartoscWgTabeli bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPStaleSkladniki
                    add constraint KPStaleSkladniki_PK primary key clustered 
                    (Identyfikator)

                alter table KPStaleSkladniki
                    add constraint KPKUPiC_KPStaleSkladniki_FK1 foreign key 
                        (TypUmowy, NrEwid, NrUmowy)
                     references KPKUPiC
                        (TypUmowy, NrEwid, NrUmowy)
                        on update CASCADE on delete CASCADE
                end
            ";
            // IDENTITY(1,1) numbers rows 1, 2, 3 and so on, and that counter alone is the key. The
            // same KodSkladnika with the same TypUmowy, NrEwid, NrUmowy and dates can therefore be
            // stored twice. Changing or deleting the matching KPKUPiC row updates or removes these
            // rows through the cascade.
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPZasChor') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPZasChor (
                TypUmowy char(1) not null,
                NrEwid int not null,
                NrZasilku int not null,
                NrAbsencji int not null,
                NrUmowy varchar(10) not null,
                DoDnia datetime not null,
                PodstDodat char(1) not null,
                OkrZasOd datetime not null,
                OkrZasDo datetime not null,
                DniKalend smallint not null,
                CzyKorekta bit not null,
                DniKorekty smallint not null,
                KodZasilku varchar(8) not null,
                PodstawaNetto decimal(10,2) not null,
                LMcy smallint not null,
                ProcZasilku smallint not null,
                WyrownanieDoMin decimal(10,2) not null,
                StawkaDz decimal(6,2) not null,
                StawkaDzZwalor decimal(6,2) not null,
                KwotaZasilku decimal(10,2) not null,
                WskWaloryzacji decimal(10,4) not null,
                InneWyplatyNetto decimal(10,2) not null,
                RokMcLPAbs varchar(6) not null,
                RokMcLPZas varchar(6) not null,
                NrListyAbs smallint not null,
                NrListyZas smallint not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPZasChor
                    add constraint KPZasChor_PK primary key clustered 
                    (TypUmowy, NrEwid, NrZasilku)

                alter table KPZasChor
                    add constraint KPAbsencC_KPZasChor_FK1 foreign key 
                        (TypUmowy, NrEwid, NrAbsencji)
                     references KPAbsenc
                        (TypUmowy, NrEwid, NrAbsencji)
                        on update CASCADE on delete CASCADE
                end
            ";
            // Keyed by TypUmowy, NrEwid and NrZasilku. Through NrAbsencji each row points to a
            // KPAbsenc row with the same TypUmowy and NrEwid, and deleting that row deletes these.
            // The StawkaDz columns are decimal(6,2), at most 9,999.99, and WskWaloryzacji keeps
            // four decimal places.
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPPodstChorMc') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPPodstChorMc (
                NrEwid int not null,
                KodZasilku varchar(8) not null,
                TypUmowy char(1) not null,
                PodstDodat char(1) not null,
                RokNal smallint not null,
                McNal smallint not null,
                DataCiaglosciUmowy datetime not null,
                DniNomin smallint not null,
                DniAbsenc smallint not null,
                Zalicz char(1) not null,
                SrProcZUS decimal(10,2) not null,
                PodstawaBrutto decimal(10,2) not null,
                PodstawaDoUzup decimal(10,2) not null,
                PodstawaUzupBrutto decimal(10,2) not null,
                PodstawaKwartMcNetto decimal(10,2) not null,
                PodstawaRoczMcNetto decimal(10,2) not null,
                SkladkiZUSMcOgolem decimal(10,2) not null,
                PodstawaZUSMcOgolem decimal(10,2) not null,
                InneWyplatyMcBrutto decimal(10,2) not null,
                ObliczenieUzytkownika bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPPodstChorMc
                    add constraint KPPodstChorMc_PK primary key clustered 
                    (NrEwid, KodZasilku, TypUmowy, PodstDodat, RokNal, McNal)

            end
            ";
            // No foreign key is declared. Rows are keyed by NrEwid, KodZasilku, TypUmowy,
            // PodstDodat, RokNal and McNal, so there is at most one row per month value for each
            // combination.
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPPodstChorRok') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPPodstChorRok (
                NrEwid int not null,
                KodZasilku varchar(8) not null,
                TypUmowy char(1) not null,
                PodstDodat char(1) not null,
                RokNal smallint not null,
                RokOLP smallint not null,
                McOLP smallint not null,
                PodstawaBrutto decimal(10,2) not null,
                SkladkiZUS decimal(15,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPPodstChorRok
                    add constraint KPPodstChorRok_PK primary key clustered 
                    (NrEwid, KodZasilku, TypUmowy, PodstDodat, RokNal, RokOLP, McOLP)

            end
            ";
            // Shares the leading key columns of KPPodstChorMc but follows RokNal with RokOLP and
            // McOLP. SkladkiZUS is wider here, at decimal(15,2).
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPPodstChorKwart') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPPodstChorKwart (
                NrEwid int not null,
                KodZasilku varchar(8) not null,
                TypUmowy char(1) not null,
                PodstDodat char(1) not null,
                RokNal smallint not null,
                KwartNal smallint not null,
                RokOLP smallint not null,
                McOLP smallint not null,
                PodstawaBrutto decimal(10,2) not null,
                SkladkiZUS decimal(15,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPPodstChorKwart
                    add constraint KPPodstChorKwart_PK primary key clustered 
                    (NrEwid, KodZasilku, TypUmowy, PodstDodat, RokNal, kwartNal, RokOLP, McOLP)

            end
            ";
            // KwartNal sits between RokNal and RokOLP in the key. None of the three KPPodstChor
            // tables declares a foreign key, so their order among themselves does not matter.
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Reached only when all seven scripts either ran or were skipped because their tables
            // already existed.
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }

            return true;
        }


    }
}

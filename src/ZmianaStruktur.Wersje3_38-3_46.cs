/*
 * Upgrades the database schema one version at a time, from 3.38 through 3.46, with one method per
 * version. Each method sets the splash caption, shows the splash only when pokazujKomunikaty is
 * set, and switches the database into single mode through analBazy.DajSingleMode(true). It then
 * applies its changes either through analBazy helpers that take lists of column definitions or
 * through raw T-SQL run inside a baza transaction. Any failing step makes the method return false
 * at once, and an exception's text goes into ostatniKomunikat. The methods must run in ascending
 * order, because later versions alter tables and columns that earlier ones create or rename.
 */
using System;
using System.Linq;
using System.Collections;
using System.Windows.Forms;


using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Brings the schema to 3.38. It adds four columns to KPLimityNaglowki and creates
        /// KPLimityV2, HBWBImpNag and HBWBImpDet. Each create script is guarded by an existence
        /// check, so a rerun leaves existing tables untouched. HBWBImpDet is created last because
        /// its foreign key references HBWBImpNag.
        /// </summary>
        bool Wersja3_38()
        {
            // The caption is set whether or not the splash is shown, so a splash that is already
            // visible picks up the new version text.
            splash.Napis = "Zmieniam struktury do wersji 3.38";
            if (pokazujKomunikaty) splash.Show();

            // Single mode is requested before any structural change, so a false result here ends
            // the upgrade with nothing from this version applied.
            if (!analBazy.DajSingleMode(true))
                return false;

            // One list is reused for every helper call in the method, and each batch begins with
            // Clear so definitions from the previous call are not passed again.
            ArrayList defPolTableli = new ArrayList();

            defPolTableli.Clear();
                defPolTableli.Add(new DefPolTabeli(8, "NazwaKryteriumProgresji", "varchar", 20, 0, 0, "''", false, "''"));
                defPolTableli.Add(new DefPolTabeli(9, "TypWielkościWyniku", "char", 1, 0, 0, "'P'", false, "'P'"));
                defPolTableli.Add(new DefPolTabeli(10, "NazwaWielkościWyniku", "varchar", 20, 0, 0, "'Stopa'", false, "'Stopa'"));
                defPolTableli.Add(new DefPolTabeli(11, "SposobObliczaniaStpyProgresji", "char", 1, 0, 0, "'0'", false, "'0'"));
            // All four definitions go to KPLimityNaglowki in a single call. If that call fails,
            // none of the three table scripts below runs.
            if (!analBazy.DodajPolaDoTabeli("KPLimityNaglowki", defPolTableli))
                return false;

            // The batch queries sysobjects for a user table with this name, and only creates the
            // table and its clustered key (NrTablicyKP, OkresLimitu, DataZmiany, Lp) when none
            // exists. A table of that name that already exists is left as it is, even if its
            // columns differ from this script.
            string sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPLimityV2') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table KPLimityV2(
                NrTablicyKP smallint not null,
                OkresLimitu char(1) not null,
                DataZmiany datetime not null,
                Lp smallint not null,
                CzyPrzedzial bit not null,
                Kateg varchar(7) not null,
                Stopa decimal(10,2) not null,
                LimitOd decimal(10,4) not null,
                LimitDo decimal(10,4) not null,
                WynikLimitOd decimal(10,4) not null,
                WynikLimitDo decimal(10,4) not null,
                UlgaLimitOd decimal(10,4) not null,
                UlgaLimitDo decimal(10,4) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE KPLimityV2
                    ADD CONSTRAINT KPLimityV2_PK PRIMARY KEY CLUSTERED 
                    (NrTablicyKP, OkresLimitu, DataZmiany, Lp)
            end
            ";

            // Each script runs in its own transaction. A failure in a later script does not undo
            // tables already created by earlier scripts in this method.
            try
            {
                // The transaction is opened before PolBezW runs the batch. ZamknijTransakcje gets
                // true on the success path and false from the catch.
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception error)
            {
                baza.ZamknijTransakcje(false);
                // The table name is used as a prefix so the caller can tell which script failed.
                // Exception.ToString keeps the exception type, message and stack trace.
                ostatniKomunikat = "KPLimityV2: " + error.ToString();
                // Without pokazujKomunikaty the error is not displayed; it is only kept in
                // ostatniKomunikat for the caller.
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The header table is keyed by (Rok, KontoKlucz, ImpNrWb), and HBWBImpDet's foreign
            // key below points at exactly these three columns.
            sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('HBWBImpNag') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
CREATE TABLE HBWBImpNag(
	Rok smallint not NULL,
	KontoKlucz varchar(50) not NULL,
	ImpSIMP bit not NULL,
	ImpNrWb bigint not NULL,
	InfraNrWb bigint not NULL,
	ImpDataWB datetime not NULL,
	ImpWaluta varchar(3) not null,
	ImpIlTran bigint not null,
	ImpSaldoOtwCredit decimal(12,2) not null,
	ImpSaldoOtwDebet decimal(12,2) not null,
	ImpSaldoZamCredit decimal(12,2) not null,
	ImpSaldoZamDebet decimal(12,2) not null,
	ImpPrzychodyWB decimal(12,2) not null,
	ImpRozchodyWB decimal(12,2) not null,
	ImpAttr char(1) not null,
	ImpBledy bit not null,
	ImpOperator varchar(10) not null,
	ImpDataO datetime null,
	ImpDataZ datetime null,
	ImpCzasWyk datetime null,
	FKKursZakupu decimal(12,6) not null,
	FKKursSprzedazy decimal(12,6) not null,
	FKRok smallint not null,
	FKMc smallint not null,
	FKRejestr varchar(6) not null,
	FKNrDowodu varchar(10) not null,
	FKStatus char(1) not null,
	FKOperator varchar(10) not null,
	FKData datetime not null,
    Oper varchar(10) not null,
    DataCzas datetime not null)

    alter table HBWBImpNag
                add constraint HBWBImpNag_PK primary key clustered 
                (Rok, KontoKlucz, ImpNrWb)
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception error)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "HBWBImpNag: " + error.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // The detail key adds InfraLpWB to the header key, giving one row per line number
            // under a header. The foreign key cascades both updates and deletes, so deleting a
            // HBWBImpNag row also removes its detail rows, and changing its key values changes
            // theirs.
            sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('HBWBImpDet') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
CREATE TABLE HBWBImpDet(
	Rok smallint not null,
	KontoKlucz varchar(50) not null,
	ImpNrWB bigint not null,
	InfraLpWB smallint not null,
	ImpDataWaluty datetime null,
	ImpOpisOperacji varchar(60) not null,
	ImpRefKlienta varchar(30) not null,
	ImpRefBanku varchar(80) not null,
	ImpBankKTH varchar(8) not null,
	ImpRachKTH varchar(50) not null,
	ImpNazwaKth1 varchar(60) not null,
	ImpNazwaKth2 varchar(60) not null,
	ImpKodPocztowyKth varchar(5) not null,
	ImpMiastoKth varchar(20) not null,
	ImpUlicaKth varchar(30) not null,
	ImpTresc1 varchar(30) not null,
	ImpTresc2 varchar(30) not null,
	ImpSzczeg1 varchar(65) not null,
	ImpSzczeg2 varchar(65) not null,
	ImpSzczeg3 varchar(65) not null,
	ImpSzczeg4 varchar(65) not null,
	ImpSzczeg5 varchar(65) not null,
	ImpSzczeg6 varchar(65) not null,
	ImpKodOperacjiKlucz varchar(60) not null,
	ImpNazwaOper varchar(60) not null,
	ImpKodTranSWIFT varchar(4) not null,
	ImpKodTranBanku smallint not null,
	ImpStrona char(1) not null,
	ImpKwotaPLN decimal(12,2) not null,
	ImpKurs decimal(12,6) not null,
	ImpKwotaWAL decimal(12,2) not null,
	ImpJednPrzel decimal(12,6) not null,
	ImpBledy bit not null,
	ImpBledyInfo varchar(2048) not null,
	InfraJakKth char(1) not null,
	InfraRdAnalityk char(1) not null,
	InfraAnal int not null,
	InfraRokPrzelewu smallint not null,
	InfraNrPrzelewu float not null,
	InfraAlgKth varchar(3) not null,
	InfraWeryfKth bit not null,
	InfraAlgPary varchar(3) not null,
	InfraWeryfPary bit not null,
	InfraNrPary varchar(15) not null,
	InfraRodzDokRozrach varchar(2) not null,
	InfraSchemat varchar(3) not null,
	InfraStatus char(1) not null,
	InfraAnulowany bit not NULL,
    Oper varchar(10) not null,
    DataCzas datetime not null)

    alter table HBWBImpDet
                add constraint HBWBImpDet_PK primary key clustered 
                (Rok, KontoKlucz, ImpNrWb, InfraLpWB)

            alter table HBWBImpDet
                add constraint HBWBImpNag_HBWBImpDet_FK1 foreign key
                (Rok, KontoKlucz, ImpNrWb)
                references HBWBImpNag
                    (Rok, KontoKlucz, ImpNrWb)
                    on update cascade on delete cascade

end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception error)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "HBWBImpDet: " + error.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The splash is hidden before single mode is released. A false result from releasing
            // single mode is still reported as a failure, even though every change above has
            // already been applied.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Brings the schema to 3.39 by redefining the Stopa column of KPLimityV2, which was
        /// created in 3.38 as decimal(10,2).
        /// </summary>
        bool Wersja3_39()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.39";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPolTableli = new ArrayList();

            defPolTableli.Clear();
            // The new definition names decimal with the values 15 and 4, whereas the create script
            // in Wersja3_38 wrote this column as decimal(10,2).
            defPolTableli.Add(new DefPolTabeli(0, "Stopa", "decimal", 0, 15, 4, "", false, "0"));

            if (!analBazy.ZmienDefPol("KPLimityV2", defPolTableli))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Brings the schema to 3.40. It renames three HBWBImpDet columns, redefines columns of
        /// that table, and adds InfraSystemPrzelewu. It also removes ImpSIMP from HBWBImpNag and
        /// adds KontoBledne to HBDyspozycjePrzelewu.
        /// </summary>
        bool Wersja3_40()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.40";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPolTableli = new ArrayList();

            // The renames come first because the definitions below refer to the columns by their
            // new names, SySlow and SyKth.
            if (!analBazy.ZmienNazweKolumny("HBWBImpDet", "InfraRokPrzelewu", "InfraOkresPrzelewu"))
                return false;

            // InfraRdAnalityk was created as char(1); after the rename, SySlow is redefined below
            // as varchar 3.
            if (!analBazy.ZmienNazweKolumny("HBWBImpDet", "InfraRdAnalityk", "SySlow"))
                return false;

            // InfraAnal was created as int; after the rename, SyKth is redefined below as varchar
            // 15. This turns a numeric column into a text column.
            if (!analBazy.ZmienNazweKolumny("HBWBImpDet", "InfraAnal", "SyKth"))
                return false;

            defPolTableli.Clear();

                // zmiana typu (rozmiaru kolumny)
                defPolTableli.Add(new DefPolTabeli(0, "ImpKodPocztowyKth", "varchar", 15, 0, 0, "", false, ""));

                // These two definitions use the eight-argument form ending in true with no
                // trailing literal, unlike the nine-argument definitions around them. The same
                // form appears in Wersja3_44.
                defPolTableli.Add(new DefPolTabeli(0, "SySlow", "varchar", 3, 0, 0, "", true));
                defPolTableli.Add(new DefPolTabeli(0, "SyKth", "varchar", 15, 0, 0, "", true));

                defPolTableli.Add(new DefPolTabeli(0, "ImpKodPocztowyKth", "varchar", 15, 0, 0, "", false, ""));
              if (!analBazy.ZmienDefPol("HBWBImpDet", defPolTableli))
                return false;

            defPolTableli.Clear();
              // InfraSystemPrzelewu is added as varchar 10 with the literal '' given, like the
              // other added not-null columns in this file.
              defPolTableli.Add(new DefPolTabeli(6, "InfraSystemPrzelewu", "varchar", 10, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("HBWBImpDet", defPolTableli))
                return false;

            defPolTableli.Clear();
            // UsunPolaTabeli receives the same kind of definition list as the add and change
            // helpers. Here ImpSIMP, a bit column from the 3.38 header script, is given with an
            // empty type and zero sizes.
            defPolTableli.Add(new DefPolTabeli(0, "ImpSIMP", "", 0, 0, 0, "''", false, "''"));
            if (!analBazy.UsunPolaTabeli("HBWBImpNag", defPolTableli))
                return false;

            defPolTableli.Clear();
            // KontoBledne is a bit column, and 0 is given as its literal.
            defPolTableli.Add(new DefPolTabeli(19, "KontoBledne", "bit", 1, 0, 0, "0", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("HBDyspozycjePrzelewu", defPolTableli))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Brings the schema to 3.41 by redefining LimitOd and LimitDo in KPLimityV2. Both were
        /// created as decimal(10,4). None of these methods touches the WynikLimit and UlgaLimit
        /// columns, so those stay decimal(10,4).
        /// </summary>
        bool Wersja3_41()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.41";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPolTableli = new ArrayList();

            defPolTableli.Clear();
            // The values decimal, 15 and 4 repeat the definition used for Stopa in Wersja3_39.
            defPolTableli.Add(new DefPolTabeli(0, "LimitOd", "decimal", 0, 15, 4, "", false, "0"));
            defPolTableli.Add(new DefPolTabeli(0, "LimitDo", "decimal", 0, 15, 4, "", false, "0"));

            if (!analBazy.ZmienDefPol("KPLimityV2", defPolTableli))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Brings the schema to 3.42 by creating CRMGrupyProduktow_XSlKth, a table that links
        /// XSlKth rows to CRMGrupyProduktow codes through two cascading foreign keys.
        /// </summary>
        bool Wersja3_42()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.42";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            // The key (SySlow, SyKth, KodGrupy) allows one discount row per pair and group.
            // UpustProcent is decimal(6,4), so it holds at most 99.9999. Both referenced tables,
            // XSlKth and CRMGrupyProduktow, must already exist, or the foreign key statements
            // raise an error and the catch below runs.
            string sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMGrupyProduktow_XSlKth') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMGrupyProduktow_XSlKth (
                SySlow varchar(3) not null,
                SyKth varchar(15) not  null,
                KodGrupy varchar(16) not null,
                UpustProcent decimal(6,4) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMGrupyProduktow_XSlKth
                add constraint CRMGrupyProduktow_XSlKth_PK primary key clustered 
                (SySlow, SyKth, KodGrupy)
            alter table CRMGrupyProduktow_XSlKth
                add constraint XSlKth_CRMGrupyProduktow_XSlKth_FK1 foreign key 
                (SySlow, SyKth)
                references XSlKth
                    (SySlow, SyKth)
                    on update cascade on delete cascade
            alter table CRMGrupyProduktow_XSlKth
                add constraint CRMGrupyProduktow_CRMGrupyProduktow_XSlKth_FK1 foreign key 
                (KodGrupy)
                references CRMGrupyProduktow
                    (Kod)
                    on update cascade on delete cascade
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception error)
            {
                baza.ZamknijTransakcje(false);
                // Failures in this script are reported under the prefix CRMKthGrupyProduktow
                // rather than the table name.
                ostatniKomunikat = "CRMKthGrupyProduktow: " + error.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Brings the schema to 3.43 by adding the OkresODocelowy column to XTabKonwWyk.
        /// </summary>
        bool Wersja3_43()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.43";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPolTableli = new ArrayList();

            defPolTableli.Clear();
            // Unlike the quoted literals in the other definitions, the final argument here is the
            // bare identifier OkresO, which is also the name of a column used elsewhere in these
            // methods.
            defPolTableli.Add(new DefPolTabeli(6, "OkresODocelowy", "smallint", 1, 0, 0, "", false, "OkresO"));

            if (!analBazy.DodajPolaDoTabeli("XTabKonwWyk", defPolTableli))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Brings the schema to 3.44. It adds OkresO to HBWBImpNag and redefines FKNrDowodu, FKRok
        /// and FKMc, then ties those four columns to FKDowNag with a foreign key. It also reshapes
        /// HBWBImpDet and creates three parameter tables for bank statement accounting.
        /// </summary>
        bool Wersja3_44()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.44";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPolTableli = new ArrayList();

            defPolTableli.Clear();
            // OkresO is added before the foreign key below because that key lists it among its
            // columns.
            defPolTableli.Add(new DefPolTabeli(24, "OkresO", "smallint", 1, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("HBWBImpNag", defPolTableli))
                return false;

            defPolTableli.Clear();
            // FKNrDowodu was created as varchar(10) and is widened to varchar 15. FKRok and FKMc
            // stay smallint. All three use the trailing-true form.
            defPolTableli.Add(new DefPolTabeli(0, "FKNrDowodu", "varchar", 15, 0, 0, "", true));
            defPolTableli.Add(new DefPolTabeli(0, "FKRok", "smallint", 15, 0, 0, "", true));
            defPolTableli.Add(new DefPolTabeli(0, "FKMc", "smallint", 15, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("HBWBImpNag", defPolTableli))
                return false;

            ArrayList kluczeObce = new ArrayList();

            kluczeObce.Clear();
            // All four entries carry the same constraint name and target FKDowNag, listed in the
            // order OkresO, FKRok, FKMc, FKNrDowodu, each with cascade and set null. In SQL Server
            // a set null action requires that the referencing columns accept null.
            kluczeObce.Add(new KluczeObce("FKDowNag_HBWBImpNag_FK1", "FKDowNag", "OkresO", "cascade", "set null"));
            kluczeObce.Add(new KluczeObce("FKDowNag_HBWBImpNag_FK1", "FKDowNag", "FKRok", "cascade", "set null"));
            kluczeObce.Add(new KluczeObce("FKDowNag_HBWBImpNag_FK1", "FKDowNag", "FKMc", "cascade", "set null"));
            kluczeObce.Add(new KluczeObce("FKDowNag_HBWBImpNag_FK1", "FKDowNag", "FKNrDowodu", "cascade", "set null"));
            if (!analBazy.DodajFK("HBWBImpNag", kluczeObce))
                return false;

            defPolTableli.Clear();
            // InfraSchemat was created as varchar(3). It becomes varchar 6 here, and Wersja3_45
            // widens it again to 15.
            defPolTableli.Add(new DefPolTabeli(0, "InfraSchemat", "varchar", 6, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("HBWBImpDet", defPolTableli))
                return false;

            defPolTableli.Clear();
            // KontoKsiegowe is added to the detail rows as varchar 30, the same size as the
            // KontoKsiegowe columns in the three tables created below.
            defPolTableli.Add(new DefPolTabeli(48, "KontoKsiegowe", "varchar", 30, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("HBWBImpDet", defPolTableli))
                return false;

            // This first layout of HBWBKontoParametr is keyed by (KontoKlucz, Rejestr, TypKth).
            // Wersja3_45 drops it and recreates it with a different layout.
            string sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('HBWBKontoParametr') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table HBWBKontoParametr (
                KontoKlucz varchar(50) not null,
                Rejestr varchar(6) not  null,
                TypKth char(1) not null,
                KontoKsiegowe varchar(30) not null,
                ListaSySlowKth varchar(60) not null,
                AlgKth varchar(3) not null,
                SymbolDokPary varchar(2) not null,
                AlgNrPary varchar(3) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table HBWBKontoParametr
                add constraint HBWBKontoParametr_PK primary key clustered 
                (KontoKlucz, Rejestr, TypKth)
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception error)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "HBWBKontoParametr: " + error.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The key (KontoKlucz, Strona, KodOperacji) gives one schema per account, side and
            // operation code. Wersja3_45 later adds OkresO to the front of this key.
            sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('HBWBOperacjaSchemat') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table HBWBOperacjaSchemat (
                KontoKlucz varchar(50) not null,
                Strona char(1) not  null,
                KodOperacji varchar(3) not null,
                SyKlasyfKwotyOperacji varchar(10) not null,
                KontoKsiegowe varchar(30) not null,
                Schemat varchar(6) not null,
                TrescStala varchar(60) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table HBWBOperacjaSchemat
                add constraint HBWBOperacjaSchemat_PK primary key clustered 
                (KontoKlucz, Strona, KodOperacji)
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception error)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "HBWBOperacjaSchemat: " + error.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The five-column key allows a separate schema per contractor (SySlow, SyKth) for the
            // same account, side and operation code. Wersja3_45 later prefixes this key with
            // OkresO as well.
            sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('HBWBKontrahentSchemat') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table HBWBKontrahentSchemat (
                KontoKlucz varchar(50) not null,
                Strona char(1) not  null,
                SySlow varchar(3) not null,
                SyKth varchar(15) not null,
                KodOperacji varchar(3) not null,
                KontoKsiegowe varchar(30) not null,
                Schemat varchar(6) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table HBWBKontrahentSchemat
                add constraint HBWBKontrahentSchemat_PK primary key clustered 
                (KontoKlucz, Strona, SySlow, SyKth, KodOperacji)
            end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception error)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "HBWBKontrahentSchemat: " + error.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

                splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Brings the schema to 3.45. It adds OkresO to HBWBImpDet and to both schema tables, and
        /// widens InfraSchemat and Schemat to 15. It rebuilds the schema tables' primary keys to
        /// start with OkresO, and recreates HBWBKontoParametr when it still has the 3.44 layout.
        /// </summary>
        bool Wersja3_45()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.45";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPolTableli = new ArrayList();

            defPolTableli.Clear();

            defPolTableli.Add(new DefPolTabeli(48, "OkresO", "smallint", 1, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("HBWBImpDet", defPolTableli))
                return false;

            defPolTableli.Clear();
            // This call names the table as HBWBImpdet, in different letter case from the
            // HBWBImpDet used by the other calls.
            defPolTableli.Add(new DefPolTabeli(0, "InfraSchemat", "varchar", 15, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("HBWBImpdet", defPolTableli))
                return false;

            defPolTableli.Clear();
            // The column is added before the key change below, because the new key lists OkresO.
            defPolTableli.Add(new DefPolTabeli(1, "OkresO", "smallint", 1, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("HBWBOperacjaSchemat", defPolTableli))
                return false;

            defPolTableli.Clear();
            defPolTableli.Add(new DefPolTabeli(0, "Schemat", "varchar", 15, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("HBWBOperacjaSchemat", defPolTableli))
                return false;

            defPolTableli.Clear();
            // ZmienPKTabeli takes plain column-name strings in the same ArrayList instead of
            // DefPolTabeli objects, in key order. With OkresO first, the same (KontoKlucz, Strona,
            // KodOperacji) can appear once for each OkresO value, for example once with 1 and once
            // with 2.
            defPolTableli.Add("OkresO");
            defPolTableli.Add("KontoKlucz");
            defPolTableli.Add("Strona");
            defPolTableli.Add("KodOperacji");
            if (!analBazy.ZmienPKTabeli("HBWBOperacjaSchemat", defPolTableli))
                return false;


            defPolTableli.Clear();
            defPolTableli.Add(new DefPolTabeli(1, "OkresO", "smallint", 1, 0, 0, "", false, "0"));
            // Same sequence as for HBWBOperacjaSchemat: add OkresO, widen Schemat, then rebuild
            // the key.
            if (!analBazy.DodajPolaDoTabeli("HBWBKontrahentSchemat", defPolTableli))
                return false;

            defPolTableli.Clear();
            defPolTableli.Add(new DefPolTabeli(0, "Schemat", "varchar", 15, 0, 0, "", false, "''"));
            if (!analBazy.ZmienDefPol("HBWBKontrahentSchemat", defPolTableli))
                return false;

            defPolTableli.Clear();
            defPolTableli.Add("OkresO");
            defPolTableli.Add("KontoKlucz");
            defPolTableli.Add("Strona");
            defPolTableli.Add("SySlow");
            defPolTableli.Add("SyKth");
            defPolTableli.Add("KodOperacji");
            if (!analBazy.ZmienPKTabeli("HBWBKontrahentSchemat", defPolTableli))
                return false;

            // The check for ListaSySlowKthDost means the rebuild runs only while the table lacks
            // the 3.45 column. After one successful run, a rerun skips this block.
            if (!analBazy.CzyTabelaMaKolumne("HBWBKontoParametr","ListaSySlowKthDost"))
            {
                // The batch drops HBWBKontoParametr first, so its rows are not carried into the
                // new table. The new layout splits each parameter into Dost and Odb columns,
                // removes TypKth, and shortens the key to (OkresO, KontoKlucz), which allows one
                // row per account and OkresO value.
                string sql = @"drop table HBWBKontoParametr            
                if not exists 
                (select * from dbo.sysobjects where id = object_id('HBWBKontoParametr') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                create table HBWBKontoParametr (
                    OkresO smallint not null,
                    KontoKlucz varchar(50) not null,
                    Rejestr varchar(6) not  null,
                    KontoKsiegowe varchar(30) not null,
                    ListaSySlowKthDost varchar(60) not null,
                    ListaSySlowKthOdb varchar(60) not null,
                    AlgKthDost varchar(3) not null,
                    AlgKthOdb varchar(3) not null,
                    SymbolDokParyDost varchar(2) not null,
                    SymbolDokParyOdb varchar(2) not null,
                    AlgNrParyDost varchar(3) not null,
                    AlgNrParyOdb varchar(3) not null,
                    Oper varchar(10) not null,
                    DataCzas datetime not null)  
                alter table HBWBKontoParametr
                    add constraint HBWBKontoParametr_PK primary key clustered 
                    (OkresO, KontoKlucz)
                end
            ";

                try
                {
                    baza.OtworzTransakcje();
                    baza.PolBezW(sql);
                    baza.ZamknijTransakcje(true);
                }
                catch (Exception error)
                {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "HBWBKontoParametr: " + error.ToString();
                    if (pokazujKomunikaty)
                        MessageBox.Show(ostatniKomunikat);
                    return false;
                }
            }


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Brings the schema to 3.46. It adds contractor numbering-group columns to XIDokObceGrupy
        /// and XSlKthObcy, and creates XKthPrzedzialyNumeracji to hold numbering ranges per SySlow.
        /// </summary>
        bool Wersja3_46()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.46";
            if (pokazujKomunikaty) splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList defPolTableli = new ArrayList();

            defPolTableli.Clear();
            // InfoGrupaNumeracjiKth is a smallint column with 0 given as its literal.
            defPolTableli.Add(new DefPolTabeli(19, "InfoGrupaNumeracjiKth", "smallint", 16, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("XIDokObceGrupy", defPolTableli))
                return false;

            defPolTableli.Clear();
            // GrupaNumeracjiKth is varchar 2, the same size as the GrupaNumeracjiKth column in the
            // range table created below.
            defPolTableli.Add(new DefPolTabeli(20, "GrupaNumeracjiKth", "varchar", 2, 0, 0, "", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XSlKthObcy", defPolTableli))
                return false;

            // The key (SySlow, PrzedzialOd) allows one range per starting value within a SySlow.
            // Because the foreign key to XNagObEw uses no action, SQL Server rejects a delete or
            // key change in XNagObEw while rows here still reference that SySlow.
            string sql = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('XKthPrzedzialyNumeracji') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                create table XKthPrzedzialyNumeracji (
                    SySlow varchar(3) not null,
                    PrzedzialOd varchar(30) not null,
                    PrzedzialDo varchar(30) not  null,
                    GrupaNumeracjiKth varchar(2) not null,
                    Oper varchar(10) not null,
                    DataCzas datetime not null)  
                alter table XKthPrzedzialyNumeracji
                    add constraint XKthPrzedzialyNumeracji_PK primary key clustered 
                    (SySlow, PrzedzialOd)
                alter table XKthPrzedzialyNumeracji
                    add constraint XNagObEw_XKthPrzedzialyNumeracji_FK1 foreign key 
                    (SySlow)
                    references XNagObEw
                        (SySlow)
                        on update no action on delete no action
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception error)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XKthPrzedzialyNumeracji: " + error.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // As in the other versions, the splash is hidden before single mode is released, and a
            // failed release still returns false.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
    }
}

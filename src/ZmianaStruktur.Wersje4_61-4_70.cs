/*
 * Upgrades the database schema to versions 4.61 through 4.70, with one private method per version
 * that returns true on success and false at the first failing step. Each method sets the splash
 * caption and shows the splash only when pokazujKomunikaty is set. It calls
 * analBazy.DajSingleMode(true) before any change, and hides the splash and calls
 * DajSingleMode(false) after the changes. Table scripts run through baza, each in its own
 * OtworzTransakcje/ZamknijTransakcje pair; on failure the error text goes to ostatniKomunikat.
 * Several scripts add foreign keys, so the tables they reference must already exist.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Infra.Bazy;
using Infra.Formy;
using Infra;
using System.Collections;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {


        // Wersja 4.61
        private bool Wersja4_61()
        {
            // The caption is set whether or not the splash is shown. Show runs only when
            // pokazujKomunikaty is true, but Hide at the end runs in either case.
            splash.Napis = "Zmieniam struktury do wersji 4.61";
            if (pokazujKomunikaty)
                splash.Show();

            // A false result from DajSingleMode(true) ends the upgrade before any change is made.
            // The caller then sees only false, because ostatniKomunikat is not set on this path.
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList definicjePol = new ArrayList();
            ArrayList spis = new ArrayList();

            //------------
            //AJPrzelewy i AJBialeKonta
            //------------

            //Odwolania
            string fk = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XBialeKontaRaport')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table XBialeKontaRaport(
                	Id INT IDENTITY(1,1) NOT NULL,
	                Data DATETIME NOT NULL,
	                NIP VARCHAR(10) NOT NULL,
	                KontoBankowe VARCHAR(60) NOT NULL,
	                WynikSprawdzenia VARCHAR(20) NOT NULL,
	                DataSprawdzenia DATETIME NOT NULL,
	                SySlow VARCHAR(3),
	                SyKth VARCHAR(15),
	
	                Oper VARCHAR(10) NOT NULL,
	                DataCzas DATETIME NOT NULL)

                    alter table XBialeKontaRaport
                        add constraint XBialeKontaRaport_PK primary key clustered(Id)

                    alter table XBialeKontaRaport
                        add constraint XSlKth_XBialeKontaRaport_FK1 foreign key 
                            (SySlow, SyKth)
                        references XSlKth
                            (SySlow, SyKth)
                            on update cascade on delete set null

                    CREATE INDEX XBialeKontaRaport_Data_NIP_KontoBankowe ON XBialeKontaRaport (Data, NIP, KontoBankowe)
                end
            ";
            // The IF NOT EXISTS check on dbo.sysobjects makes a rerun skip the whole BEGIN…END
            // block when XBialeKontaRaport already exists, including its constraints and index.
            // The foreign key on (SySlow, SyKth) needs XSlKth with those columns. Deleting an
            // XSlKth row sets the pair to null in the report rows instead of removing them.
            try
            {
                // Each script gets its own transaction, so a failure in a later script does not
                // undo tables already committed earlier in the method.
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                // On an exception the transaction is closed with false, and the exception text,
                // prefixed with the table name, becomes ostatniKomunikat. A message box appears
                // only when pokazujKomunikaty is set.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XBialeKontaRaport: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // FKWskVatOpod must be created before the insert below fills it. Its primary key
            // (OkresO, ProcentR) allows exactly one row per period and percentage.
            fk = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FKWskVatOpod')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE FKWskVatOpod
                    (
	                    OkresO INT NOT NULL,
	                    ProcentR REAL NOT NULL,
	                    NzProcentR VARCHAR(30) NOT NULL,
	                    Oper VARCHAR(10) NOT NULL,
	                    DataCzas DATETIME NOT NULL)

                    alter table FKWskVatOpod
                        add constraint FKWskVatOpod_PK primary key clustered(OkresO, ProcentR)
                end
            ";
            try
            {
                // If this script fails, XBialeKontaRaport stays committed and the insert below
                // never runs.
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKWskVatOpod: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Fills FKWskVatOpod from two sources: percentages on FKDokPoz rows whose VAT position
            // has OpiNie = 1, and the '20%VatOpN' parameter in FKParGlob for each period. The
            // WHERE on Poz.OpiNie drops FKDokPoz rows with no matching position, even though the
            // join is an outer join. REPLACE turns a decimal comma into a dot so that CONVERT to
            // REAL accepts the text: TekstParam '12,5' gives 12.5 with the label 'Procent 12,5%'.
            fk = @"
INSERT INTO FKWskVatOpod(OkresO, ProcentR, NzProcentR, Oper, DataCzas)
SELECT OkresO, ProcentR, MAX(NzProcentR), 'Instalacja', GETDATE()
FROM 
(
	SELECT DISTINCT FKDokPoz.OkresO, ProcentR, 'Procent ' + CONVERT(VARCHAR(10), ProcentR) + '%' NzProcentR
	FROM	FKDokPoz
	LEFT OUTER JOIN FKPozEwidencjiVat Poz
		ON FKDokPoz.OkresO = Poz.OkresO
		AND FKDokPoz.PozEwVat = Poz.PozEwVat
	WHERE Poz.OpiNie = 1
	UNION
	SELECT OkresO, CONVERT(REAL, REPLACE(TekstParam, ',', '.')), 'Procent ' + TekstParam + '%'
	FROM	FKParGlob
	WHERE SyParam = '20%VatOpN'
) Tab
GROUP BY OkresO, ProcentR";
            // Suppose both sources give 12.5 for the same period. Their labels differ ('Procent
            // 12,5%' versus the one built by CONVERT from the REAL), so UNION keeps two rows.
            // GROUP BY OkresO, ProcentR with MAX(NzProcentR) reduces them to one row, as the
            // primary key requires. Oper is set to 'Instalacja' and DataCzas to the server time.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "Insert do FKWskVATOpod: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Reached only when all three scripts succeeded.
            splash.Hide();

            // DajSingleMode(false) is the last step. If it fails, the method returns false even
            // though every change above is already committed.
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        // Wersja 4.62
        private bool Wersja4_62()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.62";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList definicjePol = new ArrayList();
            ArrayList spis = new ArrayList();

            //------------
            //AJDystrybucjaKosztowPlKo
            //------------

            //Nowe tabele
            string fk = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XKPRozdKoGrupyObliczNazwy')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table XKPRozdKoGrupyObliczNazwy(
                	RejestrLp char(1) NOT NULL,
	                LpGrupy smallint NOT NULL,
	                NazwaGrupyOblicz VARCHAR(40) NOT NULL,
	                Oper VARCHAR(10) NOT NULL,
	                DataCzas DATETIME NOT NULL)

                    alter table XKPRozdKoGrupyObliczNazwy
                        add constraint XKPRozdKoGrupyObliczNazwy_PK primary key clustered(RejestrLp, LpGrupy)
                end
            ";
            // XKPRozdKoGrupyObliczNazwy is created first because XKPRozdKoGrupyOblicz below
            // references its key (RejestrLp, LpGrupy). With the two scripts swapped, that foreign
            // key would fail on a database that has neither table.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XKPRozdKoGrupyObliczNazwy: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            fk = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XKPRozdKoGrupyOblicz')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table XKPRozdKoGrupyOblicz(
                	RejestrLp char(1) NOT NULL,
	                LpGrupy smallint NOT NULL,
	                KluczKosztow VARCHAR(7) NOT NULL,
                    KolejnoscObliczania smallint not null,
	                Oper VARCHAR(10) NOT NULL,
	                DataCzas DATETIME NOT NULL)

                    alter table XKPRozdKoGrupyOblicz
                        add constraint XKPRozdKoGrupyOblicz_PK primary key clustered(RejestrLp, LpGrupy, KluczKosztow)

                    alter table XKPRozdKoGrupyOblicz
                        add constraint XKPRozdKoGrupyObliczNazwy_XKPRozdKoGrupyOblicz_FK1 foreign key 
                            (RejestrLp, LpGrupy)
                        references XKPRozdKoGrupyObliczNazwy
                            (RejestrLp, LpGrupy)
                            on update cascade on delete cascade
                end
            ";
            // Deleting a group row in XKPRozdKoGrupyObliczNazwy cascades to all its entries in
            // XKPRozdKoGrupyOblicz, and a change to RejestrLp or LpGrupy is carried over. The key
            // (RejestrLp, LpGrupy, KluczKosztow) allows each KluczKosztow once per group.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XKPRozdKoGrupyOblicz: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //AJKadryKPKalkulator
            definicjePol.Clear();
            // definicjePol is reused for every table, so it is cleared first. Otherwise entries
            // left from a previous table would be sent with the next DodajPolaDoTabeli call.
            definicjePol.Add(new DefPolTabeli(19, "GRozNiedzieli", "datetime", 10, 0, 0, "'06:00:00'", false, "'06:00:00'"));
            definicjePol.Add(new DefPolTabeli(20, "PrzerwaOdliczStalaOdGodz", "datetime", 10, 0, 0, "", true));
            definicjePol.Add(new DefPolTabeli(21, "PrzerwaOdliczStalaDoGodz", "datetime", 10, 0, 0, "", true));
            // A false result from DodajPolaDoTabeli ends the method with false, and the two tables
            // created above stay committed.
            if (!analBazy.DodajPolaDoTabeli("KPKalenNorOkres", definicjePol))
                return false;

            //AJKadryKPHarmonogram
            definicjePol.Clear();
            definicjePol.Add(new DefPolTabeli(15, "GRozPrzerwyOdlicz", "datetime", 10, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("KPHarmCzP", definicjePol))
                return false;

            //AJKadryKPSkladnikiDodatki
            definicjePol.Clear();
            definicjePol.Add(new DefPolTabeli(28, "DataWaznosciAneksu", "datetime", 10, 0, 0, "", true));
            definicjePol.Add(new DefPolTabeli(29, "CzyProjektEU", "bit", 1, 0, 0, "0", false, "0"));
            definicjePol.Add(new DefPolTabeli(30, "NrWewnProjektu", "varchar", 15, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("KPKHP", definicjePol))
                return false;

            //AJKadryKPPitRoczne
            string tempS;

            // Reads TekstParam for GFKZUSCW from KPParGlob. A null result is replaced by an empty
            // string, so tempS.Length below can always be taken.
            tempS = baza.PolDajStr(" select TekstParam from KPParGlob where SyParam='GFKZUSCW'");
            if (tempS == null)
                tempS = "";

            // Copies that text into Wart_Par1 for algorithm 3 in every KPAlgorytmy row whose
            // KodSkladn starts with S3PPK. tempS is bound to @0 together with DbType.String and
            // its length.
            baza.PolBezW("update KPAlgorytmy set Wart_Par1=@0 where KodSkladn like 'S3PPK%' and NrAlgorytmu=3",
                new object[] { tempS, DbType.String, tempS.Length });

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        // Wersja 4.63
        private bool Wersja4_63()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.63";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList definicjePol = new ArrayList();
            ArrayList spis = new ArrayList();

            //------------
            //Domyslny.mdb
            //XPP.mdb
            //XPK.mdb
            //PPKKorekty
            //------------

            //Odwolania
            string fk = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('PPKSkladki')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table PPKSkladki(
                	IdPPK varchar(20) NOT NULL,
                    NrEwid int not null,
	                Rok int NOT NULL,
                    mies int not null,
	                Kwota1 decimal (12,2) NOT NULL,
	                Kwota2 decimal (12,2) NOT NULL,
	                Kwota3 decimal (12,2) NOT NULL,
	                Kwota4 decimal (12,2) NOT NULL,
                    PodstSkladkaObnizona char(1) not null,
	                Oper VARCHAR(10) NOT NULL,
	                DataCzas DATETIME NOT NULL)

                    alter table PPKSkladki
                        add constraint PPKSkladki_PK primary key clustered(IdPPK, NrEwid, Rok, Mies)

                    alter table PPKSkladki
                        add constraint XFirmaCechyPPK_PPKSkladki_FK1 foreign key 
                            (IdPPK)
                        references XFirmaCechyPPK
                            (IdPPK)
                            on update cascade on delete cascade
                end
            ";
            // PPKSkladki and PPKKorekty have the same columns and the same key (IdPPK, NrEwid,
            // Rok, Mies). Both reference XFirmaCechyPPK, so that table must exist. Deleting an
            // IdPPK there removes its rows from both tables.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PPKSkladki: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            fk = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('PPKKorekty')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table PPKKorekty(
                	IdPPK varchar(20) NOT NULL,
                    NrEwid int not null,
	                Rok int NOT NULL,
                    mies int not null,
	                Kwota1 decimal (12,2) NOT NULL,
	                Kwota2 decimal (12,2) NOT NULL,
	                Kwota3 decimal (12,2) NOT NULL,
	                Kwota4 decimal (12,2) NOT NULL,
                    PodstSkladkaObnizona char(1) not null,
	                Oper VARCHAR(10) NOT NULL,
	                DataCzas DATETIME NOT NULL)

                    alter table PPKKorekty
                        add constraint PPKKorekty_PK primary key clustered(IdPPK, NrEwid, Rok, Mies)

                    alter table PPKKorekty
                        add constraint XFirmaCechyPPK_PPKKorekty_FK1 foreign key 
                            (IdPPK)
                        references XFirmaCechyPPK
                            (IdPPK)
                            on update cascade on delete cascade
                end
            ";
            try
            {
                // This script runs in a separate transaction, so PPKSkladki stays created if this
                // one fails.
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PPKKorekty: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        // Wersja 4.64
        private bool Wersja4_64()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.64";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList definicjePol = new ArrayList();
            ArrayList spis = new ArrayList();

            //------------
            //AJTrwaleAmortyzowane
            //------------

            if (analBazy.CzyJestTabela("AMDefKont"))
            {
                // This block runs only when AMDefKont exists, so a database without that table
                // passes version 4.64 unchanged. The single entry goes to ZmienDefPol rather than
                // DodajPolaDoTabeli, and a false result ends the method.
                definicjePol.Clear();
                definicjePol.Add(new DefPolTabeli(0, "UdzialProcent", "decimal", 0, 9, 6, "", false));
                if (!analBazy.ZmienDefPol("AMDefKont", definicjePol))
                    return false;
            }

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        // Wersja 4.65
        private bool Wersja4_65()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.65";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList definicjePol = new ArrayList();
            ArrayList spis = new ArrayList();

            //------------
            //XGS.mdb, XGKP.mdb, XFK.mdb
            //------------

            //XIDokObceGrupy
            definicjePol.Clear();
            // The column goes to XIDokObceGrupy before the new tables are created. A failure here
            // returns false before any table script has run.
            definicjePol.Add(new DefPolTabeli(9, "CzyDoJednegoDowodu", "bit", 1, 0, 9, "0", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("XIDokObceGrupy", definicjePol))
                return false;

            //Odwolania
            string fk = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FKDowUstawieniaOperatorObEw')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table FKDowUstawieniaOperatorObEw(
                    OkresO smallint not null,
                    Operatr varchar(10) not null,
                    SySlow varchar(3) not null,
                    CzySySlow bit not null,
                    AnalitykaDomyslna varchar(20) not null,
            	    OperZaloz varchar(10) not null,
            	    DataCzasZaloz datetime not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table FKDowUstawieniaOperatorObEw
                        add constraint FKDowUstawieniaOperatorObEw_PK primary key clustered(OkresO, Operatr, SySlow)
                end
            ";
            // FKDowUstawieniaOperatorObEw has no foreign key, so it depends on no other table. Its
            // key allows one row per OkresO, Operatr and SySlow.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKDowUstawieniaOperatorObEw: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            fk = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FKDokPozObEw')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE FKDokPozObEw
                    (
                          OkresO SMALLINT NOT NULL,
                          Rok SMALLINT NOT NULL,
                          Mies SMALLINT NOT NULL,
                          DowodNr VARCHAR(15) NOT NULL,
                          DokLp SMALLINT NOT NULL,
                          DokLpPoz SMALLINT NOT NULL,
                          SySlow VARCHAR(3) NOT NULL,
                          Analityka VARCHAR(20) NOT NULL,
                          Oper VARCHAR(10) NOT NULL,
                          DataCzas DATETIME NOT NULL DEFAULT (GETDATE())
                    )

                    ALTER TABLE FKDokPozObEw 
                        ADD CONSTRAINT FKDokPozObEw_PK PRIMARY KEY clustered (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz, SySlow)

                    ALTER TABLE FKDokPozObEw 
                        ADD CONSTRAINT FKDokPoz_FKDokPozObEw_FK1 FOREIGN KEY 
                            (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz)
                        REFERENCES FKDokPoz(OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz)
                        ON UPDATE CASCADE ON DELETE CASCADE
                end
            ";
            // FKDokPozObEw hangs off FKDokPoz through the six-column position key and adds SySlow
            // to its own key, so a position can hold one Analityka per SySlow. Deleting the
            // position cascades here. DataCzas falls back to GETDATE() when an insert omits it.
            try
            {
                // FKDokPoz must already exist with these six key columns and matching types, or
                // adding the foreign key fails and the whole script is closed with false.
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKDokPozObEw: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            fk = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XIPozDoDObEw')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE XIPozDoDObEw
                    (
                          Rok SMALLINT NOT NULL,
                          RodzajDokumentow CHAR(1) NOT NULL,
                          NrSystemu CHAR(1) NOT NULL,
                          CzyZaksFK BIT NOT NULL,
                          Info1 VARCHAR(15) NOT NULL,
                          Info2 VARCHAR(15) NOT NULL,
                          Info3 VARCHAR(15) NOT NULL,
                          NrDokumentu VARCHAR(30) NOT NULL,
                          Indeks VARCHAR(15) NOT NULL,
                          LpPozDok INT NOT NULL,
                          KluczGlowny VARCHAR(30) NOT NULL,
                          Analityka VARCHAR(20) NOT NULL,
                          SySlow VARCHAR(3) NOT NULL,
                          SyAnal VARCHAR(20) NOT NULL,
                          Oper VARCHAR(10) NOT NULL,
                          DataCzas DATETIME NOT NULL DEFAULT (GETDATE())
                    )

                    ALTER TABLE XIPozDoDObEw                         
                        ADD CONSTRAINT XIPozDoDObEw_PK PRIMARY KEY clustered(Rok, RodzajDokumentow, NrSystemu, CzyZaksFK, Info1, Info2, Info3, NrDokumentu, Indeks, LpPozDok, KluczGlowny, Analityka, SySlow)
                    
                    ALTER TABLE XIPozDoDObEw 
                        ADD CONSTRAINT XIPozDoD_XIPozDoDObEw_FK1 FOREIGN KEY 
                            (Rok, RodzajDokumentow, NrSystemu, CzyZaksFK, Info1, Info2, Info3, NrDokumentu, Indeks, LpPozDok, KluczGlowny, Analityka)
                        REFERENCES XIPozDoD
                            (Rok, RodzajDokumentow, NrSystemu, CzyZaksFK, Info1, Info2, Info3, NrDokumentu, Indeks, LpPozDok, KluczGlowny, Analityka)
                        ON UPDATE CASCADE ON DELETE CASCADE
                end
            ";
            // XIPozDoDObEw repeats the twelve-column key of XIPozDoD and adds SySlow. XIPozDoD
            // must exist with exactly those columns for the foreign key to be created. SyAnal is
            // outside the key, so only one SyAnal is stored per SySlow.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XIPozDoDObEw: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        // Wersja 4.66
        private bool Wersja4_66()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.66";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList definicjePol = new ArrayList();
            ArrayList spis = new ArrayList();

            // Version 4.66 has no structural changes. The method still turns DajSingleMode on and
            // off, so it can fail only in those two calls.
            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        // Wersja 4.67
        private bool Wersja4_67()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.67";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList definicjePol = new ArrayList();
            ArrayList spis = new ArrayList();

            //------------
            //XCRM.mdb
            //------------

            if (analBazy.CzyJestTabela("CZCennikPodstawowy"))
                baza.PolBezW("drop table CZCennikPodstawowy");

            //CZBudynki
            definicjePol.Clear();
            // CZCennikPodstawowy above is dropped only when it exists, so a rerun skips the drop.
            // KodMiasta and KodUlicy of CZBudynki then go to ZmienDefPol as smallint entries, and
            // a false result ends the method.
            definicjePol.Add(new DefPolTabeli(0, "KodMiasta", "smallint", 4, 4, 0, "", true));
            definicjePol.Add(new DefPolTabeli(0, "KodUlicy", "smallint", 4, 4, 0, "", true));
            if (!analBazy.ZmienDefPol("CZBudynki", definicjePol))
                return false;

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        // Wersja 4.68
        private bool Wersja4_68()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.68";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList definicjePol = new ArrayList();
            ArrayList spis = new ArrayList();

            //------------
            //XCRM.mdb
            //------------

            //Odwolania
            analBazy.UsunFKMiedzyTabelami("CZBudynki", "CZCennikiBudynki");

            // The result of UsunFKMiedzyTabelami for CZBudynki and CZCennikiBudynki is not
            // checked. This point is therefore reached whenever DajSingleMode(true) succeeded.
            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        // Wersja 4.69
        private bool Wersja4_69()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.69";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList definicjePol = new ArrayList();
            ArrayList spis = new ArrayList();

            //------------
            //XFK.mdb FK
            //------------

            string fk = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FKDokZnaczniki')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin

                    CREATE TABLE FKDokZnaczniki
                    (
                        OkresO SMALLINT NOT NULL,
                        Rok SMALLINT NOT NULL,
                        Mies SMALLINT NOT NULL,
                        DowodNr VARCHAR(15) NOT NULL,
                        DokLp SMALLINT NOT NULL,
                        ZnacznikiGrupa VARCHAR(6) NOT NULL,
                        ZnacznikiSymb VARCHAR(10) NOT NULL,
                        Oper VARCHAR(10) NOT NULL,
                        DataCzas DATETIME NOT NULL
                    )

                    ALTER TABLE FKDokZnaczniki 
                        ADD CONSTRAINT FKDokZnaczniki_PK PRIMARY KEY clustered(OkresO, Rok, Mies, DowodNr, DokLp, ZnacznikiGrupa, ZnacznikiSymb)

                    ALTER TABLE FKDokZnaczniki 
                        ADD CONSTRAINT FKDokNag_FKDokZnaczniki_FK1 FOREIGN KEY
                            (OkresO, Rok, Mies, DowodNr, DokLp)
                        REFERENCES FKDokNag
                            (OkresO, Rok, Mies, DowodNr, DokLp) 
                            ON UPDATE CASCADE ON DELETE CASCADE

                    ALTER TABLE FKDokZnaczniki 
                        ADD CONSTRAINT FKZnacznikiWykaz_FKDokZnaczniki_FK1 FOREIGN KEY
                            (OkresO, ZnacznikiGrupa, ZnacznikiSymb)
                        REFERENCES FKZnacznikiWykaz
                            (OkresO, ZnacznikiGrupa, ZnacznikiSymb)
                            on update no action on delete no action
                end
            ";
            // FKDokZnaczniki needs both FKDokNag and FKZnacznikiWykaz to exist. Deleting a
            // document header cascades to its markers. A FKZnacznikiWykaz row still used here
            // cannot be deleted or have its key changed, because that foreign key uses NO ACTION.
            try
            {
                // This runs in its own transaction, so the XIDok table below is attempted only
                // after FKDokZnaczniki has committed.
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKDokZnaczniki: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //------------
            //XIDok.mdb XIDok
            //------------

            fk = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XIDokDoDZnaczniki')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE XIDokDoDZnaczniki
                        (
                            Rok SMALLINT NOT NULL,
                            RodzajDokumentow CHAR(1) NOT NULL,
                            NrSystemu CHAR(1) NOT NULL,
                            CzyZaksFK BIT NOT NULL,
                            Info1 VARCHAR(15) NOT NULL,
                            Info2 VARCHAR(15) NOT NULL,
                            Info3 VARCHAR(15) NOT NULL,
                            NrDokumentu VARCHAR(30) NOT NULL,
                            Analityka VARCHAR(20) NOT NULL,
                            KluczGlowny VARCHAR(30) NOT NULL,
                            ZnacznikiGrupa VARCHAR(6) NOT NULL,
                            ZnacznikiSymb VARCHAR(10) NOT NULL,
                            Oper VARCHAR(10) NOT NULL,
                            DataCzas DATETIME NOT NULL)

                    ALTER TABLE XIDokDoDZnaczniki 
                        ADD CONSTRAINT XIDokDoDZnaczniki_PK PRIMARY KEY
                            (Rok, RodzajDokumentow, NrSystemu, CzyZaksFK, Info1, Info2, Info3, NrDokumentu, Analityka, KluczGlowny, ZnacznikiGrupa, ZnacznikiSymb)

                    ALTER TABLE XIDokDoDZnaczniki 
                        ADD CONSTRAINT XIDokDoD_XIDokDoDZnaczniki_FK1 FOREIGN KEY
                            (Rok, RodzajDokumentow, NrSystemu, CzyZaksFK, Info1, Info2, Info3, NrDokumentu, KluczGlowny, Analityka)
                        REFERENCES XIDokDoD
                            (Rok, RodzajDokumentow, NrSystemu, CzyZaksFK, Info1, Info2, Info3, NrDokumentu, KluczGlowny, Analityka) 
                            ON DELETE CASCADE ON UPDATE CASCADE
                end
            ";
            // The foreign key to XIDokDoD lists KluczGlowny before Analityka, the reverse of this
            // table's primary key order. The columns pair by position within the two foreign key
            // lists, which match each other. XIDokDoDZnaczniki_PK does not say clustered, so SQL
            // Server makes it clustered by default on the new table.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(fk);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XIDokDoDZnaczniki: " + ex.ToString();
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
        /// Version 4.70 makes no schema changes. The method only shows the splash when
        /// pokazujKomunikaty is set, calls DajSingleMode(true) and then DajSingleMode(false), and
        /// returns true unless one of those two calls fails.
        /// </summary>
        private bool Wersja4_70()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.70";
            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList definicjePol = new ArrayList();
            ArrayList spis = new ArrayList();

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
    }
}

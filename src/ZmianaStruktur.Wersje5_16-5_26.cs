/*
 * Brings the database structures up through versions 5.16 to 5.26, with one private method per
 * version that returns true on success and false to stop. Every method uses the same frame: set
 * the splash text and show the splash when pokazujKomunikaty is on, call
 * analBazy.DajSingleMode(true), apply its changes, then hide the splash and call
 * DajSingleMode(false). Field additions, column redefinitions and foreign keys go through analBazy
 * helpers that take an ArrayList of DefPolTabeli or KluczeObce objects. New tables are created by
 * raw SQL run through baza inside a transaction. SQL errors are stored in the static
 * ostatniKomunikat, and some versions also copy or fill data after changing the structure.
 */
using System;

using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Net.Mail;
using System.Windows.Forms;

using Infra.Bazy;
using Infra.Formy;



namespace Infra.Narzedzia
{
    /// <summary>
    /// Aktualizacja struktur bazy. 
    /// </summary>
    public partial class ZmianaStruktur
    {
        // *******************************************************************
        #region v5_16 

        private bool Wersja5_16()
        {
            // The text is always assigned; only showing the splash depends on pokazujKomunikaty.
            this.splash.Napis = "Zmieniam struktury do wersji 5.16";
            if (ZmianaStruktur.pokazujKomunikaty)
            {
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    this.splash.Show();
                }
            }

            // The changes below run only after DajSingleMode(true) reports success, so a false
            // result stops the step before any structure is touched. Any later false return in
            // this method exits without reaching the Hide and DajSingleMode(false) calls at the
            // end.
            if (!this.analBazy.DajSingleMode(true))
                return false;

            // One ArrayList is reused for every batch of definitions. It is cleared before each
            // batch so that fields meant for one table are not sent again to the next.
            ArrayList al = new ArrayList();

            #region MDTKaucje MDTKaucjeW Dodaj pola 
            //dodaj pola 
            al.Clear();
            // The same five fields go to MDTKaucje, MDTKaucjeW and MDTKaucjeWITD, so the three
            // tables get matching columns. The decimal entries pass "0", false and "0", while the
            // datetime entries pass an empty string and true.
            al.Add(new DefPolTabeli(8, "KwotaPrzeksiegowania", "decimal", 0, 10, 2, "0", false, "0"));
            al.Add(new DefPolTabeli(9, "DataPrzeksiegowaniaZ", "datetime", 10, 0, 0, "", true));
            al.Add(new DefPolTabeli(10, "KwotaPrzeksiegowaniaZ", "decimal", 0, 10, 2, "0", false, "0"));
            al.Add(new DefPolTabeli(11, "DataPrzeksiegowaniaN", "datetime", 10, 0, 0, "", true));
            al.Add(new DefPolTabeli(12, "KwotaPrzeksiegowaniaN", "decimal", 0, 10, 2, "0", false, "0"));
            // A false result from DodajPolaDoTabeli ends the whole version step at once, and
            // MDTKaucjeW and MDTKaucjeWITD are then left without the new fields.
            if (!this.analBazy.DodajPolaDoTabeli("MDTKaucje", al)) return false;

            //dodaj pola 
            al.Clear();
            // These are the same definitions as above, rebuilt because Clear emptied the list
            // after it was used for MDTKaucje.
            al.Add(new DefPolTabeli(8, "KwotaPrzeksiegowania", "decimal", 0, 10, 2, "0", false, "0"));
            al.Add(new DefPolTabeli(9, "DataPrzeksiegowaniaZ", "datetime", 10, 0, 0, "", true));
            al.Add(new DefPolTabeli(10, "KwotaPrzeksiegowaniaZ", "decimal", 0, 10, 2, "0", false, "0"));
            al.Add(new DefPolTabeli(11, "DataPrzeksiegowaniaN", "datetime", 10, 0, 0, "", true));
            al.Add(new DefPolTabeli(12, "KwotaPrzeksiegowaniaN", "decimal", 0, 10, 2, "0", false, "0"));
            if (!this.analBazy.DodajPolaDoTabeli("MDTKaucjeW", al)) return false;
            #endregion

            #region MDTKaucjeWITD
            //dodaj pola 
            al.Clear();
            al.Add(new DefPolTabeli(8, "KwotaPrzeksiegowania", "decimal", 0, 10, 2, "0", false, "0"));
            al.Add(new DefPolTabeli(9, "DataPrzeksiegowaniaZ", "datetime", 10, 0, 0, "", true));
            al.Add(new DefPolTabeli(10, "KwotaPrzeksiegowaniaZ", "decimal", 0, 10, 2, "0", false, "0"));
            al.Add(new DefPolTabeli(11, "DataPrzeksiegowaniaN", "datetime", 10, 0, 0, "", true));
            al.Add(new DefPolTabeli(12, "KwotaPrzeksiegowaniaN", "decimal", 0, 10, 2, "0", false, "0"));
            // The fields are added before the key below is described, and the step stops here if
            // the additions fail.
            if (!this.analBazy.DodajPolaDoTabeli("MDTKaucjeWITD", al)) return false;

            //dodaj klucz obcy
            al.Clear();
            // Describes the key MDTDluznicyWITD_MDTKaucjeWITD_FK1 on column Dluznik toward
            // MDTDluznicyWITD, with "no action" for both update and delete.
            al.Add(new KluczeObce("MDTDluznicyWITD_MDTKaucjeWITD_FK1", "MDTDluznicyWITD", "Dluznik", "no action", "no action"));
            this.analBazy.DodajFK("MDTKaucjeWITD", al);
            #endregion 

            #region nowa tabela XRejWysMail
            // The batch first looks in sysobjects for a user table of this name, so running this
            // version again leaves an existing XRejWysMail untouched. The primary key on the
            // identity column Identyfikator is added in the same begin/end block, so it is created
            // only together with a new table.
            string instr = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XRejWysMail')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table XRejWysMail(
                    Identyfikator int IDENTITY(1,1) not null,
                    SySlow varchar(3) not null,
                    SyKth varchar(15) not null,
                    KthNazwaSkr varchar(35) NOT NULL,                    
                    Mail varchar(128) not null,
                    DataWys datetime not null,
                    Temat varchar(256) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table XRejWysMail
                        add constraint XRejWysMail_PK primary key clustered(Identyfikator)
                end
            ";

            // The creation runs in its own transaction opened on baza. The success path closes it
            // with true, and the catch closes it with false before reporting.
            try
            {
                this.baza.OtworzTransakcje();
                this.baza.PolBezW(instr);

                this.baza.ZamknijTransakcje(true);
            }
            catch (Exception ee)
            {
                this.baza.ZamknijTransakcje(false);
                // The table-name prefix shows which block failed, followed by the full exception
                // text including its stack trace. The static ostatniKomunikat keeps this value
                // after the method returns until something overwrites it.
                ZmianaStruktur.ostatniKomunikat = "XRejWysMail: " + ee.ToString();
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    // The message box appears only when pokazujKomunikaty is set; otherwise the
                    // failure shows only through the false return and ostatniKomunikat.
                    MessageBox.Show(ZmianaStruktur.ostatniKomunikat);
                }
                return false;
            }
            #endregion

            // This point is reached only when no earlier return was taken.
            this.splash.Hide();

            // Leaving single mode can itself fail, and then the version reports false even though
            // all its changes were already applied.
            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        #endregion

        // *******************************************************************
        #region v5_17

        private bool Wersja5_17()
        {
            // Uses the same frame as Wersja5_16. All the work of this version is done through two
            // raw SQL batches.
            this.splash.Napis = "Zmieniam struktury do wersji 5.17";
            if (ZmianaStruktur.pokazujKomunikaty)
            {
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    this.splash.Show();
                }
            }

            if (!this.analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();



            #region nowa tabela FAKorPozDodInfo
            // FAKorPozDodInfo uses the same five key columns as FAKorPoz for both its primary key
            // and its foreign key, so there is at most one row per FAKorPoz row. The cascading
            // update and delete rules make each row follow its parent's key changes and removal.
            string instr = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FAKorPozDodInfo')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table FAKorPozDodInfo(
                   [RejestrKorekt] [varchar](8) NOT NULL,
                   [NrKorekty] [int] NOT NULL,
                   [RokKorekty] [int] NOT NULL,
                   [MiesiacKorekty] [int] NOT NULL,
                   [Lp] [int] NOT NULL,
                   [ExtKlucz] [varchar](25) NOT NULL,
                   [ExtInfo] [varchar](100) NOT NULL,
               	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table FAKorPozDodInfo
                        add constraint FAKorPozDodInfo_PK primary key clustered(RejestrKorekt, NrKorekty, RokKorekty, MiesiacKorekty, Lp)

                    alter table FAKorPozDodInfo
                        add constraint FAKorPoz_FAKorPozDodInfo_FK1 foreign key 
                            (RejestrKorekt, NrKorekty, RokKorekty, MiesiacKorekty, Lp)
                        references FAKorPoz
                            (RejestrKorekt, NrKorekty, RokKorekty, MiesiacKorekty, Lp)
                            on update cascade on delete cascade
                end
            ";

            // Each new table gets its own transaction. If FAKorNagDodInfo below fails,
            // FAKorPozDodInfo has already been closed with true, and a rerun skips it through the
            // existence check.
            try
            {
                this.baza.OtworzTransakcje();
                this.baza.PolBezW(instr);

                this.baza.ZamknijTransakcje(true);
            }
            catch (Exception ee)
            {
                this.baza.ZamknijTransakcje(false);
                ZmianaStruktur.ostatniKomunikat = "FAKorPozDodInfo: " + ee.ToString();
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    MessageBox.Show(ZmianaStruktur.ostatniKomunikat);
                }
                return false;
            }

            // The four-column counterpart keyed like FAKorNag also has cascading rules, so there
            // is at most one row per FAKorNag row.
            instr = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FAKorNagDodInfo')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table FAKorNagDodInfo(
                   [RejestrKorekt] [varchar](8) NOT NULL,
                   [NrKorekty] [int] NOT NULL,
                   [RokKorekty] [int] NOT NULL,
                   [MiesiacKorekty] [int] NOT NULL,
                   [ExtKlucz] [varchar](25) NOT NULL,
                   [ExtInfo] [varchar](100) NOT NULL,
               	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table FAKorNagDodInfo
                        add constraint FAKorNagDodInfo_PK primary key clustered(RejestrKorekt, NrKorekty, RokKorekty, MiesiacKorekty)

                    alter table FAKorNagDodInfo
                        add constraint FAKorNag_FAKorNagDodInfo_FK1 foreign key 
                            (RejestrKorekt, NrKorekty, RokKorekty, MiesiacKorekty)
                        references FAKorNag
                            (RejestrKorekt, NrKorekty, RokKorekty, MiesiacKorekty)
                            on update cascade on delete cascade
                end
            ";

            try
            {
                this.baza.OtworzTransakcje();
                this.baza.PolBezW(instr);

                this.baza.ZamknijTransakcje(true);
            }
            catch (Exception ee)
            {
                this.baza.ZamknijTransakcje(false);
                // The prefix differs from the block above so that ostatniKomunikat tells the two
                // tables apart.
                ZmianaStruktur.ostatniKomunikat = "FAKorNagDodInfo: " + ee.ToString();
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    MessageBox.Show(ZmianaStruktur.ostatniKomunikat);
                }
                return false;
            }

            #endregion

            this.splash.Hide();

            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }
        #endregion

        // *******************************************************************
        #region v5_18

        private bool Wersja5_18()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 5.18";
            if (ZmianaStruktur.pokazujKomunikaty)
            {
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    this.splash.Show();
                }
            }

            // If single mode cannot be entered, none of the DecyzjaZ fields or keys below are
            // added.
            if (!this.analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            #region dodaj pole DecyzjaZ MDTKaucjeW MDTKaucjeWITD MDTKaucje
            al.Clear();
            // Each of the three tables gets DecyzjaZ first and then a foreign key on it. The
            // column has to exist before DodajFK can refer to it, which is why the field and key
            // calls alternate for each table.
            al.Add(new DefPolTabeli(2, "DecyzjaZ", "varchar", 128, 0, 0, "", true));
            if (!this.analBazy.DodajPolaDoTabeli("MDTKaucje", al)) return false;

            al.Clear();
            // MDTKaucje.DecyzjaZ points to MDTDecyzje. The W and WITD tables below point to
            // MDTDecyzjeW and MDTDecyzjeWITD, and all three keys use "no action" rules.
            al.Add(new KluczeObce("MDTDecyzje_MDTKaucje_FK2", "MDTDecyzje", "DecyzjaZ", "no action", "no action"));
            if (!this.analBazy.DodajFK("MDTKaucje", al)) return false;

            //dodaj pole DecyzjaZ do MDTKaucjeW
            al.Clear();
            al.Add(new DefPolTabeli(2, "DecyzjaZ", "varchar", 128, 0, 0, "", true));
            if (!this.analBazy.DodajPolaDoTabeli("MDTKaucjeW", al)) return false;

            //dodaj klucz obcy 
            al.Clear();
            al.Add(new KluczeObce("MDTDecyzje_MDTKaucjeW_FK2", "MDTDecyzjeW", "DecyzjaZ", "no action", "no action"));
            // Here the DodajFK result is checked, so a key that cannot be added stops the version
            // before the WITD table is changed.
            if (!this.analBazy.DodajFK("MDTKaucjeW", al)) return false;

            //dodaj pole DecyzjaZ do MDTKaucjeWITD
            al.Clear();
            al.Add(new DefPolTabeli(2, "DecyzjaZ", "varchar", 128, 0, 0, "", true));
            if (!this.analBazy.DodajPolaDoTabeli("MDTKaucjeWITD", al)) return false;

            //dodaj klucz obcy 
            al.Clear();
            al.Add(new KluczeObce("MDTDecyzje_MDTKaucjeWITD_FK2", "MDTDecyzjeWITD", "DecyzjaZ", "no action", "no action"));
            if (!this.analBazy.DodajFK("MDTKaucjeWITD", al)) return false;
            #endregion 

            this.splash.Hide();

            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        #endregion

        // *******************************************************************
        #region v5_19

        private bool Wersja5_19()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 5.19";
            if (ZmianaStruktur.pokazujKomunikaty)
            {
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    this.splash.Show();
                }
            }

            if (!this.analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            #region KPLimityMc KPLimityRok StalaKorektaWyniku
            al.Clear();
            // StalaKorektaWyniku is added with identical definitions to both KPLimityMc and
            // KPLimityRok, and each call is checked on its own.
            al.Add(new DefPolTabeli(9, "StalaKorektaWyniku", "decimal", 0, 10, 2, "0", false, "0"));
            if (!this.analBazy.DodajPolaDoTabeli("KPLimityMc", al)) return false;

            al.Clear();
            al.Add(new DefPolTabeli(9, "StalaKorektaWyniku", "decimal", 0, 10, 2, "0", false, "0"));
            if (!this.analBazy.DodajPolaDoTabeli("KPLimityRok", al)) return false;

            al.Clear();
            // KPPodatki gets UlgaKlasaSrednia as a decimal field. Version 5.25 adds a bit field
            // with the same name to a different table, KPPodatkiOswiadczRok.
            al.Add(new DefPolTabeli(28, "UlgaKlasaSrednia", "decimal", 0, 10, 2, "0", false, "0"));
            if (!this.analBazy.DodajPolaDoTabeli("KPPodatki", al)) return false;
            #endregion 

            this.splash.Hide();

            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        #endregion

        // *******************************************************************
        #region v5_20

        private bool Wersja5_20()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 5.20";
            if (ZmianaStruktur.pokazujKomunikaty)
            {
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    this.splash.Show();
                }
            }

            if (!this.analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            #region XTPKOpis NzKonta
            al.Clear();
            //zmien pole NzKonta 
            al.Add(new DefPolTabeli(0, "NzKonta", "varchar", 75, 0, 0, "", false));
            // ZmienDefPol changes an existing column instead of adding one. Here NzKonta in
            // XTPKOpis is redefined as a varchar of length 75 with the false flag, and the first
            // argument is 0 rather than a position-like number.
            if (!this.analBazy.ZmienDefPol("XTPKOpis", al)) 
                return false;
            #endregion 

            this.splash.Hide();

            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        #endregion

        // *******************************************************************
        #region v5_21

        private bool Wersja5_21()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 5.21";
            if (ZmianaStruktur.pokazujKomunikaty)
            {
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    this.splash.Show();
                }
            }

            if (!this.analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            #region nowa tabela FKRSAquaZaplaty
            // The table is keyed by FKDekretKlucz, NrPozycjiRozr and LpZap. The four columns of
            // the second foreign key are declared null, so a row may have no FKRDekretyRozliczenia
            // match. Both keys are created here with "no action" rules; version 5.23 rebuilds them
            // with other rules.
            string instr = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FKRSAquaZaplaty')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table FKRSAquaZaplaty(
                   FKDekretKlucz varchar(50) not null,
                   NrPozycjiRozr smallint not null,
                   LpZap smallint not null,
                   OkresORozliczenia smallint null,
                   RokRozliczenia smallint null,
                   MiesRozliczenia smallint null,
                   NrRozliczenia varchar(50) null,
                   Status varchar(2) not null,
                   Opis varchar (256) not null,                 
                   KwotaZap decimal (12,2) not null, 
                   KwotaOds decimal (12,2) not null,
                   DataZap datetime not null,
                   IdFaktury varchar (25) null,
                   Numeracja_id bigint not null,        
                   Numer_raportu_id bigint not null)

                    alter table FKRSAquaZaplaty
                        add constraint FARSAquaZaplaty_PK primary key clustered(FKDekretKlucz, NrPozycjiRozr, LpZap)

                    alter table FKRSAquaZaplaty
                        add constraint FKDekretyKlucz_FKRSAquaZaplaty_FK1 foreign key 
                            (FKDekretKlucz)
                        references FKDekretyKlucz
                            (FKDekretKlucz)
                            on update no action on delete no action

                    alter table FKRSAquaZaplaty
                        add constraint FKRDekretyRozliczenia_FKRSAquaZaplaty_FK1 foreign key 
                            (OkresORozliczenia, RokRozliczenia, MiesRozliczenia, NrRozliczenia)
                        references FKRDekretyRozliczenia
                            (OkresORozliczenia, RokRozliczenia, MiesRozliczenia, NrRozliczenia)
                            on update no action on delete no action
                end
            ";

            // As in the earlier versions, the existence check and the constraints run as one batch
            // inside a single transaction.
            try
            {
                this.baza.OtworzTransakcje();
                this.baza.PolBezW(instr);

                this.baza.ZamknijTransakcje(true);
            }
            catch (Exception ee)
            {
                this.baza.ZamknijTransakcje(false);
                ZmianaStruktur.ostatniKomunikat = "FKRSAquaZaplaty: " + ee.ToString();
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    MessageBox.Show(ZmianaStruktur.ostatniKomunikat);
                }
                return false;
            }
            #endregion

            this.splash.Hide();

            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        #endregion

        // *******************************************************************
        #region v5_22
        private bool Wersja5_22()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 5.22";
            if (ZmianaStruktur.pokazujKomunikaty)
            {
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    this.splash.Show();
                }
            }

            if (!this.analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            #region KPParNiedziela
            // KPParNiedziela is keyed only by OdDnia, so each starting date can hold one set of
            // values.
            string instr = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('KPParNiedziela')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table KPParNiedziela(
                   OdDnia datetime not null,
                   DtPoczN smallint not null,
                   GodzPoczN decimal(6,2) not null,
                   IloscGodzin decimal(6,2) not null,
                   Oper varchar(10) not null,
                   DataCzas datetime not null)

                    alter table KPParNiedziela
                        add constraint KPParNiedziela_PK primary key clustered(OdDnia)
                end
            ";

            try
            {
                this.baza.OtworzTransakcje();

                this.baza.PolBezW(instr);

                this.baza.ZamknijTransakcje(true);
            }
            catch (Exception ee)
            {
                this.baza.ZamknijTransakcje(false);
                ZmianaStruktur.ostatniKomunikat = "KPParNiedziela: " + ee.ToString();
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    MessageBox.Show(ZmianaStruktur.ostatniKomunikat);
                }
                return false;
            }
            #endregion

            #region KPWyplatyRaport - zmien pole Komentarz
            // Komentarz in KPWyplatyRaport is redefined as a varchar of length 100. A false result
            // ends the version before the tax-form data below is copied.
            al.Clear();
            al.Add(new DefPolTabeli(0, "Komentarz", "varchar", 100, 0, 0, "", false));
            if (!this.analBazy.ZmienDefPol("KPWyplatyRaport", al))
                return false;
            #endregion 

            // The three blocks below seed 2021 rows of KPTPrzychPIT from the 2020 rows of the same
            // form. Each block is guarded by a count of existing 2021 rows for its form number, so
            // once any such row exists the block is skipped and a rerun inserts no duplicates.
            DataTable dt = new DataTable();
            dt = this.baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2021 and SymbPit='PIT-11' and NumerWzoru=27");
            if (dt.Rows.Count <= 0)
            {
                // The XSlFormularzePodatkowe entry has its own not-exists guard because it can
                // already be present while the 2021 field rows are not, for example after a run in
                // which 2020 had no rows to copy.
                instr = @"if not exists 
                (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-11' and Rok = 2021 and NumerWzoru = 27)
                insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, 
                    McOd, Opis, ProgramObslugi, Oper, DataCzas) 
                values
                ('PIT-11', 2021, 27, 1, 'Inf. o dochodach z innych źródeł oraz o doch. i pobranych zalicz. na pod. doch.', 'ePodatnik', 'Instalacja', getdate())";

                // These statements run outside any transaction or try/catch, so an exception here
                // leaves the method directly instead of being stored in ostatniKomunikat.
                this.baza.PolBezW(instr);

                // The source rows are the 2020 PIT-11 entries with NumerWzoru 26. If there are
                // none, nothing is copied, and the count above will again find zero 2021 rows on
                // the next run.
                dt = this.baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2020 and SymbPit='PIT-11' and NumerWzoru=26");
                string kodPrzych;
                int nrPolaPrzych;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    kodPrzych = dt.Rows[i]["KodPrzych"].ToString();
                    // A DBNull field number becomes the marker -1, which later sends DBNull to the
                    // insert. Any other value must parse as an int, or int.Parse throws.
                    nrPolaPrzych = dt.Rows[i]["NrPolaPrzych"] == DBNull.Value ? -1 : int.Parse(dt.Rows[i]["NrPolaPrzych"].ToString());

                    // Five field numbers are renumbered for form 27. The else-if chain applies at
                    // most one mapping, so 75 becomes 81 and is not then carried on to 87 by the
                    // earlier 81 test. A number outside the five, such as 50, is copied unchanged.
                    if (nrPolaPrzych == 64)
                        nrPolaPrzych = 70;
                    else if (nrPolaPrzych == 81)
                        nrPolaPrzych = 87;
                    else if (nrPolaPrzych == 79)
                        nrPolaPrzych = 85;
                    else if (nrPolaPrzych == 77)
                        nrPolaPrzych = 83;
                    else if (nrPolaPrzych == 75)
                        nrPolaPrzych = 81;

                    // @0 and @1 are bound from value, DbType and length triples. KodPrzych goes in
                    // as an AnsiString of its own length, and the field number goes in as Int16 or
                    // DBNull, with length 1 for the null case and 2 otherwise. The year, symbol
                    // and form number are literals in the SQL.
                    this.baza.PolBezW(@"insert into KPTPrzychPIT(Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                                    values (2021, @0, 'PIT-11', 27, @1, 'INSTALACJA', GetDate())",
                                                        kodPrzych, DbType.AnsiString, kodPrzych.Length,
                                                        nrPolaPrzych < 0 ? DBNull.Value : (object)nrPolaPrzych,
                                                        DbType.Int16, nrPolaPrzych < 0 ? 1 : 2);
                }
            }

            // PIT-4R follows the same guard-then-copy pattern, from 2020 form 11 to 2021 form 12.
            dt = this.baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2021 and SymbPit='PIT-4R' and NumerWzoru=12");
            if (dt.Rows.Count <= 0)
            {
                instr = @"if not exists 
                (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-4R' and Rok = 2021 and NumerWzoru = 12)
                insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, 
                    McOd, Opis, ProgramObslugi, Oper, DataCzas) 
                values
                ('PIT-4R', 2021, 12, 1, 'Deklaracja roczna o zaliczkach na podatek dochodowy', 'ePodatnik', 'Instalacja', getdate())";

                this.baza.PolBezW(instr);

                // Rows are read in descending NrPolaPrzych order, so the inserts go from the
                // highest field number down. The numbers themselves are copied without remapping.
                dt = this.baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2020 and SymbPit='PIT-4R' and NumerWzoru=11 order by NrPolaPrzych desc");
                string kodPrzych;
                int nrPolaPrzych;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    kodPrzych = dt.Rows[i]["KodPrzych"].ToString();
                    nrPolaPrzych = dt.Rows[i]["NrPolaPrzych"] == DBNull.Value ? -1 : int.Parse(dt.Rows[i]["NrPolaPrzych"].ToString());

                    this.baza.PolBezW(@"insert into KPTPrzychPIT(Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                                    values (2021, @0, 'PIT-4R', 12, @1, 'INSTALACJA', GetDate())",
                                                        kodPrzych, DbType.AnsiString, kodPrzych.Length,
                                                        nrPolaPrzych < 0 ? DBNull.Value : (object)nrPolaPrzych,
                                                        DbType.Int16, nrPolaPrzych < 0 ? 1 : 2);
                }
            }

            // PIT-8AR is copied from 2020 form 10 to 2021 form 11 in the same way, again without
            // renumbering.
            dt = this.baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2021 and SymbPit='PIT-8AR' and NumerWzoru=11");
            if (dt.Rows.Count <= 0)
            {
                instr = @"if not exists 
                (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-8AR' and Rok = 2021 and NumerWzoru = 11)
                insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, 
                    McOd, Opis, ProgramObslugi, Oper, DataCzas) 
                values
                ('PIT-8AR', 2021, 11, 1, 'Deklaracja roczna o zryczałtowanym podatku dochodowym', 'ePodatnik', 'Instalacja', getdate())";

                this.baza.PolBezW(instr);

                dt = this.baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2020 and SymbPit='PIT-8AR' and NumerWzoru=10 order by NrPolaPrzych desc");
                string kodPrzych;
                int nrPolaPrzych;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    kodPrzych = dt.Rows[i]["KodPrzych"].ToString();
                    // Null handling matches the PIT-11 loop: -1 marks a missing field number and
                    // turns into DBNull in the insert.
                    nrPolaPrzych = dt.Rows[i]["NrPolaPrzych"] == DBNull.Value ? -1 : int.Parse(dt.Rows[i]["NrPolaPrzych"].ToString());

                    this.baza.PolBezW(@"insert into KPTPrzychPIT(Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                                    values (2021, @0, 'PIT-8AR', 11, @1, 'INSTALACJA', GetDate())",
                                                        kodPrzych, DbType.AnsiString, kodPrzych.Length,
                                                        nrPolaPrzych < 0 ? DBNull.Value : (object)nrPolaPrzych,
                                                        DbType.Int16, nrPolaPrzych < 0 ? 1 : 2);
                }
            }

            this.splash.Hide();

            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }
        #endregion

        // *******************************************************************
        #region v5_23
        private bool Wersja5_23()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 5.23";
            if (ZmianaStruktur.pokazujKomunikaty)
            {
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    this.splash.Show();
                }
            }

            if (!this.analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();
            ArrayList al1 = new ArrayList();

            // The list returned by UsunFKMiedzyTabelami for this table pair is read as KluczeObce
            // objects. Each key gets new rules and is collected into al1, so that DodajFK
            // recreates the keys on FKRSAquaZaplaty. If the list is empty, DodajFK receives an
            // empty list.
            al = this.analBazy.UsunFKMiedzyTabelami("FKDekretyKlucz","FKRSAquaZaplaty");
            for (int i = 0; i < al.Count; i++)
            {
                KluczeObce KO = (KluczeObce)al[i];
                // With cascade rules, deleting an FKDekretyKlucz row or changing its key now
                // carries through to the matching FKRSAquaZaplaty rows. Under the "no action"
                // rules set in 5.21, such a change was refused while referencing rows existed.
                KO.deleteRule = "cascade";
                KO.updateRule = "cascade";
                al1.Add(KO);
            }           
            this.analBazy.DodajFK("FKRSAquaZaplaty", al1);
            
            // Clearing al1 keeps the first pair's keys out of the second DodajFK call. al is
            // replaced by the next returned list anyway.
            al.Clear();
            al1.Clear();
            al = this.analBazy.UsunFKMiedzyTabelami("FKRDekretyRozliczenia", "FKRSAquaZaplaty");
            for (int i = 0; i < al.Count; i++)
            {
                KluczeObce KO = (KluczeObce)al[i];
                // Deleting an FKRDekretyRozliczenia row now sets OkresORozliczenia,
                // RokRozliczenia, MiesRozliczenia and NrRozliczenia to NULL in the matching
                // FKRSAquaZaplaty rows. This works because 5.21 declared those columns null.
                // Changes to its key cascade.
                KO.deleteRule = "set null";
                KO.updateRule = "cascade";
                al1.Add(KO);
            }
            this.analBazy.DodajFK("FKRSAquaZaplaty", al1);
           
           
            this.splash.Hide();

            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }
        #endregion

        // *******************************************************************
        #region v5_24
        private bool Wersja5_24()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 5.24";
            if (ZmianaStruktur.pokazujKomunikaty)
            {
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    this.splash.Show();
                }
            }

            if (!this.analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();            

            #region CZSkladniki
            //dodaj pole 
            al.Clear();
            // If this addition fails, the CZLokatorzy changes below are skipped as well.
            al.Add(new DefPolTabeli(21, "CzyLiczycProporcje", "bit", 1, 0, 0, "1", false, "1"));
            if (!this.analBazy.DodajPolaDoTabeli("CZSkladniki", al))
                return false;
            #endregion

            #region CZLo
            //dodaj pole 
            al.Clear();
            // NazwaKthDoUmowy passes the quoted literal '' as its text values. The field must
            // exist before the loop below writes to it, which is why the addition comes first and
            // its failure stops the step.
            al.Add(new DefPolTabeli(22, "NazwaKthDoUmowy", "varchar", 80, 0, 0, "''", false, "''"));
            if (!this.analBazy.DodajPolaDoTabeli("CZLokatorzy", al))
                return false;

            DataTable dt = new DataTable();
            // Every CZLokatorzy row is loaded at once. Only rows where WlascicielSySlow or
            // NajemcaSySlow equals "KWO" are updated.
            dt = this.baza.PolDajDT_DA("select * from CZLokatorzy");
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["WlascicielSySlow"].ToString() == "KWO" || dr["NajemcaSySlow"].ToString() == "KWO")
                {
                    // PlatnikWlascicielNajemca chooses which pair is used: "W" takes the
                    // Wlasciciel pair, and any other value takes the Najemca pair. For example, a
                    // row with "N", WlascicielSySlow "KWO" and NajemcaSySlow "ABC" passes the
                    // filter above but looks up the ABC pair.
                    string syKth = dr["PlatnikWlascicielNajemca"].ToString() == "W" ? dr["WlascicielSyKth"].ToString() : dr["NajemcaSyKth"].ToString();
                    string sySlow = dr["PlatnikWlascicielNajemca"].ToString() == "W" ? dr["WlascicielSySlow"].ToString() : dr["NajemcaSySlow"].ToString();

                    DataTable dt1 = new DataTable();
                    // This looks for a row with the same KodBudynku, NrDomu and NrLokalu,
                    // NajemcaSySlow "KWO", and the fixed DataZwolnienia bound as a DateTime
                    // parameter.
                    dt1 = this.baza.PolDajDT_DA(@"select * from CZLokatorzy where NajemcaSySlow='KWO' and DataZwolnienia=@0 and KodBudynku=@1 and NrDomu=@2 and NrLokalu=@3",
                        new DateTime(2021, 9, 30), DbType.DateTime, 10,
                        dr["KodBudynku"].ToString(), DbType.String, dr["KodBudynku"].ToString().Length,
                        dr["NrDomu"].ToString(), DbType.String, dr["NrDomu"].ToString().Length,
                        dr["NrLokalu"].ToString(), DbType.String, dr["NrLokalu"].ToString().Length);

                    // Both branches run the same XSlKth lookup and the same update, so the result
                    // of this query does not change what gets written.
                    if (dt1.Rows.Count <= 0)
                    {
                        // Rows[0] assumes that the SySlow and SyKth pair exists in XSlKth. With no
                        // match the indexer throws, and the loop stops with the earlier rows
                        // already updated, since nothing here runs in a transaction.
                        dt1 = this.baza.PolDajDT_DA("select * from XSlKth where SySlow=@0 and SyKth=@1",
                            sySlow, DbType.String, sySlow.Length,
                            syKth, DbType.String, syKth.Length);

                        // Writes NaSkrKth into NazwaKthDoUmowy for this one row only, selected by
                        // KodBudynku, NrDomu, NrLokalu and LpLokatora. LpLokatora is parsed to int
                        // and bound as Int16 with size 16.
                        this.baza.PolBezW(@"update CZLokatorzy set NazwaKthDoUmowy=@0 where KodBudynku=@1 and NrDomu=@2 and NrLokalu=@3 and LpLokatora=@4",
                           dt1.Rows[0]["NaSkrKth"].ToString(), DbType.String, dt1.Rows[0]["NaSkrKth"].ToString().Length,
                           dr["KodBudynku"].ToString(), DbType.String, dr["KodBudynku"].ToString().Length,
                           dr["NrDomu"].ToString(), DbType.String, dr["NrDomu"].ToString().Length,
                           dr["NrLokalu"].ToString(), DbType.String, dr["NrLokalu"].ToString().Length,
                           int.Parse(dr["LpLokatora"].ToString()), DbType.Int16, 16);
                    }
                    else
                    {
                        // This repeats the lookup in the branch above with identical parameters.
                        dt1 = this.baza.PolDajDT_DA("select * from XSlKth where SySlow=@0 and SyKth=@1",
                            sySlow, DbType.String, sySlow.Length,
                            syKth, DbType.String, syKth.Length);

                        this.baza.PolBezW(@"update CZLokatorzy set NazwaKthDoUmowy=@0 where KodBudynku=@1 and NrDomu=@2 and NrLokalu=@3 and LpLokatora=@4",
                           dt1.Rows[0]["NaSkrKth"].ToString(), DbType.String, dt1.Rows[0]["NaSkrKth"].ToString().Length,
                           dr["KodBudynku"].ToString(), DbType.String, dr["KodBudynku"].ToString().Length,
                           dr["NrDomu"].ToString(), DbType.String, dr["NrDomu"].ToString().Length,
                           dr["NrLokalu"].ToString(), DbType.String, dr["NrLokalu"].ToString().Length,
                           int.Parse(dr["LpLokatora"].ToString()), DbType.Int16, 16);
                    }
                }
            }
            #endregion 

            this.splash.Hide();

            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }
        #endregion

        // *******************************************************************
        #region v5_25
        private bool Wersja5_25()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 5.25";
            if (ZmianaStruktur.pokazujKomunikaty)
            {
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    this.splash.Show();
                }
            }

            if (!this.analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            #region KPPodatkiOswiadczRok
            //dodaj pola 
            al.Clear();
            // The four fields come in pairs of a flag and a date. Each bit passes "0", false and
            // "0", and each datetime passes an empty string and true, the same way the MDTKaucje
            // dates were declared in 5.16.
            al.Add(new DefPolTabeli(31, "UlgaKlasaSrednia", "bit", 1, 0, 0, "0", false, "0"));
            al.Add(new DefPolTabeli(32, "UlgaKlasaSredniaOdDnia", "datetime", 10, 0, 0, "", true));
            al.Add(new DefPolTabeli(33, "PIT0Rodzina", "bit", 1, 0, 0, "0", false, "0"));
            al.Add(new DefPolTabeli(34, "PIT0RodzinaOdDnia", "datetime", 10, 0, 0, "", true));

            // All four fields are sent in one call, so they are added to KPPodatkiOswiadczRok
            // together, or a false return stops the version.
            if (!this.analBazy.DodajPolaDoTabeli("KPPodatkiOswiadczRok", al)) return false;
            #endregion

            this.splash.Hide();

            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }
        #endregion

        // *******************************************************************
        #region v5_26
        private bool Wersja5_26()
        {
            this.splash.Napis = "Zmieniam struktury do wersji 5.26";
            if (ZmianaStruktur.pokazujKomunikaty)
            {
                if (ZmianaStruktur.pokazujKomunikaty)
                {
                    this.splash.Show();
                }
            }

            if (!this.analBazy.DajSingleMode(true))
                return false;

            ArrayList al = new ArrayList();

            #region FKZnacznikiWykaz
            //dodaj pole 
            al.Clear();
            // Archiwum is declared like the 5.25 bit flags, with "0", false and "0".
            al.Add(new DefPolTabeli(7, "Archiwum", "bit", 1, 0, 0, "0", false, "0"));
            // A false result here returns before the splash is hidden and before single mode is
            // left.
            if (!this.analBazy.DodajPolaDoTabeli("FKZnacznikiWykaz", al))
                return false;
            #endregion 

            this.splash.Hide();

            if (!this.analBazy.DajSingleMode(false))
                return false;

            return true;
        }
        #endregion
    }
}

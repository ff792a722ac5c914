/*
 * Brings the database schema forward through steps 4.12 to 4.17, one private method per step, each
 * returning true when all its changes went through and false at the first failure. Each method
 * follows the same path: it sets the splash caption, shows the splash only when pokazujKomunikaty
 * is set, calls analBazy.DajSingleMode(true), applies its changes, hides the splash and calls
 * analBazy.DajSingleMode(false). Changes are made either by handing lists of DefPolTabeli to
 * analBazy.ZmienDefPol or analBazy.DodajPolaDoTabeli, or by running guarded CREATE TABLE batches
 * through baza, each batch inside its own OtworzTransakcje/ZamknijTransakcje pair. The methods
 * share the splash, analBazy, baza, pokazujKomunikaty and ostatniKomunikat members of the partial
 * class.
 */
using System;
using System.Collections;
using Infra.Bazy;
using System.Windows.Forms;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        #region Zmienne
        #endregion Zmienne

        #region Zmienne publiczne statyczne


        #endregion Zmienne publiczne statyczne

        #region Metody

        /// <summary>
        /// Redefines one column in each of three existing tables through ZmienDefPol, then creates
        /// nine new tables linked by foreign keys. The order of the batches matters: a table must
        /// already exist before a batch adds a foreign key pointing at it, so MDTDluznicyWITD comes
        /// before MDTDecyzjeWITD, MDTDecyzjeWITD before all its dependants, MDTUpomnieniaWITD
        /// before MDTUpomnieniaOdsetkiWITD, and MDTWplatyWITD before MDTWplatySzczegolyWITD.
        /// </summary>
        private bool Wersja4_12()
        {
            // The caption is set whether or not the splash is shown, so a later Show elsewhere
            // would display this step's text.
            splash.Napis = "Zmieniam struktury do wersji 4.12";
            if (pokazujKomunikaty)
            {
                if (pokazujKomunikaty)
                    splash.Show();
            }

            // A false result from DajSingleMode(true) stops the step before any change is
            // attempted; ostatniKomunikat is not set here, so the caller sees only false.
            if (!analBazy.DajSingleMode(true)) return false;

            // arrZmianyPol is reused for several tables; each use clears it first so definitions
            // meant for one table are never passed to the next.
            ArrayList arrZmianyPol = new ArrayList();
            ArrayList arrZmianyUsuwanychPol = new ArrayList();
            arrZmianyPol.Clear();
            // A one-item list: ZmienDefPol gets just the NrTyt definition for MDTDecyzje, with the
            // same 128 that the new MDTDecyzjeWITD table below uses for its own NrTyt column.
            arrZmianyPol.Add(new DefPolTabeli(0, "NrTyt", "varchar", 128, 0, 0, "", false));
            // Any false from ZmienDefPol ends the method at once with false, leaving the later
            // tables of this step uncreated.
            if (!analBazy.ZmienDefPol("MDTDecyzje", arrZmianyPol)) return false;

            // Cleared again because the list still holds the MDTDecyzje definition; without this
            // MDTDecyzjeW would receive two NrTyt entries.
            arrZmianyPol.Clear();
            arrZmianyPol.Add(new DefPolTabeli(0, "NrTyt", "varchar", 128, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("MDTDecyzjeW", arrZmianyPol)) return false;

            // MDTParGlob gets a single TekstParam definition, passed the same way as the two NrTyt
            // changes above.
            arrZmianyPol.Clear();
            arrZmianyPol.Add(new DefPolTabeli(0, "TekstParam", "varchar", 2048, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("MDTParGlob", arrZmianyPol)) return false;

            // The whole CREATE and its constraints sit inside one if not exists block checking
            // sysobjects for a user table of that name, so rerunning the step skips a table that
            // already exists, constraints included. The foreign keys to XSlMiast and XSlUS require
            // those tables, with NrMiasta and NrUS keys, to exist already, otherwise the batch
            // fails and the step returns false.
            String sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTDluznicyWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[MDTDluznicyWITD](
                           [Symbol] [int] NOT NULL,
                           [NIP] [varchar](13) NOT NULL,
                           [NzSkr] [varchar](50) NOT NULL,
                           [RodzPlat] [char](1) NOT NULL,
                           [NrUS] [varchar](3) NULL,
                           [NrMiasta] [smallint] NULL,
                           [Nz1] [varchar](50) NOT NULL,
                           [Nz2] [varchar](50) NOT NULL,
                           [Nz3] [varchar](50) NOT NULL,
                           [Ulica] [varchar](30) NOT NULL,
                           [NrDomu] [varchar](10) NOT NULL default '',
                           [NrLokalu] [varchar](10) NOT NULL default '',
                           [Kod] [varchar](6) NOT NULL,
                           [Poczta] [varchar](30) NOT NULL,
                           [Regon] [varchar](9) NOT NULL,
                           [SySlow] [varchar](9) NOT NULL,
                           [SyAnal] [varchar](128) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table MDTDluznicyWITD
                        add constraint MDTDluznicyWITD_PK primary key clustered(Symbol)

                    alter table MDTDluznicyWITD
                        add constraint XSlMiast_MDTDluznicyWITD_FK1 foreign key 
                            (NrMiasta)
                        references XSlMiast
                            (NrMiasta)
                            on update no action on delete no action
                    alter table MDTDluznicyWITD
                        add constraint XSlUS_MDTDluznicyWITD_FK1 foreign key 
                            (NrUS)
                        references XSlUS
                            (NrUS)
                            on update no action on delete no action
                end
            ";

            // Each table gets its own transaction, so when a later batch fails the tables created
            // by earlier batches stay in place; the if not exists guard lets a rerun continue from
            // the first missing table.
            try
            {
                baza.OtworzTransakcje();
                // The multi-statement batch text is handed to PolBezW as a single string; a SQL
                // error surfaces as an exception caught below.
                baza.PolBezW(sql1);
                // Called with true only when PolBezW returned without throwing.
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                // The catch closes the transaction with false before building the message, so the
                // failed batch is ended before control leaves the method.
                baza.ZamknijTransakcje(false);
                // The table name prefix tells which of the nine batches failed; ex.ToString() adds
                // the exception type and stack trace, not only the message.
                ostatniKomunikat = "MDTDluznicyWITD: " + ex.ToString();
                // With messages off the text is only kept in ostatniKomunikat for the caller to
                // read.
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // Returning here leaves the method before the closing splash.Hide and
                // DajSingleMode(false) calls at its end.
                return false;
            }
            // MDTDecyzjeWITD is keyed by NrDec alone, so each decision number can appear once. Its
            // Dluznik link to MDTDluznicyWITD uses no action, so a debtor row with decisions
            // cannot be deleted; Dluznik is nullable, so a decision may exist without a debtor.
            // The two-column key into XSlKth is checked only when both SySlow and SyKth are
            // non-null.
            sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTDecyzjeWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[MDTDecyzjeWITD](
                       [Dluznik] [int] NULL,
                       [SySlow] [varchar](3) NULL,
                       [SyKth] [varchar](15) NULL,
                       [NrDec] [varchar](128) NOT NULL,
                       [NrPorz] [varchar](22) NOT NULL default '',
                       [DataWystawienia] [datetime] NOT NULL,
                       [DataWprowadzenia] [datetime] NULL,
                       [DataOtrzymania] [datetime] NULL,
                       [TerminPlatnosci] [datetime] NULL,
                       [KwotaDecyzji] [decimal](8, 2) NOT NULL,
                       [NrPary] [varchar](15) NOT NULL,
                       [NrKonta] [varchar](128) NOT NULL,
                       [WskGITD] [bit] NOT NULL,
                       [DataWplGITD] [datetime] NULL,
                       [DataRozstGITD] [datetime] NULL,
                       [DataGITD] [datetime] NULL,
                       [DataOtrzGITD] [datetime] NULL,
                       [WynikGITD] [varchar](256) NOT NULL,
                       [NrDecGITD] [varchar](128) NOT NULL,
                       [KwotaGITD] [decimal](8, 2) NULL,
                       [WskSad] [bit] NOT NULL,
                       [DataRozstSad] [datetime] NULL,
                       [DataSad] [datetime] NULL,
                       [WynikSad] [varchar](256) NOT NULL,
                       [KwotaSad] [decimal](8, 2) NULL,
                       [WskWstrzymaj] [bit] NOT NULL,
                       [WskRaty] [bit] NOT NULL,
                       [DataWplywuRaty] [datetime] NULL,
                       [DataRozstRaty] [datetime] NULL,
                       [WynikRaty] [varchar](256) NOT NULL default '',
                       [KwotaRaty] [decimal](8, 2) NULL,
                       [WskTytul] [bit] NOT NULL,
                       [KwotaTytul] [decimal](8, 2) NULL,
                       [DataTytul] [datetime] NULL,
                       [NrTyt] [varchar](128) NOT NULL,
                       [Uwagi] [varchar](8000) NULL,
                       [WskOdsetki] [bit] NOT NULL default 0,
                       [Oper] [varchar](10) NOT NULL,
                       [DataCzas] [datetime] NOT NULL)

                    alter table MDTDecyzjeWITD
                        add constraint MDTDecyzjeWITD_PK primary key clustered(NrDec)

                    alter table MDTDecyzjeWITD
                        add constraint MDTDluznicyWITD_MDTDecyzjeWITD_FK1 foreign key 
                            (Dluznik)
                        references MDTDluznicyWITD
                            (Symbol)
                            on update no action on delete no action
                    alter table MDTDecyzjeWITD
                        add constraint XSlKth_MDTDecyzjeWITD_FK1 foreign key 
                            (SySlow, SyKth)
                        references XSlKth
                            (SySlow, SyKth)
                            on update no action on delete no action
                end
            ";

            // Same commit-or-report pattern as the MDTDluznicyWITD batch; only the SQL and the
            // message prefix differ.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql1);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTDecyzjeWITD: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTKaucjeWITD is keyed by NumerProtokolu and follows MDTDecyzjeWITD through Decyzja
            // with cascade on update and delete: changing a decision's NrDec rewrites Decyzja
            // here, and deleting the decision removes its rows. Rows with a null Decyzja are not
            // tied to any decision. Its Dluznik column has no foreign key.
            sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTKaucjeWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[MDTKaucjeWITD](
                           [Decyzja] [varchar](128) NULL,
                           [DataWplaty] [datetime] NULL,
                           [DokumentWplaty] [varchar](128) NOT NULL,
                           [WB] [varchar](128) NOT NULL,
                           [NumerProtokolu] [varchar](128) NOT NULL,
                           [Kwota] [decimal](10, 2) NOT NULL,
                           [DataPrzeksiegowania] [datetime] NULL,
                           [Dluznik] [int] NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table MDTKaucjeWITD
                        add constraint MDTKaucjeWITD_PK primary key clustered(NumerProtokolu)

                    alter table MDTKaucjeWITD
                        add constraint MDTDecyzjeWITD_MDTKaucjeWITD_FK1 foreign key 
                            (Decyzja)
                        references MDTDecyzjeWITD
                            (NrDec)
                            on update cascade on delete cascade
                end
            ";

            // Runs the MDTKaucjeWITD batch; it can only succeed once MDTDecyzjeWITD exists, which
            // the batch before it guarantees.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql1);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTKaucjeWITD: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTRatyWITD holds numbered rows per decision: the key (NrDec, NrRaty) allows the
            // same NrRaty under different decisions but not twice under one. The cascading key to
            // MDTDecyzjeWITD removes all of a decision's rows with the decision.
            sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTRatyWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[MDTRatyWITD](
                           [NrDec] [varchar](128) NOT NULL,
                           [NrRaty] [int] NOT NULL,
                           [KwotaRaty] [decimal](18, 0) NOT NULL,
                           [DataRaty] [datetime] NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table MDTRatyWITD
                        add constraint MDTRatyWITD_PK primary key clustered(NrDec, NrRaty)

                    alter table MDTRatyWITD
                        add constraint MDTDecyzjeWITD_MDTRatyWITD_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeWITD
                            (NrDec)
                            on update cascade on delete cascade
                end
            ";

            // Same transaction and error handling as the earlier batches, with the MDTRatyWITD
            // prefix.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql1);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTRatyWITD: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTTytulyWITD is keyed by NrDec alone, so it stores at most one varbinary(max)
            // Dokument per decision; a second insert for the same NrDec fails on the primary key.
            sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTTytulyWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[MDTTytulyWITD](
                           [NrDec] [varchar](128) NOT NULL,
                           [Dokument] [varbinary](max) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table MDTTytulyWITD
                        add constraint MDTTytulyWITD_PK primary key clustered(NrDec)

                    alter table MDTTytulyWITD
                        add constraint MDTDecyzjeWITD_MDTTytulyWITD_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeWITD
                            (NrDec)
                            on update cascade on delete cascade
                end
            ";

            // Same transaction and error handling as the earlier batches, with the MDTTytulyWITD
            // prefix.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql1);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTTytulyWITD: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTUpomnieniaAnulowaneWITD has the columns of MDTUpomnieniaWITD below plus a
            // required DataAnulowania, and is keyed by NrUpomnienia. It cascades from
            // MDTDecyzjeWITD like the other dependants but has no key linking it to
            // MDTUpomnieniaWITD.
            sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTUpomnieniaAnulowaneWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[MDTUpomnieniaAnulowaneWITD](
                           [NrUpomnienia] [varchar](22) NOT NULL,
                           [DataWyst] [datetime] NOT NULL,
                           [DataOtrz] [datetime] NULL,
                           [DataPlat] [datetime] NULL,
                           [NrDec] [varchar](128) NOT NULL,
                           [Koszt] [decimal](10, 2) NOT NULL,
                           [Aktywne] [bit] NOT NULL,
                           [DataAnulowania] [datetime] NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table MDTUpomnieniaAnulowaneWITD
                        add constraint MDTUpomnieniaAnulowaneWITD_PK primary key clustered(NrUpomnienia)

                    alter table MDTUpomnieniaAnulowaneWITD
                        add constraint MDTDecyzjeWITD_MDTUpomnieniaAnulowaneWITD_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeWITD
                            (NrDec)
                            on update cascade on delete cascade
                end
            ";

            // Same transaction and error handling as the earlier batches, with the
            // MDTUpomnieniaAnulowaneWITD prefix.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql1);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTUpomnieniaAnulowaneWITD: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTUpomnieniaWITD must be created before MDTUpomnieniaOdsetkiWITD, whose batch adds
            // a foreign key on NrUpomnienia pointing at this table's primary key.
            sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTUpomnieniaWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[MDTUpomnieniaWITD](
                           [NrUpomnienia] [varchar](22) NOT NULL,
                           [DataWyst] [datetime] NOT NULL,
                           [DataOtrz] [datetime] NULL,
                           [DataPlat] [datetime] NULL,
                           [NrDec] [varchar](128) NOT NULL,
                           [Koszt] [decimal](10, 2) NOT NULL,
                           [Aktywne] [bit] NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table MDTUpomnieniaWITD
                        add constraint MDTUpomnieniaWITD_PK primary key clustered(NrUpomnienia)

                    alter table MDTUpomnieniaWITD
                        add constraint MDTDecyzjeWITD_MDTUpomnieniaWITD_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeWITD
                            (NrDec)
                            on update cascade on delete cascade
                end
            ";

            // Same transaction and error handling as the earlier batches, with the
            // MDTUpomnieniaWITD prefix.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql1);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTUpomnieniaWITD: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTUpomnieniaOdsetkiWITD has two parents. On NrDec it cascades from MDTDecyzjeWITD;
            // on NrUpomnienia it points at MDTUpomnieniaWITD with no action, so a row in
            // MDTUpomnieniaWITD cannot be deleted or have its NrUpomnienia changed directly while
            // rows here refer to it. Deleting a decision still removes both levels, since its rows
            // in this table and in MDTUpomnieniaWITD all cascade from the same NrDec. The key adds
            // NrUpomnieniaKol so one NrUpomnienia can have many rows.
            sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTUpomnieniaOdsetkiWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[MDTUpomnieniaOdsetkiWITD](
                           [NrDec] [varchar](128) NOT NULL,
                           [NrUpomnienia] [varchar](22) NOT NULL,
                           [NrUpomnieniaKol] [int] NOT NULL,
                           [Naleznosc] [decimal](8, 2) NOT NULL,
                           [TerminPlatnosci] [datetime] NOT NULL,
                           [RodzStawki] [char](1) NOT NULL,
                           [Stawka] [decimal](6, 4) NOT NULL,
                           [IloscDni] [int] NOT NULL,
                           [DataOd] [datetime] NOT NULL,
                           [DataDo] [datetime] NOT NULL,
                           [Odsetki] [decimal](8, 4) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table MDTUpomnieniaOdsetkiWITD
                        add constraint MDTUpomnieniaOdsetkiWITD_PK primary key clustered(NrDec, NrUpomnienia, NrUpomnieniaKol)

                    alter table MDTUpomnieniaOdsetkiWITD
                        add constraint MDTDecyzjeWITD_MDTUpomnieniaOdsetkiWITD_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeWITD
                            (NrDec)
                            on update cascade on delete cascade

                    alter table MDTUpomnieniaOdsetkiWITD
                        add constraint MDTUpomnieniaWITD_MDTUpomnieniaOdsetkiWITD_FK1 foreign key 
                            (NrUpomnienia)
                        references MDTUpomnieniaWITD
                            (NrUpomnienia)
                            on update no action on delete no action
                end
            ";

            // Same transaction and error handling as the earlier batches, with the
            // MDTUpomnieniaOdsetkiWITD prefix.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql1);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTUpomnieniaOdsetkiWITD: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTWplatyWITD is keyed by (NrDec, NrKol) and cascades from MDTDecyzjeWITD; that pair
            // is the target of the two-column key from MDTWplatySzczegolyWITD below.
            sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTWplatyWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[MDTWplatyWITD](
                           [NrDec] [varchar](128) NOT NULL,
                           [NrKol] [int] NOT NULL,
                           [Kwota] [decimal](10, 2) NOT NULL,
                           [Data] [datetime] NOT NULL,
                           [OplataKomornicza] [decimal](10, 2) NOT NULL,
                           [ProwizjaBankowa] [decimal](10, 2) NOT NULL,
                           [RodzWplaty] [varchar](1) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table MDTWplatyWITD
                        add constraint MDTWplatyWITD_PK primary key clustered(NrDec, NrKol)

                    alter table MDTWplatyWITD
                        add constraint MDTDecyzjeWITD_MDTWplatyWITD_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzjeWITD
                            (NrDec)
                            on update cascade on delete cascade

                end
            ";

            // Same transaction and error handling as the earlier batches, with the MDTWplatyWITD
            // prefix.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql1);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTWplatyWITD: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTWplatySzczegolyWITD matches its (NrDec, NrWplaty) against MDTWplatyWITD (NrDec,
            // NrKol), cascading on update and delete. Example: deleting decision D removes
            // MDTWplatyWITD rows (D, 1) and (D, 2), and through them every MDTWplatySzczegolyWITD
            // row with NrDec D and NrWplaty 1 or 2. NrRaty and NrUpomnienia are nullable and carry
            // no foreign key.
            sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTWplatySzczegolyWITD')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[MDTWplatySzczegolyWITD](
                           [NrDec] [varchar](128) NOT NULL,
                           [NrWplaty] [int] NOT NULL,
                           [NrWplatyKol] [int] NOT NULL,
                           [NrRaty] [int] NULL,
                           [NrUpomnienia] [varchar](22) NULL,
                           [RodzWplaty] [char](1) NOT NULL,
                           [Naleznosc] [decimal](8, 2) NOT NULL,
                           [TerminPlatnosci] [datetime] NULL,
                           [RodzStawki] [char](1) NOT NULL,
                           [Stawka] [decimal](6, 4) NOT NULL,
                           [IloscDni] [int] NOT NULL,
                           [DataOd] [datetime] NULL,
                           [DataDo] [datetime] NULL,
                           [Odsetki] [decimal](8, 4) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table MDTWplatySzczegolyWITD
                        add constraint MDTWplatySzczegolyWITD_PK primary key clustered(NrDec, NrWplaty, NrWplatyKol)

                    alter table MDTWplatySzczegolyWITD
                        add constraint MDTWplatyWITD_MDTWplatySzczegolyWITD_FK1 foreign key 
                            (NrDec, NrWplaty)
                        references MDTWplatyWITD
                            (NrDec, NrKol)
                            on update cascade on delete cascade

                end
            ";

            // Last batch of the step; on success control falls through to the closing calls.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql1);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTWplatySzczegolyWITD: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Reached only when every change in the step succeeded; Hide is called even when the
            // splash was never shown.
            splash.Hide();
            // The step counts as failed if leaving the mode entered at the start fails, even
            // though all schema changes were already committed.
            if (!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Creates the XUserSlad table, with no foreign keys, inside the same splash and
        /// DajSingleMode bracket as the other steps.
        /// </summary>
        private bool Wersja4_13()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.13";
            if (pokazujKomunikaty)
            {
                if (pokazujKomunikaty)
                    splash.Show();
            }

            if (!analBazy.DajSingleMode(true)) return false;

            // Both lists are created but this step passes neither of them to analBazy; its only
            // change is the SQL batch below.
            ArrayList arrZmianyPol = new ArrayList();
            ArrayList arrZmianyUsuwanychPol = new ArrayList();

            // Identyfikator is IDENTITY(1,1), so the database numbers rows 1, 2, 3 and so on, and
            // inserts must leave that column out. The if not exists guard makes rerunning the step
            // a no-op for this table.
            String sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XUserSlad')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE XUserSlad(
                            Identyfikator int IDENTITY(1,1) not null,
                            Tabela varchar(64) NOT NULL,
                            Klucz varchar(128) NOT NULL,
                            Dzialania varchar(64) NOT NULL,
                            Opis2 varchar(256) NOT NULL,
                            Oper varchar(10) NOT NULL,
                            DataCzas datetime NOT NULL)

                    alter table XUserSlad
                        add constraint XUserSlad_PK primary key clustered(Identyfikator)
                end
            ";

            // Same transaction and error handling as in step 4.12, with the XUserSlad prefix.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql1);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XUserSlad: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Reached only after the XUserSlad batch succeeded.
            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Adds four columns to KPCzPEwid in one DodajPolaDoTabeli call instead of redefining
        /// existing ones.
        /// </summary>
        private bool Wersja4_14()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.14";
            if (pokazujKomunikaty)
            {
                if (pokazujKomunikaty)
                    splash.Show();
            }

            // As in every step, a false from DajSingleMode(true) returns before any change.
            if (!analBazy.DajSingleMode(true)) return false;

            // The list is fresh, so no Clear is needed before the four Adds.
            ArrayList arrZmianyPol = new ArrayList();
            ArrayList arrZmianyUsuwanychPol = new ArrayList();
            // The leading numbers 24 to 27 run in sequence, one per new column. The three non-null
            // columns carry "'0'" twice, with the quotes inside the string, so the text is passed
            // on as a quoted SQL literal.
            arrZmianyPol.Add(new DefPolTabeli(24, "GNPozaLimitem", "bit", 1, 0, 0, "'0'", false, "'0'"));
            arrZmianyPol.Add(new DefPolTabeli(25, "RokMcListyPlac", "int", 32, 0, 0, "'0'", false, "'0'"));
            arrZmianyPol.Add(new DefPolTabeli(26, "NrListyPlac", "smallint", 16, 0, 0, "'0'", false, "'0'"));
            // DataGenerLP differs from the three above it: an empty string where they have "'0'",
            // true in the flag position, and no trailing argument.
            arrZmianyPol.Add(new DefPolTabeli(27, "DataGenerLP", "datetime", 8, 0, 0, "", true));
            // All four columns go in one call; a false result returns false before the splash is
            // hidden.
            if (!analBazy.DodajPolaDoTabeli("KPCzPEwid", arrZmianyPol)) return false;
            // Reached only after KPCzPEwid accepted the new columns.
            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Makes no schema change: it shows the splash, enters and leaves the DajSingleMode state
        /// and returns, so its result depends only on those two DajSingleMode calls.
        /// </summary>
        private bool Wersja4_15()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.15";
            if (pokazujKomunikaty)
            {
                if (pokazujKomunikaty)
                    splash.Show();
            }

            // Nothing happens between entering and leaving the mode, so the splash is hidden right
            // away.
            if (!analBazy.DajSingleMode(true)) return false;
            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Creates AMDefKontPodzial inside the same splash and DajSingleMode bracket as the other
        /// steps.
        /// </summary>
        private bool Wersja4_16()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.16";
            if (pokazujKomunikaty)
            {
                if (pokazujKomunikaty)
                    splash.Show();
            }

            if (!analBazy.DajSingleMode(true)) return false;

            // The primary key spans five columns, (Rok, Mies, KRST, NrInw, NrKol), so a row is
            // unique only on all five together; NrKol lets one (Rok, Mies, KRST, NrInw)
            // combination hold several rows. The table has no foreign keys, so no other table has
            // to exist first.
            String sql1 = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('AMDefKontPodzial')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE AMDefKontPodzial(
	                    [Rok] [int] NOT NULL,
	                    [Mies] [int] NOT NULL,
	                    [KRST] [int] NOT NULL,
	                    [NrInw] [varchar](10) NOT NULL,
	                    [NrKol] [int] NOT NULL,
	                    [MPKSKUP] [varchar](30) NOT NULL,
	                    [MPKNSKUP] [varchar](30) NOT NULL,
	                    [UdzialWartosc] [decimal](10, 2) NOT NULL,
	                    [UdzialProcent] [decimal](5, 2) NOT NULL,
	                    [Oper] [VARCHAR](10) NOT NULL,
	                    [DataCzas] [DateTime] NOT NULL)
                    alter table AMDefKontPodzial
                        add constraint AMDefKontPodzial_PK primary key clustered(Rok, Mies, KRST, NrInw, NrKol)
                end
            ";

            // Same transaction and error handling as in step 4.12, with the AMDefKontPodzial
            // prefix.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql1);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "AMDefKontPodzial: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Reached only after the AMDefKontPodzial batch succeeded.
            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        /// <summary>
        /// Redefines one column in each of two tables, KPKOPUprZawod and KPKOPKursBHP, through
        /// ZmienDefPol, with no SQL batch of its own.
        /// </summary>
        private bool Wersja4_17()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.17";
            if (pokazujKomunikaty)
            {
                if (pokazujKomunikaty)
                    splash.Show();
            }

            if (!analBazy.DajSingleMode(true)) return false;


            ArrayList arrZmianyPol = new ArrayList();
            ArrayList arrZmianyUsuwanychPol = new ArrayList();
            // Clearing the freshly created list changes nothing; the later Clear before the
            // KPKOPKursBHP change is the one that matters.
            arrZmianyPol.Clear();
            // Same argument shape as the NrTyt and TekstParam changes in step 4.12, here for
            // NrDokumentu with 40.
            arrZmianyPol.Add(new DefPolTabeli(0, "NrDokumentu", "varchar", 40, 0, 0, "", false));
            // A false result returns at once, so KPKOPKursBHP is then left unchanged.
            if (!analBazy.ZmienDefPol("KPKOPUprZawod", arrZmianyPol)) return false;


            // Cleared so the NrDokumentu definition is not passed again with KPKOPKursBHP.
            arrZmianyPol.Clear();
            arrZmianyPol.Add(new DefPolTabeli(0, "NrSwiadectwa", "varchar", 40, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("KPKOPKursBHP", arrZmianyPol)) return false;
            
 
            // Reached only after both ZmienDefPol calls succeeded.
            splash.Hide();
            if (!analBazy.DajSingleMode(false)) return false;

            return true;
        }

        #endregion Metody

    }
}

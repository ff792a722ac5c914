/*
 * Upgrades the database structure step by step, with one method per target version from 5.06 to
 * 5.15, each returning true only when every step it checks succeeds. Every method uses the same
 * frame: it sets the splash text, shows the splash when pokazujKomunikaty is set, switches the
 * database into single mode through analBazy.DajSingleMode(true), applies its changes, hides the
 * splash and switches single mode off. Changes go either through analBazy helpers that take an
 * ArrayList of column or foreign-key definitions, or as raw SQL through baza.PolBezW. Table
 * creations are wrapped in OtworzTransakcje and ZamknijTransakcje, and on failure the error text
 * is kept in ostatniKomunikat. Each creation batch checks for its table in sysobjects first, so
 * running a method again skips objects that are already there.
 */
using System;
using System.Linq;
using Infra.Bazy;
using System.Windows.Forms;
using Infra.Formy;
using System.Collections;
using System.Data;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Gives every absence code in KPAbsenc an entry in XSlSkPl, then adds the foreign key
        /// XSlSkPl_KPAbsenc_FK1 on KPAbsenc.KodAbsencji. The fill runs first, so that when the key
        /// is added no KPAbsenc code lacks a matching XSlSkPl.KodSkl.
        /// </summary>
        bool Wersja5_06()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.06";
            // The splash shows only when messages are enabled, but Hide is called either way.
            if (pokazujKomunikaty)
                    splash.Show();

            // przejscie w tylko odczyt

            if (analBazy.DajSingleMode(true) == false)
                return false;

            // The query returns only codes with no XSlSkPl row whose KodSkl equals them, so on a
            // database where every code already has an entry the loop below does nothing; the
            // single column is read below as row[0].
            DataTable tab = new DataTable();
            // slowniki
            tab = baza.PolDajDT_DA("select KodAbsencji from KPAbsenc where not exists (select * from XSlSkPl where KPAbsenc.KodAbsencji=XSlSkPl.KodSkl)");

            // A code that appears in several KPAbsenc rows comes back several times. The 'if not
            // exists' inside each insert turns the second and later ones into no-ops, so for rows
            // U, U, X only two XSlSkPl rows are added.
            foreach (DataRow row in tab.Rows)
            {
                // Apostrophes in the code are doubled before it is placed inside the two SQL
                // literals, so a code O'K becomes 'O''K' and stays one string. The new entry gets
                // NazwaSkr 'Dopisano z absencji', NazwaDoPaska 'Dopis z abs', Oper 'GenerSQL' and
                // the server's getdate() as DataCzas, with fixed values for the remaining columns.
                string zapytanie = "if not exists (select * from XSlSkPl where XSlSkPl.KodSkl='" + 
                    row[0].ToString().Replace("'", "''") + "') insert into XSlSkPl (KodSkl, SySlowSkPl, NazwaSkr, NazwaDoPaska, RodzajMiaryEw, TypSkPl, Kod1, DrukAngaz, WylacznoscKadr,\r\n                                           PisacSlownie, KolejnoscOblicz, KolejnoscPotrac, KolumnaPaska, SposKorektyTerU, Cykl, ZaliczacSwieta,\r\n                                           ZawieszaUmowe, ObnizaWymCzP, MetodaZaokr, Dokladnosc, KodZusP, KodZusPKorekta, KodZusP3, Oper, DataCzas) \r\n                                  values ('"
                    + row[0].ToString().Replace("'", "''") + "' , 'A', 'Dopisano z absencji', 'Dopis z abs', 'I', 'B', ' ', 0, 0, 0,\r\n                                          0, 0, ' ', ' ', ' ', 0, 0, 0, ' ', 0.01, '', '', '', 'GenerSQL', getdate())";

                // Each insert runs as its own statement with no transaction around the loop.
                // Nothing returned by PolBezW is checked here, so the method goes on to the
                // foreign key whatever these calls report.
                baza.PolBezW(zapytanie);
            }

            ArrayList Lista = new ArrayList();
            // klucze obce
            Lista.Clear();
            // The single entry carries the key name, the table XSlSkPl and the column KodAbsencji,
            // with 'no action' for both remaining arguments, matching the update and delete rules
            // written out in the SQL keys of the later versions.
            Lista.Add(new KluczeObce("XSlSkPl_KPAbsenc_FK1", "XSlSkPl", "KodAbsencji", "no action", "no action"));

            // A false result ends the method at once, before the splash is hidden and before
            // single mode is switched off again.
            if (analBazy.DodajFK("KPAbsenc", Lista) == false)
                return false;

            splash.Hide();

            // wyjscie z trybu tylko odczyt

            if (analBazy.DajSingleMode(false) == false)
                return false;

            // Reached only when entering single mode, adding the key and leaving single mode have
            // all reported success.
            return true;
        }
        /// <summary>
        /// Adds one column, KluczInfo, declared as varchar, to FAFaktPozDodInfo. The list holds a
        /// single DefPolTabeli, and a false result from DodajPolaDoTabeli ends the method with
        /// false.
        /// </summary>
        bool Wersja5_07()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.07";
            if (pokazujKomunikaty)
                    splash.Show();

            // przejscie w tylko odczyt

            if (analBazy.DajSingleMode(true) == false)
                return false;

            ArrayList Lista = new ArrayList();
            // nowe pola w tabelach
            Lista.Clear();
            Lista.Add(new DefPolTabeli(12, "KluczInfo", "varchar", 30, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FAFaktPozDodInfo", Lista))
                return false;

            splash.Hide();

            // wyjscie z trybu tylko odczyt

            if (analBazy.DajSingleMode(false) == false)
                return false;

            return true;
        }
        /// <summary>
        /// Creates CRMStatusyOperatora, keyed by status symbol and operator, so a given operator
        /// can hold a given status only once.
        /// </summary>
        bool Wersja5_08()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.08";
            if (pokazujKomunikaty)
                    splash.Show();

            // przejscie w tylko odczyt

            if (analBazy.DajSingleMode(true) == false)
                return false;


            ArrayList Lista = new ArrayList();
            Lista.Clear();
            // The whole batch sits inside 'if not exists', so when the table is already there
            // neither the create nor the two alter statements run. With cascade on update and
            // delete, renaming a StatusSymbol in CRMStatusyRealizacji renames it here, and
            // deleting a status removes its operator rows.
            string zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('CRMStatusyOperatora')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table CRMStatusyOperatora(
                    StatusSymbol varchar(3) not null,
                    Operat char(10) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table CRMStatusyOperatora
                        add constraint CRMStatusyOperatora_PK primary key clustered(StatusSymbol, Operat)

                    alter table CRMStatusyOperatora
                        add constraint CRMStatusyRealizacji_CRMStatusyOperatora_FK1 foreign key 
                            (StatusSymbol)
                        references CRMStatusyRealizacji
                            (StatusSymbol)
                            on update cascade on delete cascade
                end
            ";            

            // The create and both alters run as one batch inside a transaction that is closed with
            // true after the batch and with false from the catch, so the three statements succeed
            // or fail together.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                // ostatniKomunikat keeps the full exception text prefixed with the table name,
                // which tells which object failed. It is set whether or not the message box is
                // shown.
                ostatniKomunikat = "CRMStatusyOperatora: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);                
                // Returning here skips the two calls at the end, so the splash stays up and single
                // mode stays on.
                return false;
            }


            splash.Hide();

            // wyjscie z trybu tylko odczyt

            if (analBazy.DajSingleMode(false) == false)
                return false;

            return true;
        }
        /// <summary>
        /// Replaces CRMStatusyOperatora with a version that has the bit column StatusStartowy as
        /// part of its primary key; the foreign key to CRMStatusyRealizacji keeps its cascade
        /// rules.
        /// </summary>
        bool Wersja5_09()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.09";
            if (pokazujKomunikaty)
                    splash.Show();

            // przejscie w tylko odczyt

            if (analBazy.DajSingleMode(true) == false)
                return false;


            ArrayList Lista = new ArrayList();
            Lista.Clear();      
    

            // Drops the table when it exists without the StatusStartowy column, so the create below
            // runs with the new column and three-part key; operator status rows in the old table are lost, and the drop
            // runs outside the transaction used for the create.
            baza.PolBezW("if exists (select * from dbo.sysobjects where id = object_id('CRMStatusyOperatora') and OBJECTPROPERTY(id, 'IsUserTable') = 1) and COL_LENGTH('CRMStatusyOperatora', 'StatusStartowy') is null drop table CRMStatusyOperatora");


            // The existence check skips the create when the table already has the new structure;
            // otherwise the table is recreated here.
            string zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('CRMStatusyOperatora')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table CRMStatusyOperatora(
                    StatusSymbol varchar(3) not null,
                    Operat char(10) not null,
                    StatusStartowy bit not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table CRMStatusyOperatora
                        add constraint CRMStatusyOperatora_PK primary key clustered(StatusSymbol, Operat, StatusStartowy)

                    alter table CRMStatusyOperatora
                        add constraint CRMStatusyRealizacji_CRMStatusyOperatora_FK1 foreign key 
                            (StatusSymbol)
                        references CRMStatusyRealizacji
                            (StatusSymbol)
                            on update cascade on delete cascade
                end
            ";

            // Only the create runs in this transaction. If it fails after the drop above has
            // succeeded, the method returns false with the table absent; a rerun then skips the
            // drop, because the table is missing, and tries the create again.
            try
            {
                // With StatusStartowy in the key, status ABC for operator X can be stored twice,
                // once with StatusStartowy 1 and once with 0, which the two-column key of 5.08 did
                // not allow.
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "CRMStatusyOperatora: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            splash.Hide();

            // wyjscie z trybu tylko odczyt

            if (analBazy.DajSingleMode(false) == false)
                return false;

            return true;
        }
        /// <summary>
        /// Makes no structure change of its own: between entering and leaving single mode it only
        /// calls WpiszDLLdoSQL.
        /// </summary>
        bool Wersja5_10()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.10";
            if (pokazujKomunikaty)
                    splash.Show();

            // przejscie w tylko odczyt

            if (analBazy.DajSingleMode(true) == false)
                return false;


            ArrayList Lista = new ArrayList();
            Lista.Clear();

            // aktualizacja dll w bazie
            WpiszDLLdoSQL();

            // Nothing from WpiszDLLdoSQL is checked, so this method returns false only when
            // switching single mode on or off fails.
            splash.Hide();

            // wyjscie z trybu tylko odczyt

            if (analBazy.DajSingleMode(false) == false)
                return false;

            return true;
        }
        /// <summary>
        /// Changes the definition of the existing column DekretLpDz in FKDekrety through
        /// ZmienDefPol, passing int as its type, instead of adding a column.
        /// </summary>
        bool Wersja5_11()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.11";
            if (pokazujKomunikaty)
                    splash.Show();

            // przejscie w tylko odczyt

            if (analBazy.DajSingleMode(true) == false)
                return false;

            ArrayList Lista = new ArrayList();
            Lista.Clear();

            Lista.Add(new DefPolTabeli(0, "DekretLpDz", "int", 0, 0, 0, "", false));
            // A false result from ZmienDefPol returns at once, with single mode still on.
            if (!analBazy.ZmienDefPol("FKDekrety", Lista))
                return false;


            splash.Hide();

            // wyjscie z trybu tylko odczyt

            if (analBazy.DajSingleMode(false) == false)
                return false;

            return true;
        }
        /// <summary>
        /// Adds the datetime column DataUmowy to CZLokatorzy. The last argument names the existing
        /// column DataZasiedlenia, in the position where 5.07 and 5.15 pass a literal value.
        /// </summary>
        bool Wersja5_12()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.12";
            if (pokazujKomunikaty)
                    splash.Show();

            // przejscie w tylko odczyt

            if (analBazy.DajSingleMode(true) == false)
                return false;


            ArrayList Lista = new ArrayList();
            Lista.Clear();
            Lista.Add(new DefPolTabeli(13, "DataUmowy", "datetime", 0, 0, 0, "", true, "DataZasiedlenia"));
            if (!analBazy.DodajPolaDoTabeli("CZLokatorzy", Lista))
                return false;       


            splash.Hide();

            // wyjscie z trybu tylko odczyt

            if (analBazy.DajSingleMode(false) == false)
                return false;

            return true;
        }
        /// <summary>
        /// Changes the definition of ProcCeny in CZWymiary through ZmienDefPol, passing decimal as
        /// its type together with the numbers 7 and 4.
        /// </summary>
        bool Wersja5_13()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.13";
            if (pokazujKomunikaty)
                    splash.Show();

            // przejscie w tylko odczyt

            if (analBazy.DajSingleMode(true) == false)
                return false;


            ArrayList Lista = new ArrayList();
            Lista.Clear();
            Lista.Add(new DefPolTabeli(0, "ProcCeny", "decimal", 0, 7, 4, "", false));
            // As in 5.11, a false result returns before the splash is hidden.
            if (!analBazy.ZmienDefPol("CZWymiary", Lista))
                return false;


            splash.Hide();

            // wyjscie z trybu tylko odczyt

            if (analBazy.DajSingleMode(false) == false)
                return false;

            return true;
        }
        /// <summary>
        /// Creates the document tables DOKTypy, DOKKategorie and DOKDokumenty, then the shipping
        /// tables PKKurierzy, PKPakunki, PKPrzesylki, PKPaczki and PKStatusyPaczek, then
        /// PKUstawieniaGrupy and PKUstawienia. Each table is built in its own guarded batch and
        /// transaction, always after the tables it references. A failure stops the method at that
        /// table and leaves the earlier ones in place; a rerun skips them and continues with the
        /// first missing one.
        /// </summary>
        bool Wersja5_14()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.14";
            if (pokazujKomunikaty)
                    splash.Show();

            // przejscie w tylko odczyt

            if (analBazy.DajSingleMode(true) == false)
                return false;


            ArrayList Lista = new ArrayList();
            Lista.Clear();

            // dokumenty

            string zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('DOKTypy')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[DOKTypy](
                           [Id] [int] IDENTITY(1,1) NOT NULL,
                           [Nazwa] [varchar](64) NOT NULL,
                           [Opis] [varchar](256) NOT NULL,
                           [BlokadaEdycji] [bit] NOT NULL,
                           [BlokadaUsuwania] [bit] NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table DOKTypy
                        add constraint DOKTypy_PK primary key clustered(Id)
                end
            ";

            // DOKTypy has no foreign keys, and both later DOK tables point at its IDENTITY(1,1) Id
            // through TypId, so it has to exist before them.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "DOKTypy: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // TypId is nullable, so a category may belong to no type. With on delete cascade,
            // deleting a DOKTypy row deletes every category pointing at it.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('DOKKategorie')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[DOKKategorie](
                           [Id] [int] IDENTITY(1,1) NOT NULL,
                           [TypId] [int] NULL,
                           [Nazwa] [varchar](64) NOT NULL,
                           [Opis] [varchar](256) NOT NULL,
                           [KatalogSchemat] [varchar](1024) NOT NULL,
                           [NazwaPlikuSchemat] [varchar](1024) NOT NULL,
                           [BlokadaUsuwania] [bit] NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                
                    alter table DOKKategorie
                        add constraint DOKKategorie_PK primary key clustered(Id)

                    alter table DOKKategorie
                        add constraint DOKTypy_DOKKategorie_FK1 foreign key 
                            (TypId)
                        references DOKTypy
                            (Id)
                            on update cascade on delete cascade
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "DOKKategorie: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Both keys here use no action, so a type or category cannot be deleted while
            // documents point at it. This also holds through the cascade above: deleting a type
            // whose category has documents fails, because the cascaded delete of the category runs
            // into this key.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('DOKDokumenty')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[DOKDokumenty](
                       [Id] [int] IDENTITY(1,1) NOT NULL,
                       [TypId] [int] NULL,
                       [KategoriaId] [int] NULL,
                       [Nazwa] [varchar](64) NOT NULL,
                       [NazwaPliku] [varchar](1024) NOT NULL,
                       [Folder] [varchar](2048) NOT NULL,
                       [DataDokumentu] [datetime] NOT NULL,
                       [BlokadaUsuniecia] [bit] NOT NULL,
                       [Oper] [varchar](10) NOT NULL,
                       [DataCzas] [datetime] NOT NULL)
                
                    alter table DOKDokumenty
                        add constraint DOKDokumenty_PK primary key clustered(Id)

                    alter table DOKDokumenty
                        add constraint DOKKategorie_DOKDokumenty_FK1 foreign key 
                            (KategoriaId)
                        references DOKKategorie
                            (Id)
                            on update no action on delete no action

                    alter table DOKDokumenty
                        add constraint DOKTypy_DOKDokumenty_FK1 foreign key 
                            (TypId)
                        references DOKTypy
                            (Id)
                            on update no action on delete no action
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "DOKDokumenty: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // przesylki

            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('PKKurierzy')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[PKKurierzy](
                           [Id] [int] IDENTITY(1,1) NOT NULL,
                           [Firma] [varchar](128) NOT NULL,
                           [Domyslna] [bit] NOT NULL,
                           [Integracja] [varchar](16) NOT NULL,
                           [Login] [varchar](128) NOT NULL,
                           [Haslo] [varchar](128) NOT NULL,
                           [ParDodat] [varchar](128) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table PKKurierzy
                        add constraint PKKurierzy_PK primary key clustered(Id)
                end
            ";

            // PKKurierzy has no foreign keys of its own; PKPrzesylki below points at it, which is
            // why it comes first among the shipping tables.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PKKurierzy: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // No foreign key in this method points to or from PKPakunki, so its place in the order
            // does not matter to the other batches.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('PKPakunki')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[PKPakunki](
                           [Id] [int] IDENTITY(1,1) NOT NULL,
                           [Nazwa] [varchar](256) NOT NULL,
                           [Wysokosc] [int] NOT NULL,
                           [Szerokosc] [int] NOT NULL,
                           [Glebokosc] [int] NOT NULL,
                           [Waga] [decimal](10, 2) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table PKPakunki
                        add constraint PKPakunki_PK primary key clustered(Id)
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PKPakunki: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // Besides PKKurierzy, this table references XNagObEw, XPanstwa and XSlKth, which this
            // batch does not create. Those tables must already hold the referenced keys, or the
            // alter statements fail and the transaction is closed with false. NadKraj and OdbKraj
            // reference XPanstwa.SyKraj through two separate keys.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('PKPrzesylki')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[PKPrzesylki](
                           [Id] [int] IDENTITY(1,1) NOT NULL,
                           [NadAdres] [varchar](1024) NOT NULL,
                           [NadMiasto] [varchar](128) NOT NULL,
                           [NadFirma] [varchar](128) NOT NULL,
                           [NadKraj] [varchar](2) NOT NULL,
                           [NadEmail] [varchar](256) NOT NULL,
                           [NadImieNazwisko] [varchar](256) NOT NULL,
                           [NadKodPocztowy] [varchar](10) NOT NULL,
                           [NadTelefon] [varchar](64) NOT NULL,
                           [OdbAdres] [varchar](1024) NOT NULL,
                           [OdbMiasto] [varchar](128) NOT NULL,
                           [OdbFirma] [varchar](128) NOT NULL,
                           [OdbKraj] [varchar](2) NOT NULL,
                           [OdbEmail] [varchar](256) NOT NULL,
                           [OdbImieNazwisko] [varchar](256) NOT NULL,
                           [OdbKodPocztowy] [varchar](10) NOT NULL,
                           [OdbTelefon] [varchar](64) NOT NULL,
                           [Ref1] [varchar](128) NOT NULL,
                           [Ref2] [varchar](128) NOT NULL,
                           [Ref3] [varchar](128) NOT NULL,
                           [KurierID] [int] NULL,
                           [KurierPrzesylkaID] [varchar](128) NOT NULL,
                           [KurierProtokol] [varchar](128) NOT NULL,
                           [NumerListuPrzewozowego] [varchar](128) NULL,
                           [Opis] [varchar](256) NOT NULL,
                           [DataWprowadzenia] [datetime] NOT NULL,
                           [OdbSySlow] [varchar](3) NULL,
                           [OdbSyKth] [varchar](15) NULL,
                           [NumerNadany] [bit] NOT NULL,
                           [ListPrzewozowyPobrany] [bit] NOT NULL,
                           [ProtokolPobrany] [bit] NOT NULL,
                           [KurierWezwany] [bit] NOT NULL,
                           [KurierNumerWezwania] [varchar](128) NOT NULL default '',
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                
                    alter table PKPrzesylki
                        add constraint PKPrzesylki_PK primary key clustered(Id)

                    alter table PKPrzesylki
                        add constraint PKKurierzy_PKPrzesylki_FK1 foreign key 
                            (KurierId)
                        references PKKurierzy
                            (Id)
                            on update cascade on delete set null

                    alter table PKPrzesylki
                        add constraint XNagObEw_PKPrzesylki_FK1 foreign key 
                            (OdbSySlow)
                        references XNagObEw
                            (SySlow)
                            on update no action on delete no action

                    alter table PKPrzesylki
                        add constraint XPanstwa_PKPrzesylki_FK1 foreign key 
                            (NadKraj)
                        references XPanstwa
                            (SyKraj)
                            on update no action on delete no action

                    alter table PKPrzesylki
                        add constraint XPanstwa_PKPrzesylki_FK2 foreign key 
                            (OdbKraj)
                        references XPanstwa
                            (SyKraj)
                            on update no action on delete no action

                    alter table PKPrzesylki
                        add constraint XSlKth_PKPrzesylki_FK1 foreign key 
                            (OdbSySlow, OdbSyKth)
                        references XSlKth
                            (SySlow, SyKth)
                            on update cascade on delete no action
                end
            ";

            // KurierID is nullable and its key uses on delete set null, so deleting a courier
            // keeps its shipments with KurierID set to NULL. The XSlKth key spans OdbSySlow and
            // OdbSyKth, both nullable, and SQL Server does not check a composite foreign key when
            // either column is NULL, so a shipment with only OdbSySlow filled is accepted as far
            // as that key goes.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PKPrzesylki: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // PrzesylkaId is not null, so every package belongs to a shipment. With cascade,
            // deleting a shipment removes its packages, and the key in PKStatusyPaczek below
            // carries that on to their statuses, so one delete on PKPrzesylki clears all three
            // levels.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('PKPaczki')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[PKPaczki](
                           [Id] [int] IDENTITY(1,1) NOT NULL,
                           [PrzesylkaId] [int] NOT NULL,
                           [KurierPrzesylkaId] [varchar](128) NOT NULL default '',
                           [NumerListuPrzewozowego] [varchar](128) NOT NULL default '',
                           [Zawartosc] [varchar](512) NOT NULL,
                           [Ref] [varchar](512) NOT NULL,
                           [CustData] [varchar](512) NOT NULL,
                           [TypPaczki] [varchar](2) NOT NULL,
                           [Wysokosc] [int] NOT NULL,
                           [Szerokosc] [int] NOT NULL,
                           [Glebokosc] [int] NOT NULL,
                           [Waga] [decimal](10, 2) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                
                    alter table PKPaczki
                        add constraint PKPaczki_PK primary key clustered(Id)

                    alter table PKPaczki
                        add constraint PKPrzesylki_PKPaczki_FK1 foreign key 
                            (PrzesylkaId)
                        references PKPrzesylki
                            (Id)
                            on update cascade on delete cascade
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PKPaczki: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // Id here is bigint, while the other new tables use int. Statuses cascade from
            // PKPaczki on both update and delete.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('PKStatusyPaczek')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[PKStatusyPaczek](
                           [Id] [bigint] IDENTITY(1,1) NOT NULL,
                           [PaczkaId] [int] NOT NULL,
                           [Status] [varchar](32) NOT NULL,
                           [StatusKod] [varchar](64) NOT NULL,
                           [StatusText] [varchar](256) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                
                    alter table PKStatusyPaczek
                        add constraint PKStatusyPaczek_PK primary key clustered(Id)

                    alter table PKStatusyPaczek
                        add constraint PKPaczki_PKStatusyPaczek_FK1 foreign key 
                            (PaczkaId)
                        references PKPaczki
                            (Id)
                            on update cascade on delete cascade
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PKStatusyPaczek: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // ustawienia

            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('PKUstawieniaGrupy')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[PKUstawieniaGrupy](
                           [Symbol] [varchar](5) NOT NULL,
                           [Nazwa] [varchar](128) NOT NULL,
                           [Ikona] [varchar](128) NOT NULL,
                           [NrKol] [int] NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                
                    alter table PKUstawieniaGrupy
                        add constraint PKUstawieniaGrupy_PK primary key clustered(Symbol)
                end
            ";

            // PKUstawieniaGrupy is keyed by a varchar(5) Symbol rather than an identity column, so
            // rows are identified by the symbols inserted into them.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PKUstawieniaGrupy: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // GrupaSymbol is varchar(5), like PKUstawieniaGrupy.Symbol. With cascade on update and
            // delete, renaming a group symbol renames it in its settings, and deleting a group
            // deletes its settings.
            zapytanie = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('PKUstawienia')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[PKUstawienia](
                           [Symbol] [varchar](16) NOT NULL,
                           [GrupaSymbol] [varchar](5) NOT NULL,
                           [NrKol] [int] NOT NULL,
                           [Nazwa] [varchar](128) NOT NULL,
                           [Opis] [varchar](2048) NOT NULL,
                           [TypDanych] [varchar](128) NOT NULL,
                           [OknoSzukania] [varchar](128) NOT NULL,
                           [PlikDesktop] [varchar](512) NOT NULL,
                           [Filtry] [varchar](128) NOT NULL,
                           [WartoscDomyslna] [varchar](256) NOT NULL,
                           [Wartosc] [varchar](256) NOT NULL,
                           [WartoscOpis] [varchar](512) NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)
                
                    alter table PKUstawienia
                        add constraint PKUstawienia_PK primary key clustered(Symbol)

                    alter table PKUstawienia
                        add constraint PKUstawieniaGrupy_PKUstawienia_FK1 foreign key 
                            (GrupaSymbol)
                        references PKUstawieniaGrupy
                            (Symbol)
                            on update cascade on delete cascade
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PKUstawienia: " + ex.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Reached only when none of the ten batches above has thrown.
            splash.Hide();

            // wyjscie z trybu tylko odczyt

            if (analBazy.DajSingleMode(false) == false)
                return false;

            return true;
        }
        /// <summary>
        /// Adds the bit column DoFaktury to CRMProduktyPar, then sets it to 0 on every row whose
        /// Typ is neither 'W' nor 'S'.
        /// </summary>
        bool Wersja5_15()
        {
            splash.Napis = "Zmieniam struktury do wersji 5.15";
            if (pokazujKomunikaty)
                    splash.Show();

            // przejscie w tylko odczyt

            if (analBazy.DajSingleMode(true) == false)
                return false;


            ArrayList Lista = new ArrayList();
            Lista.Clear();

            // The definition passes "0" and "1" in its two string positions. Whichever value
            // existing rows get from the add, the update below keeps it only on rows whose Typ is
            // 'W' or 'S'.
            Lista.Add(new DefPolTabeli(11, "DoFaktury", "bit", 1, 0, 0, "0", false, "1"));
            if (!analBazy.DodajPolaDoTabeli("CRMProduktyPar", Lista))
                return false;

            // A row with Typ 'P' passes both tests and gets 0. A row with Typ NULL does not,
            // because Typ<>'W' is unknown for NULL, so it keeps the value given when the column
            // was added. The update runs on every call, so a rerun resets to 0 any DoFaktury set
            // later on such rows, and its result is not checked.
            baza.PolBezW("update CRMProduktyPar set DoFaktury=0 where Typ<>'W' and Typ<>'S'");

            splash.Hide();

            // wyjscie z trybu tylko odczyt

            if (analBazy.DajSingleMode(false) == false)
                return false;

            return true;
        }
    }
}

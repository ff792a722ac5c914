/*
 * Brings the database structure up to versions 2.96 through 3.02. Each version has its own private
 * step method, which returns true on success and false at the first failed stage. Every step sets
 * the splash caption, shows the splash only when pokazujKomunikaty is true, and needs
 * analBazy.DajSingleMode(true) to succeed before it touches the schema. Schema work is done in one
 * of two ways: guarded T-SQL scripts run through baza.PolBezW, each between its own
 * OtworzTransakcje and ZamknijTransakcje calls, or DefPolTabeli lists handed to analBazy to add or
 * change columns. After the last stage the splash is hidden, and DajSingleMode(false) must also
 * succeed for the step to report true.
 */
using System;
using System.Data.SqlClient;
using Infra.Formy;// <- for Splash dialog
using Infra.Narzedzia;// <- Dla typu DefPolTabeli
using Infra.Bazy;
using System.Collections;
using System.Windows.Forms;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {

        /// <summary>
        /// Creates the HBDyspozycjePrzelewu table, its composite key and two foreign keys in one
        /// script. Running it again does nothing, because the script skips the whole block when the
        /// table already exists as a user table.
        /// </summary>
        private bool Wersja2_96()
        {
            // The caption is set before Show so the splash opens with this version's text. It is
            // set even when the splash stays hidden.
            splash.Napis = "Zmieniam struktury do wersji 2.96";
            if (pokazujKomunikaty == true)
                splash.Show();

            // A false result ends the step at once and returns false before any schema work is
            // attempted.
            if (analBazy.DajSingleMode(true) == false)
                return false;
            ArrayList zapytania = new ArrayList();
            ArrayList liczbaObiektow = new ArrayList();
            zapytania.Clear();
            // The guard looks in sysobjects for a user table with this name. Only when none exists
            // does the block create the table and add its constraints, so an existing table keeps
            // its columns and constraints as they are. The key (OkresO, System, NrPrzelewu) makes
            // NrPrzelewu unique only within one period and system. For example, transfer 1 may
            // exist for period 1 and again for period 2. Both foreign keys need XSlKth and XOkresy
            // to exist with matching columns, otherwise the script fails.
            string zap = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('HBDyspozycjePrzelewu') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table HBDyspozycjePrzelewu(
                OkresO smallint not null,
                System varchar(10) not null,
                NrPrzelewu int not null,
                KontoNasze varchar(50) not null,
                BankNasz varchar(30) not null,
                DataWyst datetime not null,
                SySlow varchar(3) not null,
                SyKth varchar(15) not null,
                KontoKth varchar(50) not null,
                KthBank varchar(30) not null,
                Kwota decimal(16,2) not null,
                KwotaReal decimal(16,2) not null,
                Tytulem varchar(200) not null,
                TerminZaplaty datetime null,
                Status bit not null,
                KodProgWys varchar(30) not null,
                NrWysylki int not null,
                WskFK bit not null,
                KlasyfikBudzet varchar(20) null,
                OperDysp varchar(10) not null, 
                DataCzasDysp datetime not null,
                OperWysylki varchar(10) not null,
                DataCzasWysylki datetime null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE HBDyspozycjePrzelewu
                    ADD CONSTRAINT HBDyspozycjePrzelewu_PK PRIMARY KEY CLUSTERED 
                    (OkresO, System, NrPrzelewu)
            alter table HBDyspozycjePrzelewu
                add constraint XSlKth_HBDyspozycjePrzelewu_FK1 foreign key 
                    (SySlow, SyKth)
                references XSlKth
                    (SySlow, SyKth)
                    on update no action on delete no action
            alter table HBDyspozycjePrzelewu
                add constraint XOkresy_HBDyspozycjePrzelewu_FK1 foreign key 
                    (OkresO)
                 references XOkresy
                    (OkresO) 
                    on update NO ACTION on delete NO ACTION
            end
            ";// KONIEC select * from dbo.sysobjects where id = object_id('HBDyspozycjePrzelewu')
            // An exception from opening the transaction, running the script or closing it lands in
            // the catch below.
            try
            {
                // The script runs between OtworzTransakcje and ZamknijTransakcje(true). On any
                // exception the catch calls ZamknijTransakcje(false) instead, so each script is
                // opened and closed as one unit.
                baza.OtworzTransakcje();
                baza.PolBezW(zap);
                baza.ZamknijTransakcje(true);
            }
            catch(Exception ex)
            {
                // The transaction is closed with false first, before the message is built or
                // shown, so it is finished even when no message box appears.
                baza.ZamknijTransakcje(false);
                // The table name prefix tells which script failed, and ex.ToString() adds the
                // exception type, message and stack trace. The text is kept in ostatniKomunikat
                // whether or not it is displayed.
                ostatniKomunikat = "HBDyspozycjePrzelewu: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Hide is called whether or not the splash was shown.
            splash.Hide();
            // Leaving the mode is checked too: if DajSingleMode(false) fails, the step reports
            // false even though the script has already run.
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
        }


        /// <summary>
        /// Adds the MDT tables in dependency order, each through its own guarded script and
        /// transaction. MDTDluznicy comes first, then the tables that reference it, then the tables
        /// that depend on MDTDecyzje, and finally MDTParGlob. The first failing script makes the
        /// step return false. On a rerun, the existence guards skip every table that is already
        /// there.
        /// </summary>
        private bool Wersja2_97()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.97";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (analBazy.DajSingleMode(true) == false)
                return false;
            ArrayList zapytania = new ArrayList();
            ArrayList liczbaObiektow = new ArrayList();
            zapytania.Clear();
            // Called with XSlKth and HBDyspozycjePrzelewu, the pair joined by the
            // XSlKth_HBDyspozycjePrzelewu_FK1 constraint that Wersja2_96 creates. The call sits
            // outside every try block and its result is not examined, so the step goes on to the
            // MDT scripts either way.
            analBazy.UsunFKMiedzyTabelami("XSlKth", "HBDyspozycjePrzelewu");
            // MDTDluznicy must exist before MDTDaneDodatkowe and MDTDecyzje, because their foreign
            // keys reference its Symbol column. Its own keys point to XSlMiast and XSlUS. NrMiasta
            // and NrUS are nullable, and SQL Server does not check null foreign key values, so a
            // debtor with neither set passes both constraints.
            string zap = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('MDTDluznicy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE MDTDluznicy(
	            Symbol int NOT NULL,
	            NIP varchar(13) NOT NULL,
	            NzSkr varchar(30) NOT NULL,
	            RodzPlat char(1) NOT NULL,
	            NrUS varchar(3) NULL,
	            NrMiasta smallint NULL,
	            Nz1 varchar(30) NOT NULL,
	            Nz2 varchar(30) NOT NULL,
	            Nz3 varchar(30) NOT NULL,
	            Ulica varchar(30) NOT NULL,
	            Kod varchar(6) NOT NULL,
	            Poczta varchar(30) NOT NULL,
	            Regon varchar(9) NOT NULL,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE MDTDluznicy
                    ADD CONSTRAINT MDTDluznicy_PK PRIMARY KEY CLUSTERED 
                    (Symbol)
            alter table MDTDluznicy
                add constraint XSlMiast_MDTDluznicy_FK1 foreign key 
                    (NrMiasta)
                references XSlMiast
                    (NrMiasta)
                    on update no action on delete no action
            alter table MDTDluznicy
                add constraint XSlUS_MDTDluznicy_FK1 foreign key 
                    (NrUS)
                 references XSlUS
                    (NrUS) 
                    on update NO ACTION on delete NO ACTION
            end
            ";// KONIEC select * from dbo.sysobjects where id = object_id('MDTDluznicy')
            // Same transaction and error pattern as in Wersja2_96; the MDTDluznicy prefix in the
            // message identifies this script.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zap);
                baza.ZamknijTransakcje(true);
            }
            catch(Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTDluznicy: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTDaneDodatkowe rows are keyed by debtor and NrKol, for example (5,1) and (5,2) for
            // two entries of debtor 5. The link to MDTDluznicy cascades: deleting debtor 5 removes
            // both rows, and changing Symbol 5 to 6 rewrites their Dluznik. Here NrMiasta is NOT
            // NULL, unlike in MDTDluznicy, so every row needs a city that exists in XSlMiast.
            zap = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('MDTDaneDodatkowe') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE MDTDaneDodatkowe(
	            Dluznik int NOT NULL,
	            NrKol int NOT NULL,
	            Imie varchar(30) NOT NULL,
	            Nazwisko varchar(30) NOT NULL,
	            NIPDod varchar(13) NOT NULL,
	            NrMiasta smallint NOT NULL,
	            Ulica varchar(30) NOT NULL,
	            NrDomu varchar(10) NOT NULL,
	            Kod varchar(6) NOT NULL,
	            Poczta varchar(30) NOT NULL,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE MDTDaneDodatkowe
                    ADD CONSTRAINT MDTDaneDodatkowe_PK PRIMARY KEY CLUSTERED 
                    (Dluznik, NrKol)
            alter table MDTDaneDodatkowe
                add constraint MDTDluznicy_MDTDaneDodatkowe_FK1 foreign key 
                    (Dluznik)
                references MDTDluznicy
                    (Symbol)
                    on update cascade on delete cascade
            alter table MDTDaneDodatkowe
                add constraint XSlMiast_MDTDaneDodatkowe_FK1 foreign key 
                    (NrMiasta)
                references XSlMiast
                    (NrMiasta)
                    on update no action on delete no action
            end
            ";// KONIEC select * from dbo.sysobjects where id = object_id('MDTDaneDodatkowe')
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zap);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTDaneDodatkowe: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTDecyzje is keyed by NrDec alone, so a decision number is unique across all
            // debtors. Its reference to MDTDluznicy uses no action, so a debtor that still has
            // decisions can be neither deleted nor renumbered, even though its MDTDaneDodatkowe
            // rows would cascade. The decimal(8,2) amount columns hold at most 999999.99.
            zap = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('MDTDecyzje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE MDTDecyzje(
	            Dluznik int NOT NULL,
	            NrDec varchar(22) NOT NULL,
	            DataWystawienia datetime NOT NULL,
	            DataOtrzymania datetime NULL,
	            TerminPlatnosci datetime NULL,
	            KwotaDecyzji decimal(8, 2) NOT NULL,
	            NrPary varchar(15) NOT NULL,
	            NrKonta varchar(128) NOT NULL,
	            WskGITD bit NOT NULL,
	            DataWplGITD datetime NULL,
	            DataRozstGITD datetime NULL,
	            DataGITD datetime NULL,
	            DataOtrzGITD datetime NULL,
	            WynikGITD varchar(256) NOT NULL,
	            NrDecGITD varchar(128) NOT NULL,
	            KwotaGITD decimal(8, 2) NULL,
	            WskSad bit NOT NULL,
	            DataSad datetime NULL,
	            WynikSad varchar(256) NOT NULL,
	            KwotaSad decimal(8, 2) NULL,
	            WskWstrzymaj bit NOT NULL,
	            WskRaty bit NOT NULL,
	            KwotaRaty decimal(8, 2) NULL,
	            WskTytul bit NOT NULL,
	            KwotaTytul decimal(8, 2) NULL,
	            DataTytul datetime NULL,
	            NrTyt varchar(9) NOT NULL,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE MDTDecyzje
                    ADD CONSTRAINT MDTDecyzje_PK PRIMARY KEY CLUSTERED 
                    (NrDec)
            alter table MDTDecyzje
                add constraint MDTDluznicy_MDTDecyzje_FK1 foreign key 
                    (Dluznik)
                references MDTDluznicy
                    (Symbol)
                    on update no action on delete no action
            end
            ";// KONIEC select * from dbo.sysobjects where id = object_id('MDTDecyzje')
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zap);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTDecyzje: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTRaty must follow MDTDecyzje because it references NrDec. The key (NrDec, NrRaty)
            // numbers installments within one decision. Because of the cascade, deleting or
            // renumbering a decision deletes or rewrites its installments.
            zap = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('MDTRaty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE MDTRaty(
	            NrDec varchar(22) NOT NULL,
	            NrRaty int NOT NULL,
	            KwotaRaty decimal(18, 0) NOT NULL,
	            DataRaty datetime NOT NULL,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE MDTRaty
                    ADD CONSTRAINT MDTRaty_PK PRIMARY KEY CLUSTERED 
                    (NrDec, NrRaty)
            alter table MDTRaty
                add constraint MDTDecyzje_MDTRaty_FK1 foreign key 
                    (NrDec)
                references MDTDecyzje
                    (NrDec)
                    on update cascade on delete cascade
            end
            ";// KONIEC select * from dbo.sysobjects where id = object_id('MDTRaty')
            try{
                baza.OtworzTransakcje();
                baza.PolBezW(zap);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTRaty: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Each reminder is keyed by its own NrUpomnienia and belongs to one decision through
            // NrDec. The cascading key removes or rewrites a decision's reminders together with
            // the decision.
            zap = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('MDTUpomnienia') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE MDTUpomnienia(
	            NrUpomnienia varchar(22) NOT NULL,
	            DataWyst datetime NOT NULL,
	            DataOtrz datetime NULL,
	            DataPlat datetime NULL,
	            NrDec varchar(22) NOT NULL,
	            Koszt decimal(10, 2) NOT NULL,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE MDTUpomnienia
                    ADD CONSTRAINT MDTUpomnienia_PK PRIMARY KEY CLUSTERED 
                    (NrUpomnienia)
            alter table MDTUpomnienia
                add constraint MDTDecyzje_MDTUpomnienia_FK1 foreign key 
                    (NrDec)
                references MDTDecyzje
                    (NrDec)
                    on update cascade on delete cascade
            end
            ";// KONIEC select * from dbo.sysobjects where id = object_id('MDTUpomnienia')
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zap);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTUpomnienia: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Payments are numbered per decision by NrKol, with the same cascade to MDTDecyzje.
            // DEFAULT 0 fills OplataKomornicza when an insert leaves it out; every other NOT NULL
            // column must be supplied.
            zap = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('MDTWplaty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE MDTWplaty(
	            NrDec varchar(22) NOT NULL,
	            NrKol int NOT NULL,
	            Kwota decimal(10, 2) NOT NULL,
	            Data datetime NOT NULL,
	            OplataKomornicza decimal(10, 2) NOT NULL DEFAULT 0,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE MDTWplaty
                    ADD CONSTRAINT MDTWplaty_PK PRIMARY KEY CLUSTERED 
                    (NrDec, NrKol)
            alter table MDTWplaty
                add constraint MDTDecyzje_MDTWplaty_FK1 foreign key 
                    (NrDec)
                references MDTDecyzje
                    (NrDec)
                    on update cascade on delete cascade
            end
            ";// KONIEC select * from dbo.sysobjects where id = object_id('MDTWplaty')
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zap);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTWplaty: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // MDTParGlob has no foreign keys, so its place in the sequence does not affect any
            // constraint. It is keyed only by SyParam.
            zap = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('MDTParGlob') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE MDTParGlob(
	            SyParam varchar(30) NOT NULL,
	            Typ char(1) NOT NULL,
	            NaParam varchar(80) NOT NULL,
	            SyGrupy varchar(15) NOT NULL,
	            NaGrupy varchar(50) NOT NULL,
	            TekstParam varchar(512) NOT NULL,
	            DodOpisParam varchar(512) NOT NULL,
	            Status varchar(3) NOT NULL,
	            Aktywna bit NOT NULL,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE MDTParGlob
                    ADD CONSTRAINT MDTParGlob_PK PRIMARY KEY CLUSTERED 
                    (SyParam)
            end
            ";// KONIEC select * from dbo.sysobjects where id = object_id('MDTParGlob')
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zap);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTParGlob: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Reached only when all seven scripts have passed their try blocks without an
            // exception.
            splash.Hide();
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
        }


        /// <summary>
        /// Changes CRM columns through DefPolTabeli definitions instead of SQL text. One definition
        /// goes to ZmienDefPol for CRMZlecNag, then the same list, refilled, goes to
        /// DodajPolaDoTabeli for CRMZlecPoz. Each of the two failures hides the splash before
        /// returning false.
        /// </summary>
        private bool Wersja2_98()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.98";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (analBazy.DajSingleMode(true) == false)
                return false;
            ArrayList zap = new ArrayList();
            ArrayList liczbaObiektow = new ArrayList();
            zap.Clear();
            // Despite its name, the list zap holds column definitions, not SQL. Uwagi is described
            // as varchar with size 2000 and is passed to ZmienDefPol rather than
            // DodajPolaDoTabeli.
            zap.Add(new DefPolTabeli(0, "Uwagi", "varchar", 2000, 0, 0, "", false));
            if (analBazy.ZmienDefPol("CRMZlecNag", zap) == false)
            {
                splash.Hide();
                return false;
            }
            // The list is reused, so it must be cleared here. Without this, the CRMZlecNag
            // definition would also be sent for CRMZlecPoz.
            zap.Clear();
            zap.Add(new DefPolTabeli(10, "Uwagi", "varchar", 500, 0, 0, "''", false, "''"));
            if (analBazy.DodajPolaDoTabeli("CRMZlecPoz", zap) == false)
            {
                splash.Hide();
                return false;
            }
            splash.Hide();
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
        }


        /// <summary>
        /// Adds one column to MDTDecyzje and one to MDTUpomnienia, then creates MDTFormularze with
        /// a guarded script in its own transaction. It needs both MDT tables that Wersja2_97
        /// creates.
        /// </summary>
        private bool Wersja2_99()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.99";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (analBazy.DajSingleMode(true) == false)
                return false;
            ArrayList zapytania = new ArrayList();
            ArrayList liczbaObiektow = new ArrayList();
            zapytania.Clear();
            // NrPorz is a varchar(22) definition. Each table change is checked separately, and the
            // first false return ends the step before MDTFormularze is attempted.
            zapytania.Add(new DefPolTabeli(3, "NrPorz", "varchar", 22, 0, 0, "''", false));
            if (analBazy.DodajPolaDoTabeli("MDTDecyzje", zapytania) == false)
                return false;
            // Clearing keeps NrPorz from being offered to MDTUpomnienia as well.
            zapytania.Clear();
            // Aktywne is a bit definition that carries "1" where NrPorz carried "''".
            zapytania.Add(new DefPolTabeli(7, "Aktywne", "bit", 1, 0, 0, "1", false));
            if (analBazy.DodajPolaDoTabeli("MDTUpomnienia", zapytania) == false)
                return false;
            // MDTFormularze stores document content as varbinary(max), which needs SQL Server 2005
            // or later. The key (Kod, ObowOd) lets one form code have several versions. For
            // example, the same Kod can be valid from two different dates, each as a separate row.
            string zap = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('MDTFormularze') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                CREATE TABLE MDTFormularze(
                    Kod varchar(10) NOT NULL,
                    ObowOd datetime NOT NULL,
                    Nazwa varchar(128) NOT NULL,
                    Plik varchar(128) NOT NULL,
                    Dokument varbinary(max) NOT NULL,
                    Oper varchar(10) NOT NULL,
                    DataCzas datetime NOT NULL)

            ALTER TABLE MDTFormularze
                    ADD CONSTRAINT MDTFormularze_PK PRIMARY KEY CLUSTERED 
                    (Kod, ObowOd)
            end
            ";// KONIEC select * from dbo.sysobjects where id = object_id('MDTFormularze')
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zap);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTFormularze: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            splash.Hide();
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
        }

        /// <summary>
        /// Adds four columns to MDTDecyzje in a single DodajPolaDoTabeli call, so all four
        /// definitions are in the list before the call.
        /// </summary>
        private bool Wersja3_01()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.01";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (analBazy.DajSingleMode(true) == false)
                return false;
            ArrayList zapytania = new ArrayList();
            ArrayList liczbaObiektow = new ArrayList();
            zapytania.Clear();
            zapytania.Add(new DefPolTabeli(19, "DataRozstSad", "datetime", 8, 0, 0, "", true));
            zapytania.Add(new DefPolTabeli(25, "DataWplywuRaty", "datetime", 8, 0, 0, "", true));
            zapytania.Add(new DefPolTabeli(26, "DataRozstRaty", "datetime", 8, 0, 0, "", true));
            // WynikRaty differs from the three datetime definitions above: it ends with false and
            // quoted empty defaults, where they end with true and an empty string.
            zapytania.Add(new DefPolTabeli(27, "WynikRaty", "varchar", 256, 0, 0, "''", false, "''"));
            if (analBazy.DodajPolaDoTabeli("MDTDecyzje", zapytania) == false)
            {
                return false;
            }
            splash.Hide();
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
        }

        /// <summary>
        /// Runs only the version envelope: caption, DajSingleMode(true), splash hide and
        /// DajSingleMode(false). No schema change happens between them, so the result depends only
        /// on the two mode switches.
        /// </summary>
        private bool Wersja3_02()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.02";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (analBazy.DajSingleMode(true) == false)
                return false;
            ArrayList zapytania = new ArrayList();
            ArrayList liczbaObiektow = new ArrayList();
            splash.Hide();
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
        }


    }
}

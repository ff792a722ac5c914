/*
 * Brings the database schema forward through versions 2.66 to 2.70, with one private method per
 * version. Each method returns false at the first step that fails and true once all its changes
 * are applied. Every method sets the splash text, switches analBazy into single mode, applies its
 * changes, and then switches single mode off again. Column additions, removals and foreign keys
 * are passed to analBazy as lists of DefPolTabeli or KluczeObce entries. New tables come from
 * T-SQL scripts run through baza inside a transaction, and each script guards every CREATE TABLE
 * with an existence check against sysobjects, so a table that already exists is left untouched.
 */
using System;
using System.Linq;
using System.Collections;


namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Adds currency VAT columns to FKDokNagWaluta, moves the currency and ledger amount
        /// columns off FKDokPoz, adds a text column there, and creates FKDokPozWaluta plus the
        /// first CRM product tables. Each table script runs in its own transaction. A failure in a
        /// later script therefore leaves the tables created by earlier scripts committed, and the
        /// existence guards make a repeated run skip those tables.
        /// </summary>
        private bool Wersja2_66()
        {
            // The text is set before any database call, so it already names the target version
            // while single mode is being requested.
            splash.Napis = "Zmieniam struktury do wersji 2.66";
            // A false result stops the method before any schema change is attempted; the matching
            // DajSingleMode(false) call near the end leaves single mode.
            if (analBazy.DajSingleMode(true) == false)
                return false;

            // listaZestawienia is reused for every analBazy call below and cleared before each new
            // set of entries, so entries meant for one table are never passed along with the next.
            ArrayList listaZestawienia = new ArrayList();
            ArrayList listaDoUsuniecia = new ArrayList();

            // FKDokNagWaluta
            listaZestawienia.Clear();
            // The names TKursuBankVAT and KursNzVAT added to the header here recur as columns of
            // FKDokPozWaluta below, where each document position gets its own copy of these
            // currency VAT fields.
            listaZestawienia.Add(new DefPolTabeli(15, "DataKursTranVAT", "datetime", 10, 0, 0, "", true));
            listaZestawienia.Add(new DefPolTabeli(16, "KursTranVAT", "real", 0, 24, 0, "", false, "0"));
            listaZestawienia.Add(new DefPolTabeli(17, "DokKwotaTranVATPln", "decimal", 0, 12, 2, "", false, "0"));
            listaZestawienia.Add(new DefPolTabeli(18, "TKursuBankVAT", "varchar", 8, 0, 0, "", false, "''"));
            listaZestawienia.Add(new DefPolTabeli(19, "KursNzVAT", "varchar", 35, 0, 0, "", false, "''"));
            // On false the method returns at once; nothing here undoes changes made by earlier
            // calls in this method.
            if (analBazy.DodajPolaDoTabeli("FKDokNagWaluta", listaZestawienia) == false)
                return false;

            // FKDokPoz - czyszczenie
            listaZestawienia.Clear();
            // Removal entries fill only the column name, leaving the type text empty and every
            // number zero. Two of these names return unchanged as columns of FKDokPozWaluta below,
            // and the three Ksiegi amounts return there with Pln inserted, such as
            // KwotaPozBruttoPlnKsiegi.
            listaZestawienia.Add(new DefPolTabeli(0, "KwotaPozBruttoWal", "", 0, 0, 0, "", false));
            listaZestawienia.Add(new DefPolTabeli(0, "KwotaPozNettoWal", "", 0, 0, 0, "", false));
            listaZestawienia.Add(new DefPolTabeli(0, "KwotaPozBruttoKsiegi", "", 0, 0, 0, "", false));
            listaZestawienia.Add(new DefPolTabeli(0, "KwotaPozNettoKsiegi", "", 0, 0, 0, "", false));
            listaZestawienia.Add(new DefPolTabeli(0, "KwotaPozVatKsiegi", "", 0, 0, 0, "", false));
            // The removals run as their own call, before TrescPozycji is added to the same table
            // with a fresh list.
            if (analBazy.UsunPolaTabeli("FKDokPoz", listaZestawienia) == false)
                return false;

            // FKDokPoz
            listaZestawienia.Clear();
            listaZestawienia.Add(new DefPolTabeli(19, "TrescPozycji", "varchar", 80, 0, 0, "", false, "''"));
            if (analBazy.DodajPolaDoTabeli("FKDokPoz", listaZestawienia) == false)
                return false;

            //  FKDokPozWaluta
            string sqlExec;
            // FKDokPozWaluta's primary key is the same six columns as its foreign key to FKDokPoz,
            // so each FKDokPoz row can have at most one currency row. Both update and delete
            // cascade. For example, deleting the FKDokPoz row with DokLpPoz 3 removes the currency
            // row with that same six-part key. FKDokPoz needs a primary or unique key on these six
            // columns for the reference to be created. The key and foreign key are added only
            // inside the begin block, so an existing table lacking them is not altered.
            sqlExec =
            @"
            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokPozWaluta') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokPozWaluta (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                DokLp smallint not null,
                DokLpPoz smallint not null,
                SyWalVAT varchar(3) not null,
                KursJednPrzelVAT smallint not null,
                DataKursVAT datetime null,
                KursVAT real not null,
                KwotaPozBruttoWal decimal(12,2) not null,
                KwotaPozNettoWal decimal(12,2) not null,
                KwotaPozVATWal decimal(12,2) not null,
                KwotaPozBruttoRWal decimal(12,2) not null,
                KwotaPozNettoRWal decimal(12,2) not null,
                KwotaPozVATRWal decimal(12,2) not null,
                KwotaPozBruttoPlnVAT decimal(12,2) not null,
                KwotaPozNettoPlnVAT decimal(12,2) not null,
                KwotaPozPlnVAT decimal(12,2) not null,
                KwotaPozBruttoRPlnVAT decimal(12,2) not null,
                KwotaPozNettoRPlnVAT decimal(12,2) not null,
                KwotaPozRPlnVAT decimal(12,2) not null,
                KwotaPozBruttoPlnKsiegi decimal(12,2) not null,
                KwotaPozNettoPlnKsiegi decimal(12,2) not null,
                KwotaPozVATPlnKsiegi decimal(12,2) not null,
                TKursuBankVAT varchar(8) not null,
                KursNzVAT varchar(35) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokPozWaluta
                add constraint FKDokPozWaluta_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz)
            alter table FKDokPozWaluta
                add constraint FKDokPoz_FKDokPozWaluta_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz)
                references FKDokPoz
                    (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz)
                    on update cascade on delete cascade
            end
            ";
            // The script runs between OtworzTransakcje and a committing ZamknijTransakcje(true);
            // an exception from any of these three calls lands in the catch below.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlExec);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                // The transaction is closed with false before the method returns, so it is not
                // left open on the failure path.
                baza.ZamknijTransakcje(false);
                // ToString keeps the exception type, message and stack trace in ostatniKomunikat;
                // the message box appears only when pokazujKomunikaty is set, and the text is
                // stored either way.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //  CRMGrupyProduktow
            sqlExec =
            @"
            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMGrupyProduktow') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMGrupyProduktow (
                Kod varchar(16) not null,
                Nazwa varchar(256) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMGrupyProduktow
                add constraint CRMGrupyProduktow_PK primary key clustered 
                (Kod)
            end
            ";
            // CRMGrupyProduktow is committed before the CRMProdukty script runs, because
            // CRMProdukty's foreign key on KodGrupy refers to CRMGrupyProduktow.Kod and needs that
            // table to exist first.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlExec);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //  CRMProdukty
            sqlExec =
            @"
            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMProdukty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMProdukty (
                KodGrupy varchar(16) not null,
                KodProduktu varchar(16) not null,
                Nazwa varchar(500) not null,
                JednMiary varchar(8) not null,
                VATProcent real not null,
                Zwolniona bit not null,
                NiePodlega bit not null,
                SWW varchar(40) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMProdukty
                add constraint CRMProdukty_PK primary key clustered 
                (KodGrupy, KodProduktu)
            alter table CRMProdukty
                add constraint CRMGrupyProduktow_CRMProdukty_FK1 foreign key 
                    (KodGrupy)
                references CRMGrupyProduktow
                    (Kod)
                    on update no action on delete no action
            end
            ";
            // CRMProdukty's link to its group uses no action for both update and delete. Deleting
            // group Kod 'A' therefore fails while any product still has KodGrupy 'A', and changing
            // that Kod fails the same way.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlExec);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //  CRMProduktyJez
            sqlExec =
            @"
            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMProduktyJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMProduktyJez (
                KodGrupy varchar(16) not null,
                KodProduktu varchar(16) not null,
                Jezyk varchar(3) not null,
                Nazwa varchar(500) not null,
                JednMiary varchar(8) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMProduktyJez
                add constraint CRMProduktyJez_PK primary key clustered 
                (KodGrupy, KodProduktu, Jezyk)
            alter table CRMProduktyJez
                add constraint CRMProdukty_CRMProduktyJez_FK1 foreign key 
                    (KodGrupy, KodProduktu)
                references CRMProdukty
                    (KodGrupy, KodProduktu)
                    on update cascade on delete cascade
            alter table CRMProduktyJez
                add constraint XJezyki_CRMProduktyJez_FK1 foreign key 
                    (Jezyk)
                references XJezyki
                    (SyJezyka)
                    on update no action on delete no action
            end
            ";
            // CRMProduktyJez holds one row per product and language and follows its product
            // through cascades. It also needs XJezyki with a SyJezyka key to exist, and a language
            // still used here cannot be deleted from XJezyki.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlExec);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // Single mode is left only on this success path; the method returns true just after
            // this call succeeds.
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
        }


        /// <summary>
        /// Adds SyRozrachTranPodst to FKDokPismaPoz and replaces the three VAT columns of
        /// CRMProdukty with OkresOVat and PozVat linked to XTabVAT. It also creates CRMProduktyJez
        /// if that table is still missing. Steps run in order and stop at the first false.
        /// </summary>
        private bool Wersja2_67()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.67";
            if (analBazy.DajSingleMode(true) == false)
                return false;

            ArrayList listaZestawienia = new ArrayList();
            ArrayList listaDoUsuniecia = new ArrayList();

            // FKDokPismaPoz
            listaZestawienia.Clear();
            listaZestawienia.Add(new DefPolTabeli(11, "SyRozrachTranPodst", "varchar", 2, 0, 0, "", false, "''"));
            // The entry list is built fresh for FKDokPismaPoz and sent in a single call before any
            // CRMProdukty change.
            if (analBazy.DodajPolaDoTabeli("FKDokPismaPoz", listaZestawienia) == false)
                return false;

            // CRMProdukty usunac niepotrzebne juz pola (a mialo nie byc)
            listaZestawienia.Clear();
            listaZestawienia.Add(new DefPolTabeli(0, "VATProcent", "", 0, 0, 0, "", false));
            listaZestawienia.Add(new DefPolTabeli(0, "Zwolniona", "", 0, 0, 0, "", false));
            listaZestawienia.Add(new DefPolTabeli(0, "NiePodlega", "", 0, 0, 0, "", false));
            // The three columns dropped here are the VAT columns that the CRMProdukty script in
            // 2.66 declares.
            if (analBazy.UsunPolaTabeli("CRMProdukty", listaZestawienia) == false)
                return false;
            
            // CRMProdukty doddaj pola
            listaZestawienia.Clear();
            listaZestawienia.Add(new DefPolTabeli(5, "OkresOVat", "smallint", 0, 16, 0, "", false, "1"));
            listaZestawienia.Add(new DefPolTabeli(6, "PozVat", "varchar", 5, 0, 0, "", false, "''"));
            // These columns must be added before the DodajFK call below, which names them as
            // foreign key columns.
            if (analBazy.DodajPolaDoTabeli("CRMProdukty", listaZestawienia) == false)
                return false;

            // CRMProdukty i XTabVAT - klucze obce
            listaZestawienia.Clear();
            // Both entries share the constraint name XTabVAT_CRMProdukty and the referenced table
            // XTabVAT, listing OkresOVat before PozVat. Both use no action, so an XTabVAT row
            // still referenced by a product cannot be deleted or have its key changed.
            listaZestawienia.Add(new KluczeObce("XTabVAT_CRMProdukty", "XTabVAT", "OkresOVat", "no action", "no action"));
            listaZestawienia.Add(new KluczeObce("XTabVAT_CRMProdukty", "XTabVAT", "PozVat", "no action", "no action"));
            if (analBazy.DodajFK("CRMProdukty", listaZestawienia) == false)
                return false;

            //  CRMProduktyJez - tworznie bo nie mialo nie byc
            string sqlExec;
            // This is the same script as in 2.66. Because of the existence guard, it creates
            // CRMProduktyJez only where the table is still absent and changes nothing where it
            // already exists.
            sqlExec =
            @"
            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMProduktyJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMProduktyJez (
                KodGrupy varchar(16) not null,
                KodProduktu varchar(16) not null,
                Jezyk varchar(3) not null,
                Nazwa varchar(500) not null,
                JednMiary varchar(8) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMProduktyJez
                add constraint CRMProduktyJez_PK primary key clustered 
                (KodGrupy, KodProduktu, Jezyk)
            alter table CRMProduktyJez
                add constraint CRMProdukty_CRMProduktyJez_FK1 foreign key 
                    (KodGrupy, KodProduktu)
                references CRMProdukty
                    (KodGrupy, KodProduktu)
                    on update cascade on delete cascade
            alter table CRMProduktyJez
                add constraint XJezyki_CRMProduktyJez_FK1 foreign key 
                    (Jezyk)
                references XJezyki
                    (SyJezyka)
                    on update no action on delete no action
            end
            ";
            // The same open, run and commit sequence as in 2.66; on failure the message is stored
            // and the method returns false.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlExec);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }


            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
        }

        /// <summary>
        /// Creates the color tables and a group-to-color link table in one script, then
        /// XJezykiTekstyTabele in a second script. Each script gets its own transaction.
        /// </summary>
        private bool Wersja2_68()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.68";
            if (analBazy.DajSingleMode(true) == false)
                return false;

            ArrayList listaZestawienia = new ArrayList();
            ArrayList listaDoUsuniecia = new ArrayList();

            //  CRMKolory,CRMKoloryJez,CRMGrupyKolorow,CRMGrupyKolorow_Kolory - nowe tabele
            string sqlExec;
            // The blocks are ordered so that referenced tables come first: CRMKolory before
            // CRMKoloryJez and CRMGrupyKolorow_Kolory, and CRMGrupyKolorow before the link table.
            // CRMKolory.Kod is an identity starting at 1 with step 1, so the first color gets 1
            // and the next gets 2. The referencing Kod and KodKoloru columns are plain int columns
            // that store those values. Each guard checks only its own table, so a database with
            // some of the four tables gets only the missing ones.
            sqlExec =
            @"

            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMKolory') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMKolory (
                Kod int identity(1,1) not null,
                Nazwa varchar(256) not null,
                Atrybut1 char(1) not null,
                Atrybut2 char(1) not null,
                Atrybut3 char(1) not null,
                Atrybut4 char(1) not null,
                Atrybut5 char(1) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMKolory
                add constraint CRMKolory_PK primary key clustered 
                (Kod)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMKoloryJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMKoloryJez (
                Kod int not null,
                Jezyk varchar(3) not null,
                Nazwa varchar(256) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMKoloryJez
                add constraint CRMKoloryJez_PK primary key clustered 
                (Kod, Jezyk)
            alter table CRMKoloryJez
                add constraint CRMKolory_CRMKoloryJez_FK1 foreign key 
                    (Kod)
                references CRMKolory
                    (Kod)
                    on update cascade on delete cascade
            alter table CRMKoloryJez
                add constraint XJezyki_CRMKoloryJez_FK1 foreign key 
                    (Jezyk)
                references XJezyki
                    (SyJezyka)
                    on update no action on delete no action
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMGrupyKolorow') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMGrupyKolorow (
                Kod varchar(16) not null,
                Nazwa varchar(256) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMGrupyKolorow
                add constraint CRMGrupyKolorow_PK primary key clustered 
                (Kod)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMGrupyKolorow_Kolory') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMGrupyKolorow_Kolory (
                KodGrupy varchar(16) not null,
                KodKoloru int not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMGrupyKolorow_Kolory
                add constraint CRMGrupyKolorow_Kolory_PK primary key clustered 
                (KodGrupy, KodKoloru)
            alter table CRMGrupyKolorow_Kolory
                add constraint CRMGrupyKolorow_Kolory_CRMKolory_FK1 foreign key 
                    (KodKoloru)
                references CRMKolory
                    (Kod)
                    on update cascade on delete cascade
            alter table CRMGrupyKolorow_Kolory
                add constraint CRMGrupyKolorow_Kolory_CRMGrupyKolorow_FK1 foreign key 
                    (KodGrupy)
                references CRMGrupyKolorow
                    (Kod)
                    on update cascade on delete cascade
            end

            ";
            // All four guarded blocks share this single transaction and commit together.
            // CRMGrupyKolorow_Kolory pairs groups with colors: color 5 in groups 'A' and 'B' is
            // stored as rows ('A',5) and ('B',5). Deleting color 5 removes both rows through the
            // cascade, while deleting group 'A' removes only ('A',5).
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlExec);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //  XJezykiTekstyTabele
            sqlExec =
            @"
            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XJezykiTekstyTabele') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XJezykiTekstyTabele (
                Id int identity(1,1) not null,
                Tabela varchar(40) not null,
                Kolumna varchar(40) not null,
                PK varchar(100) not null,
                Wersja char(1) not null,
                IloscZnakow smallint not null,
                LpTekstu1 smallint not null,
                Lacznik1 varchar(3) not null,
                LpTekstu2 smallint not null,
                Lacznik2 varchar(3) not null,
                LpTekstu3 smallint not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XJezykiTekstyTabele
                add constraint XJezykiTekstyTabele_PK primary key clustered 
                (Id, Tabela, Kolumna, PK, Wersja)
            end
            ";
            // XJezykiTekstyTabele's key joins the identity Id with Tabela, Kolumna, PK and Wersja.
            // Since each insert gets a new Id, two rows with equal text columns still have
            // distinct keys. The table has no foreign keys, so it depends on no other table
            // existing.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlExec);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // Leaving single mode is the last step; a failure here returns false even though both
            // scripts have already committed.
            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
        }

        /// <summary>
        /// Creates the CRM dictionary tables and the product parameter table in one script that
        /// runs inside a single transaction.
        /// </summary>
        private bool Wersja2_69()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.69";
            if (analBazy.DajSingleMode(true) == false)
                return false;

            ArrayList listaZestawienia = new ArrayList();
            ArrayList listaDoUsuniecia = new ArrayList();

            //  CRMSlowniki,CRMSlownikiJez,CRMProduktyPar,CRMWykazSlownikow - nowe tabele
            string sqlExec;
            // CRMWykazSlownikow comes first because CRMSlowniki and CRMProduktyPar refer to it,
            // and CRMSlowniki comes before CRMSlownikiJez. Deleting dictionary KodSlownika 'X1'
            // cascades to its CRMSlowniki rows and from them to CRMSlownikiJez. That delete is
            // refused if any CRMProduktyPar row still has KodSlownika 'X1', because that key uses
            // no action.
            sqlExec =
            @"

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMWykazSlownikow') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMWykazSlownikow (
                KodSlownika varchar(3) not null,
                Nazwa varchar(256) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMWykazSlownikow
                add constraint CRMWykazSlownikow_PK primary key clustered 
                (KodSlownika)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMSlowniki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMSlowniki (
                KodSlownika varchar(3) not null,
                Kod varchar(16) not null,
                Nazwa varchar(256) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMSlowniki
                add constraint CRMSlowniki_PK primary key clustered 
                (KodSlownika, Kod)
            alter table CRMSlowniki
                add constraint CRMWykazSlownikow_CRMSlowniki_FK1 foreign key 
                    (KodSlownika)
                references CRMWykazSlownikow
                    (KodSlownika)
                    on update cascade on delete cascade
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMSlownikiJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMSlownikiJez (
                KodSlownika varchar(3) not null,
                Kod varchar(16) not null,
                Jezyk varchar(3) not null,
                Nazwa varchar(256) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMSlownikiJez
                add constraint CRMSlownikiJez_PK primary key clustered 
                (KodSlownika, Kod, Jezyk)
            alter table CRMSlownikiJez
                add constraint CRMSlowniki_CRMSlownikiJez_FK1 foreign key 
                    (KodSlownika, Kod)
                references CRMSlowniki
                    (KodSlownika, Kod)
                    on update cascade on delete cascade
            alter table CRMSlownikiJez
                add constraint XJezyki_CRMSlownikiJez_FK1 foreign key 
                    (Jezyk)
                references XJezyki
                    (SyJezyka)
                    on update no action on delete no action
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMProduktyPar') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMProduktyPar (
                KodGrupy varchar(16) not null,
                KodProduktu varchar(16) not null,
                Kod varchar(16) not null,
                LpPrezentacji int not null,
                Nazwa varchar(256) not null,
                Typ char(1) not null,
                KodSlownika varchar(3) null,
                Wyrazenie varchar(1024) not null,
                TypWartosci char(1) not null,
                Precyzja smallint not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMProduktyPar
                add constraint CRMProduktyPar_PK primary key clustered 
                (KodGrupy, KodProduktu, Kod)
            alter table CRMProduktyPar
                add constraint CRMProdukty_CRMProduktyPar_FK1 foreign key 
                    (KodGrupy, KodProduktu)
                references CRMProdukty
                    (KodGrupy, KodProduktu)
                    on update cascade on delete cascade
            alter table CRMProduktyPar
                add constraint CRMWykazSlownikow_CRMProduktyPar_FK1 foreign key 
                    (KodSlownika)
                references CRMWykazSlownikow
                    (KodSlownika)
                    on update no action on delete no action
            end

            ";
            // In CRMProduktyPar, KodSlownika is the only nullable column in this script, and a row
            // with null there is not checked against CRMWykazSlownikow. The CRMProduktyPar block
            // also needs CRMProdukty to exist with a key on KodGrupy and KodProduktu, and its rows
            // cascade with their product.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sqlExec);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty)
                    System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }


            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
        }

        /// <summary>
        /// Enters and leaves single mode with no structure change in between, so it returns true
        /// whenever both DajSingleMode calls succeed.
        /// </summary>
        private bool Wersja2_70()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.70";
            // As in the other versions, a failure to enter single mode returns false before the
            // second call is made.
            if (analBazy.DajSingleMode(true) == false)
                return false;

            if (analBazy.DajSingleMode(false) == false)
                return false;
            return true;
        }
    }
}

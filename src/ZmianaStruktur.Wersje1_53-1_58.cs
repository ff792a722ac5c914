/*
 * Applies a series of database schema upgrade steps, one private method per target version from
 * 1.53 to 1.58, each returning true only when every change it makes succeeds. Column-level work
 * goes through analBazy, which receives lists of DefPolTabeli or KluczeObce entries built in one
 * reused ArrayList, and through its single-mode switch. New tables are created by raw T-SQL
 * batches run through baza, each table block guarded by a sysobjects existence check so that a
 * repeated run skips tables that are already there. Every step is checked in turn, and the first
 * failure makes the method return false at once, so later steps are not attempted. Exception text
 * is stored in ostatniKomunikat and shown in a message box only when pokazujKomunikaty is set.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Infra.Bazy;
using Infra.Formy;
using Infra.Narzedzia;

namespace Infra.Narzedzia
{
    /// <summary>
    /// Klasa odpowiedzialna za przygotowanie zmian w strukturach tabel bazy danych przy jej aktualizacji.
    /// </summary>
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Obiekt dostępu do bazy danych.
        /// </summary>
        private DostepBd baza;
        /// <summary>
        /// Narzędzie podrzędne - obiekt odpowiedzialny za dostęp do bazy danych
        /// i zmianę poszczególnych obiektów.
        /// </summary>
        private AnalizaBazySql analBazy;
        /// <summary>
        /// Obiekt formy splash wyświetlany w czasie arktualizacji nie będącej konwersją.
        /// </summary>
        private SplashDialog splash;

        #region Wersja 1.53

        /// <summary>
        /// Procedura zmiany struktur do wersji 1.53.
        /// </summary>
        /// <returns></returns>
        private bool Wersja1_53()
        {
            // One list is reused for every step of this method: it is cleared before each batch of
            // definitions, because each analBazy call receives the whole list, and leftover
            // entries would otherwise be applied to the next table as well.
            ArrayList arrLok = new ArrayList();
            // Updates the splash text so the user can see which version is being applied while the
            // steps below run.
            splash.Napis = "Zmieniam struktury do wersji 1.53";
            // Switches the database into single mode before any structural change; if that cannot
            // be done, nothing else in this method runs and false is returned.
            if (!analBazy.DajSingleMode(true))
                return false;

            // Each block follows the same pattern: clear the list, add one or more column
            // definitions, pass them with a single table name, and stop with false if analBazy
            // reports failure.
            arrLok.Clear();
            arrLok.Add(new DefPolTabeli(0, "LpZapisu", "int", 0, 10, 0, "0", false));
            if (!analBazy.ZmienDefPol("KPLimityAbsPrac", arrLok))
                return false;

            arrLok.Clear();
            arrLok.Add(new DefPolTabeli(0, "LpZapisu", "int", 0, 10, 0, "0", false));
            if (!analBazy.ZmienDefPol("KPLimityAbsPrac", arrLok))
                return false;

            arrLok.Clear();
            // Priorytet is defined as a smallint with a default literal of 0 and sent to XKOPBank
            // on its own, so a failure here stops the method before KPWyplatyOsoby is touched.
            arrLok.Add(new DefPolTabeli(0, "Priorytet", "smallint", 0, 5, 0, "0", false));
            if (!analBazy.ZmienDefPol("XKOPBank", arrLok))
                return false;

            arrLok.Clear();
            // String columns pass their default as a quoted SQL literal, here two single quotes
            // for an empty string, while numeric columns pass a bare 0.
            arrLok.Add(new DefPolTabeli(0, "MiejsceWypl", "varchar", 7, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("KPWyplatyOsoby", arrLok))
                return false;

            // Unlike the ZmienDefPol calls, which pass 0 as the first argument, these definitions
            // carry the numbers 17 to 23 and 25. All eight columns go to KPStZatrS in one
            // DodajPolaDoTabeli call, so they succeed or fail as one step.
            arrLok.Clear();
            arrLok.Add(new DefPolTabeli(17, "KodInwal", "varchar", 7, 0, 0, "''", false));
            arrLok.Add(new DefPolTabeli(18, "KodWykszt", "varchar", 7, 0, 0, "''", false));
            arrLok.Add(new DefPolTabeli(19, "KodWyksztGus", "varchar", 10, 0, 0, "''", false));
            arrLok.Add(new DefPolTabeli(20, "KodZawodu", "varchar", 7, 0, 0, "''", false));
            arrLok.Add(new DefPolTabeli(21, "KodZawoduGus", "varchar", 10, 0, 0, "''", false));
            // StatusUmowy is char(1) with a default literal of a single space, rather than the
            // empty string used by the varchar columns around it.
            arrLok.Add(new DefPolTabeli(22, "StatusUmowy", "char", 1, 0, 0, "' '", false));
            arrLok.Add(new DefPolTabeli(23, "Wiek", "smallint", 4, 0, 0, "0", false));
            arrLok.Add(new DefPolTabeli(25, "Etat", "varchar", 7, 0, 0, "''", false));
            if (!analBazy.DodajPolaDoTabeli("KPStZatrS", arrLok))
                return false;

            arrLok.Clear();
            // Both range columns for FKNagObEwWzorce are sent together as varchar(30) in one call.
            arrLok.Add(new DefPolTabeli(0, "ZakresOd", "varchar", 30, 0, 0, "''", false));
            arrLok.Add(new DefPolTabeli(0, "ZakresDo", "varchar", 30, 0, 0, "''", false));
            if (!analBazy.ZmienDefPol("FKNagObEwWzorce", arrLok))
                return false;
            // The Akcja column is renamed to Akcja3 in four tables, one call per table. The first
            // rename that fails ends the method, so the tables after it keep their old column
            // name.
            if (!analBazy.ZmienNazweKolumny("FKZarzadzanieDowGlob", "Akcja", "Akcja3"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKZarzadzanieDowOper", "Akcja", "Akcja3"))
                return false;
            if (!analBazy.ZmienNazweKolumny("KPLimityAbsPrac", "Akcja", "Akcja3"))
                return false;
            if (!analBazy.ZmienNazweKolumny("XSlKthAkcje", "Akcja", "Akcja3"))
                return false;


            //  utworzenie tablic pomocniczych,
            string sql = 
            @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('EMOkresyStatusyRejestracji') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table EMOkresyStatusyRejestracji (
                OkresO smallint not null,
                OkresStatusRej smallint not null,
                SymbolModulu varchar(10) not null default '',
                OpisStatusRej varchar(80) not null default '',
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table EMOkresyStatusyRejestracji
                add constraint EMOkresyStatusyRejestracji_PK primary key clustered 
                (OkresO, OkresStatusRej)
            alter table EMOkresyStatusyRejestracji
                add constraint XOkresyModuly_EMOkresyStatusyRejestracji_FK1 foreign key 
                    (SymbolModulu, OkresO)
                 references XOkresyModuly 
                    (SymbolModulu, OkresO) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('EMOkresySprawozdawcze') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table EMOkresySprawozdawcze (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                SymbolModulu varchar(10) not null default '',
                Status varchar(3) not null default '',
                CzyPonowneOtwarcie bit not null default 0,
                Blokada bit not null default 0,
                OperOtw varchar(10) not null,
                DataOtw datetime not null,
                DataOstOper datetime null,
                OperZamkn varchar(10) not null default '',
                DataZamkn datetime null,
                OperPonowneOtw varchar(10) not null default '',
                DataPonowneOtw datetime null,
                OperBlokada varchar(10) not null default '',
                DataBlokada datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table EMOkresySprawozdawcze
                add constraint EMOkresySprawozdarcze_PK primary key clustered 
                (OkresO, Rok, Mies)
            alter table EMOkresySprawozdawcze
                add constraint XOkresyModuly_EMOkresySprawozdawcze_FK1 foreign key 
                    (SymbolModulu, OkresO)
                 references XOkresyModuly 
                    (SymbolModulu, OkresO) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('EMDokOper') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table EMDokOper (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                SyMag varchar(3) not null,
                SyDok varchar(3) not null,
                NrDok int not null,
                SymbolModulu varchar(10) not null,
                ObrzaNrDok varchar(20) not null default '',
                IdSprawy varchar(20) not null default '',
                DzWyst datetime not null,
                DzReal datetime not null,
                Potw bit not null default 0,
                Akcept bit not null default 0,
                PrzeTran bit not null default 0,
                NFK bit not null default 0,
                Tresc varchar(40) not null default '',
                SyStan varchar(10) not null default '',
                SyMPK varchar(30) not null default '',
                SyZlec varchar(20) not null default '',
                SySlowKth varchar(3) not null default '',
                SyKth varchar(15) not null default '',
                PartSyMag varchar(3) not null  default '',
                PartSyMOd varchar(15) not null default '',
                PartSyDok varchar(3) not null default '',
                PartNrDok varchar(20) not null default '',
                PartDzWyst datetime null,
                Akcja1 char(1) not null default ' ',
                WEdycji bit not null default 0,
                OperEdycji varchar(10) not null default '',
                DataCzasEdycji datetime null,
                Faktura bit not null default 0,
                OkresStatusRej smallint not null default 0,
                Opis varchar(80) not null default '',
                OperOtw varchar(10) not null default '',
                DataCzasOtw datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table EMDokOper
                add constraint EMDokOper_PK primary key clustered 
                (OkresO, Rok, Mies, SyMag, SyDok, NrDok)
            alter table EMDokOper
                add constraint XSDok_EMDokOper_FK1 foreign key 
                    (OkresO, SyDok, SymbolModulu)
                 references XSDok 
                    (OkresO, SyDok, SymbolModulu) 
                    on update NO ACTION on delete NO ACTION
            alter table EMDokOper
                add constraint EMMagazyny_EMDokOper_FK1 foreign key 
                    (OkresO, SyMag)
                 references EMMagazyny 
                    (OkresO, SyMag) 
                    on update NO ACTION on delete NO ACTION
            alter table EMDokOper
                add constraint EMOkresySprawozdawcze_EMDokOper_FK1 foreign key 
                    (OkresO, Rok, Mies)
                 references EMOkresySprawozdawcze 
                    (OkresO, Rok, Mies) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('EMTran') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table EMTran (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                SyMag varchar(3) not null,
                SyDok varchar(3) not null,
                NrDok int not null,
                LpDow smallint not null,
                SyMat varchar(30) not null default '',
                WyrCen smallint not null default 0,
                Ilo decimal(10,3) not null default 0,
                CenaEw decimal(10,5) not null default 0,
                WarEw decimal(10,2) not null default 0,
                LpDz smallint not null default 0,
                Przetran bit not null default 0,
                FILIFOData datetime null,
                FILIFONrKol smallint not null default 0,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table EMTran
                add constraint EMTran_PK primary key clustered 
                (OkresO, Rok, Mies, SyMag, SyDok, NrDok, LpDow)
            alter table EMTran
                add constraint EMDokOper_EMTran_FK1 foreign key 
                    (OkresO, Rok, Mies, SyMag, SyDok, NrDok)
                 references EMDokOper
                    (OkresO, Rok, Mies, SyMag, SyDok, NrDok) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('UtilTabele') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table UtilTabele (
                NazwaTabeli varchar(50) not null,
                OpisTabeli  varchar(250) not null)  
            alter table UtilTabele
                add constraint UtilTabele_PK primary key clustered 
                (NazwaTabeli)
            end

";
            // The batch creates five tables, each inside its own if not exists block, so on a
            // database that already has some of them only the missing ones are created. Inside
            // each block the table and its constraints are added together. A table that already
            // exists is therefore skipped along with its primary and foreign keys. The block order
            // matters: EMOkresySprawozdawcze must exist before EMDokOper, whose third foreign key
            // references it, and EMDokOper must exist before EMTran, whose key refers to
            // EMDokOper's six-column primary key.
            try
            {
                // The whole batch runs inside one transaction on an explicitly opened connection,
                // and it is committed with ZamknijTransakcje(true) only after PolBezW returns
                // without throwing.
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception exc)
            {
                // On any exception in the try block the transaction is closed with false and the
                // connection is closed before the error is reported.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                // ToString keeps the exception type, message and stack trace, not just the
                // message. The text is stored whether or not it is shown.
                ostatniKomunikat = exc.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                // The log generation and foreign-key steps below are not attempted when the table
                // batch fails.
                return false;
            }

            // GenerujLog is called only after the batch has committed, so EMDokOper and EMTran
            // have been created by this point or already existed. Each table is handled by its own
            // call, and a failure on the first skips the second.
            if (!analBazy.GenerujLog("EMDokOper"))
                return false;
            if (!analBazy.GenerujLog("EMTran"))
                return false;

            // The three KluczeObce entries share one constraint name and differ only in their
            // column: OkresO, Rok and Mies. Together they match the three-column primary key
            // (OkresO, Rok, Mies) that the batch above gives EMOkresySprawozdawcze.
            arrLok.Clear();
            arrLok.Add(new KluczeObce("EMOkresySprawozdawcze_EMKaMaObroty", "EMOkresySprawozdawcze",
                "OkresO", "NO ACTION", "NO ACTION"));
            arrLok.Add(new KluczeObce("EMOkresySprawozdawcze_EMKaMaObroty", "EMOkresySprawozdawcze",
                "Rok", "NO ACTION", "NO ACTION"));
            arrLok.Add(new KluczeObce("EMOkresySprawozdawcze_EMKaMaObroty", "EMOkresySprawozdawcze",
                "Mies", "NO ACTION", "NO ACTION"));
            // The foreign key is added to EMKaMaObroty only after EMOkresySprawozdawcze has been
            // created in the committed batch, since the key points at that table.
            if (!analBazy.DodajFK("EMKaMaObroty", arrLok))
                return false;

            // Single mode is switched off only on this path, which is reached when every step
            // above succeeded. Any earlier return false leaves this call unreached.
            if (!analBazy.DajSingleMode(false))
                return false;

            // A true result means every column change, rename, table creation, log generation and
            // foreign key in this method went through.
            return true;
        }

        #endregion Wersja 1.53


        #region Wersja 1.54

        /// <summary>
        /// Procedura zmiany struktur do wersji 1.54.
        /// </summary>
        /// <returns></returns>
        private bool Wersja1_54()
        {
            // The same reuse rule as in Wersja1_53 applies: the list is cleared before each
            // table's definitions are added.
            ArrayList arrLok = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.54";
            // Single mode is requested first, and failure stops the method before any column is
            // changed.
            if (!analBazy.DajSingleMode(true))
                return false;

            arrLok.Clear();
            // The KontoObraz pair is redefined as varchar(120). Like the other definitions in this
            // method, it passes an empty string and true as its last two arguments, where the 1.53
            // definitions pass a quoted default and false.
            arrLok.Add(new DefPolTabeli(0, "KontoObrazWN", "varchar", 120, 0, 0, "", true));
            arrLok.Add(new DefPolTabeli(0, "KontoObrazMA", "varchar", 120, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("FKSchematyDef", arrLok))
                return false;

            arrLok.Clear();
            // FKSchematyDefKont and FKSchematyDefDU are each handled by a separate call with their
            // own WN/MA pair at varchar(35). A failure on one table leaves the tables after it
            // unchanged.
            arrLok.Add(new DefPolTabeli(0, "PoziomKontoObrazWN", "varchar", 35, 0, 0, "", true));
            arrLok.Add(new DefPolTabeli(0, "PoziomKontoObrazMA", "varchar", 35, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("FKSchematyDefKont", arrLok))
                return false;

            arrLok.Clear();
            arrLok.Add(new DefPolTabeli(0, "DUSymbolObrazWN", "varchar", 35, 0, 0, "", true));
            arrLok.Add(new DefPolTabeli(0, "DUSymbolObrazMA", "varchar", 35, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("FKSchematyDefDU", arrLok))
                return false;

            // Single mode is switched off only after all three tables have been redefined
            // successfully.
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        #endregion Wersja 1.54


        #region Wersja 1.55

        /// <summary>
        /// Procedura zmiany struktur do wersji 1.55.
        /// </summary>
        /// <returns></returns>
        private bool Wersja1_55()
        {
            //  utworzenie tablic pomocniczych,
            string sql =
            @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPOkresySprawozdawcze') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPOkresySprawozdawcze (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                SymbolModulu varchar(10) not null,
                Status varchar(3) not null,
                CzyPonowneOtwarcie bit not null,
                Blokada bit not null,
                OperOtw varchar(10) not null,
                DataOtw datetime null,
                DataOstOper datetime null,
                OperZamkn varchar(10) not null,
                DataZamkn datetime null,
                OperPonowneOtw varchar(10) not null,
                DataPonowneOtw datetime null,
                OperBlokada varchar(10) not null,
                DataBlokada datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPOkresySprawozdawcze
                add constraint KPOkresySprawozdawcze_PK primary key clustered 
                (OkresO, Rok, Mies)   
            alter table KPOkresySprawozdawcze
                add constraint XOkresyModuly_KPOkresySprawozdawcze_FK1 foreign key 
                    (SymbolModulu, OkresO)
                 references XOkresyModuly (SymbolModulu, OkresO) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPOkresySprawRaporty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPOkresySprawRaporty (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                Etap varchar(2) not null,
                LpZapisu int not null,
                Komentarz256 varchar(256) not null,
                NrBledu smallint not null,
                RejestrLp char(1) not null,
                NrListy smallint not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                Nazwisko varchar(50) not null,
                IdPozycjiLp varchar(10) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPOkresySprawRaporty
                add constraint KPOkresySprawRaporty_PK primary key clustered 
                (OkresO, Rok, Mies, Etap, LpZapisu)   
            alter table KPOkresySprawRaporty
                add constraint KPOkresySprawozdawcze_KPOkresySprawRaporty_FK1 foreign key 
                    (OkresO, Rok, Mies)
                 references KPOkresySprawozdawcze (OkresO, Rok, Mies) 
                    on update no action on delete no action  
            end

            ";
            // The batch creates KPOkresySprawozdawcze before KPOkresySprawRaporty because the
            // second table's foreign key (OkresO, Rok, Mies) references the first one's primary
            // key. Each block is guarded by an existence check, so a table that is already present
            // is skipped together with its constraints.
            try
            {
                // Unlike Wersja1_53 and Wersja1_58, no connection or transaction is opened,
                // committed or closed around this call, and the splash text is not changed in this
                // method.
                baza.PolBezW(sql);
            }
            catch (Exception exc)
            {
                // Failure is reported the same way as in the other versions: the full exception
                // text goes into ostatniKomunikat and is shown only when pokazujKomunikaty is set.
                ostatniKomunikat = exc.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // This step runs after the table batch, so a false result here is returned even though
            // the tables above were already processed.
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        #endregion Wersja 1.55


        #region Wersja 1.56

        /// <summary>
        /// Procedura zmiany struktur do wersji 1.56.
        /// </summary>
        /// <returns></returns>
        private bool Wersja1_56()
        {
            // The list holds a single definition here but is still cleared first, following the
            // pattern of the other versions.
            ArrayList arrLok = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.56";
            // Single mode is requested before FKDokNag is touched, and the method stops with false
            // if that fails.
            if (!analBazy.DajSingleMode(true))
                return false;

            arrLok.Clear();
            // This call uses the nine-argument DefPolTabeli form, adding an empty string after the
            // eight arguments used in Wersja1_54. DokKorDowodNr is defined as varchar(15).
            arrLok.Add(new DefPolTabeli(0, "DokKorDowodNr", "varchar", 15, 0, 0, "", true, ""));
            if (!analBazy.ZmienDefPol("FKDokNag", arrLok))
                return false;

            // Single mode is switched off only after the FKDokNag change has succeeded.
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        #endregion Wersja 1.56

        #region Wersja 1.57

        /// <summary>
        /// Procedura zmiany struktur do wersji 1.57.
        /// </summary>
        /// <returns></returns>
        private bool Wersja1_57()
        {
            // The list is reused for two tables and cleared before each one, so the KPSlowniki
            // column is not sent again with KPSlRozne.
            ArrayList arrLok = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.57";
            // Single mode is switched on before either column is added, and failure returns false
            // before anything else is done.
            if (!analBazy.DajSingleMode(true))
                return false;

            arrLok.Clear();
            // The first argument 5 appears with DodajPolaDoTabeli, in the same role as the 17 to
            // 25 numbers in Wersja1_53. The ninth argument carries a quoted SQL literal, here 'K',
            // for the char(1) column.
            arrLok.Add(new DefPolTabeli(5, "TypKoduDostepu", "char", 1, 0, 0, "", false, "'K'"));
            if (!analBazy.DodajPolaDoTabeli("KPSlowniki", arrLok))
                return false;

            arrLok.Clear();
            // The bit column Domyslny gets the quoted literal '0' as its ninth argument. It is
            // added to KPSlRozne, the table that the KPUprZawodowe keys created in Wersja1_58
            // reference.
            arrLok.Add(new DefPolTabeli(7, "Domyslny", "bit", 1, 0, 0, "", false, "'0'"));
            if (!analBazy.DodajPolaDoTabeli("KPSlRozne", arrLok))
                return false;

            // Single mode is switched off only when both columns were added.
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        #endregion Wersja 1.57

        #region Wersja 1.58

        /// <summary>
        /// Procedura zmiany struktur do wersji 1.58.
        /// </summary>
        /// <returns></returns>
        private bool Wersja1_58()
        {
            // Sets the splash text for this version. No column-level analBazy calls follow, only
            // the single-mode switch and the table batch.
            splash.Napis = "Zmieniam struktury do wersji 1.58";
            // Single mode is requested before the batch. If it fails, no table is created.
            if (!analBazy.DajSingleMode(true))
                return false;

            // The batch creates five tables. Four of them are keyed by NrEwid with a foreign key
            // to KPKOP, so each employee-level row must match an existing KPKOP row. KPUprZawodowe
            // references KPSlRozne twice, through (SymbSlowZawod, KodZawodu) and through
            // (SymbSlowUprZawod, KodUprZawod), both mapped to (SymbSlow, Kod), so both code pairs
            // must exist in that table. Every block is guarded by an existence check, so an
            // existing table is skipped along with its constraints.
            string sql =
            @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKOPKursy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKOPKursy (
                NrEwid int not null,
                DataRozpoczecia datetime not null,
                KodKursu varchar(7) not null,
                DataUkonczenia datetime null,
                NrDokumentu varchar(15) not null,
                KodSpecjalizacji varchar(7) not null,
                DataWaznosci datetime null,
                KodNastKursu varchar(7) not null,
                NazwaPodmiotu varchar(50) not null,
                Komentarz varchar(50) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKOPKursy
                add constraint KPKOPKursy_PK primary key clustered 
                (NrEwid, DataRozpoczecia, KodKursu)
            alter table KPKOPKursy
                add constraint KPKOP_KPKOPKursy_FK1 foreign key 
                    (NrEwid)
                 references KPKOP 
                    (NrEwid) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKOPJezyki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKOPJezyki (
                NrEwid int not null,
                SyJezyka varchar(3) not null,
                StopZnajom varchar(7) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKOPJezyki
                add constraint KPKOPJezyki_PK primary key clustered 
                (NrEwid, SyJezyka)
            alter table KPKOPJezyki
                add constraint KPKOP_KPKOPJezyki_FK1 foreign key 
                    (NrEwid)
                 references KPKOP 
                    (NrEwid) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKOPWykszt') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKOPWykszt (
                NrEwid int not null,
                GlowneRownol char(1) not null,
                DataUkonczenia datetime not null,
                DataRozpoczecia datetime not null,
                NazwaSzkoly varchar(50) not null,
                TytulNaukowy varchar(10) not null,
                NtSwiadectwa varchar(15) not null,
                DataDokum datetime null,
                KodWykszt varchar(7) not null,
                UkonczoneWTerminie bit not null,
                TrybNauki char(1) not null,
                TypSzkoly varchar(7) not null,
                LataStazUrlop smallint not null,
                KodZawoduWyucz varchar(7) not null,
                KodSpecjalizacji varchar(7) not null,
                CzyZawodWykonywany bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKOPWykszt
                add constraint KPKOPWykszt_PK primary key clustered 
                (NrEwid, GlowneRownol, DataUkonczenia)
            alter table KPKOPWykszt
                add constraint KPKOP_KPKOPWykszt_FK1 foreign key 
                    (NrEwid)
                 references KPKOP 
                    (NrEwid) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKOPUprZawod') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKOPUprZawod (
                NrEwid int not null,
                KodUprZawod varchar(7) not null,
                DataNabycia datetime not null,
                NrDokumentu varchar(15) not null,
                DataDokum datetime not null,
                DataWaznosci datetime null,
                NazwaPodmiotu varchar(50) not null,
                Komentarz varchar(50) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKOPUprZawod
                add constraint KPKOPUprZawod_PK primary key clustered 
                (NrEwid, KodUprZawod, DataNabycia)
            alter table KPKOPUprZawod
                add constraint KPKOP_KPKOPUprZawod_FK1 foreign key 
                    (NrEwid)
                 references KPKOP 
                    (NrEwid) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPUprZawodowe') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPUprZawodowe (
                SymbSlowZawod varchar(3) not null,
                KodZawodu varchar(7) not null,
                SymbSlowUprZawod varchar(3) not null,
                KodUprZawod varchar(7) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPUprZawodowe
                add constraint KPUprZawodowe_PK primary key clustered 
                (SymbSlowZawod, KodZawodu, SymbSlowUprZawod, KodUprZawod)
            alter table KPUprZawodowe
                add constraint KPSlRozne_KPUprZawodowe_FK1 foreign key 
                    (SymbSlowZawod, KodZawodu)
                 references KPSlRozne 
                    (SymbSlow, Kod) 
                    on update NO ACTION on delete NO ACTION
            alter table KPUprZawodowe
                add constraint KPSlRozne_KPUprZawodowe_FK2 foreign key 
                    (SymbSlowUprZawod, KodUprZawod)
                 references KPSlRozne 
                    (SymbSlow, Kod) 
                    on update NO ACTION on delete NO ACTION
            end
";
            // As in Wersja1_53, the batch runs in one transaction on an explicitly opened
            // connection and is committed only if PolBezW does not throw.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception exc)
            {
                // Any exception rolls the transaction back with false and closes the connection
                // before the error text is stored and optionally shown.
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();
                ostatniKomunikat = exc.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Returns true as soon as the batch has committed.
            return true;
        }

        #endregion Wersja 1.58

    }
}

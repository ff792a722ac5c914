/*
 * Brings the database schema forward one version at a time, from 2.39 to 2.45, with one private
 * method per version in this part of ZmianaStruktur. New tables are created by T-SQL batches run
 * through baza, and column, primary-key and foreign-key edits go through analBazy. Every method
 * follows the same order. It sets splash.Napis, calls analBazy.DajSingleMode(true), runs its
 * steps, calls DajSingleMode(false) and returns true. On its first failed step it returns false,
 * leaving the error text in the shared ostatniKomunikat field and showing it when
 * pokazujKomunikaty is set. Later versions work on tables earlier ones create or reshape, so 2.41
 * needs the table created in 2.40, and the methods must run in ascending order.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Infra.Bazy;


namespace Infra.Narzedzia
{
    /// <summary>
    /// Zawiera procedury przeprowadzajace zmiany w strukturach bazy danych
    /// wprowadzanych w kolejnych wersjach programu.
    /// </summary>
    public partial class ZmianaStruktur
    {
        // okresowe zmiany w strukturze bazy danych
        # region Z m i a n y

        #region wersja 2.39
        /// <summary>
        /// zmiany w strukturach do wersji 2.39
        /// </summary>
        private Boolean Wersja2_39()
        {
            // Each checked step below returns false at once, so a step runs only after every
            // checked step before it succeeded; the few calls whose result is ignored are noted
            // where they occur.
            splash.Napis = "Zmieniam struktury do wersji 2.39";
            // DajSingleMode(true) is paired with DajSingleMode(false) just before the final
            // return; a false result here stops the method before any table is touched.
            if ( !analBazy.DajSingleMode( true ) )
                return false;            
            // defPol is reused for two kinds of list: DefPolTabeli entries for column edits, and
            // plain column-name strings for ZmienPKTabeli. It is cleared before each use so one
            // step's entries never reach the next. In DefPolTabeli the first number is a column
            // position when columns are added (0 for edits and removals, as the 2.43 reordering
            // shows), the boolean marks a nullable column (as 2.41 shows), and the optional last
            // string is the default value text.
            ArrayList defPol = new ArrayList();
            // defFK holds KluczeObce entries, one per key column; entries that share a constraint
            // name form one composite foreign key, and the two trailing strings give the update
            // and delete actions in the same words as the SQL clauses.
            ArrayList defFK = new ArrayList();

            // tabela z szablonem sum VAT
            String sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKVatSumyWzorzec') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKVatSumyWzorzec (
                OkresO smallint not null,
                RokObOd smallint not null,
                McObOd smallint not null,
                WzorzecSumyVat varchar(10) not null,
                NzWzorca varchar(180) not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKVatSumyWzorzec
                add constraint FKVatSumyWzorzec_PK primary key clustered 
                (OkresO, RokObOd, McObOd, WzorzecSumyVat)
            alter table FKVatSumyWzorzec
                add constraint XOkresy_FKVatSumyWzorzec_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action
            end
            ";
            // przejscie na ADO.NET 2.0 wymaga uzycia transakcji i polecenia nieuwzglednionego w transakcji
            // dla obecnej wersji ADO na niektorych komputerach przestalo to dzialac - potraktujmy to jako
            // zjawisko przejsciowe
            try
            {
                // The sysobjects test makes the batch create the table, its primary key and its
                // foreign key to XOkresy only when no user table of that name exists yet, so a
                // repeated run leaves an existing FKVatSumyWzorzec as it is.
                baza.OtworzTransakcje();
                baza.PolBezW( sql );
                // Closing with true is reached only when PolBezW returned without throwing.
                baza.ZamknijTransakcje( true );
            }
            catch ( Exception ex )
            {
                // On any exception the transaction is closed with false, the full exception text
                // is kept in ostatniKomunikat for the caller, and a message box appears only when
                // pokazujKomunikaty is set; this path returns without calling
                // DajSingleMode(false).
                baza.ZamknijTransakcje( false );
                ostatniKomunikat = ex.ToString();
                if ( pokazujKomunikaty )
                    MessageBox.Show( ostatniKomunikat );
                return false;
            }

            defPol.Clear();
            // A removal entry carries only the column name, with an empty type and zero sizes.
            defPol.Add( new DefPolTabeli( 0, "CzyWyborStawekVat", "", 0, 0, 0, "", false ) );
            if ( !analBazy.UsunPolaTabeli( "FKVatSumy", defPol ) )
                return false;

            defPol.Clear();
            // JakSumyWgStawekVat is redefined as a non-null varchar(60).
            defPol.Add( new DefPolTabeli( 0, "JakSumyWgStawekVat", "varchar", 60, 0, 0, "", false ) );
            if ( !analBazy.ZmienDefPol( "FKVatSumy", defPol ) )
                return false;

            // Adds a foreign key from FKVatSumy to the FKVatSumyWzorzec table created above, over
            // exactly the four columns of FKVatSumyWzorzec_PK, in the same order. It can only be
            // created once the batch has succeeded, and updates and deletes cascade.
            defFK.Clear();
            defFK.Add( new KluczeObce( 
                "FKVatSumyWzorzec_FKVatSumy_FK1", "FKVatSumyWzorzec", "OkresO",         
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKVatSumyWzorzec_FKVatSumy_FK1", "FKVatSumyWzorzec", "RokObOd",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKVatSumyWzorzec_FKVatSumy_FK1", "FKVatSumyWzorzec", "McObOd",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKVatSumyWzorzec_FKVatSumy_FK1", "FKVatSumyWzorzec", "WzorzecSumyVat",
                "cascade", "cascade" ) );
            if ( !analBazy.DodajFK( "FKVatSumy", defFK ) )
                return false;
            // Drops the foreign keys FKVatSumy to FKRejVatSumy and FKRejVatSumy to
            // FKRejVatSumyStawki, results unchecked, so the keys of FKRejVatSumy and
            // FKRejVatSumyStawki can be rebuilt with no reference in the way. Both links are
            // re-created further down over new column lists.
            analBazy.UsunFKMiedzyTabelami( "FKVatSumy", "FKRejVatSumy" );
            analBazy.UsunFKMiedzyTabelami( "FKRejVatSumy", "FKRejVatSumyStawki" );

            // First key change on FKRejVatSumy: six columns without WyborDokWg, so that column is
            // out of the primary key when it is altered next, since SQL Server will not alter a
            // column the key uses. The result of this call is not checked.
            defPol.Clear();
            defPol.Add( "OkresO" );
            defPol.Add( "RokObOd" );
            defPol.Add( "McObOd" );
            defPol.Add( "WzorzecSumyVat" );
            defPol.Add( "SySumyVat" );
            defPol.Add( "WyborDokLpDef" );
            analBazy.ZmienPKTabeli( "FKRejVatSumy", defPol );

            defPol.Clear();
            // With WyborDokWg out of the key it is set to non-null varchar(5).
            defPol.Add( new DefPolTabeli( 0, "WyborDokWg", "varchar", 5, 0, 0, "", false ) );
            if ( !analBazy.ZmienDefPol( "FKRejVatSumy", defPol ) )
                return false;

            // Second key change puts WyborDokWg back between SySumyVat and WyborDokLpDef. This
            // gives the seven-column key that the FKRejVatSumyStawki foreign key further down
            // refers to. Unlike the first change, this one is checked.
            defPol.Clear();
            defPol.Add( "OkresO" );
            defPol.Add( "RokObOd" );
            defPol.Add( "McObOd" );
            defPol.Add( "WzorzecSumyVat" );
            defPol.Add( "SySumyVat" );
            defPol.Add( "WyborDokWg" );
            defPol.Add( "WyborDokLpDef" );
            if ( !analBazy.ZmienPKTabeli( "FKRejVatSumy", defPol ) )
                return false;

            // Re-creates the link from FKRejVatSumy to FKVatSumy over five columns, the four
            // shared with FKVatSumyWzorzec plus SySumyVat, with cascading updates and deletes.
            defFK.Clear();
            defFK.Add( new KluczeObce(
                "FKVatSumy_FKRejVatSumy_FK1", "FKVatSumy", "OkresO",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKVatSumy_FKRejVatSumy_FK1", "FKVatSumy", "RokObOd",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKVatSumy_FKRejVatSumy_FK1", "FKVatSumy", "McObOd",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKVatSumy_FKRejVatSumy_FK1", "FKVatSumy", "WzorzecSumyVat",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKVatSumy_FKRejVatSumy_FK1", "FKVatSumy", "SySumyVat",
                "cascade", "cascade" ) );
            if ( !analBazy.DodajFK( "FKRejVatSumy", defFK ) )
                return false;
            // Drops the XTabVat to FKRejVatSumyStawki foreign key, result unchecked, before that
            // table loses columns and gets a new key; this method does not re-create it.
            analBazy.UsunFKMiedzyTabelami( "XTabVat", "FKRejVatSumyStawki" );

            // Interim five-column key on FKRejVatSumyStawki, so none of the columns removed next
            // are still part of it; the result is not checked.
            defPol.Clear();
            defPol.Add( "OkresO" );
            defPol.Add( "RokObOd" );
            defPol.Add( "McObOd" );
            defPol.Add( "WzorzecSumyVat" );
            defPol.Add( "SySumyVat" );
            analBazy.ZmienPKTabeli( "FKRejVatSumyStawki", defPol );

            defPol.Clear();
            // Removes RodzDefWyboru, PozVat, WyborDokWg and WyborDokLpDef; the last two return
            // below at positions 9 and 10 with defaults.
            defPol.Add( new DefPolTabeli( 0, "RodzDefWyboru", "", 0, 0, 0, "", false ) );
            defPol.Add( new DefPolTabeli( 0, "PozVat", "", 0, 0, 0, "", false ) );
            defPol.Add( new DefPolTabeli( 0, "WyborDokWg", "", 0, 0, 0, "", false ) );
            defPol.Add( new DefPolTabeli( 0, "WyborDokLpDef", "", 0, 0, 0, "", false ) );
            if ( !analBazy.UsunPolaTabeli( "FKRejVatSumyStawki", defPol ) )
                return false;

            defPol.Clear();
            // Adds five non-null columns at positions 6 to 10, each with a default text, '0' for
            // smallint and '' for varchar, so rows already in the table get a value.
            defPol.Add( new DefPolTabeli( 6, "LpSumyWgStawek", "smallint", 16, 0, 0, "", false, "0" ) );
            defPol.Add( new DefPolTabeli( 7, "WybraneStawkiVat", "varchar", 180, 0, 0, "", false, "''" ) );
            defPol.Add( new DefPolTabeli( 8, "NazwaSumy", "varchar", 35, 0, 0, "", false, "''" ) );
            defPol.Add( new DefPolTabeli( 9, "WyborDokWg", "varchar", 5, 0, 0, "", false, "''" ) );
            defPol.Add( new DefPolTabeli( 10, "WyborDokLpDef", "smallint", 16, 0, 0, "", false, "0" ) );
            if ( !analBazy.DodajPolaDoTabeli( "FKRejVatSumyStawki", defPol ) )
                return false;

            // Final key for FKRejVatSumyStawki: the five shared columns plus LpSumyWgStawek. Two
            // rows that agree on OkresO, RokObOd, McObOd, WzorzecSumyVat and SySumyVat differ only
            // by LpSumyWgStawek, for example 1 and 2. The result is not checked.
            defPol.Clear();
            defPol.Add( "OkresO" );
            defPol.Add( "RokObOd" );
            defPol.Add( "McObOd" );
            defPol.Add( "WzorzecSumyVat" );
            defPol.Add( "SySumyVat" );
            defPol.Add( "LpSumyWgStawek" );
            analBazy.ZmienPKTabeli( "FKRejVatSumyStawki", defPol );

            // Links each FKRejVatSumyStawki row to FKRejVatSumy over the seven columns of that
            // table's new key, listed in the same order as the key set above, including the
            // re-added WyborDokWg and WyborDokLpDef.
            defFK.Clear();
            defFK.Add( new KluczeObce(
                "FKRejVatSumy_FKRejVatSumyStawki_FK1", "FKRejVatSumy", "OkresO",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKRejVatSumy_FKRejVatSumyStawki_FK1", "FKRejVatSumy", "RokObOd",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKRejVatSumy_FKRejVatSumyStawki_FK1", "FKRejVatSumy", "McObOd",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce( 
                "FKRejVatSumy_FKRejVatSumyStawki_FK1", "FKRejVatSumy", "WzorzecSumyVat",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKRejVatSumy_FKRejVatSumyStawki_FK1", "FKRejVatSumy", "SySumyVat",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKRejVatSumy_FKRejVatSumyStawki_FK1", "FKRejVatSumy", "WyborDokWg",
                "cascade", "cascade" ) );
            defFK.Add( new KluczeObce(
                "FKRejVatSumy_FKRejVatSumyStawki_FK1", "FKRejVatSumy", "WyborDokLpDef",
                "cascade", "cascade" ) );
            if ( !analBazy.DodajFK( "FKRejVatSumyStawki", defFK ) )
                return false;

            defPol.Clear();
            // Adds WzrVatAtrybut as char(1) at position 8 of FKVATWzorce, with a single space as
            // its default.
            defPol.Add( new DefPolTabeli( 8, "WzrVatAtrybut", "char", 1, 0, 0, "", false, "' '" ) );
            if ( !analBazy.DodajPolaDoTabeli( "FKVATWzorce", defPol ) )
                return false;


            // Ends the pairing started at the top; only when this call succeeds does the method
            // report true.
            if ( !analBazy.DajSingleMode(false) )
                return false;

            return true;
        }
        #endregion

        #region wersja 2.40
        /// <summary>
        /// zmiany w strukturach do wersji 2.40
        /// </summary>
        private Boolean Wersja2_40()
        {
            // Same shape as 2.39: one guarded table-creation batch, then column redefinitions,
            // each stopping the method on failure.
            splash.Napis = "Zmieniam struktury do wersji 2.40";
            if ( !analBazy.DajSingleMode( true ) )
                return false;            
            ArrayList defPol = new ArrayList();
            ArrayList defFK = new ArrayList();

            // tabela DaneUmowy dla umow KP/KUP/KUZ
            String sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKUPiCDaneUmowy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKUPiCDaneUmowy (
                TypUmowy char(1) not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                NrWlasnyUmowy varchar(20) not null,
                CzyOdInnegoPracodawcy bit not null,
                NazwaInnegoPracodawcy varchar(80) not null,
                DataZawarciaUInnegoPracodaw datetime not null,
                DataPrzekazOdInnegoPracodaw datetime not null,
                PodstawaPrawnaPrzekaz varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKUPiCDaneUmowy
                add constraint KPKUPiCDaneUmowy_PK primary key clustered 
                (TypUmowy, NrEwid, NrUmowy)
            alter table KPKUPiCDaneUmowy
                add constraint KPKUPiC_KPKUPiCDaneUmowy_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC (TypUmowy, NrEwid, NrUmowy) 
                    on update cascade on delete cascade
            end
            ";
            // przejscie na ADO.NET 2.0 wymaga uzycia transakcji i polecenia nieuwzglednionego w transakcji
            // dla obecnej wersji ADO na niektorych komputerach przestalo to dzialac - potraktujmy to jako
            // zjawisko przejsciowe
            try
            {
                // Creates KPKUPiCDaneUmowy only when absent. Its primary key is the same three
                // columns it references in KPKUPiC, so each KPKUPiC row has at most one row here,
                // and updates or deletes there cascade into it.
                baza.OtworzTransakcje();
                baza.PolBezW( sql );
                baza.ZamknijTransakcje( true );
            }
            catch ( Exception ex )
            {
                baza.ZamknijTransakcje( false );
                ostatniKomunikat = ex.ToString();
                if ( pokazujKomunikaty )
                    MessageBox.Show( ostatniKomunikat );
                return false;
            }

            // zmiana dlugosci pola Analityka w tabeli FKRozrachunkiCechy
            // bylo 15, musi byc 20 - jesli z wieksza liczba ukladu syntetycznego wiazacego rozrachunki
            // indeks od SzablonTransferu przestanie dzialac
            // zasadniczo taka operacje powinnismy wykonywac zawsze, zwlaszcza jesli konto zostalo zmienione
            // na duzo dluzsze, ale bez expansion indeks bez niej tez dziala, 
            // a tak - zrobmy to przy okazji wytracania jakiejs wersji ...
            defPol.Clear();
            defPol.Add( new DefPolTabeli( 0, "Analityka", "varchar", 20, 0, 0, "", false ) );
            if ( !analBazy.ZmienDefPol( "FKRozrachunkiCechy", defPol ) )
                return false;

            defPol.Clear();
            // NrTablicyKP in KPLimityKategorie is redefined as a non-null smallint.
            defPol.Add( new DefPolTabeli( 0, "NrTablicyKP", "smallint", 0, 0, 0, "", false ) );
            if ( !analBazy.ZmienDefPol( "KPLimityKategorie", defPol ) )
                return false;

            // pole Wybor w klasie WyborDokDef bylo Wybor char(2), musi byc Wybor char(5) - zwroci to wydanie 1.1.9296
            defPol.Clear();
            // FKWyborDokDef.WyborDokWg gets the same non-null varchar(5) definition that 2.39 gave
            // FKRejVatSumy.WyborDokWg.
            defPol.Add( new DefPolTabeli( 0, "WyborDokWg", "varchar", 5, 0, 0, "", false ) );
            if ( !analBazy.ZmienDefPol( "FKWyborDokDef", defPol ) )
                return false;

            // wyszedlszy z zalozenia, ze dlugosci pol nie powinny ulegac zmianie zrownamy wszystkie pola Kod do wartosci Konto
            defPol.Clear();
            // SyKlucz in XMedia, XNotatnik and XPKDPodmiot is set to non-null varchar(20), one
            // checked call per table, so a failure on one table leaves the ones after it
            // unchanged.
            defPol.Add( new DefPolTabeli( 0, "SyKlucz", "varchar", 20, 0, 0, "", false ) );
            if ( !analBazy.ZmienDefPol( "XMedia", defPol ) )
                return false;

            defPol.Clear();
            defPol.Add( new DefPolTabeli( 0, "SyKlucz", "varchar", 20, 0, 0, "", false ) );
            if ( !analBazy.ZmienDefPol( "XNotatnik", defPol ) )
                return false;

            defPol.Clear();
            defPol.Add( new DefPolTabeli( 0, "SyKlucz", "varchar", 20, 0, 0, "", false ) );
            if ( !analBazy.ZmienDefPol( "XPKDPodmiot", defPol ) )
                return false;

            if ( !analBazy.DajSingleMode( false ) )
                return false;

            return true;
        }
        #endregion

        #region wersja 2.41
        /// <summary>
        /// zmiany w strukturach do wersji 2.41
        /// </summary>
        private Boolean Wersja2_41()
        {
            // Only column work on KPKUPiCDaneUmowy, which 2.40 creates, so this method relies on
            // 2.40 having run first.
            splash.Napis = "Zmieniam struktury do wersji 2.41";
            if ( !analBazy.DajSingleMode( true ) )
                return false;
            ArrayList defPol = new ArrayList();
            ArrayList defFK = new ArrayList();

            // dodaje date zawarcia umowy do DaneUmowy KP/KUP/KUZ
            defPol.Clear();
            // Adds DataZawarcia at position 5; since the column is non-null, the fixed default
            // literal supplies a value for rows already in the table.
            defPol.Add( new DefPolTabeli( 5, "DataZawarcia", "datetime", 10, 0, 0, "", false, "'2010-07-09'" ) );
            if ( !analBazy.DodajPolaDoTabeli( "KPKUPiCDaneUmowy", defPol ) )
                return false;

            // dodaje mozliwosc wpisywania null do pol z datami (chodzi o KP/KUZ/KUP gdy odbywa u nas)
            defPol.Clear();
            // Type and length stay as in the 2.40 table definition; the final true is the only
            // change and makes both date columns nullable.
            defPol.Add( new DefPolTabeli( 0, "DataZawarciaUInnegoPracodaw", "datetime", 10, 0, 0, "", true ) );
            defPol.Add( new DefPolTabeli( 0, "DataPrzekazOdInnegoPracodaw", "datetime", 10, 0, 0, "", true ) );
            if ( !analBazy.ZmienDefPol( "KPKUPiCDaneUmowy", defPol ) )
                return false;

            if ( !analBazy.DajSingleMode( false ) )
                return false;

            return true;
        }
        #endregion

        #region wersja 2.42
        /// <summary>
        /// zmiany w strukturach do wersji 2.42
        /// </summary>
        private Boolean Wersja2_42()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.42";
            if ( !analBazy.DajSingleMode( true ) )
                return false;
            ArrayList defPol = new ArrayList();
            ArrayList defFK = new ArrayList();

            // The rename runs only while a column named RozrachTran still exists, so a repeated
            // run skips it instead of failing; a failed rename stops the method.
            if ( analBazy.CzyTabelaMaKolumne( "FKRDekrety", "RozrachTran" ) )
                if ( !analBazy.ZmienNazweKolumny( "FKRDekrety", "RozrachTran", "SyRozrachTran" ) )
                    return false;
            defPol.Clear();
            // SyRozrachTran is then defined as non-null varchar(2), whichever way the column got
            // that name.
            defPol.Add( new DefPolTabeli( 0, "SyRozrachTran", "varchar", 2, 0, 0, "", false ) );
            if ( !analBazy.ZmienDefPol( "FKRdekrety", defPol ) )
                return false;

            // szykujemy sie do przestawiania klucza
            try
            {
                // Every row of FKRDekrety is deleted, outside any transaction opened in this
                // method, so no existing row can conflict with the foreign key added next. If the
                // delete throws, the exception itself is discarded and ostatniKomunikat gets a
                // fixed text that asks the user to remove the records first.
                baza.PolBezW( "delete from FKRDekrety" );
            }
            catch
            {
                ostatniKomunikat = "Zmiana struktur nie powiodła się - są zapisy w tabeli FKRDekrety. Najpierw usuń te zapisy!";
                if ( pokazujKomunikaty )
                    MessageBox.Show( ostatniKomunikat, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                return false;
            }
            defFK.Clear();
            // Two-column foreign key from FKRDekrety to FKRozrachTran on OkresO and SyRozrachTran
            // with no action on update and delete, so SQL Server rejects changing or removing an
            // FKRozrachTran key while FKRDekrety rows still point to it.
            defFK.Add( new KluczeObce( "FKRozrachTran_FKRDekrety_FK1", "FKRozrachTran", "OkresO",
                "no action", "no action" ) );
            defFK.Add( new KluczeObce( "FKRozrachTran_FKRDekrety_FK1", "FKRozrachTran", "SyRozrachTran",
                "no action", "no action" ) );
            if ( !analBazy.DodajFK( "FKRDekrety", defFK ) )
                return false;
            if ( !analBazy.DajSingleMode( false ) )
                return false;

            return true;
        }
        #endregion

        #region wersja 2.43
        /// <summary>
        /// zmiany w strukturach do wersji 2.43
        /// </summary>
        private Boolean Wersja2_43()
        {
            // The order here matters: the foreign key to XTabKursowBanki is dropped first and its
            // returned definition kept, the two columns are moved, and then the key is put back
            // from that saved list.
            splash.Napis = "Zmieniam struktury do wersji 2.43";
            if ( !analBazy.DajSingleMode( true ) )
                return false;
            ArrayList defPol = new ArrayList();
            // zmiana PK nie przejdzie gdy wystapia referencje zewnetrzne
            ArrayList defFK = new ArrayList();

            // chodzi o klucz obcy w FKRDekrety wskazujacy na XTabKursowBanki
            defFK = analBazy.UsunFKMiedzyTabelami( "XTabKursowBanki", "FKRDekrety" );

            // zmiana porzadku id kolumn w FKRDekrety - przepiecie pol TKursuOkres i TKursuBank na koniec
            defPol.Clear();
            // TKursuOkresO and TKursuBank are removed and added again at positions 20 and 21,
            // which puts them at the end of FKRDekrety. Both stay nullable, so adding them back
            // needs no default for existing rows.
            defPol.Add( new DefPolTabeli( 0, "TKursuOkresO", "smallint", 16, 0, 0, "", true ) );
            defPol.Add( new DefPolTabeli( 0, "TKursuBank", "varchar", 8, 0, 0, "", true ) );
            if ( !analBazy.UsunPolaTabeli( "FKRdekrety", defPol ) )
                return false;
            defPol.Clear();
            defPol.Add( new DefPolTabeli( 20, "TKursuOkresO", "smallint", 16, 0, 0, "", true ) );
            defPol.Add( new DefPolTabeli( 21, "TKursuBank", "varchar", 8, 0, 0, "", true ) );
            if ( !analBazy.DodajPolaDoTabeli( "FKRdekrety", defPol ) )
                return false;

            // defFK still holds what UsunFKMiedzyTabelami returned when the XTabKursowBanki key
            // was dropped, since nothing cleared it in between; DodajFK rebuilds that key from it
            // on the moved columns.
            if ( !analBazy.DodajFK( "FKRDekrety", defFK ) )
                return false;
            if ( !analBazy.DajSingleMode( false ) )
                return false;

            return true;
        }
        #endregion

        #region wersja 2.44
        /// <summary>
        /// zmiany w strukturach do wersji 2.44
        /// </summary>
        private Boolean Wersja2_44()
        {
            // Creates one table and makes no column edits.
            splash.Napis = "Zmieniam struktury do wersji 2.44";
            if ( !analBazy.DajSingleMode( true ) )
                return false;
            ArrayList defPol = new ArrayList();
            ArrayList defFK = new ArrayList();
            
            String sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRDekretyRozliczeniaTemp') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRDekretyRozliczeniaTemp (
                OkresORozliczenia smallint not null,
                RokRozliczenia smallint not null,
                MiesRozliczenia smallint not null,
                NrRozliczenia smallint not null,
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                ZStrony varchar(2) not null,
                NrPozycjiRozr smallint not null,
                OkresORozl smallint not null,
                RokRozl smallint not null,
                MiesRozl smallint not null,
                DowodNrRozl varchar(15) not null,
                NrPozycjiKsRozl smallint not null,
                NrDekretuRozl smallint not null,
                ZStronyRozl varchar(2) not null,
                NrPozycjiRozrRozl smallint not null,
                KwotaRozlWN decimal(12,2) not null,
                KwotaRozlMA decimal(12,2) not null,
                KwotaRozlWalWN decimal(12,2) not null,
                KwotaRozlWalMA decimal(12,2) not null,
                RodzajRozliczenia varchar(3) not null,
                RozliczDtSporzadzenia datetime not null,
                RozliczDtOperacji datetime not null,
                KursWzajemny decimal(10,5) not null,
                Archiwum bit not null,
                ArchiwumDataOd datetime null,
                KontoDataDo datetime not null,
                OstatniOkresO smallint not null,
                OstatnieKonto varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null,
                OperDowod varchar(10) not null,
                DataCzasDowod datetime not null)  
            alter table FKRDekretyRozliczeniaTemp
                add constraint FKRDekretyRozliczeniaTemp_PK primary key clustered 
                (OkresORozliczenia, RokRozliczenia, MiesRozliczenia, NrRozliczenia)
            end
            ";
            // przejscie na ADO.NET 2.0 wymaga uzycia transakcji i polecenia nieuwzglednionego w transakcji
            // dla obecnej wersji ADO na niektorych komputerach przestalo to dzialac - potraktujmy to jako
            // zjawisko przejsciowe
            try
            {
                // Creates FKRDekretyRozliczeniaTemp only when absent, keyed by OkresORozliczenia,
                // RokRozliczenia, MiesRozliczenia and NrRozliczenia. It has no foreign key, so
                // rows need no matching rows elsewhere, and ArchiwumDataOd is its only nullable
                // column.
                baza.OtworzTransakcje();
                baza.PolBezW( sql );
                baza.ZamknijTransakcje( true );
            }
            catch ( Exception ex )
            {
                baza.ZamknijTransakcje( false );
                ostatniKomunikat = ex.ToString();
                if ( pokazujKomunikaty )
                    MessageBox.Show( ostatniKomunikat );
                return false;
            }
            
         
            if ( !analBazy.DajSingleMode( false ) )
                return false;

            return true;
        }
        #endregion

        #region wersja 2.45
        /// <summary>
        /// zmiany w strukturach do wersji 2.45
        /// </summary>
        private Boolean Wersja2_45()
        {
            // Creates six tables, each in its own guarded batch and its own transaction.
            // FKGruntyRejestr has to come first because FKGruntyStatusy and FKGruntyOplaty
            // reference it.
            splash.Napis = "Zmieniam struktury do wersji 2.45";
            if ( !analBazy.DajSingleMode( true ) )
                return false;
            ArrayList defPol = new ArrayList();
            ArrayList defFK = new ArrayList();

            // sql is assigned anew for each batch and run right after.
            String sql;
            // rejestr dla identyfikatorow gruntow (z bazy ewidencji gruntow)
            sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKGruntyRejestr') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKGruntyRejestr (
                SySlow varchar(3) not null,
                SyKth varchar(15) not null,
                NumerDecyzji varchar(20) not null,
                LpRejestru smallint not null,
                DataDecyzji datetime not null,
                DataStatusOd datetime null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKGruntyRejestr
                add constraint FKGruntyRejestr_PK primary key clustered 
                (SySlow, SyKth, NumerDecyzji)
            alter table FKGruntyRejestr
                add constraint XSlKth_FKGruntyRejestr_FK1 foreign key 
                    (SySlow, SyKth)
                 references XSlKth (SySlow, SyKth) 
                    on update cascade on delete cascade

            end
            ";
            // przejscie na ADO.NET 2.0 wymaga uzycia transakcji i polecenia nieuwzglednionego w transakcji
            // dla obecnej wersji ADO na niektorych komputerach przestalo to dzialac - potraktujmy to jako
            // zjawisko przejsciowe
            try
            {
                // FKGruntyRejestr is keyed by SySlow, SyKth and NumerDecyzji, and its first two
                // columns reference XSlKth with cascading updates and deletes. Removing an XSlKth
                // row therefore removes its register entries and, through the cascades of the next
                // two tables, their status and fee rows.
                baza.OtworzTransakcje();
                baza.PolBezW( sql );
                baza.ZamknijTransakcje( true );
            }
            catch ( Exception ex )
            {
                // A failure returns before the later tables are tried; tables whose batch already
                // closed with true are skipped by the existence test when the method runs again.
                baza.ZamknijTransakcje( false );
                ostatniKomunikat = ex.ToString();
                if ( pokazujKomunikaty )
                    MessageBox.Show( ostatniKomunikat );
                return false;
            }

            sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKGruntyStatusy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKGruntyStatusy (
                SySlow varchar(3) not null,
                SyKth varchar(15) not null,
                NumerDecyzji varchar(20) not null,
                StatusDecyzji varchar(4) not null,
                DataStatusOd datetime null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKGruntyStatusy
                add constraint FKGruntyStatusy_PK primary key clustered 
                (SySlow, SyKth, NumerDecyzji)
            alter table FKGruntyStatusy
                add constraint FKGruntyRejestr_FKGruntyStatusy_FK1 foreign key 
                    (SySlow, SyKth, NumerDecyzji)
                 references FKGruntyRejestr (SySlow, SyKth, NumerDecyzji) 
                    on update cascade on delete cascade
            end
            ";
            // przejscie na ADO.NET 2.0 wymaga uzycia transakcji i polecenia nieuwzglednionego w transakcji
            // dla obecnej wersji ADO na niektorych komputerach przestalo to dzialac - potraktujmy to jako
            // zjawisko przejsciowe
            try
            {
                // FKGruntyStatusy uses exactly the key of FKGruntyRejestr and references it, so
                // each register entry has at most one status row.
                baza.OtworzTransakcje();
                baza.PolBezW( sql );
                baza.ZamknijTransakcje( true );
            }
            catch ( Exception ex )
            {
                baza.ZamknijTransakcje( false );
                ostatniKomunikat = ex.ToString();
                if ( pokazujKomunikaty )
                    MessageBox.Show( ostatniKomunikat );
                return false;
            }

            sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKGruntyOplaty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKGruntyOplaty (
                SySlow varchar(3) not null,
                SyKth varchar(15) not null,
                NumerDecyzji varchar(20) not null,
                RokOplatyOd smallint not null,
                KwotaOplaty smallint not null,
                TerminZaplaty datetime not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKGruntyOplaty
                add constraint FKGruntyOPlaty_PK primary key clustered 
                (SySlow, SyKth, NumerDecyzji, RokOplatyOd)
            alter table FKGruntyOplaty
                add constraint FKGruntyRejestr_FKGruntyOplaty_FK1 foreign key 
                    (SySlow, SyKth, NumerDecyzji)
                 references FKGruntyRejestr (SySlow, SyKth, NumerDecyzji) 
                    on update cascade on delete cascade
            end
            ";
            // przejscie na ADO.NET 2.0 wymaga uzycia transakcji i polecenia nieuwzglednionego w transakcji
            // dla obecnej wersji ADO na niektorych komputerach przestalo to dzialac - potraktujmy to jako
            // zjawisko przejsciowe
            try
            {
                // FKGruntyOplaty adds RokOplatyOd to that key, so one register entry can own
                // several fee rows, one per RokOplatyOd value.
                baza.OtworzTransakcje();
                baza.PolBezW( sql );
                baza.ZamknijTransakcje( true );
            }
            catch ( Exception ex )
            {
                baza.ZamknijTransakcje( false );
                ostatniKomunikat = ex.ToString();
                if ( pokazujKomunikaty )
                    MessageBox.Show( ostatniKomunikat );
                return false;
            }

            sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKGruntyKlasyfikacja') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKGruntyKlasyfikacja (
                SymbolKlasyfikacji varchar(4) not null,
                NazwaKlasyfikacji varchar(80) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKGruntyKlasyfikacja
                add constraint FKGruntyKlasyfikacja_PK primary key clustered 
                (SymbolKlasyfikacji)
            end
            ";
            // przejscie na ADO.NET 2.0 wymaga uzycia transakcji i polecenia nieuwzglednionego w transakcji
            // dla obecnej wersji ADO na niektorych komputerach przestalo to dzialac - potraktujmy to jako
            // zjawisko przejsciowe
            try
            {
                // FKGruntyKlasyfikacja, like FKGruntyOperacje after it, is keyed by a single
                // symbol column and has no foreign keys, so its creation does not depend on the
                // tables above.
                baza.OtworzTransakcje();
                baza.PolBezW( sql );
                baza.ZamknijTransakcje( true );
            }
            catch ( Exception ex )
            {
                baza.ZamknijTransakcje( false );
                ostatniKomunikat = ex.ToString();
                if ( pokazujKomunikaty )
                    MessageBox.Show( ostatniKomunikat );
                return false;
            }

            sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKGruntyOperacje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKGruntyOperacje (
                SymbolOperacji varchar(10) not null,
                NazwaOperacji varchar(80) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKGruntyOperacje
                add constraint FKGruntyOperacje_PK primary key clustered 
                (SymbolOperacji)
            end
            ";
            // przejscie na ADO.NET 2.0 wymaga uzycia transakcji i polecenia nieuwzglednionego w transakcji
            // dla obecnej wersji ADO na niektorych komputerach przestalo to dzialac - potraktujmy to jako
            // zjawisko przejsciowe
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW( sql );
                baza.ZamknijTransakcje( true );
            }
            catch ( Exception ex )
            {
                baza.ZamknijTransakcje( false );
                ostatniKomunikat = ex.ToString();
                if ( pokazujKomunikaty )
                    MessageBox.Show( ostatniKomunikat );
                return false;
            }

            sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKParGrunty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKParGrunty (
                OkresO smallint not null,
                SyParam varchar(30) not null,
                NaParam varchar(80) not null,
                TekstParam varchar(512) not null,
                DodOpisParam varchar(512) not null,
                Status varchar(3) not null,
                Aktywna bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKParGrunty
                add constraint FKParGrunty_PK primary key clustered 
                (OkresO, SyParam)
            end
            ";
            // przejscie na ADO.NET 2.0 wymaga uzycia transakcji i polecenia nieuwzglednionego w transakcji
            // dla obecnej wersji ADO na niektorych komputerach przestalo to dzialac - potraktujmy to jako
            // zjawisko przejsciowe
            try
            {
                // FKParGrunty is keyed by OkresO and SyParam and, unlike FKVatSumyWzorzec,
                // declares no foreign key to XOkresy.
                baza.OtworzTransakcje();
                baza.PolBezW( sql );
                baza.ZamknijTransakcje( true );
            }
            catch ( Exception ex )
            {
                baza.ZamknijTransakcje( false );
                ostatniKomunikat = ex.ToString();
                if ( pokazujKomunikaty )
                    MessageBox.Show( ostatniKomunikat );
                return false;
            }

            // Reached only when all six batches succeeded.
            if ( !analBazy.DajSingleMode( false ) )
                return false;

            return true;
        }
        #endregion
        # endregion
    }
}

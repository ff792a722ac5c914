/*
 * Brings a SQL Server database schema up through versions 3.47 to 3.54, with one private method
 * per version that returns true on success or false at the first failed step. Every method uses
 * the same frame: it sets the splash text and shows it only when pokazujKomunikaty is set, calls
 * analBazy.DajSingleMode(true), applies its changes, then hides the splash and calls
 * DajSingleMode(false). Changes are made in one of two ways: through analBazy helpers that add
 * columns or change column definitions, primary keys and foreign keys, or through T-SQL scripts
 * that baza.PolBezW runs between OtworzTransakcje and ZamknijTransakcje. When a script fails, the
 * error text goes into ostatniKomunikat, prefixed with the table name. Each create script checks
 * first whether the table exists, so a repeated run skips tables that are already present.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Infra;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    /// <summary>
    /// Klasa obsługująca operacje na bazie infraSIECSQLNorm
    /// </summary>
    public partial class ZmianaStruktur
    {
        #region wersja 3.47 6.12.2010
        /// <summary>
        /// Zmiany dla wersji 3.47
        /// </summary>
        /// <returns>
        /// True - zmiany udane
        /// False - zmiany nieudane
        /// </returns>
        private bool Wersja3_47()
        {
            // The caption is set before Show so the splash opens with this version's text. The
            // splash is displayed only when pokazujKomunikaty is true; otherwise only Napis
            // changes.
            splash.Napis = "Zmieniam struktury do wersji 3.47";
            if ((pokazujKomunikaty) &&
                (pokazujKomunikaty))
            {
                splash.Show();
            }
            // The call with true comes before any schema change, and its matching call with false
            // ends the method. If this first call reports false, the version fails before anything
            // is touched.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList arrDefPolTabeli = new ArrayList();
            ArrayList arrListaFK = new ArrayList();


            #region Dodawanie tabeli HBWBImpDetRozrachunki
            // The begin...end block runs only when sysobjects holds no user table named
            // HBWBImpDetRozrachunki. If the table exists, the whole block is skipped, including
            // both constraints. The primary key is the four foreign-key columns plus LpRozrach, so
            // one HBWBImpDet row can own many rows here, told apart by LpRozrach. HBWBImpDet must
            // already exist with a key on Rok, KontoKlucz, ImpNrWB and InfraLpWB, or the foreign
            // key statement fails.
            string skrBaza = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('HBWBImpDetRozrachunki') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                create table HBWBImpDetRozrachunki (
                    Rok smallint not null,
                    KontoKlucz varchar(50) not null,
                    ImpNrWB bigint not  null,
                    InfraLpWB smallint not null,
                    LpRozrach smallint not null,
                    NrPary varchar(30) not null,
                    KwotaRdekrety decimal(12,2) not null,
                    KwotaRozlWyciagu decimal(12,2) not null,
                    KursRozl decimal(10,5) not null,
                    KwotaRozlWyciaguWal decimal(12,2) not null,
                    KontoKsiegowe varchar(30) not null,
                    Oper varchar(10) not null,
                    DataCzas datetime not null)  
                alter table HBWBImpDetRozrachunki
                    add constraint HBWBImpDetRozrachunki_PK primary key clustered 
                    (Rok, KontoKlucz, ImpNrWB, InfraLpWB, LpRozrach)
                alter table HBWBImpDetRozrachunki
                    add constraint HBWBImpDet_HBWBImpDetRozrachunki_FK1 foreign key 
                    (Rok, KontoKlucz, ImpNrWB, InfraLpWB)
                    references HBWBImpDet
                        (Rok, KontoKlucz, ImpNrWB, InfraLpWB)
                        on update cascade on delete cascade
                end
            ";
            // Any exception from opening the transaction, running the script or closing it lands
            // in the catch below and fails the version.
            try
            {
                // The create statement and both alter statements go to PolBezW as a single script,
                // between opening the transaction and closing it with true.
                baza.OtworzTransakcje();
                baza.PolBezW(skrBaza);

                baza.ZamknijTransakcje(true);
            }
            catch (Exception err)
            {
                // The transaction is closed with false before the message is built.
                // Exception.ToString supplies the exception type, message and stack trace, and the
                // table-name prefix shows which script failed.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "HBWBImpDetRozrachunki: " + err.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            #endregion
            // This point is reached only when the script raised no exception. A false result from
            // the closing DajSingleMode call still fails the whole version.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region wersja 3.48 6.12.2010
        /// <summary>
        /// Zmiany dla wersji 3.48
        /// </summary>
        /// <returns>
        /// True - zmiany udane
        /// False - zmiany nieudane
        /// </returns>
        private bool Wersja3_48()
        {
            // Same frame as the other versions: the caption is set, the splash is shown only when
            // pokazujKomunikaty is true, and the DajSingleMode(true) call below comes before any
            // change.
            splash.Napis = "Zmieniam struktury do wersji 3.48";
            if ((pokazujKomunikaty) &&
                (pokazujKomunikaty))
            {
                splash.Show();
            }
            // A false result here ends version 3.48 before either table gets its new columns.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList arrDefPolTabeli = new ArrayList();
            ArrayList arrListaFK = new ArrayList();


            #region Dopisanie dwoch pol do HBWBKontoParametr
            // FolderImportu, MaskaImportu
            arrDefPolTabeli.Clear();
            // Both definitions go into one list, so HBWBKontoParametr gets FolderImportu (number
            // 13) and MaskaNazwyPliku (number 14) in a single DodajPolaDoTabeli call. The second
            // column is MaskaNazwyPliku, whatever the region comment says.
            arrDefPolTabeli.Add(new DefPolTabeli(13, "FolderImportu", "varchar",
                128, 0, 0, "''", false, "''"));
            arrDefPolTabeli.Add(new DefPolTabeli(14, "MaskaNazwyPliku", "varchar",
                40, 0, 0, "''", false, "''"));
            // A false result stops the version before XIDokObceGrupy is touched, so the two tables
            // are changed in this order or not at all past the failure.
            if (!analBazy.DodajPolaDoTabeli("HBWBKontoParametr", arrDefPolTabeli))
            {
                return false;
            }
            #endregion
            #region Dopisanie pola nrwlasnego do XIDokObceGrupy
            // The list is reused, so it must be cleared first. Without the Clear,
            // DodajPolaDoTabeli for XIDokObceGrupy would also receive the two HBWBKontoParametr
            // definitions.
            arrDefPolTabeli.Clear();
            // FormatNrDowodu is given column number 20 in XIDokObceGrupy. The numbers are chosen
            // per table and are not shared across calls.
            arrDefPolTabeli.Add(new DefPolTabeli(20, "FormatNrDowodu", "varchar",
                70, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XIDokObceGrupy", arrDefPolTabeli))
            {
                return false;
            }
            #endregion
            // The splash is hidden only after both column additions succeed. The closing call with
            // false must still succeed for the version to count as done.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region wersja 3.49 8.12.2010
        /// <summary>
        /// Zmiany dla wersji 3.49
        /// </summary>
        /// <returns>
        /// True - zmiany udane
        /// False - zmiany nieudane
        /// </returns>
        private bool Wersja3_49()
        {
            // Version 3.49 has one step: creating KPZUSRaportSkladek inside a guarded script,
            // framed by the usual splash and DajSingleMode calls.
            splash.Napis = "Zmieniam struktury do wersji 3.49";
            if ((pokazujKomunikaty) &&
                (pokazujKomunikaty))
            {
                splash.Show();
            }
            // A false result here returns before the table script is built or run.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList arrDefPolTabeli = new ArrayList();
            ArrayList arrListaFK = new ArrayList();


            #region Dodawanie tabeli KPZUSRaportSkladek
            // The existence check makes this script a no-op when KPZUSRaportSkladek is already
            // there. The table has no foreign key, so it does not depend on any other table. Its
            // key has seven columns: two rows can share NrEwid, RejestrLP, RokObrach, McObrach,
            // NrListy and NrUmowy only if their TypSkladki differs.
            string skrBaza = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('KPZUSRaportSkladek') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                create table KPZUSRaportSkladek (
                    NrEwid smallint not null,
                    RejestrLP char(1) not null,
                    RokObrach smallint not null,
                    McObrach smallint not null,
                    NrListy smallint not null,
                    NrUmowy varchar(10) not null,
                    TypSkladki varchar(2) not  null,
                    KwotaPodstawt decimal(15,2) not null,
                    SkladkaUbezpieczonego decimal(15,2) not null,
                    SkladkaPlatnika decimal(10,5) not null,
                    BudzetZaPlatnika bit not null,
                    BudzetZaUbezpieczonego bit not null,
                    PFRONZaPlatnika bit not null,
                    PFRONZaUbezpieczonego bit not null,
                    KodUbZUS varchar(6) not  null,
                    TypRaportu varchar(3) not  null,
                    RokMcRaportu int not null,
                    DataWyplaty datetime not null,
                    Oper varchar(10) not null,
                    DataCzas datetime not null)  
                alter table KPZUSRaportSkladek
                    add constraint KPZUSRaportSkladek_PK primary key clustered 
                    (NrEwid, RejestrLP,RokObrach, McObrach, NrListy, NrUmowy, TypSkladki)
                end
            ";
            try
            {
                // The script is run as one unit between opening the transaction and closing it
                // with true. An exception at any of the three calls goes to the catch.
                baza.OtworzTransakcje();
                baza.PolBezW(skrBaza);

                baza.ZamknijTransakcje(true);
            }
            catch (Exception err)
            {
                // The transaction is closed with false, and the message is tagged with
                // KPZUSRaportSkladek so it can be told apart from the other tables' failures.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPZUSRaportSkladek: " + err.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            #endregion
            // This point is reached only after the script ran without an exception.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region wersja 3.50 4.1.2011
        /// <summary>
        /// Zmiany dla wersji 3.50
        /// </summary>
        /// <returns>
        /// True - zmiany udane
        /// False - zmiany nieudane
        /// </returns>
        private bool Wersja3_50()
        {
            // Version 3.50 adds a single column. The frame is the same as in the other versions.
            splash.Napis = "Zmieniam struktury do wersji 3.50";
            if ((pokazujKomunikaty) &&
                (pokazujKomunikaty))
            {
                splash.Show();
            }
            // If this call returns false, XKontaBankowe is left unchanged.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList arrDefPolTabeli = new ArrayList();
            ArrayList arrListaFK = new ArrayList();

            #region Dodanie pola WBFormat do XKontaBankowe
            arrDefPolTabeli.Clear();
            // WBFormat goes into XKontaBankowe as column number 15. The list holds only this entry
            // because it was just cleared.
            arrDefPolTabeli.Add(new DefPolTabeli(15, "WBFormat", "varchar",
                30, 0, 0, "''", false, "''"));
            // A false result from DodajPolaDoTabeli returns before the splash is hidden and before
            // the closing DajSingleMode call.
            if (!analBazy.DodajPolaDoTabeli("XKontaBankowe", arrDefPolTabeli))
            {
                return false;
            }
            #endregion
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region wersja 3.51 5.1.2011
        /// <summary>
        /// Zmiany dla wersji 3.51
        /// </summary>
        /// <returns>
        /// True - zmiany udane
        /// False - zmiany nieudane
        /// </returns>
        private bool Wersja3_51()
        {
            // Version 3.51 works over a list of tables supplied at run time rather than a fixed
            // table name.
            splash.Napis = "Zmieniam struktury do wersji 3.51";
            if ((pokazujKomunikaty) &&
                (pokazujKomunikaty))
            {
                splash.Show();
            }
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            // arrDefPolTabeli is replaced inside the loop by the list DajDefPolTabeli returns. The
            // empty list created here is only its starting value.
            ArrayList arrDefPolTabeli = new ArrayList();
            ArrayList arrListaPKTabeli = new ArrayList();
            ArrayList arrListaTabelLOG = new ArrayList();

            #region Dodanie pola pk na LOG w tabelach gdzie jest 'LOG'
            // DajNazwyTabelKtoreMajaLOG returns base table names. Each one is turned into the name
            // of its companion log table by appending _LOG, so XKontaBankowe becomes
            // XKontaBankowe_LOG. An empty list makes the loop do nothing, and the version then
            // succeeds.
            arrListaTabelLOG = analBazy.DajNazwyTabelKtoreMajaLOG();
            for (int index = 0; index < arrListaTabelLOG.Count; index++)
            {
                string nazwaTBLLog = arrListaTabelLOG[index].ToString() + "_LOG";
                // Checking for LogId makes the loop repeatable. A log table that already has the
                // column is skipped completely, so neither the column nor the key change is
                // applied twice.
                if (!analBazy.CzyTabelaMaKolumne(nazwaTBLLog, "LogId"))
                {
                    // The current column definitions are read only to count them. The Clear below
                    // empties this same list, so the count has to be taken before it. For example,
                    // a log table with 12 columns gives lastindex 12, and LogId is added as column
                    // number 13.
                    arrDefPolTabeli = analBazy.DajDefPolTabeli(nazwaTBLLog);
                    int lastindex = arrDefPolTabeli.Count;

                    arrDefPolTabeli.Clear();
                    // This is the only DefPolTabeli call here with a tenth argument, 1. Its other
                    // arguments also differ from the empty-string-literal pattern used for the
                    // varchar columns.
                    arrDefPolTabeli.Add(new DefPolTabeli(lastindex + 1, "LogId", "int",
                        4, 0, 0, "", false, "", 1));
                    // A false result ends the version at once, and log tables later in the list
                    // are not processed.
                    if (!analBazy.DodajPolaDoTabeli(nazwaTBLLog, arrDefPolTabeli))
                    {
                        return false;
                    }

                    arrDefPolTabeli.Clear();
                    // The existing primary key columns are read and LogId is appended, so the key
                    // keeps its columns in order and gains one more. A key of (Rok, Nr) becomes
                    // (Rok, Nr, LogId). The column must already exist, which the step above
                    // ensures, before ZmienPKTabeli can include it.
                    arrListaPKTabeli = analBazy.DajPKTabeli(nazwaTBLLog);
                    arrListaPKTabeli.Add("LogId");
                    // ZmienPKTabeli receives the full new column list. A false result stops the
                    // loop and the version.
                    if (!analBazy.ZmienPKTabeli(nazwaTBLLog, arrListaPKTabeli))
                    {
                        return false;
                    }
                }
            }
            #endregion
            // The splash is hidden only after every listed log table has been checked and, where
            // needed, changed.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region wersja 3.52 6.1.2011
        /// <summary>
        /// Zmiany dla wersji 3.52
        /// </summary>
        /// <returns>
        /// True - zmiany udane
        /// False - zmiany nieudane
        /// </returns>
        private bool Wersja3_52()
        {
            // Version 3.52 changes key column types between related document tables and then
            // creates FKBledyFepa.
            splash.Napis = "Zmieniam struktury do wersji 3.52";
            if ((pokazujKomunikaty) &&
                (pokazujKomunikaty))
            {
                splash.Show();
            }
            // If this call returns false, none of the foreign key or column changes below take
            // place.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList arrDefPolTabeli = new ArrayList();
            // arrListaFK receives the foreign keys that are dropped, and the same list later
            // drives their re-creation.
            ArrayList arrListaFK = new ArrayList();
            #region Zmiana usuniecia fk pomiedzy XIDokDoD i XIPozDoD
            //  Usunięcie FK i poprzednie powiązanie po DokNr
            arrListaFK = analBazy.UsunFKMiedzyTabelami("XIDokDoD","XIPozDoD");
            // zmiana defpol na typ varchar i wielkosci 30 w tabeli XIDokDoD, pole NrDokumentu
            arrDefPolTabeli.Clear();
            // Each ZmienDefPol call gets a one-entry list naming an existing column and its new
            // varchar definition of size 30. The list is cleared before each call, so every table
            // gets exactly its own column change.
            arrDefPolTabeli.Add(new DefPolTabeli(0, "NrDokumentu", "varchar", 
                30, 0, 0, "", false));
            // The foreign keys are dropped before these changes because SQL Server will not alter
            // a column that takes part in a foreign key. If this call returns false, the method
            // returns before DodajFK, and the dropped keys are not recreated here.
            if (!analBazy.ZmienDefPol("XIDokDoD", arrDefPolTabeli))
            {
                return false;
            }
            // zmiana defpol na typ varchar i wielkosci 30 w tabeli XIPozDoD, pole NrDokumentu
            arrDefPolTabeli.Clear();
            arrDefPolTabeli.Add(new DefPolTabeli(0, "NrDokumentu", "varchar",
                30, 0, 0, "", false));
            // XIPozDoD gets the same NrDokumentu definition as XIDokDoD, so both sides of the join
            // have the same type and size when the keys are added back.
            if (!analBazy.ZmienDefPol("XIPozDoD", arrDefPolTabeli))
            {
                return false;
            }
            // zmiana defpol na typ varchar i wielkosci 30 w tabeli XIDokNagDoD, pole DokNr
            arrDefPolTabeli.Clear();
            arrDefPolTabeli.Add(new DefPolTabeli(0, "DokNr", "varchar",
                30, 0, 0, "", false));
            // In XIDokNagDoD the column is called DokNr, not NrDokumentu. The definition is still
            // varchar of size 30.
            if (!analBazy.ZmienDefPol("XIDokNagDoD", arrDefPolTabeli))
            {
                return false;
            }
            // dodanie fk na zmienionych powyzej polach
            if (!analBazy.DodajFK("XIPozDoD", arrListaFK))
            {
                return false;
            }
            #endregion


            #region Dodawanie tabeli FKBledyFepa 04.01.2011
            // FKBledyFepa is created only if it does not exist. Its key is the file name, file
            // date, import date and row number, so each import of a given file can hold one error
            // row per NrWiersza.
            string skrBaza = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('FKBledyFepa') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                create table FKBledyFepa (
                    NazwaPliku varchar(30) not null,
                    DataPliku datetime not null,
                    DataImportu datetime not null,
                    NrWiersza int not null,
                    OpisBledu varchar(4000) not null,
                    LiniaTxt varchar(512) not  null,
                    Oper varchar(10) not null,
                    DataCzas datetime not null)  
                alter table FKBledyFepa
                    add constraint FKBledyFepa_PK primary key clustered 
                    (NazwaPliku, DataPliku, DataImportu, NrWiersza)
                end
            ";
            try
            {
                // The create statement and the key statement run together between opening the
                // transaction and closing it with true.
                baza.OtworzTransakcje();
                baza.PolBezW(skrBaza);

                baza.ZamknijTransakcje(true);
            }
            catch (Exception err)
            {
                // The transaction is closed with false, and the message is tagged with
                // FKBledyFepa. By this point the column and foreign key changes above have already
                // gone through their own helper calls.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FKBledyFepa: " + err.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            #endregion
            // This point is reached only after the foreign key rework and the FKBledyFepa script
            // have all succeeded.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region wersja 3.53 11.01.2011
        /// <summary>
        /// Zmiany dla wersji 3.53
        /// </summary>
        /// <returns>
        /// True - zmiany udane
        /// False - zmiany nieudane
        /// </returns>
        private bool Wersja3_53()
        {
            // Version 3.53 adds a column to XSlKthKoresp and creates the invoice register and
            // invoice header tables.
            splash.Napis = "Zmieniam struktury do wersji 3.53";
            if ((pokazujKomunikaty) &&
                (pokazujKomunikaty))
            {
                splash.Show();
            }
            // A false result here leaves all three tables unchanged.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList arrDefPolTabeli = new ArrayList();
            ArrayList arrListaFK = new ArrayList();

            #region Dodawanie pola Grupa do XSlKthKoresp
            arrDefPolTabeli.Clear();

            // Grupa is added as column number 19 of XSlKthKoresp. A false result stops the version
            // before FARejFakt is handled.
            arrDefPolTabeli.Add(new DefPolTabeli(19, "Grupa", "varchar",
                128, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XSlKthKoresp", arrDefPolTabeli))
            {
                return false;
            }

            #endregion
            #region Dodawanie tabeli FARejFakt 20.01.2011

            // The existence check skips the whole block when FARejFakt is already present. In that
            // case the steps after this script supply a missing primary key or TrescDoFK column.
            // In a newly created table, TrescDoFK has a default of its own.
            string skrBaza = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('FARejFakt') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table FARejFakt( 
                        RejestrFaktur varchar(8) not null, 
                        Nazwa varchar(30) not null, 
                        SposobNumeracji varchar(1) not null, 
                        FormatNumeruFaktury varchar(10) not null, 
                        ZnakRozdzielenia varchar(1) not null, 
                        RejFiskal bit not null, 
                        OdBrutto bit not null, 
                        RejWalut bit not null, 
                        Zaliczki bit not null, 
                        NrWlasny bit not null, 
                        IleNaWskaznik int not null, 
                        WspolnaNumeracja bit not null, 
                        TrescDoFK varchar(30) not null default '',
                        Oper varchar(10) not null, 
                        DataCzas datetime not null)
                    alter table FARejFakt
                        add constraint FARejFakt_PK primary key clustered 
                            (RejestrFaktur)
                end
            ";
            try
            {
                // The FARejFakt script runs in its own transaction, which is closed with true
                // before the key and column checks that follow.
                baza.OtworzTransakcje();
                baza.PolBezW(skrBaza);

                baza.ZamknijTransakcje(true);
            }
            catch (Exception err)
            {
                // On failure the method returns here, so the key and TrescDoFK checks below do not
                // run.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FARejFakt: " + err.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            // arrListaFK is reused here to hold primary key column names, not foreign keys. A
            // newly created table already has its key, so the branch below applies only to a
            // FARejFakt that existed without one.
            arrListaFK = analBazy.DajPKTabeli("FARejFakt");
            if (arrListaFK.Count <= 0)
            {
                // The list is emptied so the new key is RejestrFaktur alone, whatever the read
                // returned.
                arrListaFK.Clear();
                // dodanie PK
                arrListaFK.Add("RejestrFaktur");
                // ZmienPKTabeli sets the key from the one-entry list. A false result ends the
                // version.
                if (!analBazy.ZmienPKTabeli("FARejFakt", arrListaFK))
                {
                    return false;
                }
            }
            // dodanie pola TrescDoFK jeśli nie ma
            if ( !analBazy.CzyTabelaMaKolumne("FARejFakt","TrescDoFK"))
            {
                arrDefPolTabeli.Clear();
                // Column number 13 matches TrescDoFK's position in the create script:
                // RejestrFaktur is 1 and WspolnaNumeracja is 12.
                arrDefPolTabeli.Add(new DefPolTabeli(13, "TrescDoFK", "varchar",
                    30, 0, 0, "''", false, "''"));
                if (!analBazy.DodajPolaDoTabeli("FARejFakt", arrDefPolTabeli))
                {
                    return false;
                }
            }
            #endregion
            #region Dodawanie tabeli FAFaktNag 24.01.2011
            // FAFaktNag has no foreign key to FARejFakt; the two are linked only by RejestrFaktur
            // values. The key (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy) lets the
            // same invoice number appear again in another register, year or month. The date
            // columns are varchar(8), and PlatnikNaKth5 and 6 and OdbiorcaNaKth5 and 6 are
            // nvarchar, while the other name columns are varchar.
            skrBaza = @"
                    if not exists 
                    (select * from dbo.sysobjects where id = object_id('FAFaktNag') 
                    and OBJECTPROPERTY(id,'IsUserTable') = 1)
                    begin
                        create table FAFaktNag( 
                        RejestrFaktur varchar(8) not null, 
                        NrFaktury int not null, 
                        FormatNumeruFaktury varchar(10) not null, 
                        ZnakRozdzielajacy varchar(1) not null, 
                        RokSprzedazy int not null, 
                        MiesiacSprzedazy int not null, 
                        DataSprzedazy varchar(8) not null, 
                        DataWystawienia varchar(8) not null, 
                        SposobZaplaty varchar(2) not null, 
                        NazwaSposobuZaplaty varchar(30) not null, 
                        TypZaplaty varchar(1) not null, 
                        TerminZaplaty varchar(8) not null, 
                        SporzadzilOperator varchar(10) not null, 
                        SporzOperNazwa varchar(30) not null, 
                        OdbieraFakture varchar(30) not null, 
                        WystawilUpowazniony varchar(30) not null, 
                        Wydrukowano bit not null, 
                        ZamowienieOferta varchar(30) not null, 
                        SrodekTransportu varchar(30) not null, 
                        KontoBankowe varchar(30) not null, 
                        Bank varchar(30) not null, 
                        Pole30 varchar(30) not null, 
                        TekstDodatkowy varchar(1024) not null, 
                        DrukTermZapl bit not null, 
                        SyZlec varchar(15) not null, 
                        WalutaKod varchar(3) not null, 
                        WalutaSymbol varchar(3) not null, 
                        WalutaKwota decimal(14,2) not null, 
                        WalutaPrzelwZl decimal(10,4) not null, 
                        NrTabeliKursow varchar(20) not null, 
                        DataZaliczki varchar(8) not null, 
                        KwotaZaliczki decimal(14,2) not null, 
                        NrParag int not null, 
                        NrKasyFis varchar(10) not null, 
                        PrzetranDoFK bit not null, 
                        PlatnikSySlow varchar(3) not null, 
                        PlatnikSyKth varchar(15) not null, 
                        PlatnikTypKth char(1) not null, 
                        PlatnikSyKraj varchar(2) not null, 
                        PlatnikNaSkrKth varchar(35) not null, 
                        PlatnikNaKth1 varchar(35) not null, 
                        PlatnikNaKth2 varchar(35) not null, 
                        PlatnikNaKth3 varchar(35) not null, 
                        PlatnikNaKth4 varchar(35) not null, 
                        PlatnikNaKth5 nvarchar(35) not null, 
                        PlatnikNaKth6 nvarchar(35) not null, 
                        PlatnikKodPoczt varchar(15) not null, 
                        PlatnikPoczta varchar(35) not null, 
                        PlatnikMiejscowosc varchar(35) not null, 
                        PlatnikUlica varchar(50) not null, 
                        PlatnikNrDomu varchar(10) not null, 
                        PlatnikNrLokalu varchar(10) not null, 
                        PlatnikNIP varchar(20) not null, 
                        OdbiorcaSySlow varchar(3) not null, 
                        OdbiorcaSyKth varchar(15) not null, 
                        OdbiorcaTypKth char(1) not null, 
                        OdbiorcaSyKraj varchar(2) not null, 
                        OdbiorcaNaSkrKth varchar(35) not null, 
                        OdbiorcaNaKth1 varchar(35) not null, 
                        OdbiorcaNaKth2 varchar(35) not null, 
                        OdbiorcaNaKth3 varchar(35) not null, 
                        OdbiorcaNaKth4 varchar(35) not null, 
                        OdbiorcaNaKth5 nvarchar(35) not null, 
                        OdbiorcaNaKth6 nvarchar(35) not null, 
                        OdbiorcaKodPoczt varchar(15) not null, 
                        OdbiorcaPoczta varchar(35) not null, 
                        OdbiorcaMiejscowosc varchar(35) not null, 
                        OdbiorcaUlica varchar(50) not null, 
                        OdbiorcaNrDomu varchar(10) not null, 
                        OdbiorcaNrLokalu varchar(10) not null, 
                        OdbiorcaNIP varchar(20) not null, 
                        MiejsceWystawienia varchar(30) not null, 

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                        ALTER TABLE FAFaktNag ADD CONSTRAINT PK_FAFaktNag PRIMARY KEY CLUSTERED (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy)
                    END
            ";
            try
            {
                // This is a separate transaction from FARejFakt's. If it fails, the register table
                // and any key or column changes made to it stay in place.
                baza.OtworzTransakcje();
                baza.PolBezW(skrBaza);

                baza.ZamknijTransakcje(true);
            }
            catch (Exception err)
            {
                // The message is tagged with FAFaktNag so it can be told apart from a FARejFakt
                // failure in the same version.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FAFaktNag: " + err.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            #endregion
            // This point is reached only after XSlKthKoresp, FARejFakt and FAFaktNag have all been
            // handled without error.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region wersja 3.54 03.02.2011
        /// <summary>
        /// Zmiany dla wersji 3.54
        /// </summary>
        /// <returns>
        /// True - zmiany udane
        /// False - zmiany nieudane
        /// </returns>
        private bool Wersja3_54()
        {
            // Version 3.54 creates three tables in dependency order: the two tables that
            // PPTransporty's foreign keys reference come first.
            splash.Napis = "Zmieniam struktury do wersji 3.54";
            if ((pokazujKomunikaty) &&
                (pokazujKomunikaty))
            {
                splash.Show();
            }
            // A false result here returns before any of the three tables is created.
            if (!analBazy.DajSingleMode(true))
            {
                return false;
            }
            ArrayList arrDefPolTabeli = new ArrayList();
            ArrayList arrListaFK = new ArrayList();

            #region Dodawanie tabeli PPAdresy 03.02.2011
            // PPAdresy must exist before PPTransporty, because five of that table's foreign keys
            // reference the key (IdTransportu, IdAdresu). That key lets each transport number have
            // its own set of addresses with two-character ids.
            string skrBaza = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('PPAdresy') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table PPAdresy( 
                        IdTransportu int not null, 
                        IdAdresu varchar(2) not null, 
                        SyKraj varchar(2) not null, 
                        Ulica varchar(80) not null, 
                        NrDomu varchar(10) not null, 
                        NrLokalu varchar(10) not null, 
                        Miejscowosc varchar(52) not null, 
                        KodPocztowy varchar(9) not null, 
                        Oper varchar(10) not null, 
                        DataCzas datetime not null)
                    alter table PPAdresy
                        add constraint PPAdresy_PK primary key clustered 
                            (IdTransportu, IdAdresu)
                end
            ";
            try
            {
                // Each table script runs in its own transaction. If a later script fails, tables
                // already created by earlier ones in this version remain, and a rerun skips them
                // through their existence checks.
                baza.OtworzTransakcje();
                baza.PolBezW(skrBaza);

                baza.ZamknijTransakcje(true);
            }
            catch (Exception err)
            {
                // On failure the method returns before PPPodmioty and PPTransporty are attempted.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PPAdresy: " + err.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            #endregion
            #region Dodawanie tabeli PPPodmioty 03.02.2011
            // PPPodmioty's foreign key to XSlKth cascades updates and sets the link to null on
            // delete. That is possible only because SySlow and SyKth are the table's only nullable
            // columns: deleting an XSlKth row keeps the party but clears its link. XSlKth must
            // exist with a key on (SySlow, SyKth).
            skrBaza = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('PPPodmioty') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table PPPodmioty( 
                        IdTransportu int not null, 
                        IdPodmiotu varchar(2) not null, 
                        IdSisc varchar(17) not null, 
                        NazwaPodmiotu varchar(300) not null, 
                        RdIdPodatkowej varchar(10) not null, 
                        NrIdPodatkowej varchar(32) not null, 
                        SySlow varchar(3) null, 
                        SyKth varchar(15) null, 
                        Oper varchar(10) not null, 
                        DataCzas datetime not null)
                    alter table PPPodmioty
                        add constraint PPPodmioty_PK primary key clustered 
                            (IdTransportu, IdPodmiotu)
                    alter table PPPodmioty
                        add constraint XSlKth_PPPodmioty_FK1 foreign key 
                            (SySlow, SyKth)
                        references XSlKth
                            (SySlow, SyKth)
                            on update cascade on delete set null
                end
            ";
            try
            {
                // This script creates the table and both constraints in one transaction, separate
                // from the PPAdresy transaction above.
                baza.OtworzTransakcje();
                baza.PolBezW(skrBaza);

                baza.ZamknijTransakcje(true);
            }
            catch (Exception err)
            {
                // The message is tagged with PPPodmioty. PPAdresy, created just before, is left as
                // it is.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PPPodmioty: " + err.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            #endregion
            #region Dodawanie tabeli PPTransporty 04.02.2011
            // IdTransportu is an identity starting at 1 with step 1, so the first row gets 1 and
            // the next gets 2. Every foreign key pairs IdTransportu with a party or address id, so
            // a sender, recipient or carrier must be a PPPodmioty row and each address a PPAdresy
            // row carrying the same transport number. The referencing id columns are nullable, and
            // SQL Server does not check a composite foreign key when any of its columns is null,
            // so a transport can be stored with them empty. With no action, referenced rows cannot
            // be deleted or rekeyed while a transport points at them.
            skrBaza = @"
                    if not exists 
                    (select * from dbo.sysobjects where id = object_id('PPTransporty') 
                    and OBJECTPROPERTY(id,'IsUserTable') = 1)
                    begin
                        create table PPTransporty( 
                        IdTransportu	INT	 identity(1,1) not null,
                        Kierunek	CHAR(1)	not null,
                        Stan	VARCHAR(20)	not null,
                        IdNadawcy	VARCHAR(2)	null,
                        IdAdresNadawcy	VARCHAR(2) null,
                        IdOdbiorcy	VARCHAR(2) null,
                        IdAdresOdbiorcy	VARCHAR(2) null,
                        IdAdresZaladunku	VARCHAR(2)	null,
                        PlanDataPrzewozu	DATETIME	null,
                        TowarKodCN	VARCHAR(8)	not null,
                        TowarKodPKWiU	VARCHAR(17)	not null,
                        TowarNazwa	VARCHAR(500)	not null,
                        TowarIlosc	DECIMAL(14,2)	not null,
                        TowarJednostka	VARCHAR(15)	not null,
                        TowarWaga	DECIMAL(8,2)	not null,
                        KomentarzWpr	VARCHAR(2000)	not null,
                        DataAnul	DATETIME	null,
                        KomentarzAnul	VARCHAR(2000)	not null,
                        IdPrzewoznik	VARCHAR(2)	null,
                        IdAdresPrzewoznika	VARCHAR(2)	null,
                        TrNrRej	VARCHAR(12)	not null,
                        TrNrRejPrzyczepy	VARCHAR(12)	not null,
                        TrNrZezwoleniaDr	VARCHAR(32)	not null,
                        TrDokRodzaj	VARCHAR(32)	not null,
                        TrDokNr	VARCHAR(32)	not null,
                        TrAdresDostawy	varchar(2)	null,
                        TrDataRozp	DATETIME	null,
                        TrDataZak	DATETIME	null,
                        TrWyjPLMiejsce	VARCHAR(255)	not null,
                        TrWyjPLNrDrogi	VARCHAR(8)	not null,
                        TrWyjPKData	DATETIME	null,
                        KomentarzPrz	VARCHAR(2000)	not null,
                        ZamCzyZgodne	BIT	not null,
                        ZamRdNiezgodnosci	VARCHAR(32)	not null,
                        ZamData	DATETIME	null,
                        KomentarzZam	VARCHAR(2000)	not null,
                        NumerSENT	VARCHAR(18)	not null,
                        KluczSENTNadawcy	VARCHAR(7)	not null,
                        KluczSENTOdbiorcy	VARCHAR(7)	not null,
                        KluczSENTPrzewoznika	VARCHAR(7)	not null,
                        SyMat	VARCHAR(20)	not null,
                        WyrCen	INT	not null,
                        SyZak	INT	not null,
                        SyMag	INT	not null,
                        SyDok	VARCHAR(3)	not null,
                        NrDok	BIGINT	not null,

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)

                        ALTER TABLE PPTransporty 
                            ADD CONSTRAINT PPTransporty_PK PRIMARY KEY CLUSTERED 
                                (IdTransportu)
                        alter table PPTransporty
                            add constraint PPPodmioty_PPTransporty_FK1 foreign key 
                                (IdTransportu, IdNadawcy)
                            references PPPodmioty
                                (IdTransportu, IdPodmiotu)
                                    on update no action on delete no action
                        alter table PPTransporty
                            add constraint PPAdresy_PPTransporty_FK1 foreign key 
                                (IdTransportu, IdAdresNadawcy)
                            references PPAdresy
                                (IdTransportu, IdAdresu)
                                    on update no action on delete no action
                        alter table PPTransporty
                            add constraint PPPodmioty_PPTransporty_FK2 foreign key 
                                (IdTransportu, IdOdbiorcy)
                            references PPPodmioty
                                (IdTransportu, IdPodmiotu)
                                    on update no action on delete no action
                        alter table PPTransporty
                            add constraint PPAdresy_PPTransporty_FK2 foreign key 
                                (IdTransportu, IdAdresOdbiorcy)
                            references PPAdresy
                                (IdTransportu, IdAdresu)
                                    on update no action on delete no action
                        alter table PPTransporty
                            add constraint PPAdresy_PPTransporty_FK3 foreign key 
                                (IdTransportu, IdAdresZaladunku)
                            references PPAdresy
                                (IdTransportu, IdAdresu)
                                    on update no action on delete no action
                        alter table PPTransporty
                            add constraint PPPodmioty_PPTransporty_FK3 foreign key 
                                (IdTransportu, IdPrzewoznik)
                            references PPPodmioty
                                (IdTransportu, IdPodmiotu)
                                    on update no action on delete no action
                        alter table PPTransporty
                            add constraint PPAdresy_PPTransporty_FK4 foreign key 
                                (IdTransportu, IdAdresPrzewoznika)
                            references PPAdresy
                                (IdTransportu, IdAdresu)
                                    on update no action on delete no action
                        alter table PPTransporty
                            add constraint PPAdresy_PPTransporty_FK5 foreign key 
                                (IdTransportu, TrAdresDostawy)
                            references PPAdresy
                                (IdTransportu, IdAdresu)
                                    on update no action on delete no action
                    END
            ";
            try
            {
                // This script creates the table, its key and eight foreign keys in one
                // transaction. It depends on PPPodmioty and PPAdresy, which earlier transactions
                // in this method created.
                baza.OtworzTransakcje();
                baza.PolBezW(skrBaza);

                baza.ZamknijTransakcje(true);
            }
            catch (Exception err)
            {
                // On failure the transaction is closed with false, and the message is tagged with
                // PPTransporty.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "PPTransporty: " + err.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ostatniKomunikat);
                }
                return false;
            }
            #endregion
            // This point is reached only after all three transport tables exist. The closing
            // DajSingleMode call decides the final result.
            splash.Hide();
            if (!analBazy.DajSingleMode(false))
            {
                return false;
            }
            return true;
        }
        #endregion

    }
}

/*
 * Upgrades the database schema to version 2.89 in one pass between entering and leaving single
 * mode through analBazy. It first adds new columns to XIDokDoD and XIPozDoD, then copies VAT rate,
 * delivery date, rate date and rate from each position's header row into those new XIPozDoD
 * columns. After that it creates a series of tables, each in its own transaction and each only if
 * no user table of that name exists yet, ordered so that every table exists before any foreign key
 * that points at it. The first failure stores the error text in ostatniKomunikat, shows it when
 * pokazujKomunikaty is set, and ends the method with false.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Returns true only when every step succeeded, including the final switch out of single
        /// mode. The steps are not one transaction: column additions, the data copy and each
        /// created table commit separately, so a failure part-way leaves everything before it in
        /// place. A rerun skips tables that already exist, because each creation batch is guarded
        /// by an existence check on sysobjects.
        /// </summary>
        private bool Wersja2_89() {
            // Progress text for the splash window shown while the upgrade runs.
            splash.Napis = "Zmieniam struktury do wersji 2.89";

            // The rest of the upgrade runs with the database in single mode; if that mode cannot
            // be entered, nothing is changed and false is returned.
            if (!analBazy.DajSingleMode(true)) { return false; }
            {
                ArrayList poleTabeli = new ArrayList();

                // The same list is reused for both tables, so it is cleared before each batch;
                // otherwise the XIDokDoD column would be sent again with the XIPozDoD columns.
                poleTabeli.Clear();
                // Adds the DataWplywu datetime column to the document header table XIDokDoD; the
                // arguments follow the DefPolTabeli constructor used for every column below.
                poleTabeli.Add(new DefPolTabeli(60, "DataWplywu", "datetime", 10, 0, 0, "", true));
                if (!analBazy.DodajPolaDoTabeli("XIDokDoD", poleTabeli)) { return false; }

                // Six new position columns; the copy loop below fills only ProcVat, DataDostawy,
                // DataKursu and Kurs, while PozVat and KwotaPozNettoWal keep whatever value the
                // column definition gives them.
                poleTabeli.Clear();
                poleTabeli.Add(new DefPolTabeli(29, "ProcVat", "real", 24, 0, 0, "0", false, "0"));
                poleTabeli.Add(new DefPolTabeli(30, "PozVat", "varchar", 5, 0, 0, "''", false, "''"));
                poleTabeli.Add(new DefPolTabeli(31, "DataDostawy", "datetime", 10, 0, 0, "", true));
                poleTabeli.Add(new DefPolTabeli(32, "DataKursu", "datetime", 10, 0, 0, "", true));
                poleTabeli.Add(new DefPolTabeli(33, "Kurs", "decimal", 0, 16, 5, "0", false, "0"));
                poleTabeli.Add(new DefPolTabeli(34, "KwotaPozNettoWal", "decimal", 0, 16, 2, "0", false, "0"));
                // Runs before the transaction below opens, so these columns stay in place even
                // when the data copy that follows is rolled back.
                if (!analBazy.DodajPolaDoTabeli("XIPozDoD", poleTabeli)) { return false; }

                DataTable dt = new DataTable();
                DataTable dtDane = new DataTable();
                string SQLstring;

                // Copies header values down to positions in one transaction: every update either
                // commits together or all are undone. For example, if XIPozDoD has 100 rows and
                // the 60th finds no header, the first 59 updates are rolled back, the method
                // returns false, and the new columns remain empty.
                try {
                    baza.OtworzTransakcje();
                    // All positions are loaded into memory first; the loop then issues one select
                    // and one update per row against the same connection.
                    SQLstring = "select * from XIPozDoD";
                    dt = baza.PolDajDT_DA(SQLstring);
                    // Each row w is a position; its eight header columns identify the XIDokDoD
                    // document it belongs to.
                    foreach (DataRow w in dt.Rows) {
                        // Looks up the header by the eight columns that positions and headers
                        // share, passed as numbered parameters @0 to @7 in the order of the
                        // triples below.
                        SQLstring =
                              "select * from XIDokDoD "
                            + "where "
                            + "    Rok=@0 "
                            + "and RodzajDokumentow=@1 "
                            + "and NrSystemu=@2 "
                            + "and CzyZaksFK=@3 "
                            + "and Info1=@4 "
                            + "and Info2=@5 "
                            + "and Info3=@6 "
                            + "and NrDokumentu=@7 ";
                        // Values are read as text and parsed back, so a NULL key column gives an
                        // empty string here and the parse throws, which rolls the whole copy back.
                        int par1 = int.Parse(w["Rok"].ToString());
                        string par2 = w["RodzajDokumentow"].ToString();
                        string par3 = w["NrSystemu"].ToString();
                        // A bool column converts to "True" or "False" through ToString, which
                        // bool.Parse accepts.
                        bool par4 = bool.Parse(w["CzyZaksFK"].ToString());
                        string par5 = w["Info1"].ToString();
                        string par6 = w["Info2"].ToString();
                        string par7 = w["Info3"].ToString();
                        string par8 = w["NrDokumentu"].ToString();
                        // Parameters are passed as value, DbType, size triples; string sizes are
                        // the actual lengths, so an Info1 of "AB" is sent with size 2 and an empty
                        // one with size 0.
                        dtDane = baza.PolDajDT_DA(
                              SQLstring
                            , par1 , DbType.Int16     , 16
                            , par2 , DbType.AnsiStringFixedLength , 1
                            , par3 , DbType.AnsiStringFixedLength , 1
                            , par4 , DbType.Boolean   , 1
                            , par5 , DbType.AnsiString, par5.Length
                            , par6 , DbType.AnsiString, par6.Length
                            , par7 , DbType.AnsiString, par7.Length
                            , par8 , DbType.AnsiString, par8.Length
                            );
                        // Indeks and LpPozDok together with the eight header columns select the
                        // single position row being updated below.
                        string part1 = w["Indeks"].ToString();
                        int part2 = int.Parse(w["LpPozDok"].ToString());

                        // Only the first matching header row is used; when the select returns no
                        // rows, Rows[0] throws and the copy is rolled back. Each value becomes
                        // null when the header column is NULL, so the NULL is carried over to the
                        // position as well.
                        double? pprocVat = dtDane.Rows[0].IsNull("ProcVat1") ? (double?)null : double.Parse(dtDane.Rows[0]["ProcVat1"].ToString());
                        // The header's DataSprzedazyWplywu goes into the position's new
                        // DataDostawy column.
                        DateTime? pDataDostawy = dtDane.Rows[0].IsNull("DataSprzedazyWplywu") ? (DateTime?)null : DateTime.Parse(dtDane.Rows[0]["DataSprzedazyWplywu"].ToString());
                        DateTime? pDataKursu = dtDane.Rows[0].IsNull("DataKursu") ? (DateTime?)null : DateTime.Parse(dtDane.Rows[0]["DataKursu"].ToString());
                        // Double, DateTime and decimal values go through ToString and Parse with
                        // the current culture both ways, so the parsed value matches what was
                        // read.
                        decimal? pKurs = dtDane.Rows[0].IsNull("Kurs") ? (decimal?)null : decimal.Parse(dtDane.Rows[0]["Kurs"].ToString());
                        // Writes the four copied values into the new position columns; @4 to @11
                        // repeat the header key and @12 and @13 add Indeks and LpPozDok.
                        SQLstring =
                              "update XIPozDoD set ProcVat=@0, DataDostawy=@1, DataKursu=@2, Kurs=@3 "
                            + "where "
                            + "    Rok=@4 "
                            + "and RodzajDokumentow=@5 "
                            + "and NrSystemu=@6 "
                            + "and CzyZaksFK=@7 "
                            + "and Info1=@8 "
                            + "and Info2=@9 "
                            + "and Info3=@10 "
                            + "and NrDokumentu=@11 "
                            + "and Indeks=@12 "
                            + "and LpPozDok=@13 ";
                        // Null values are sent as DBNull.Value so the column gets SQL NULL; for
                        // example, a header with ProcVat1 of 23 and a NULL Kurs gives the position
                        // ProcVat 23 and Kurs NULL. The byte pairs given to Paczka match the
                        // real(24) and decimal(16,5) definitions of ProcVat and Kurs added above,
                        // and the date size changes with whether the value is null.
                        baza.PolBezW(SQLstring
                            , new Paczka(pprocVat == null ? DBNull.Value : (object)pprocVat, (byte)24, (byte)0)    , DbType.Double   , 5
                            , pDataDostawy == null ? DBNull.Value : (object)pDataDostawy      , DbType.DateTime , pDataDostawy == null ? 1 : 4
                            , pDataKursu == null ? DBNull.Value : (object)pDataKursu       , DbType.DateTime , pDataKursu == null ? 1 : 4
                            , new Paczka(pKurs == null ? DBNull.Value : (object)pKurs, (byte)16, (byte)5), DbType.Decimal  , 16
                            , par1, DbType.Int16      , 16
                            , par2, DbType.AnsiStringFixedLength      , 1
                            , par3, DbType.AnsiStringFixedLength      , 1
                            , par4, DbType.Boolean    , 1
                            , par5, DbType.AnsiString , par5.Length
                            , par6, DbType.AnsiString , par6.Length
                            , par7, DbType.AnsiString , par7.Length
                            , par8, DbType.AnsiString , par8.Length
                            , part1, DbType.AnsiString , part1.Length
                            , part2, DbType.Int32     , 32
                            );
                    }
                    // Commits all position updates at once, only after every row has been handled.
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    // Any exception in the loop, whether from parsing, a missing header or the
                    // update, undoes every update made so far.
                    baza.ZamknijTransakcje(false);
                    // The full exception text, stack included, is kept in ostatniKomunikat so
                    // callers can read it even when no message box is shown.
                    ostatniKomunikat = "Zmiana struktury (dopisanie danych) tabeli XIPozDoD: " + e.ToString();
                    // Message boxes appear only when pokazujKomunikaty is set; the failure result
                    // is returned either way.
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Parent table for the foreign-document configuration; it must be created before
                // XIDokObceRejestrySchematy, XIDokObceObiekty and XIDokObceKwoty, whose foreign
                // keys reference its four-column key. The constraints sit inside the begin/end, so
                // they are added only when the table is created in this run. XOkresy and XNagObEw
                // must already exist, and the nullable IndeksPozycjiSySlow and SySlowKth are
                // checked against XNagObEw only when they hold a value.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XIDokObceGrupy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table XIDokObceGrupy( 
                OkresO smallint not null, 
                GrupaDokRodzSystemu char(1) not null, 
                PodgrupaNrSystemu char(1) not null, 
                OdDnia datetime not null, 
                NazwaGrupyDokumentow varchar(40) not null, 
                SyDokumentuFK varchar(6) not null, 
                RdRejestruFK varchar(2) not null, 
                SyRejestru varchar(6) not null, 
                CzyNrDowoduWgNrDokum bit not null, 
                PrzedrostekNrDowodu varchar(5) not null, 
                NrDokumentuOdZnaku smallint not null, 
                NrDokumentuDoZnaku smallint not null, 
                PoziomDekretacji char(1) not null,
                CzyDekretacjaWgPozycji bit not null,
                IndeksPozycjiOpis varchar(40) not null,
                IndeksPozycjiSySlow varchar(3) null,
                CzyIndeksPozycjiKlasyfKwoty bit not null,
                SySlowKth varchar(3) null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE XIDokObceGrupy 
                ADD CONSTRAINT XIDokObceGrupy_PK PRIMARY KEY CLUSTERED 
                (OkresO, GrupaDokRodzSystemu, PodgrupaNrSystemu, OdDnia)
            alter table XIDokObceGrupy
                add constraint XOkresy_XIDokObceGrupy_FK1 foreign key 
                    (OkresO)
                references XOkresy
                    (OkresO)
                    on update no action on delete no action
            alter table XIDokObceGrupy
                add constraint XNagObEw_XIDokObceGrupy_FK1 foreign key 
                    (IndeksPozycjiSySlow)
                references XNagObEw
                    (SySlow)
                    on update no action on delete no action
            alter table XIDokObceGrupy
                add constraint XNagObEw_XIDokObceGrupy_FK3 foreign key 
                    (SySlowKth)
                references XNagObEw
                    (SySlow)
                    on update no action on delete no action
            end

            ";
                // Each table batch gets its own transaction, so a failure here undoes only this
                // batch and tables created earlier stay.
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "XIDokObceGrupy: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Child of XIDokObceGrupy keyed by the group key plus Info1 to Info3; the
                // cascading foreign key means deleting or rekeying a group deletes or rekeys its
                // register and scheme rows.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XIDokObceRejestrySchematy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table XIDokObceRejestrySchematy( 
                OkresO smallint not null, 
                GrupaDokRodzSystemu char(1) not null, 
                PodgrupaNrSystemu char(1) not null, 
                OdDnia datetime not null, 
                Info1 varchar(15) not null, 
                Info2 varchar(15) not null, 
                Info3 varchar(15) not null, 
                SyRejestruFK varchar(6) not null, 
                SySchematu varchar(15) not null, 
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE XIDokObceRejestrySchematy 
                ADD CONSTRAINT XIDokObceRejestrySchematy_PK PRIMARY KEY CLUSTERED 
                (OkresO, GrupaDokRodzSystemu, PodgrupaNrSystemu, OdDnia, Info1, Info2, Info3)
            alter table XIDokObceRejestrySchematy
                add constraint XIDokObceGrupy_XIDokObceRejestrySchematy_FK1 foreign key 
                    (OkresO, GrupaDokRodzSystemu, PodgrupaNrSystemu, OdDnia)
                references XIDokObceGrupy
                    (OkresO, GrupaDokRodzSystemu, PodgrupaNrSystemu, OdDnia)
                    on update cascade on delete cascade
            end

            ";
                // A failure stops the upgrade here; XIDokObceGrupy stays created, and a rerun
                // skips it and retries this table.
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "XIDokObceRejestrySchematy: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Second child of XIDokObceGrupy, one row per NrPolaInfo within a group, with the
                // same cascade. It also references XNagObEw through the nullable SySlow, which is
                // checked only when it is not NULL.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XIDokObceObiekty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table XIDokObceObiekty( 
                OkresO smallint not null, 
                GrupaDokRodzSystemu char(1) not null, 
                PodgrupaNrSystemu char(1) not null, 
                OdDnia datetime not null, 
                NrPolaInfo smallint not null, 
                OpisPolaInfo varchar(40) not null, 
                SySlow varchar(3) null,
                CzyRejestrFK bit not null, 
                CzyRodzajDokumentu bit not null, 
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE XIDokObceObiekty
                ADD CONSTRAINT XIDokObceObiekty_PK PRIMARY KEY CLUSTERED 
                (OkresO, GrupaDokRodzSystemu, PodgrupaNrSystemu, OdDnia, NrPolaInfo)
            alter table XIDokObceObiekty
                add constraint XIDokObceGrupy_XIDokObceObiekty_FK1 foreign key 
                    (OkresO, GrupaDokRodzSystemu, PodgrupaNrSystemu, OdDnia)
                references XIDokObceGrupy
                    (OkresO, GrupaDokRodzSystemu, PodgrupaNrSystemu, OdDnia)
                    on update cascade on delete cascade
            alter table XIDokObceObiekty
                add constraint XNagObEw_XIDokObceObiekty_FK1 foreign key 
                    (SySlow)
                references XNagObEw
                    (SySlow)
                    on update no action on delete no action
            end

            ";
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "XIDokObceObiekty: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Third child of XIDokObceGrupy, keyed additionally by NaglCzyPozycja and NrKwoty,
                // so one group can hold numbered amounts of each kind; it uses the same cascading
                // foreign key.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XIDokObceKwoty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table XIDokObceKwoty( 
                OkresO smallint not null, 
                GrupaDokRodzSystemu char(1) not null, 
                PodgrupaNrSystemu char(1) not null, 
                OdDnia datetime not null, 
                NaglCzyPozycja char(1) not null,
                NrKwoty smallint not null, 
                OpisKwoty varchar(40) not null, 
                KwotaDoDekretacjiFK varchar(10) not null,
                SyKlasyfikacjiKwotyFK varchar(10) not null, 
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE XIDokObceKwoty
                ADD CONSTRAINT XIDokObceKwoty_PK PRIMARY KEY CLUSTERED 
                (OkresO, GrupaDokRodzSystemu, PodgrupaNrSystemu, OdDnia, NaglCzyPozycja, NrKwoty)
            alter table XIDokObceKwoty
                add constraint XIDokObceGrupy_XIDokObceKwoty_FK1 foreign key 
                    (OkresO, GrupaDokRodzSystemu, PodgrupaNrSystemu, OdDnia)
                references XIDokObceGrupy
                    (OkresO, GrupaDokRodzSystemu, PodgrupaNrSystemu, OdDnia)
                    on update cascade on delete cascade
            end

            ";
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "XIDokObceKwoty: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Stand-alone header table keyed by period, year, month, document and register
                // symbols and the two numbers. Its foreign keys point only at XNagObEw and
                // XOkresy, so its place after the XIDokObce tables is not required by any
                // constraint.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XIDokNagDoD') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table XIDokNagDoD( 
                OkresO smallint not null, 
                Rok smallint not null, 
                Mies smallint not null, 
                SyDokumentu varchar(2) not null, 
                SyRejestru varchar(2) not null,
                DokNr varchar(15) not null, 
                DowodNr varchar(15) not null, 
                DokDtWys datetime null,
                Tresc varchar(40) not null, 
                SySlow varchar(3) null,
                Analityka varchar(20) not null,
                OperWczytuje varchar(10) not null, 
                DataCzasWczytania datetime not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE XIDokNagDoD
                ADD CONSTRAINT XIDokNagDoD_PK PRIMARY KEY CLUSTERED 
                (OkresO, Rok, Mies, SyDokumentu, SyRejestru, DokNr, DowodNr)
            alter table XIDokNagDoD
                add constraint XNagObEw_XIDokNagDoD_FK1 foreign key 
                    (SySlow)
                references XNagObEw
                    (SySlow)
                    on update no action on delete no action
            alter table XIDokNagDoD
                add constraint XOkresy_XIDokNagDoD_FK1 foreign key 
                    (OkresO)
                references XOkresy
                    (OkresO)
                    on update no action on delete no action
            end

            ";
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    // The message prefix names the failed batch so the stored text shows which
                    // table stopped the upgrade.
                    ostatniKomunikat = "XIDokNagDoDekretacji: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // KodBudynku is the primary key, but no foreign key ties it to CZBudynki, so this
                // table can be created before CZBudynki. The manager reference is a two-column key
                // into XSlKth with no action on update or delete.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZZarzadcy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZZarzadcy( 
                KodBudynku varchar(7) not null, 
                ZarzadcaSySlow varchar(3) not null, 
                ZarzadcaSyKth varchar(15) not null, 
                ZarzadcaNazwa varchar(35) not null, 
                ZarzadcaKonto varchar(26) not null, 
                DataRozpoczecia datetime null, 
                DataZakonczenia datetime null, 
                Wspolnota bit not null, 
                WspolnotaKonto varchar(26) not null, 
                WspolnotaKontoFunuszRemontowy varchar(26) not null, 
                WspolnotaPlaciVAT bit not null, 
                WspolnotaNIP varchar(15) not null, 
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZZarzadcy 
                ADD CONSTRAINT CZZarzadcy_PK PRIMARY KEY CLUSTERED 
                (KodBudynku)
            alter table CZZarzadcy
                add constraint XSlKth_CZZarzadcy_FK1 foreign key 
                    (ZarzadcaSySlow, ZarzadcaSyKth)
                references XSlKth
                    (SySlow, SyKth)
                    on update no action on delete no action
            end

            ";
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "CZZarzadcy: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Dictionary of premises types with no foreign keys of its own; it has to exist
                // before CZLokale, whose TypZasobu references it.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZTypyLokali') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZTypyLokali( 
                TypLokalu varchar(3) not null, 
                NazwaTypu varchar(15) null, 
                Oper varchar(10) not null, 
                DataCzas datetime not null)

                ALTER TABLE CZTypyLokali 
                    ADD CONSTRAINT CZTypyLokali_PK PRIMARY KEY CLUSTERED 
                    (TypLokalu)
            end

            ";
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "CZTypyLokali: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Streets keyed by city and street code; KodMiasta must match NrMiasta in
                // XSlMiast, and this table must precede CZBudynki, which references the street
                // pair.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZSlUlic') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CZSlUlic( 
                KodMiasta smallint not null, 
                KodUlicy smallint not null, 
                Ulica varchar(60) not null, 
                KodPocztowy varchar(12) not null, 
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZSlUlic 
                    ADD CONSTRAINT CZSlUlic_PK PRIMARY KEY CLUSTERED 
                    (KodMiasta, KodUlicy)
            alter table CZSlUlic
                add constraint XSlMiast_CZSlUlic_FK1 foreign key 
                    (KodMiasta)
                references XSlMiast
                    (NrMiasta)
                    on update no action on delete no action
            end

            ";
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "CZSlUlic: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Stand-alone dictionary of components keyed by KodSkladnika; no other table
                // created here references it.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZSkladniki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZSkladniki( 
                KodSkladnika varchar(3) not null, 
                TypSkladnika varchar(1) not null, 
                NazwaSkladnika varchar(40) not null, 
                JMiary varchar(5) not null, 
                NrCennika smallint not null, 
                DrukowacNaFakt bit not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZSkladniki
                    ADD CONSTRAINT CZSkladniki_PK PRIMARY KEY CLUSTERED 
                    (KodSkladnika)
            end

            ";
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "CZSkladniki: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Ownership forms keyed by KodFormyWlasnosci; it has to exist before CZLokatorzy,
                // which references it.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZFormyWlasnosci') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZFormyWlasnosci( 
                KodFormyWlasnosci varchar(5) not null, 
                NazwaFormyWlasnosci varchar(255) not null, 
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZFormyWlasnosci
                    ADD CONSTRAINT CZFormyWlasnosci_PK PRIMARY KEY CLUSTERED 
                    (KodFormyWlasnosci)
            end

            ";
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "CZFormyWlasnosci: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Buildings keyed by KodBudynku; the city and street pair must exist in CZSlUlic,
                // and updates and deletes there are blocked while a building uses the street.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZBudynki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZBudynki( 
                KodBudynku varchar(7) not null, 
                KodMiasta smallint not null, 
                KodUlicy smallint not null, 
                LiczbaWejsc smallint not null, 
                NrDomuOd varchar(4) not null, 
                NrDomuDo varchar(4) not null, 
                NumeryDomow varchar(60) not null, 
                PKWiU varchar(26) not null, 
                NrDziałki varchar(25) not null, 
                Zabytek bit not null, 
                NrKsiegiWieczystej varchar(25) not null, 
                DataWprowadzDoEwidST datetime null, 
                NrEwidST varchar(25) not null, 
                PowUzyt decimal(9,2) not null, 
                PowMieszkalna decimal(9,2) not null, 
                PowPiwnic decimal(9,2) not null, 
                PowGarazy decimal(9,2) not null, 
                PowStrychow decimal(9,2) not null, 
                PowWspolne decimal(9,2) not null, 
                LiczbaKondygnacji smallint not null, 
                LiczbaWind smallint not null, 
                PowTerenowZielonych decimal(9,2) not null, 
                PowKomorek decimal(9,2) not null, 
                CO bit not null, 
                Gaz bit not null, 
                Kanalizacja bit not null, 
                ZimnaWoda bit not null, 
                CieplaWoda bit not null, 
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZBudynki 
                    ADD CONSTRAINT CZBudynki_PK PRIMARY KEY CLUSTERED 
                    (KodBudynku)
            alter table CZBudynki
                add constraint CZSlUlic_CZBudynki_FK1 foreign key 
                    (KodMiasta, KodUlicy)
                references CZSlUlic
                    (KodMiasta, KodUlicy)
                    on update no action on delete no action
            end

            ";
                // Runs after CZSlUlic is created, since this batch adds a foreign key that
                // references it.
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "CZBudynki: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Premises keyed by building, house number and premises number. Both foreign keys
                // cascade, so deleting a building or a premises type also deletes its premises.
                // Such a delete fails when any of those premises has a CZLokatorzy row, because
                // that later foreign key takes no action.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZLokale') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZLokale( 
                KodBudynku varchar(7) not null, 
                NrDomu varchar(4) not null, 
                NrLokalu varchar(4) not null, 
                Kondygnacja smallint not null, 
                DataWprowadzDoEwidST datetime null, 
                DataZdjeciaZEwidST datetime null, 
                IloscIzb smallint not null, 
                PowOgolem decimal(9,2) not null, 
                PowUzyt decimal(9,2) not null, 
                PowMieszkalna decimal(9,2) not null, 
                PowGarazy decimal(9,2) not null, 
                PowGrzewcza decimal(9,2) not null, 
                PowKomorek decimal(9,2) not null, 
                CO bit not null, 
                Gaz bit not null, 
                Kanalizacja bit not null, 
                ZimnaWoda bit not null, 
                CieplaWoda bit not null, 
                OpisLokalu text not null, 
                TypZasobu varchar(3) not null, 
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZLokale 
                    ADD CONSTRAINT CZLokale_PK PRIMARY KEY CLUSTERED 
                    (KodBudynku, NrDomu, NrLokalu)
            alter table CZLokale
                add constraint CZBudynki_CZLokale_FK1 foreign key 
                    (KodBudynku)
                references CZBudynki
                    (KOdBudynku)
                    on update cascade on delete cascade
            alter table CZLokale
                add constraint CZTypyLokali_CZLokale_FK1 foreign key 
                    (TypZasobu)
                references CZTypyLokali
                    (TypLokalu)
                    on update cascade on delete cascade
            end

            ";
                // Needs CZBudynki and CZTypyLokali from the batches above.
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "CZLokale: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }


                // Occupancy data keyed exactly like CZLokale, so each premises has at most one row
                // here. Owner and tenant are each a nullable pair into XSlKth; a pair containing
                // any NULL is not checked. The ownership form and the premises must exist, and
                // none of these foreign keys cascade.
                SQLstring = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZLokatorzy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZLokatorzy( 
                KodBudynku varchar(7) not null, 
                NrDomu varchar(4) not null, 
                NrLokalu varchar(4) not null, 
                KodFormyWlasnosci varchar(5) not null, 
                WlascicielSySlow varchar(3) null, 
                WlascicielSyKth varchar(15) null, 
                NajemcaSySlow varchar(3) null, 
                NajemcaSyKth varchar(15) null, 
                DataZasiedlenia datetime null, 
                DataWykupu datetime null, 
                ProcentWspolwlasnosci decimal(16,2) not null, 
                NrUmowy varchar(30) not null, 
                NrKsiegiWieczystej varchar(15) not null, 
                IloscOsob smallint not null, 
                NormaZW decimal(16,2) not null, 
                NormaCW decimal(16,2) not null, 
                NormaCO decimal(16,2) not null, 
                PlatnikWlascicielNajemca varchar(1) not null, 
                CenyNettoBrutto varchar(1) not null, 
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZLokatorzy
                    ADD CONSTRAINT CZLokatorzy_PK PRIMARY KEY CLUSTERED 
                    (KodBudynku, NrDomu, NrLokalu)
            alter table CZLokatorzy
                add constraint CZXSlKth_CZLokatorzy_FK1 foreign key 
                    (WlascicielSySlow, WlascicielSyKth)
                references XSlKth
                    (SySlow, SyKth)
                    on update no action on delete no Action
            alter table CZLokatorzy
                add constraint CZXSlKth_CZLokatorzy_FK2 foreign key 
                    (NajemcaSySlow, NajemcaSyKth)
                references XSlKth
                    (SySlow, SyKth)
                    on update no action on delete no Action
            alter table CZLokatorzy
                add constraint CZFormyWlasnosci_CZLokatorzy_FK1 foreign key 
                    (KodFormyWlasnosci)
                references CZFormyWlasnosci
                    (KodFormyWlasnosci)
                    on update no action on delete no action
            alter table CZLokatorzy
                add constraint CZLokale_CZLokatorzy_FK1 foreign key 
                    (KodBudynku, NrDomu, NrLokalu)
                references CZLokale
                    (KodBudynku, NrDomu, NrLokalu)
                    on update no action on delete no action
            end

            ";
                // Last table batch; it depends on CZFormyWlasnosci and CZLokale, both created
                // earlier in this method.
                try {
                    baza.OtworzTransakcje();
                    baza.PolBezW(SQLstring);
                    baza.ZamknijTransakcje(true);
                } catch (Exception e) {
                    baza.ZamknijTransakcje(false);
                    ostatniKomunikat = "CZLokatorzy: " + e.ToString();
                    if (pokazujKomunikaty) { System.Windows.Forms.MessageBox.Show(ostatniKomunikat); }
                    return false;
                }

            }
            // Leaves single mode only after every step succeeded; if this switch fails, the
            // upgrade is reported as failed even though all changes are already committed.
            if (!analBazy.DajSingleMode(false)) { return false; }
            // Reached only when every column, the data copy and every table batch succeeded.
            return true;
        }
    }
}

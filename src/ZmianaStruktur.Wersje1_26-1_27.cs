/*
 * Upgrades the database schema to versions 1.26 and 1.27 through two private methods of
 * ZmianaStruktur, each returning true only when every step succeeded. Each method shows its
 * progress text on splash, puts the database into single mode through analBazy, runs a fixed
 * sequence of structure changes (adding, dropping, renaming and redefining columns, replacing
 * primary keys, dropping and adding foreign keys), and leaves single mode at the end. Steps run in
 * order, and the first one that reports failure ends the method with false. That early return
 * skips the remaining steps, including the call that leaves single mode. Version 1.27 also sends
 * one SQL batch through baza that creates four tables and drops one, and its later steps attach
 * foreign keys to tables that batch creates.
 */
using System;
using System.Collections;

namespace Infra.Narzedzia {
    public partial class ZmianaStruktur {
        /// <summary>
        /// Brings the schema to 1.26 in this order: two bit columns on XSlowOperator, an Obraz
        /// image column added to FKRejestryRodzaje and removed from FKRejestry, a two-column
        /// foreign key on XSlAnal, and DlFormat on FKFormatyNumDok.
        /// </summary>
        private bool Wersja1_26() {
            // defPol and kluczeObce are cleared before each step and refilled. defPolTabeli and
            // kluczObcy are working values whose fields are overwritten for each entry before it
            // is added.
            ArrayList defPol = new ArrayList();
            DefPolTabeli defPolTabeli = new DefPolTabeli();
            ArrayList kluczeObce = new ArrayList();
            KluczeObce kluczObcy = new KluczeObce();

            splash.Napis = "Zmieniam struktury do wersji 1.26";

            // Single mode is requested before any structure change. A false here stops the upgrade
            // before any table is touched.
            if (!analBazy.DajSingleMode(true))
                return false;

            // Both new XSlowOperator columns are non-nullable bits of size 1 with an empty default
            // string, at positions 7 and 8, and they are sent in one DodajPolaDoTabeli call.
            defPol.Clear();
            defPolTabeli.nazwa = "KodToMaska";
            defPolTabeli.nullable = false;
            defPolTabeli.pozycja = 7;
            defPolTabeli.precyzja = 0;
            defPolTabeli.rozmiar = 1;
            defPolTabeli.skala = 0;
            defPolTabeli.typ = "bit";
            defPolTabeli.wartoscDomyslna = "";
            defPol.Add(defPolTabeli);
            // Every field is assigned again, so nothing from the KodToMaska entry carries into the
            // Dozwolone entry.
            defPolTabeli.nazwa = "Dozwolone";
            defPolTabeli.nullable = false;
            defPolTabeli.pozycja = 8;
            defPolTabeli.precyzja = 0;
            defPolTabeli.rozmiar = 1;
            defPolTabeli.skala = 0;
            defPolTabeli.typ = "bit";
            defPolTabeli.wartoscDomyslna = "";
            defPol.Add(defPolTabeli);
            if (!analBazy.DodajPolaDoTabeli("XSlowOperator", defPol))
                return false;

            defPol.Clear();
            // Unlike the bit columns above, Obraz is nullable and uses size 0 with the image type.
            defPolTabeli.nazwa = "Obraz";
            defPolTabeli.nullable = true;
            defPolTabeli.pozycja = 8;
            defPolTabeli.precyzja = 0;
            defPolTabeli.rozmiar = 0;
            defPolTabeli.skala = 0;
            defPolTabeli.typ = "image";
            defPolTabeli.wartoscDomyslna = "";
            defPol.Add(defPolTabeli);
            if (!analBazy.DodajPolaDoTabeli("FKRejestryRodzaje", defPol))
                return false;

            // Only nazwa is set here, so the other fields still hold the image definition from the
            // previous step when this entry is passed to UsunPolaTabeli for FKRejestry.
            defPol.Clear();
            defPolTabeli.nazwa = "Obraz";
            defPol.Add(defPolTabeli);
            if (!analBazy.UsunPolaTabeli("FKRejestry", defPol))
                return false;

            // Describes one foreign key on XSlAnal toward XTPKOpis. The two entries share the name
            // XTPKOpis_XSlAnal_FK1 and list its columns OkresO then Konto, both with NO ACTION on
            // update and delete.
            kluczeObce.Clear();
            kluczObcy.deleteRule = "NO ACTION";
            kluczObcy.nazwaKlucza = "XTPKOpis_XSlAnal_FK1";
            kluczObcy.pole = "OkresO";
            kluczObcy.tabela = "XTPKOpis";
            kluczObcy.updateRule = "NO ACTION";
            kluczeObce.Add(kluczObcy);
            kluczObcy.deleteRule = "NO ACTION";
            kluczObcy.nazwaKlucza = "XTPKOpis_XSlAnal_FK1";
            kluczObcy.pole = "Konto";
            kluczObcy.tabela = "XTPKOpis";
            kluczObcy.updateRule = "NO ACTION";
            kluczeObce.Add(kluczObcy);
            if (!analBazy.DodajFK("XSlAnal", kluczeObce))
                return false;

            defPol.Clear();
            // This entry is built through the constructor instead of field by field; it describes
            // the smallint column DlFormat.
            defPol.Add(new DefPolTabeli(5, "DlFormat", "smallint", 0, 0, 0, "", false));
            if (!analBazy.DodajPolaDoTabeli("FKFormatyNumDok", defPol))
                return false;

            // Leaving single mode is the last step; the method reports true only after this call
            // succeeds.
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Brings the schema to 1.27. It rekeys FKFunKwVatJez and FKFunKwVat and rebuilds the keys
        /// between them and FKRejestry. It then renames and redefines columns in the XTPK tables,
        /// FKRejestryRodzaje and EMParGlob, and creates new tables through an SQL batch. Last, it
        /// reshapes XSDok's columns, primary key and foreign keys, and some of those keys point at
        /// the new tables.
        /// </summary>
        private bool Wersja1_27() {
            ArrayList defPol = new ArrayList();
            // defPolD holds plain column names for a primary key. kluczeObceD first receives the
            // list returned by DajFKTabeli and is later cleared and reused for new keys.
            ArrayList defPolD = new ArrayList();
            DefPolTabeli defPolTabeli;
            ArrayList kluczeObce = new ArrayList();
            ArrayList kluczeObceD = new ArrayList();
            KluczeObce kluczObcy = new KluczeObce();

            splash.Napis = "Zmieniam struktury do wersji 1.27";

            if (!analBazy.DajSingleMode(true))
                return false;

            // ZmienPKTabeli takes column name strings rather than DefPolTabeli entries.
            // FKFunKwVatJez gets the two-column key SyJezyka, SyFunKwVat.
            defPolD.Clear();
            defPolD.Add("SyJezyka");
            defPolD.Add("SyFunKwVat");
            if (!analBazy.ZmienPKTabeli("FKFunKwVatJez", defPolD))
                return false;

            //FKFunKwVatJez, FKFunKwVat
            kluczeObceD = analBazy.DajFKTabeli("FKFunKwVatJez");
            // Of all foreign keys on FKFunKwVatJez, only those whose tabela is FKFunKwVat are kept
            // for removal, so keys toward other tables stay. If none match, UsunFK receives an
            // empty list.
            kluczeObce.Clear();
            foreach (KluczeObce ko in kluczeObceD) {
                if (ko.tabela == "FKFunKwVat")
                    kluczeObce.Add(ko);
            }
            if (!analBazy.UsunFK("FKFunKwVatJez", kluczeObce))
                return false;

            //FKRejestry, FKFunKwVat
            kluczeObceD = analBazy.DajFKTabeli("FKRejestry");
            // Same filter for FKRejestry: only its keys pointing at FKFunKwVat are removed.
            kluczeObce.Clear();
            foreach (KluczeObce ko in kluczeObceD) {
                if (ko.tabela == "FKFunKwVat")
                    kluczeObce.Add(ko);
            }
            if (!analBazy.UsunFK("FKRejestry", kluczeObce))
                return false;

            // By this point both foreign keys that point at FKFunKwVat have been dropped, so its
            // primary key can be replaced by SyFunKwVat alone. SQL Server does not drop a primary
            // key while a foreign key still references it, which is why this order matters.
            defPol.Clear();
            defPol.Add("SyFunKwVat");
            if (!analBazy.ZmienPKTabeli("FKFunKwVat", defPol))
                return false;

            // Clearing empties the list that DajFKTabeli returned. It then carries the replacement
            // key from FKFunKwVatJez to FKFunKwVat on the single column SyFunKwVat, matching the
            // new one-column primary key.
            kluczeObceD.Clear();
            kluczObcy.nazwaKlucza = "FKFunKwVat_FKFunKwVatJez_FK1";
            kluczObcy.pole = "SyFunKwVat";
            kluczObcy.tabela = "FKFunKwVat";
            kluczObcy.updateRule = "NO ACTION";
            kluczObcy.deleteRule = "NO ACTION";
            kluczeObceD.Add(kluczObcy);
            if (!analBazy.DodajFK("FKFunKwVatJez", kluczeObceD))
                return false;

            // Same replacement key for FKRejestry, again on SyFunKwVat alone.
            kluczeObceD.Clear();
            kluczObcy.nazwaKlucza = "FKFunKwVat_FKRejestry_FK1";
            kluczObcy.pole = "SyFunKwVat";
            kluczObcy.tabela = "FKFunKwVat";
            kluczObcy.updateRule = "NO ACTION";
            kluczObcy.deleteRule = "NO ACTION";
            kluczeObceD.Add(kluczObcy);
            if (!analBazy.DodajFK("FKRejestry", kluczeObceD))
                return false;

            defPol.Clear();
            // SyFunKwVat in FKRejestry is redefined as a varchar of size 10 after its foreign key
            // is back in place.
            defPolTabeli = new DefPolTabeli(0, "SyFunKwVat", "varchar", 10, 0, 0, "", true);
            defPol.Add(defPolTabeli);
            if (!analBazy.ZmienDefPol("FKRejestry", defPol))
                return false;

            defPol.Clear();
            // Konto has to exist in FKRejestry before the next step builds a foreign key that uses
            // it.
            defPolTabeli = new DefPolTabeli(18, "Konto", "varchar", 30, 0, 0, "", true);
            defPol.Add(defPolTabeli);
            if (!analBazy.DodajPolaDoTabeli("FKRejestry", defPol))
                return false;
            
            // Composite key XTPKOpis_FKRejestry_FK1 on OkresO then Konto, the same column pair and
            // pattern that Wersja1_26 used for XSlAnal.
            kluczeObceD.Clear();
            kluczObcy.nazwaKlucza = "XTPKOpis_FKRejestry_FK1";
            kluczObcy.pole = "OkresO";
            kluczObcy.tabela = "XTPKOpis";
            kluczObcy.updateRule = "NO ACTION";
            kluczObcy.deleteRule = "NO ACTION";
            kluczeObceD.Add(kluczObcy);
            kluczObcy.nazwaKlucza = "XTPKOpis_FKRejestry_FK1";
            kluczObcy.pole = "Konto";
            kluczObcy.tabela = "XTPKOpis";
            kluczObcy.updateRule = "NO ACTION";
            kluczObcy.deleteRule = "NO ACTION";
            kluczeObceD.Add(kluczObcy);
            if (!analBazy.DodajFK("FKRejestry", kluczeObceD))
                return false;

            //XTPKOpis, XTPKWzorce, XTPKProjekty
            if (!analBazy.ZmienNazweKolumny("XTPKOpis", "SyAnal", "Analityka"))
                return false;
            // Each SyAnal column is renamed first, so the definition change that follows addresses
            // it by its new name Analityka. All three tables get the same varchar definition of
            // size 20.
            defPol.Clear();
            defPolTabeli = new DefPolTabeli(0, "Analityka", "varchar", 20, 0, 0, "", false);
            defPol.Add(defPolTabeli);
            if (!analBazy.ZmienDefPol("XTPKOpis", defPol))
                return false;
            if (!analBazy.ZmienNazweKolumny("XTPKWzorce", "SyAnal", "Analityka"))
                return false;
            defPol.Clear();
            defPolTabeli = new DefPolTabeli(0, "Analityka", "varchar", 20, 0, 0, "", false);
            defPol.Add(defPolTabeli);
            if (!analBazy.ZmienDefPol("XTPKWzorce", defPol))
                return false;
            if (!analBazy.ZmienNazweKolumny("XTPKProjekty", "SyAnal", "Analityka"))
                return false;
            defPol.Clear();
            defPolTabeli = new DefPolTabeli(0, "Analityka", "varchar", 20, 0, 0, "", false);
            defPol.Add(defPolTabeli);
            if (!analBazy.ZmienDefPol("XTPKProjekty", defPol))
                return false;

            //FKRejestryRodzaje
            if (!analBazy.ZmienNazweKolumny("FKRejestryRodzaje", "Obraz", "ObrazBin"))
                return false;

            //EMParGlob
            if (!analBazy.ZmienNazweKolumny("EMParGlob", "Tekst", "TekstParam"))
                return false;
            // Both EMParGlob columns are renamed before the definition change below, which refers
            // to the new name DodOpisParam.
            if (!analBazy.ZmienNazweKolumny("EMParGlob", "DodOpis", "DodOpisParam"))
                return false;
            defPol.Clear();
            // SyGrupy and NaGrupy are added together in one call, with 5 and 6 as their positions.
            defPolTabeli = new DefPolTabeli(5, "SyGrupy", "varchar", 10, 0, 0, "", false); 
            defPol.Add(defPolTabeli);
            defPolTabeli = new DefPolTabeli(6, "NaGrupy", "varchar", 30, 0, 0, "", false);
            defPol.Add(defPolTabeli);
            if (!analBazy.DodajPolaDoTabeli("EMParGlob", defPol))
                return false;
            defPol.Clear();
            // The varchar definition of size 512 targets DodOpisParam and only works because the
            // rename above has already run.
            defPolTabeli = new DefPolTabeli(0, "DodOpisParam", "varchar", 512, 0, 0, "", false);
            defPol.Add(defPolTabeli);
            if (!analBazy.ZmienDefPol("EMParGlob", defPol))
                return false;

            //dodanie nowych tabel
            string sql = "" +
                //XTabVat
                "\r\nif not exists " +
                "\r\n(select * from dbo.sysobjects where id = object_id('XTabVat') " +
                "\r\nand OBJECTPROPERTY(id,'IsUserTable') = 1)" +
                "\r\nbegin" +
                "\r\ncreate table XTabVat (" +
                "\r\n\tOkresO smallint not null," +
                "\r\n    PozVat varchar(5) not null," +
                "\r\n    NzPozVat varchar(35) not null," +
                "\r\n    LpPrezentacji smallint not null," +
                "\r\n    ProcVat real not null," +
                "\r\n    PozAktywnaSprzedaz bit not null," +
                "\r\n    PozAktywnaZakup bit not null," +
                "\r\n    CzyEdycjaVat bit not null," +
                "\r\n    Opis255 varchar(255) not null," +
                "\r\n    Blokada bit not null," +
                "\r\n    CzyWpisInstalacyjny bit not null," +
                "\r\n    OperZaloz varchar(10) not null," +
                "\r\n    DataCzasZaloz datetime not null," +
                "\r\n    Oper varchar(10) not null," +
                "\r\n\tDataCzas datetime not null)  " +
                "\r\nalter table XTabVat" +
                "\r\n\tadd constraint XTabVat_PK primary key clustered " +
                "\r\n    (OkresO, PozVat)   " +
                "\r\nalter table XTabVat" +
                "\r\n\tadd constraint XOkresy_XTabVat_FK1 foreign key " +
                "\r\n        (OkresO)" +
                "\r\n\t references XOkresy (OkresO) " +
                "\r\n        on update no action on delete no action  " +
                "\r\nend" +

                //FKKlasyfikatoryPozDok
                "\r\n" +
                "\r\nif not exists " +
                "\r\n(select * from dbo.sysobjects where id = object_id('FKKlasyfikatoryPozDok') " +
                "\r\nand OBJECTPROPERTY(id,'IsUserTable') = 1)" +
                "\r\nbegin" +
                "\r\ncreate table FKKlasyfikatoryPozDok (" +
                "\r\n\tOkresO smallint not null," +
                "\r\n    RdRejestru varchar(2) not null," +
                "\r\n    SyKlasyfPoz varchar(10) not null," +
                "\r\n    NaPozDpk varchar(35) not null," +
                "\r\n    Opis255 varchar(255) not null," +
                "\r\n    OperZaloz varchar(10) not null," +
                "\r\n    DataCzasZaloz datetime not null," +
                "\r\n    Oper varchar(10) not null," +
                "\r\n\tDataCzas datetime not null)  " +
                "\r\nalter table FKKlasyfikatoryPozDok" +
                "\r\n\tadd constraint FKKlasyfikatoryPozDok_PK primary key clustered " +
                "\r\n    (OkresO, RdRejestru, SyKlasyfPoz)   " +
                "\r\nalter table FKKlasyfikatoryPozDok" +
                "\r\n\tadd constraint FKRejestryRodzaje_FKKlasyfikatoryPozDok_FK1 foreign key " +
                "\r\n        (OkresO, RdRejestru)" +
                "\r\n\t references FKRejestryRodzaje (OkresO, RdRejestru) " +
                "\r\n        on update no action on delete no action  " +
                "\r\nend" +

                //EMSdokM
                "\r\n" +
                "\r\nif exists " +
                "\r\n(select * from dbo.sysobjects where id = object_id('EMSdokM') " +
                "\r\nand OBJECTPROPERTY(id,'IsUserTable') = 1)" +
                "\r\n    drop table EMSdokM" +

                //XParDok
                "\r\n" +
                "\r\nif not exists " +
                "\r\n(select * from dbo.sysobjects where id = object_id('XParDok') " +
                "\r\nand OBJECTPROPERTY(id,'IsUserTable') = 1)" +
                "\r\nbegin" +
                "\r\ncreate table XParDok (" +
                "\r\n\tOkresO smallint not null," +
                "\r\n    SyOperacji varchar(6) not null," +
                "\r\n    LpPrezentacji smallint not null," +
                "\r\n    NaOperacji varchar(30) not null," +
                "\r\n    Przych bit not null," +
                "\r\n    Rozch bit not null," +
                "\r\n    Specj bit not null," +
                "\r\n    EM bit not null," +
                "\r\n    WY bit not null," +
                "\r\n    BH bit not null," +
                "\r\n    AM bit not null," +
                "\r\n    Opis varchar(80) not null," +
                "\r\n    Aktywny bit not null," +
                "\r\n    Status varchar(3) not null," +
                "\r\n    Oper varchar(10) not null," +
                "\r\n\tDataCzas datetime not null)  " +
                "\r\nalter table XParDok" +
                "\r\n\tadd constraint XParDok_PK primary key clustered " +
                "\r\n    (OkresO, SyOperacji)   " +
                "\r\nalter table XParDok" +
                "\r\n\tadd constraint XOkresy_XParDok_FK1 foreign key " +
                "\r\n        (OkresO)" +
                "\r\n\t references XOkresy (OkresO) " +
                "\r\n        on update no action on delete no action  " +
                "\r\nend" +

                //XGrNrDok 
                "\r\n" +
                "\r\nif not exists " +
                "\r\n(select * from dbo.sysobjects where id = object_id('XGrNrDok') " +
                "\r\nand OBJECTPROPERTY(id,'IsUserTable') = 1)" +
                "\r\nbegin" +
                "\r\ncreate table XGrNrDok (" +
                "\r\n\tOkresO smallint not null," +
                "\r\n    SyGrNr varchar(6) not null," +
                "\r\n    NrTyp char(1) not null," +
                "\r\n    NrAuto bit not null," +
                "\r\n    NrCykl char(1) not null," +
                "\r\n    NrPOWolny char(1) not null," +
                "\r\n    NrDlug smallint not null," +
                "\r\n    NrNr smallint not null," +
                "\r\n    NrRok smallint not null," +
                "\r\n    NrMies smallint not null," +
                "\r\n    NrFunkcja smallint not null," +
                "\r\n    NrFunkcjaWar varchar(6) not null," +
                "\r\n    NrCiag smallint not null," +
                "\r\n    NrCiagWar varchar(6) not null," +
                "\r\n    NrZnakRozdz char(1) not null," +
                "\r\n    NrStosPodmiot char(1) not null," +
                "\r\n    Opis varchar(80) not null," +
                "\r\n    Aktywny bit not null," +
                "\r\n    Status varchar(3) not null," +
                "\r\n    Oper varchar(10) not null," +
                "\r\n\tDataCzas datetime not null)  " +
                "\r\nalter table XGrNrDok" +
                "\r\n\tadd constraint XGrNrDok_PK primary key clustered " +
                "\r\n    (OkresO, SyGrNr)   " +
                "\r\nalter table XGrNrDok" +
                "\r\n\tadd constraint XOkresy_XGrNrDok_FK1 foreign key " +
                "\r\n        (OkresO)" +
                "\r\n\t references XOkresy (OkresO) " +
                "\r\n        on update no action on delete no action  " +
                "\r\nend" +
                "\r\n" +
                "\r\n";
            // The batch runs as one command. Each create table is wrapped in an if-not-exists test
            // on sysobjects for a user table, so a second run skips tables that already exist, and
            // EMSdokM is dropped only when present. XParDok and XGrNrDok must exist before the
            // foreign keys added to XSDok at the end of this method.
            try {
                baza.PolBezW(sql);
            } catch (Exception e) {
                // Any exception from PolBezW becomes a false return; the text from ToString is not
                // stored.
                e.ToString();
                return false;
            }

            //XSDok
            if (!analBazy.ZmianaNazwyTabeli("XSDOK", "XSDokA"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("XSDokA", "XSDok"))
                return false;
            // UsunFKMiedzyTabelami signals failure by returning null rather than false. The link
            // with ISWNTPozDok is removed before XSDok loses columns and gets a new primary key.
            if (analBazy.UsunFKMiedzyTabelami("XSDok", "ISWNTPozDok") == null)
                return false;
            // The 21 columns dropped from XSDok are given by name only, with an empty type and
            // zero sizes.
            defPol.Clear();
            defPol.Add(new DefPolTabeli(0, "ZakupKr", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "ZakupIm", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "WNT", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "Prod", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "Nadw", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "Nied", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "SprzKr", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "SprzEx", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "WDT", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "Zuzycie", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "ZuzWyr", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "MF", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "MM", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "MW", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "PR", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "Poz", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "Przec", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "AutoMM", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "AutoMF", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "AutoMW", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "AutoMA", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("XSDok", defPol))
                return false;
            // SymbolModulu, SyGrNr and SyOperacji have to be added before the primary key and
            // foreign keys below use them.
            defPol.Clear();
            defPol.Add(new DefPolTabeli(3, "SymbolModulu", "varchar", 10, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(4, "SyGrNr", "varchar", 6, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(5, "SyOperacji", "varchar", 6, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(9, "Specj", "bit", 1, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(10, "Auto", "varchar", 2, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(13, "Opis", "varchar", 80, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(15, "Status", "varchar", 3, 0, 0, "", false));
            if (!analBazy.DodajPolaDoTabeli("XSDok", defPol))
                return false;

            if (!analBazy.ZmienNazweKolumny("XSDok", "Przych", "PrzychFun"))
                return false;
            if (!analBazy.ZmienNazweKolumny("XSDok", "Rozch", "RozchFun"))
                return false;

            // The new primary key is OkresO, SyDok, SymbolModulu, where SymbolModulu is one of the
            // columns just added.
            defPol.Clear();
            defPol.Add("OkresO");
            defPol.Add("SyDok");
            defPol.Add("SymbolModulu");
            if (!analBazy.ZmienPKTabeli("XSDok", defPol))
                return false;

            // Links the new SymbolModulu column to XModuly.
            kluczeObce.Clear();
            kluczObcy.nazwaKlucza = "XModuly_XSDok_FK1";
            kluczObcy.pole = "SymbolModulu";
            kluczObcy.tabela = "XModuly";
            kluczObcy.updateRule = "NO ACTION";
            kluczObcy.deleteRule = "NO ACTION";
            kluczeObce.Add(kluczObcy);
            if (!analBazy.DodajFK("XSDok", kluczeObce))
                return false;

            // The two-column key on OkresO then SyGrNr matches, in the same order, the primary key
            // XGrNrDok_PK that the batch gave XGrNrDok.
            kluczeObce.Clear();
            kluczObcy.nazwaKlucza = "XGrNrDok_XSDok_FK1";
            kluczObcy.pole = "OkresO";
            kluczObcy.tabela = "XGrNrDok";
            kluczObcy.updateRule = "NO ACTION";
            kluczObcy.deleteRule = "NO ACTION";
            kluczeObce.Add(kluczObcy);
            kluczObcy.nazwaKlucza = "XGrNrDok_XSDok_FK1";
            kluczObcy.pole = "SyGrNr";
            kluczObcy.tabela = "XGrNrDok";
            kluczObcy.updateRule = "NO ACTION";
            kluczObcy.deleteRule = "NO ACTION";
            kluczeObce.Add(kluczObcy);
            if (!analBazy.DodajFK("XSDok", kluczeObce))
                return false;

            // Same pattern for XParDok: OkresO then SyOperacji match its primary key XParDok_PK
            // from the batch.
            kluczeObce.Clear();
            kluczObcy.nazwaKlucza = "XParDok_XSDok_FK1";
            kluczObcy.pole = "OkresO";
            kluczObcy.tabela = "XParDok";
            kluczObcy.updateRule = "NO ACTION";
            kluczObcy.deleteRule = "NO ACTION";
            kluczeObce.Add(kluczObcy);
            kluczObcy.nazwaKlucza = "XParDok_XSDok_FK1";
            kluczObcy.pole = "SyOperacji";
            kluczObcy.tabela = "XParDok";
            kluczObcy.updateRule = "NO ACTION";
            kluczObcy.deleteRule = "NO ACTION";
            kluczeObce.Add(kluczObcy);
            if (!analBazy.DodajFK("XSDok", kluczeObce))
                return false;
                
            // Single mode is released only after every XSDok step has succeeded.
            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
    }
}

/*
 * Each method moves the database schema up one version through analBazy helpers, between
 * DajSingleMode(true) and DajSingleMode(false), and returns false at the first checked step that
 * fails. Wersja1_36 reshapes FKSchematyDefKont, FKSchematyDefDU and FKSchematyDef: it redefines
 * their primary keys, drops the Strona column, renames columns to WN-suffixed names, adds MA twins
 * and then re-creates the foreign keys. Wersja1_37 relies on that layout. It adds FKRejestry
 * columns and a key, restates column types, and rekeys FKSchematyDefDU on a new LpDUSymbol counter
 * filled by raw SQL. It also creates FKZarzadzanieDowOperKlucze if the table is absent. Raw SQL
 * goes through baza.PolBezW, and its exceptions are stored in ostatniKomunikat.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Returns true only when every checked step succeeds. The results of the
        /// UsunFKMiedzyTabelami calls are not checked, so they never stop the upgrade. The two
        /// child tables are handled before FKSchematyDef because their keys into it must be gone
        /// before its primary key is redefined. All foreign keys are added back only at the end,
        /// once the renamed WN columns and the new MA columns exist.
        /// </summary>
        bool Wersja1_36()
        {
            // One list is reused for every batch. ZmienPKTabeli receives plain column names, while
            // the other helpers receive DefPolTabeli entries, so each batch starts with Clear to
            // keep the two kinds apart.
            ArrayList pola = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.36";

            // The matching DajSingleMode(false) near the end runs only on the path where every
            // checked step succeeded; each early return false skips it.
            if (!analBazy.DajSingleMode(true))
                return false;

            #region FKSchematyWykaz - nowe pole TrescSAlg
            pola.Clear();
            // Here ZmienDefPol gets the type and its length as separate arguments (varchar, 9). In
            // Wersja1_37 the same helper gets the size inside the type string with zero length
            // arguments.
            pola.Add(new DefPolTabeli(11,"TrescSAlg", "varchar", 9, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("FKSchematyWykaz", pola))
                return false;
            #endregion

            #region FKSchematyDefKont

            #region usun klucze obce do tabeli FKSchematyDefKont
            pola.Clear();
            pola.Add("OkresO");
            pola.Add("SySchematu");
            pola.Add("NrPozycjiKs");
            pola.Add("NrDekretu");
            pola.Add("Poziom");
            // The new key leaves out Strona, which is dropped below; SQL Server refuses to drop a
            // column that a key or constraint still uses.
            if (!analBazy.ZmienPKTabeli("FKSchematyDefKont", pola))
                return false;
            // The key from FKSchematyDef is removed here, before FKSchematyDef's own primary key
            // is redefined further down, since SQL Server does not let a referenced primary key
            // change while a foreign key points at it.
            analBazy.UsunFKMiedzyTabelami("FKSchematyDef", "FKSchematyDefKont");
            analBazy.UsunFKMiedzyTabelami("FKObEw", "FKSchematyDefKont");
            analBazy.UsunFKMiedzyTabelami("XTabKonwWyk", "FKSchematyDefKont");
            #endregion

            #region usun niepotrzebne pole
            pola.Clear();
            pola.Add(new DefPolTabeli(0, "Strona", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("FKSchematyDefKont", pola))
                return false;
            #endregion

            #region zamien nazwy pol (z MA i Wn)
            // Renaming keeps the existing values in the WN columns, and the MA twins are added
            // next to them as new columns.
            if (!analBazy.ZmienNazweKolumny("FKSchematyDefKont", "SymbolAlg", "PoziomAlgWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDefKont", "PoziomKonto", "PoziomKontoWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDefKont", "PoziomKontoObraz", "PoziomKontoObrazWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDefKont", "SySlow", "SySlowWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDefKont", "SyTabKonw", "SyTabKonwWN"))
                return false;
            #endregion

            #region dodaj pola MA
            pola.Clear();
            // The MA columns repeat the lengths of their WN counterparts (8, 20, 30, 3 and 10).
            // Wersja1_37 later restates these as varchar(8), varchar(20), varchar(30) and
            // varchar(10) for both sides, except SySlow.
            pola.Add(new DefPolTabeli(12, "PoziomAlgMA", "varchar", 8, 0, 0, "", false));
            pola.Add(new DefPolTabeli(13, "PoziomKontoMA", "varchar", 20, 0, 0, "", false));
            pola.Add(new DefPolTabeli(14, "PoziomKontoObrazMA", "varchar", 30, 0, 0, "", false));
            pola.Add(new DefPolTabeli(15, "SySlowMA", "varchar", 3, 0, 0, "", true));
            pola.Add(new DefPolTabeli(16, "SyTabKonwMA", "varchar", 10, 0, 0, "", false));
            if (!analBazy.DodajPolaDoTabeli("FKSchematyDefKont", pola))
                return false;
            #endregion

            #endregion

            #region FKSchematyDefDU

            #region usun klucze obce do tabeli FKSchematyDefDU
            pola.Clear();
            pola.Add("OkresO");
            pola.Add("SySchematu");
            pola.Add("NrPozycjiKs");
            pola.Add("NrDekretu");
            pola.Add("SySlow");
            // SySlow stays in this key, so within one scheme entry each SySlow value appears at
            // most once; Wersja1_37 depends on that when it numbers rows.
            if (!analBazy.ZmienPKTabeli("FKSchematyDefDU", pola))
                return false;
            analBazy.UsunFKMiedzyTabelami("FKSchematyDef", "FKSchematyDefDU");
            #endregion

            #region usun nieuzywane pole
            pola.Clear();
            pola.Add(new DefPolTabeli(0, "Strona", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("FKSchematyDefDU", pola))
                return false;
            #endregion

            #region zamiana nazw pol
            if (!analBazy.ZmienNazweKolumny("FKSchematyDefDU", "DUSymbol", "DUSymbolWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDefDU", "DUSymbolAlg", "DUSymbolAlgWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDefDU", "DUSymbolObraz", "DUSymbolObrazWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDefDU", "ProcKwoty", "ProcKwotyWN"))
                return false;
            #endregion

            #region dodaj pola MA
            pola.Clear();
            pola.Add(new DefPolTabeli(11, "DUSymbolMA", "varchar", 20, 0, 0, "", false));
            pola.Add(new DefPolTabeli(12, "DUSymbolAlgMA", "varchar", 8, 0, 0, "", false));
            pola.Add(new DefPolTabeli(13, "DUSymbolObrazMA", "varchar", 30, 0, 0, "", false));
            // This is the only entry built with the extra trailing argument "0". Its 0, 7 and 4
            // match the decimal(7,4) that Wersja1_37 sets for both ProcKwotyWN and ProcKwotyMA.
            pola.Add(new DefPolTabeli(14, "ProcKwotyMA", "decimal", 0, 7, 4, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("FKSchematyDefDU", pola))
                return false;
            #endregion

            #endregion

            #region FKSchematyDef

            #region usun klucze obce zwiazane z tabela FKSchematyDef
            pola.Clear();
            pola.Add("OkresO");
            pola.Add("SySchematu");
            pola.Add("NrPozycjiKs");
            pola.Add("NrDekretu");
            // This four-column key is what both child tables reference with cascade below, so it
            // has to exist before those keys are added. It runs after the child tables have
            // already dropped their links to FKSchematyDef.
            if (!analBazy.ZmienPKTabeli("FKSchematyDef", pola))
                return false;
            // Keys into FKSchematyDef from XTPKOpis and XTabKonwWyk are dropped before the
            // renames. They are re-created below, one key per side, on KontoWN/KontoMA and
            // SyTabKonwWN/SyTabKonwMA.
            analBazy.UsunFKMiedzyTabelami("XTPKOpis", "FKSchematyDef");
            analBazy.UsunFKMiedzyTabelami("XTabKonwWyk", "FKSchematyDef");
            #endregion

            #region usun niepotrzebne pole
            pola.Clear();
            pola.Add(new DefPolTabeli(0, "Strona", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("FKSchematyDef", pola))
                return false;
            #endregion

            #region zmien nazwy pol
            if (!analBazy.ZmienNazweKolumny("FKSchematyDef", "Znak", "ZnakWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDef", "KontoAlg", "KontoAlgWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDef", "Konto", "KontoWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDef", "KontoObraz", "KontoObrazWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDef", "SyTabKonw", "SyTabKonwWN"))
                return false;
            if (!analBazy.ZmienNazweKolumny("FKSchematyDef", "CzyDefDU", "CzyDefDUWN"))
                return false;
            #endregion

            #region dodaj pola MA
            pola.Clear();
            pola.Add(new DefPolTabeli(26, "ZnakMA", "char", 1, 0, 0, "", false));
            pola.Add(new DefPolTabeli(27, "KontoAlgMA", "varchar", 8, 0, 0, "", false));
            pola.Add(new DefPolTabeli(28, "KontoMA", "varchar", 30, 0, 0, "", true));
            pola.Add(new DefPolTabeli(29, "KontoObrazMA", "varchar", 30, 0, 0, "", false));
            pola.Add(new DefPolTabeli(30, "SyTabKonwMA", "varchar", 10, 0, 0, "", true));
            pola.Add(new DefPolTabeli(31, "CzyDefDUMA", "bit", 1, 0, 0, "", false));
            if (!analBazy.DodajPolaDoTabeli("FKSchematyDef", pola))
                return false;
            #endregion

            #endregion

            #region dodaj klucze obce do tabeli FKSchematyDefKont
            // Four entries share one key name, one per column. They mirror the new FKSchematyDef
            // primary key, and both action arguments are cascade. The same four-column pattern is
            // used for FKSchematyDefDU below.
            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("FKSchematyDef_FKSchematyDefKont_FK1", "FKSchematyDef", 
                "OkresO", "cascade", "cascade"));
            kluczeObce.Add(new KluczeObce("FKSchematyDef_FKSchematyDefKont_FK1", "FKSchematyDef", 
                "SySchematu", "cascade", "cascade"));
            kluczeObce.Add(new KluczeObce("FKSchematyDef_FKSchematyDefKont_FK1", "FKSchematyDef", 
                "NrPozycjiKs", "cascade", "cascade"));
            kluczeObce.Add(new KluczeObce("FKSchematyDef_FKSchematyDefKont_FK1", "FKSchematyDef", 
                "NrDekretu", "cascade", "cascade"));
            if (!analBazy.DodajFK("FKSchematyDefKont", kluczeObce))
                return false;

            // Each side gets its own key to FKObEw: FK1 on SySlowWN and FK2 on SySlowMA, each
            // paired with OkresO. With no action, a referenced FKObEw row cannot be deleted while
            // a scheme line still uses it.
            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("FKObEw_FKSchematyDefKont_FK1", "FKObEw",
                "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("FKObEw_FKSchematyDefKont_FK1", "FKObEw",
                "SySlowWN", "no action", "no action"));
            if (!analBazy.DodajFK("FKSchematyDefKont", kluczeObce))
                return false;

            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("FKObEw_FKSchematyDefKont_FK2", "FKObEw",
                "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("FKObEw_FKSchematyDefKont_FK2", "FKObEw",
                "SySlowMA", "no action", "no action"));
            if (!analBazy.DodajFK("FKSchematyDefKont", kluczeObce))
                return false;

            // This repeats the WN/MA split for XTabKonwWyk. These keys can only be added once the
            // renamed and new columns exist, which is why the whole key block waits until all
            // three tables are reshaped.
            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("XTabKonwWyk_FKSchematyDefKont_FK1", "XTabKonwWyk",
                "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XTabKonwWyk_FKSchematyDefKont_FK1", "XTabKonwWyk",
                "SyTabKonwWN", "no action", "no action"));
            if (!analBazy.DodajFK("FKSchematyDefKont", kluczeObce))
                return false;

            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("XTabKonwWyk_FKSchematyDefKont_FK2", "XTabKonwWyk",
                "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XTabKonwWyk_FKSchematyDefKont_FK2", "XTabKonwWyk",
                "SyTabKonwMA", "no action", "no action"));
            if (!analBazy.DodajFK("FKSchematyDefKont", kluczeObce))
                return false;
            #endregion            

            #region dodaj klucze obce do tabeli FKSchematyDefDU
            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("FKSchematyDef_FKSchematyDefDU_FK1", "FKSchematyDef",
                "OkresO", "cascade", "cascade"));
            kluczeObce.Add(new KluczeObce("FKSchematyDef_FKSchematyDefDU_FK1", "FKSchematyDef",
                "SySchematu", "cascade", "cascade"));
            kluczeObce.Add(new KluczeObce("FKSchematyDef_FKSchematyDefDU_FK1", "FKSchematyDef",
                "NrPozycjiKs", "cascade", "cascade"));
            kluczeObce.Add(new KluczeObce("FKSchematyDef_FKSchematyDefDU_FK1", "FKSchematyDef",
                "NrDekretu", "cascade", "cascade"));
            if (!analBazy.DodajFK("FKSchematyDefDU", kluczeObce))
                return false;
            #endregion

            #region dodaj klucze obce FKSchematyDef
            // KontoWN and KontoMA each get their own key to XTPKOpis, replacing the single key
            // dropped before Konto was renamed.
            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("XTPKOpis_FKSchematyDef_FK1", "XTPKOpis",
                "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XTPKOpis_FKSchematyDef_FK1", "XTPKOpis",
                "KontoWN", "no action", "no action"));
            if (!analBazy.DodajFK("FKSchematyDef", kluczeObce))
                return false;

            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("XTPKOpis_FKSchematyDef_FK2", "XTPKOpis",
                "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XTPKOpis_FKSchematyDef_FK2", "XTPKOpis",
                "KontoMA", "no action", "no action"));
            if (!analBazy.DodajFK("FKSchematyDef", kluczeObce))
                return false;

            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("XTabKonwWyk_FKSchematyDef_FK1", "XTabKonwWyk",
                "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XTabKonwWyk_FKSchematyDef_FK1", "XTabKonwWyk",
                "SyTabKonwWN", "no action", "no action"));
            if (!analBazy.DodajFK("FKSchematyDef", kluczeObce))
                return false;

            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("XTabKonwWyk_FKSchematyDef_FK2", "XTabKonwWyk",
                "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("XTabKonwWyk_FKSchematyDef_FK2", "XTabKonwWyk",
                "SyTabKonwMA", "no action", "no action"));
            if (!analBazy.DodajFK("FKSchematyDef", kluczeObce))
                return false;
            #endregion

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Expects the 1.36 layout: it refers to the WN/MA columns and still finds SySlow in
        /// FKSchematyDefDU. The FKSchematyDefDU steps must keep their order: add LpDUSymbol, fill
        /// it, put it in the key, drop the FKObEw link, drop SySlow, then add the new keys.
        /// </summary>
        bool Wersja1_37()
        {
            ArrayList pola = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            ArrayList constraints = new ArrayList();
            splash.Napis = "Zmieniam struktury do wersji 1.37";

            if (!analBazy.DajSingleMode(true))
                return false;

            #region nowe pola w tabeli FKRejestry
            pola.Clear();
            pola.Add(new DefPolTabeli(21, "CzyDokVat", "bit", 1, 0, 0, "", false));
            pola.Add(new DefPolTabeli(22, "JakieDokVat", "char", 1, 0, 0, "", false));
            pola.Add(new DefPolTabeli(23, "TkursuBank", "varchar",8, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("FKRejestry", pola))
                return false;
            #endregion

            #region Definicja schematu ksiegowania
            kluczeObce.Clear();
            // This key pairs OkresO with the bank rate column added just above, so it must follow
            // DodajPolaDoTabeli. With NO ACTION, a referenced XTabKursowBanki row cannot be
            // deleted while a register points at it.
            kluczeObce.Add(new KluczeObce("XTabKursowBanki_FKRejestry_FK1", "XTabKursowBanki",
                "OkresO", "NO ACTION", "NO ACTION"));
            kluczeObce.Add(new KluczeObce("XTabKursowBanki_FKRejestry_FK1", "XTabKursowBanki",
                "TKursuBank", "NO ACTION", "NO ACTION"));
            if (!analBazy.DodajFK("FKRejestry", kluczeObce)) return false;

            #region FKSchematyDef
            pola.Clear();
            // In this batch the type string carries the size, as in char(1) or varchar(8), and the
            // numeric arguments are zero. Every entry passes true as its last argument, as in the
            // FKSchematyDefKont and FKSchematyDefDU batches below.
            pola.Add(new DefPolTabeli(0, "ZnakWN", "char(1)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "ZnakMA", "char(1)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "KontoAlgWN", "varchar(8)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "KontoAlgMA", "varchar(8)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "KontoObrazWN", "varchar(30)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "KontoObrazMA", "varchar(30)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "CzyDefDUWN", "bit", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "CzyDefDUMA", "bit", 0, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("FKSchematyDef", pola)) return false;
            #endregion

            #region FKSchematyDefKont
            pola.Clear();
            pola.Add(new DefPolTabeli(0, "PoziomAlgWN", "varchar(8)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "PoziomAlgMA", "varchar(8)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "PoziomKontoWN", "varchar(20)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "PoziomKontoMA", "varchar(20)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "PoziomKontoObrazWN", "varchar(30)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "PoziomKontoObrazMA", "varchar(30)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "SyTabKonwWN", "varchar(10)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "SyTabKonwMA", "varchar(10)", 0, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("FKSchematyDefKont", pola)) return false;
            #endregion

            #region FKSchematyDefDU
            pola.Clear();
            // LpDUSymbol is added before the data copy so the update below can fill it. SySlowWN
            // and SySlowMA sit beside the still-present SySlow.
            pola.Add(new DefPolTabeli(5, "LpDUSymbol", "smallint", 8, 0, 0, "", false));
            pola.Add(new DefPolTabeli(8, "SySlowWN", "varchar", 3, 0, 0, "", true));
            pola.Add(new DefPolTabeli(9, "SySlowMA", "varchar", 3, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("FKSchematyDefDU", pola)) return false;

            // Existing rows keep their dictionary link on the debit side and are numbered within
            // each scheme entry in SySlow order, so the new key below stays unique.
            string przepisz = @"
            update FKSchematyDefDU set SySlowWN = SySlow,
                LpDUSymbol = (select count(*) from FKSchematyDefDU x
                    where x.OkresO = FKSchematyDefDU.OkresO
                    and x.SySchematu = FKSchematyDefDU.SySchematu
                    and x.NrPozycjiKs = FKSchematyDefDU.NrPozycjiKs
                    and x.NrDekretu = FKSchematyDefDU.NrDekretu
                    and x.SySlow <= FKSchematyDefDU.SySlow)
            ";
            // Example: for one entry whose OkresO, SySchematu, NrPozycjiKs and NrDekretu match,
            // with SySlow values A, B and C, the correlated count gives LpDUSymbol 1, 2 and 3.
            // Numbers stay distinct only because the 1.36 key made SySlow unique within that
            // group; two equal SySlow values would get the same count. The update must run while
            // SySlow still exists, before the key change and the column drop below.
            try
            {
                baza.PolBezW(przepisz);
            }
            catch (Exception e)
            {
                // The failure is reported through ostatniKomunikat, with a message box only when
                // pokazujKomunikaty is set. The method then returns false before
                // DajSingleMode(false) runs.
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            constraints.Clear();
            constraints.Add("OkresO");
            constraints.Add("SySchematu");
            constraints.Add("NrPozycjiKs");
            constraints.Add("NrDekretu");
            constraints.Add("LpDUSymbol");
            // The new key swaps SySlow for LpDUSymbol, so one scheme entry can hold several rows
            // told apart by their number rather than by a dictionary link.
            if (!analBazy.ZmienPKTabeli("FKSchematyDefDU", constraints)) return false;

            // This link is dropped before SySlow is removed below, and its result is not checked.
            analBazy.UsunFKMiedzyTabelami("FKObEw", "FKSchematyDefDU");

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "SySlow", "", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("FKSchematyDefDU", pola)) return false;

            kluczeObce.Clear();
            // Unlike Wersja1_36, both FKObEw keys go in one DodajFK call and are told apart by
            // name: FK1 covers OkresO and SySlowWN, FK2 covers OkresO and SySlowMA.
            kluczeObce.Add(new KluczeObce("FKSchematyDefDU_FKObEw_FK1", "FKObEw", "OkresO", 
                "no action", "no action"));
            kluczeObce.Add(new KluczeObce("FKSchematyDefDU_FKObEw_FK1", "FKObEw", "SySlowWN", 
                "no action", "no action"));
            kluczeObce.Add(new KluczeObce("FKSchematyDefDU_FKObEw_FK2", "FKObEw", "OkresO", 
                "no action", "no action"));
            kluczeObce.Add(new KluczeObce("FKSchematyDefDU_FKObEw_FK2", "FKObEw", "SySlowMA", 
                "no action", "no action"));
            if (!analBazy.DodajFK("FKSchematyDefDU", kluczeObce)) return false;

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "DUSymbolWN", "varchar(20)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "DUSymbolMA", "varchar(20)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "DUSymbolAlgWN", "varchar(8)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "DUSymbolAlgMA", "varchar(8)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "DUSymbolObrazWN", "varchar(30)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "DUSymbolObrazMA", "varchar(30)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "ProcKwotyWN", "decimal(7,4)", 0, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "ProcKwotyMA", "decimal(7,4)", 0, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("FKSchematyDefDU", pola)) return false;
            #endregion
            #endregion

            #region Zarzadzanie dowiazaniami operatorow do operacji
            // The whole batch sits inside if not exists, checked against sysobjects for a user
            // table of that name. Re-running the step leaves an existing table untouched, and no
            // constraints are added to it then.
            string pol = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKZarzadzanieDowOperKlucze') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKZarzadzanieDowOperKlucze (
                OkresO smallint not null,
                OperDef varchar(10) not null,
                SymbolAkcji varchar(20) not null,
                RdRejestru varchar(2) null,
                SyRejestru varchar(6) null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKZarzadzanieDowOperKlucze
                add constraint FKZarzadzanieDowOperKlucze_PK primary key clustered 
                (OkresO, OperDef, SymbolAkcji)
            alter table FKZarzadzanieDowOperKlucze
                add constraint FKZarzadzanieDowGlob_FKZarzadzanieDowOperKlucze_FK1 foreign key 
                    (OkresO, SymbolAkcji)
                 references FKZarzadzanieDowGlob (OkresO, SymbolAkcji) 
                    on update CASCADE on delete CASCADE  
            alter table FKZarzadzanieDowOperKlucze
                add constraint RDRejestryRodzaje_FKZarzadzanieDowOperKlucze_FK1 foreign key 
                    (OkresO, RdRejestru)
                 references FKRejestryRodzaje (OkresO, RdRejestru) 
                    on update CASCADE on delete CASCADE  
            alter table FKZarzadzanieDowOperKlucze
                add constraint FKRejestry_FKZarzadzanieDowOperKlucze_FK1 foreign key 
                    (OkresO, SyRejestru)
                 references FKRejestry (OkresO, SyRejestru) 
                    on update CASCADE on delete CASCADE  
            end

            ";
            try
            {
                // Creating the constraints needs FKZarzadzanieDowGlob, FKRejestryRodzaje and
                // FKRejestry to exist with keys on the referenced columns; otherwise the batch
                // throws and the catch returns false. RdRejestru and SyRejestru are nullable, and
                // SQL Server skips checking a composite foreign key when any of its columns is
                // null, so a row may leave either link empty.
                baza.PolBezW(pol);
            }
            catch (Exception e)
            {
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
    
            #endregion

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
    }
}

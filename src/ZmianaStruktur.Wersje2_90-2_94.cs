/*
 * Upgrades the database structure one version at a time, from 2.90 to 2.94, with one method per
 * version. Each method shows its version on the splash screen and calls
 * analBazy.DajSingleMode(true) before it changes anything. It then changes columns, keys and
 * tables through analBazy helpers, or runs SQL through baza inside a transaction. It ends with
 * DajSingleMode(false). When a helper returns false, the method returns false at once, so the
 * closing DajSingleMode(false) call is skipped.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {


        /// <summary>
        /// Makes XIDokDoD end with KwotaBruttoWal and without KwotaNettoWal. If both columns exist,
        /// the netto column is dropped. If only the netto column exists, it is renamed to
        /// KwotaBruttoWal. If KwotaNettoWal is absent, nothing changes, so running this step again
        /// has no effect.
        /// </summary>
        bool Wersja2_90()                   // ZMIANA STRUKTUR
        {
            splash.Napis = "Zmieniam struktury do wersji 2.90";

            // Every structural change below runs with single mode on. A false result here stops
            // the step before anything is touched.
            if (!analBazy.DajSingleMode(true)) { return false; }

            ArrayList defPol = new ArrayList();
            ArrayList lo = new ArrayList();

            if (analBazy.CzyTabelaMaKolumne("XIDokDoD", "KwotaBruttoWal") && 
                analBazy.CzyTabelaMaKolumne("XIDokDoD", "KwotaNettoWal"))
            {
                // The list passed to UsunPolaTabeli names the single column to drop. Its other
                // arguments are a full column definition.
                defPol.Clear();
                defPol.Add(new DefPolTabeli(0, "KwotaNettoWal", "decimal", 0, 16, 2, "0", false, "0"));
                if (!analBazy.UsunPolaTabeli("XIDokDoD", defPol)) { return false; }
            }
            else if (analBazy.CzyTabelaMaKolumne("XIDokDoD", "KwotaNettoWal") && 
                !analBazy.ZmienNazweKolumny("XIDokDoD", "KwotaNettoWal", "KwotaBruttoWal")) { return false; }

            if (!analBazy.DajSingleMode(false)) { return false; }
            return true;
        }
        /// <summary>
        /// Adds referential constraints around the order header table CRMZlecNag. Six of them tie
        /// its code columns to lookup tables. Three more tie child tables to it by NrZlec.
        /// </summary>
        bool Wersja2_91()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.91";

            if (!analBazy.DajSingleMode(true)) { return false; }

            ArrayList defPol = new ArrayList();
            ArrayList lo = new ArrayList();

            // Each foreign key below runs in its own transaction. An exception from one of them,
            // for example when the constraint already exists or current data violates it, rolls
            // that transaction back and is otherwise ignored. The remaining constraints are still
            // tried and the step still returns true.
            string polecenie = @"
            
            alter table CRMZlecNag
                add constraint CRMGrupyProduktow_CRMZlecNag_FK1 foreign key 
                    (KodGrupyProduktow)
                references CRMGrupyProduktow
                    (Kod)
                    on update no action on delete no action
            ";
            try { baza.OtworzTransakcje(); baza.PolBezW(polecenie);
                baza.ZamknijTransakcje(true); }
            catch { baza.ZamknijTransakcje(false); }

            polecenie = @"
            
            alter table CRMZlecNag
                add constraint XSposobyZaplaty_CRMZlecNag_FK1 foreign key 
                    (SymbolZaplaty)
                references XSposobyZaplaty
                    (SymbolZaplaty)
                    on update no action on delete no action
            ";
            try { baza.OtworzTransakcje(); baza.PolBezW(polecenie); baza.ZamknijTransakcje(true); }
            catch { baza.ZamknijTransakcje(false); }

            polecenie = @"
            
            alter table CRMZlecNag
                add constraint CRMStatusyRealizacji_CRMZlecNag_FK1 foreign key 
                    (StatusRealizacji)
                references CRMStatusyRealizacji
                    (StatusSymbol)
                    on update no action on delete no action
            ";
            try { baza.OtworzTransakcje(); baza.PolBezW(polecenie); baza.ZamknijTransakcje(true); }
            catch { baza.ZamknijTransakcje(false); }

            // This is a composite key. OkresO and ZakladRealiz are matched by position to
            // XZaklady's OkresO and SyZak, so both values of a row must exist together in one
            // XZaklady row.
            polecenie = @"
            
            alter table CRMZlecNag
                add constraint XZaklady_CRMZlecNag_FK1 foreign key 
                    (OkresO, ZakladRealiz)
                references XZaklady
                    (OkresO, SyZak)
                    on update no action on delete no action
            ";
            try { baza.OtworzTransakcje(); baza.PolBezW(polecenie); baza.ZamknijTransakcje(true); }
            catch { baza.ZamknijTransakcje(false); }

            polecenie = @"
            
            alter table CRMZlecNag
                add constraint XSlKth_CRMZlecNag_FK1 foreign key 
                    (PlatnikSySlow, PlatnikSyKth)
                references XSlKth
                    (SySlow, SyKth)
                    on update no action on delete no action
            ";
            try { baza.OtworzTransakcje(); baza.PolBezW(polecenie); baza.ZamknijTransakcje(true); }
            catch { baza.ZamknijTransakcje(false); }

            polecenie = @"
            
            alter table CRMZlecNag
                add constraint XWykazWalut_CRMZlecNag_FK1 foreign key 
                    (SyWaluty)
                references XWykazWalut
                    (SyWaluty)
                    on update no action on delete no action
            ";
            try { baza.OtworzTransakcje(); baza.PolBezW(polecenie); baza.ZamknijTransakcje(true); }
            catch { baza.ZamknijTransakcje(false); }

            polecenie = @"
            
            alter table CRMZlecNag
                add constraint XJezyki_CRMZlecNag_FK1 foreign key 
                    (SyJezyka)
                references XJezyki
                    (SyJezyka)
                    on update no action on delete no action
            ";
            try { baza.OtworzTransakcje(); baza.PolBezW(polecenie); baza.ZamknijTransakcje(true); }
            catch { baza.ZamknijTransakcje(false); }

            // The child-table constraints use cascade, unlike the lookup constraints, which use no
            // action. Changing or deleting an order header's NrZlec therefore carries over to its
            // positions, its order links and its attachments. A referenced lookup row cannot be
            // changed or deleted while orders still use it.
            polecenie = @"
            
            alter table CRMZlecPoz
                add constraint CRMZlecNag_CRMZlecPoz_FK1 foreign key 
                    (NrZlec)
                references CRMZlecNag
                    (NrZlec)
                    on update cascade on delete cascade
            ";
            try { baza.OtworzTransakcje(); baza.PolBezW(polecenie); baza.ZamknijTransakcje(true); }
            catch { baza.ZamknijTransakcje(false); }

            polecenie = @"
            
            alter table CRMZamow_Zlec
                add constraint CRMZlecNag_CRMZamow_Zlec_FK1 foreign key 
                    (NrZlec)
                references CRMZlecNag
                    (NrZlec)
                    on update cascade on delete cascade
            ";
            try { baza.OtworzTransakcje(); baza.PolBezW(polecenie); baza.ZamknijTransakcje(true); }
            catch { baza.ZamknijTransakcje(false); }

            polecenie = @"
            
            alter table CRMZalaczniki
                add constraint CRMZlecNag_CRMZalaczniki_FK1 foreign key 
                    (NrZlec)
                references CRMZlecNag
                    (NrZlec)
                    on update cascade on delete cascade
            ";
            try { baza.OtworzTransakcje(); baza.PolBezW(polecenie); baza.ZamknijTransakcje(true); }
            catch { baza.ZamknijTransakcje(false); }

            // Single mode is turned off only after every constraint has been tried.
            if (!analBazy.DajSingleMode(false)) { return false; }
            return true;
        }
        /// <summary>
        /// Adds new columns to four tables: CZTypyLokali, CZBudynki, CZLokale and CZLokatorzy. It
        /// then widens the primary key of CZLokatorzy. The single defPol list is cleared and
        /// refilled for each table in turn.
        /// </summary>
        bool Wersja2_92()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.92";

            if (!analBazy.DajSingleMode(true)) { return false; }

            ArrayList defPol = new ArrayList();
            ArrayList lo = new ArrayList();

            defPol.Clear();

            defPol.Add(new DefPolTabeli(3, "NormaZWLicznik", "decimal", 0,
                11, 2, "", false, "0"));
            defPol.Add(new DefPolTabeli(4, "NormaCWLicznik", "decimal", 0,
                11, 2, "", false, "0"));

            if (!analBazy.DodajPolaDoTabeli("CZTypyLokali", defPol)) { return false; }

            defPol.Clear();

            defPol.Add(new DefPolTabeli(20, "PowGrzewcza", "decimal", 0,
                9, 2, "", false, "0"));
            defPol.Add(new DefPolTabeli(21, "PowReklam", "decimal", 0,
                9, 2, "", false, "0"));
            defPol.Add(new DefPolTabeli(31, "Strefa", "varchar", 2, 0, 0, "", false, "''"));
            defPol.Add(new DefPolTabeli(32, "CzyKomercyjny", "bit", 1, 0, 0, "", false, "0"));
            defPol.Add(new DefPolTabeli(33, "KOB", "varchar", 15, 0, 0, "", false, "''"));

            if (!analBazy.DodajPolaDoTabeli("CZBudynki", defPol)) { return false; }

            defPol.Clear();

            defPol.Add(new DefPolTabeli(8, "IloscPomDodat", "smallint", 1, 0, 0,
                "", false, "0"));
            defPol.Add(new DefPolTabeli(15, "PowPiwnic", "decimal", 0, 9, 2,
                "", false, "0"));
            defPol.Add(new DefPolTabeli(16, "PowDodatkowa", "decimal", 0, 9, 2,
                "", false, "0"));
            defPol.Add(new DefPolTabeli(17, "PowReklamy", "decimal", 0, 9, 2,
                "", false, "0"));
            defPol.Add(new DefPolTabeli(19, "Elektrycznosc", "bit", 1, 0, 0, "",
                false, "0"));
            defPol.Add(new DefPolTabeli(25, "RodzajWpisu", "char", 1, 0, 0, "",
                false, "''"));
            // Every column definition in this step ends with a default value text. For DataObowOd
            // that text is the SQL expression GetDate(), not a literal value.
            defPol.Add(new DefPolTabeli(26, "DataObowOd", "DateTime", 10, 0, 0, "",
                false, "GetDate()"));
            defPol.Add(new DefPolTabeli(27, "StandardRanking", "varchar", 10, 0, 0, "", false, "''"));

            if (!analBazy.DodajPolaDoTabeli("CZLokale", defPol)) { return false; }

            defPol.Clear();

            defPol.Add(new DefPolTabeli(4, "LpLokatora", "smallint", 1, 0, 0, "", false, "0"));
            // This entry and DataWplatyKaucji pass true as the eighth argument and give no default
            // value, unlike the other columns in the list.
            defPol.Add(new DefPolTabeli(12, "DataZwolnienia", "datetime", 10, 0, 0, "", true));
            defPol.Add(new DefPolTabeli(13, "DataObowOd", "datetime", 10, 0, 0, "", false, "getdate()"));
            defPol.Add(new DefPolTabeli(14, "RodzajWpisu", "varchar", 2, 0, 0, "", false, "''"));
            defPol.Add(new DefPolTabeli(15, "KwotaKaucji", "decimal", 0, 8, 2, "", false, "0"));
            defPol.Add(new DefPolTabeli(16, "DataWplatyKaucji", "datetime", 10, 0, 0, "", true));
            defPol.Add(new DefPolTabeli(17, "Branza", "varchar", 2, 0, 0, "", false, "''"));

            if (!analBazy.DodajPolaDoTabeli("CZLokatorzy", defPol)) { return false; }

            defPol.Clear();
            defPol = analBazy.DajPKTabeli("CZLokatorzy");
            // The count check stops LpLokatora from being added twice when the step runs again.
            // For example, a three-column key gets LpLokatora as its fourth column. A key that
            // already has four or more columns is left as it is.
            if (defPol.Count < 4)
            {
                defPol.Add("LpLokatora");
                if (!analBazy.ZmienPKTabeli("CZLokatorzy", defPol)) { return false; }
            }

            if (!analBazy.DajSingleMode(false)) { return false; }
            return true;
        }
        /// <summary>
        /// Moves the foreign key on FKRejVatSumyStawki so that it points at FKVatSumy instead of
        /// FKRejVatSumy. It drops two columns from FKRejVatSumyStawki and creates table CZParGlob
        /// if that table does not yet exist.
        /// </summary>
        bool Wersja2_93()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.93";

            if (!analBazy.DajSingleMode(true)) { return false; }

            ArrayList defPol = new ArrayList();
            ArrayList fk = new ArrayList();

            fk.Clear();
            defPol.Clear();

            // UsunFKMiedzyTabelami removes the key between the two tables and returns its
            // definition entries. Those entries are kept so the key can be rebuilt further down.
            fk = analBazy.UsunFKMiedzyTabelami("FKRejVatSumy", "FKRejVatSumyStawki");

            // Only the column names matter for removal here, so the type and size arguments are
            // left empty.
            defPol.Add(new DefPolTabeli(0, "WyborDokWg", "", 0, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "WyborDokLpDef", "", 0, 0, 0, "", false));

            if (!analBazy.UsunPolaTabeli("FKRejVatSumyStawki", defPol)) { return false; }

            // When the returned definition has more than six entries, it is cut down to five and
            // rebuilt. Otherwise no new key is added.
            if (fk.Count > 6)
            {
                // Index 6 is removed before index 5, so index 5 still points at the original sixth
                // entry. With seven entries, numbered 0 to 6, this leaves entries 0 to 4, which
                // are exactly the ones the loop rewrites.
                fk.RemoveAt(6);
                fk.RemoveAt(5);

                for (int i = 0; i < 5; i++)
                {
                    KluczeObce ko = (KluczeObce)fk[i];
                    ko.tabela = "FKVatSumy";
                    ko.nazwaKlucza = "FKVatSumy_FKRejVatSumyStawki_FK1";
                    // The changed entry is written back into the list. This matters if KluczeObce
                    // is a value type, because then the cast gives a copy.
                    fk[i] = ko;
                }

                if (!analBazy.DodajFK("FKRejVATSumyStawki", fk)) { return false; }
            }

            // The sysobjects check makes the statement do nothing when a user table named
            // CZParGlob already exists, so the step can be run again. A new table gets SyParam as
            // its clustered primary key.
            string polecenie = @"
            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZParGlob') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CZParGlob (
                SyParam varchar(30) not null,
                LpPrezentacji smallint not null,
                NaParam varchar(80) not null,
                WartoscParam varchar(1024) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CZParGlob
                add constraint CZParGlob_PK primary key clustered 
                (SyParam)
            end
            ";

            // A failure here is reported, unlike the constraint failures in version 2.91. The
            // transaction is rolled back and the exception text is kept in ostatniKomunikat. A
            // message box is shown only when pokazujKomunikaty is set. The step then returns false
            // without turning single mode off.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(polecenie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);

                ostatniKomunikat = ex.ToString();

                if (ZmianaStruktur.pokazujKomunikaty)
                { MessageBox.Show(ostatniKomunikat); }

                return false;
            }

            if (!analBazy.DajSingleMode(false)) { return false; }
            return true;
        }
        /// <summary>
        /// Changes the definitions of SyDokumentu and SyRejestru in XIDokNagDoD to varchar, with a
        /// length argument of 6. ZmienDefPol applies the two definitions in a single call.
        /// </summary>
        bool Wersja2_94()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.94";

            if (!analBazy.DajSingleMode(true)) { return false; }

            ArrayList defPol = new ArrayList();
            ArrayList fk = new ArrayList();

            defPol.Clear();

            defPol.Add(new DefPolTabeli(0, "SyDokumentu", "varchar", 6, 0, 0, "", false));
            defPol.Add(new DefPolTabeli(0, "SyRejestru", "varchar", 6, 0, 0, "", false));

            if (!analBazy.ZmienDefPol("XIDokNagDoD", defPol)) { return false; }

            if (!analBazy.DajSingleMode(false)) { return false; }
            return true;
        }
    }
}

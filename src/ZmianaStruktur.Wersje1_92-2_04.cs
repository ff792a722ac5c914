/*
 * Upgrades the database structure one version at a time, from 1.92 through 2.04, with one private
 * method per version. Each method shows its version on the splash and switches the database into
 * single mode through analBazy. It then applies column additions, redefinitions, renames, key
 * changes and new tables, using analBazy helpers or raw SQL sent through baza, and finally leaves
 * single mode. It returns false at the first checked step that fails. One ArrayList is cleared and
 * refilled before each helper call and holds field definitions, foreign key definitions or plain
 * column names, depending on the call.
 */
using System;
using System.Collections;
using Infra.Bazy;
using System.Windows.Forms;
using System.Data;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Moves to 1.92. It adds flag columns and balance-currency columns, turns blank component
        /// codes into NULL in three contract tables before adding foreign keys to XSlSkPl, and
        /// creates KPWyplatyKursyWalut. The order matters: each column is redefined before its rows
        /// are rewritten, and the rows are rewritten before the foreign keys that check them are
        /// added.
        /// </summary>
        private bool Wersja1_92()
        {          
            splash.Napis = "Zmieniam struktury do wersji 1.92";
            // The matching DajSingleMode(false) call sits at the end of the method and is reached
            // only when every checked step succeeds.
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList pola = new ArrayList();
            ArrayList fk = new ArrayList();

            // pola is cleared before every batch, so each helper call sees only the definitions
            // added for it.
            pola.Clear();
            pola.Add(new DefPolTabeli(8, "CzySort", "bit", 1, 0, 0, "", false, "0"));
            pola.Add(new DefPolTabeli(9, "CzyKluczSumy", "bit", 1, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("FKKartotekiFunkcje", pola)) return false;

            pola.Clear();
            // The rate column gets the arguments 10 and 5 and the value column 16 and 2, both with
            // default 0, so existing payout rows receive a value.
            pola.Add(new DefPolTabeli(23, "KursDoWalutyBilansowej", "decimal", 0, 10, 5, "", false, "0"));
            pola.Add(new DefPolTabeli(24, "WartoscBilansowa", "decimal", 0, 16, 2, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("KPWyplatySkladniki", pola)) return false;

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "KodSklPodstawy", "varchar", 8, 0, 0, "", true, ""));
            pola.Add(new DefPolTabeli(0, "KodSklProgIlosc", "varchar", 8, 0, 0, "", true, ""));
            // Both code columns are redefined before the row loop, so the NULL values written
            // below are stored under the new definition.
            if (!analBazy.ZmienDefPol("KPUCPlaceWzor", pola)) return false;
            String sql;
            // Loads the whole table into memory and sends one UPDATE per affected row. Exceptions
            // from these PolBezW calls are not caught here, so they leave the method instead of
            // producing a false result.
            foreach (DataRow r in baza.PolDajDT_DA("select * from KPUCPlaceWzor").Rows)
            {
                String podstawa = r["KodSklPodstawy"].ToString();
                // A code that is empty or only whitespace counts as missing: "   " becomes null,
                // while "A1" stays as it is.
                if (podstawa.Trim().Length == 0) podstawa = null;
                String progIlosc = r["KodSklProgIlosc"].ToString();
                if (progIlosc.Trim().Length == 0) progIlosc = null;
                // Only rows with at least one missing code are rewritten, and both columns are
                // written each time. The missing one gets DBNull and the other gets back its own
                // value, so a blank KodSklPodstawy with KodSklProgIlosc "A1" ends as NULL and
                // "A1". Rows with both codes filled are left untouched.
                if (podstawa == null || progIlosc == null)
                {
                    // Parameters are passed as triples of value, DbType and size, in the order of
                    // @0, @1 and so on, and a null value is sent with size 1. The WHERE clause
                    // finds the row by NrEwid, TypUmowy, NrUmowy, DataZmiany and KodSkladn.
                    baza.PolBezW("update KPUCPlaceWzor set KodSklPodstawy=@0, KodSklProgIlosc=@1 " +
                        "where NrEwid=@2 and TypUmowy=@3 and NrUmowy=@4 " +
                        "and DataZmiany=@5 and KodSkladn=@6", new Object[] {
                            podstawa==null?(Object)DBNull.Value:podstawa, DbType.AnsiString, podstawa==null?1:podstawa.Length,
                            progIlosc==null?(Object)DBNull.Value:progIlosc, DbType.AnsiString, progIlosc==null ? 1:progIlosc.Length,
                            r["NrEwid"], DbType.Int32, 32, r["TypUmowy"], DbType.StringFixedLength,1,
                            r["NrUmowy"], DbType.String, r["NrUmowy"].ToString().Length,
                            r["DataZmiany"], DbType.DateTime, 10,r["KodSkladn"], DbType.String, 
                            r["kodSkladn"].ToString().Length});
                }
            }
            // The foreign keys to XSlSkPl are added only after blanks are cleared. A foreign key
            // does not check a NULL code, whereas a blank string would need a matching XSlSkPl
            // row. Each key gets its own DodajFK call.
            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_KPUCPlaceWzor_FK1", "XSlSkPl", "KodSkladn", "no action", "no action"));
            if (!analBazy.DodajFK("KPUCPlaceWzor", pola)) return false;
            
            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_KPUCPlaceWzor_FK2", "XSlSkPl", "KodSklPodstawy", "no action", "no action"));
            if (!analBazy.DodajFK("KPUCPlaceWzor", pola)) return false;
            
            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_KPUCPlaceWzor_FK3", "XSlSkPl", "KodSklProgIlosc", "no action", "no action"));
            if (!analBazy.DodajFK("KPUCPlaceWzor", pola)) return false;

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "KodSklPodstawy", "varchar", 8, 0, 0, "", true, ""));
            pola.Add(new DefPolTabeli(0, "KodSklProgIlosc", "varchar", 8, 0, 0, "", true, ""));
            if (!analBazy.ZmienDefPol("KPUCRachSkl", pola)) return false;
            // Same blank-to-NULL pass as for KPUCPlaceWzor. Here the WHERE clause also matches
            // NrRachunku, DataRachunku and IdSkPlPary, so ten parameter triples are sent.
            foreach (DataRow r in baza.PolDajDT_DA("select * from KPUCRachSkl").Rows)
            {
                String podstawa = r["KodSklPodstawy"].ToString();
                if (podstawa.Trim().Length == 0) podstawa = null;
                String progIlosc = r["KodSklProgIlosc"].ToString();
                if (progIlosc.Trim().Length == 0) progIlosc = null;
                if (podstawa == null || progIlosc == null)
                {
                    baza.PolBezW("update KPUCRachSkl set KodSklPodstawy=@0, KodSklProgIlosc=@1 " +
                        "where NrEwid=@2 and TypUmowy=@3 and NrUmowy=@4 and NrRachunku=@5 " +
                        "and DataRachunku=@6 and  DataZmiany=@7 and KodSkladn=@8 and IdSkPlPary=@9", new Object[] {
                            podstawa==null?(Object)DBNull.Value:podstawa, DbType.AnsiString, podstawa==null?1:podstawa.Length,
                            progIlosc==null?(Object)DBNull.Value:progIlosc, DbType.AnsiString, progIlosc==null ? 1:progIlosc.Length,
                            r["NrEwid"], DbType.Int32, 32, r["TypUmowy"], DbType.StringFixedLength,1,
                            r["NrUmowy"], DbType.String, r["NrUmowy"].ToString().Length,
                            r["NrRachunku"], DbType.Int16, 16, 
                            r["DataRachunku"], DbType.DateTime, 10,
                            r["DataZmiany"], DbType.DateTime, 10,
                            r["KodSkladn"], DbType.String, r["kodSkladn"].ToString().Length,
                            r["IdSkPlPary"], DbType.String, r["IdSkPlPary"].ToString().Length});
                }
            }

            // KPUCRachSkl receives the same three keys to XSlSkPl as KPUCPlaceWzor, on KodSkladn,
            // KodSklPodstawy and KodSklProgIlosc, all with no action.
            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_KPUCRachSkl_FK1", "XSlSkPl", "KodSkladn", "no action", "no action"));
            if (!analBazy.DodajFK("KPUCRachSkl", pola)) return false;

            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_KPUCRachSkl_FK2", "XSlSkPl", "KodSklPodstawy", "no action", "no action"));
            if (!analBazy.DodajFK("KPUCRachSkl", pola)) return false;
            
            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_KPUCRachSkl_FK3", "XSlSkPl", "KodSklProgIlosc", "no action", "no action"));
            if (!analBazy.DodajFK("KPUCRachSkl", pola)) return false;
            
            pola.Clear();
            pola.Add(new DefPolTabeli(0, "KodSklPodstawy", "varchar", 8, 0, 0, "", true, ""));
            if (!analBazy.ZmienDefPol("KPKUPlace", pola)) return false;
            // This table has only KodSklPodstawy, so a row is rewritten only when that code is
            // blank, and the update always writes DBNull.
            foreach (DataRow r in baza.PolDajDT_DA("select * from KPKUPlace").Rows)
            {
                String podstawa = r["KodSklPodstawy"].ToString();
                if (podstawa.Trim().Length == 0) podstawa = null;
                if (podstawa == null)
                {
                    baza.PolBezW("update KPKUPlace set KodSklPodstawy=@0 " +
                        "where NrEwid=@1 and TypUmowy=@2 and NrUmowy=@3 " +
                        "and DataZmiany=@4 and KodSkladn=@5", new Object[] {
                            podstawa==null?(Object)DBNull.Value:podstawa, DbType.AnsiString, podstawa==null?1:podstawa.Length,
                            r["NrEwid"], DbType.Int32, 32, r["TypUmowy"], DbType.StringFixedLength, 1,
                            r["NrUmowy"], DbType.String, r["NrUmowy"].ToString().Length,
                            r["DataZmiany"], DbType.DateTime, 10,r["KodSkladn"], DbType.String, 
                                r["kodSkladn"].ToString().Length});
                }
            }
            // KPKUPlace gets two keys to XSlSkPl, on KodSkladn and on KodSklPodstawy.
            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_KPKUPlace_FK1", "XSlSkPl", "KodSkladn", "no action", "no action"));
            if (!analBazy.DodajFK("KPKUPlace", pola)) return false;
            
            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_KPKUPlace_FK2", "XSlSkPl", "KodSklPodstawy", "no action", "no action"));
            if (!analBazy.DodajFK("KPKUPlace", pola)) return false;

            // The sysobjects existence test wraps the whole batch, so the table, its primary key
            // and its foreign key are created together only when the table is absent; running the
            // step again does nothing. The rates are keyed by payroll list plus currency symbol,
            // and the cascade means that deleting or rekeying a KPWyplatyRejestr row deletes or
            // rekeys its rates.
            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPWyplatyKursyWalut') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPWyplatyKursyWalut (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                RokObrach smallint not null,
                McObrach smallint not null,
                NrListy smallint not null,
                SyWaluty varchar(3) not null,
                KursDoWalutyBilansowej decimal(10,4) not null,
                DataKursu datetime not null,
                TKursowBank varchar(8) not null,
                RodzTabeli char(1) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPWyplatyKursyWalut
                    add constraint KPWyplatyKursyWalut_PK primary key clustered 
                    (OkresO, RejestrLP, RokObrach, McObrach, NrListy, SyWaluty)

                alter table KPWyplatyKursyWalut
                    add constraint KPWyplatyRejestr_KPWyplatyKursyWalut_FK1 foreign key 
                        (OkresO, RejestrLP, RokObrach, McObrach, NrListy)
                     references KPWyplatyRejestr
                        (OkresO, RejestrLP, RokObrach, McObrach, NrListy)
                        on update CASCADE on delete CASCADE
                end
            ";
            // Only the raw batch is wrapped in try. A failure stores the full exception text in
            // ostatniKomunikat, shows it in a message box when pokazujKomunikaty is set, and turns
            // into a false result.
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
        
        /// <summary>
        /// Adds the Aktywny flag to KPAlgorytmy with default "1", so existing algorithms start as
        /// set, and redefines the rate column of the table created in 1.92.
        /// </summary>
        private bool Wersja1_93()
        {          
            splash.Napis = "Zmieniam struktury do wersji 1.93";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList pola = new ArrayList();
            ArrayList fk = new ArrayList();

            pola.Clear();
            pola.Add(new DefPolTabeli(24, "Aktywny", "bit", 1, 0, 0, "", false, "1"));
            if (!analBazy.DodajPolaDoTabeli("KPAlgorytmy", pola)) return false;

            pola.Clear();
            // Uses the same 10 and 5 arguments as the KursDoWalutyBilansowej column added to
            // KPWyplatySkladniki in 1.92, whereas the CREATE TABLE in 1.92 declared this column as
            // decimal(10,4).
            pola.Add(new DefPolTabeli(0, "KursDoWalutyBilansowej", "decimal", 0, 10, 5, "", false, ""));
            if (!analBazy.ZmienDefPol("KPWyplatyKursywalut", pola)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Adds two foreign keys from KPAlgorytmy to XSlSkPl in a single DodajFK call. The key on
        /// KodSkladn cascades both rules, so recoding or deleting a component in XSlSkPl carries
        /// over to the algorithms that use it. The key on KodSklPodstawy uses no action, so it
        /// blocks such changes while the code is referenced.
        /// </summary>
        private bool Wersja1_94()
        {          
            splash.Napis = "Zmieniam struktury do wersji 1.94";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList pola = new ArrayList();
            ArrayList fk = new ArrayList();

            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_KPAlgorytmy_FK1", "XSlSkPl", "KodSkladn", "cascade", "cascade"));
            pola.Add(new KluczeObce("XSlSkPl_KPAlgorytmy_FK2", "XSlSkPl", "KodSklPodstawy", "no action", "no action"));
            if (!analBazy.DodajFK("KPAlgorytmy", pola)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Reworks KPKUPiCStKosz by renaming a column, redefining three symbol columns, adding
        /// DataZmiany and making it part of the primary key. It then adjusts KPStaleSkladniki and
        /// creates KPKUPiCSlowSO.
        /// </summary>
        private bool Wersja1_95()
        {          
            splash.Napis = "Zmieniam struktury do wersji 1.95";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList pola = new ArrayList();
            ArrayList fk = new ArrayList();

            // The rename has to run first, because the redefinition below already refers to the
            // column by its new name, SyZlec.
            if (!analBazy.ZmienNazweKolumny("KPKUPiCStKosz", "SyMPK", "SyZlec"))return false;
            pola.Clear();
            pola.Add(new DefPolTabeli(0, "SyZak", "varchar", 3, 0, 0, "", true, ""));
            pola.Add(new DefPolTabeli(0, "SyStan", "varchar", 10, 0, 0, "", true, ""));
            pola.Add(new DefPolTabeli(0, "SyZlec", "varchar", 20, 0, 0, "", true, ""));
            if (!analBazy.ZmienDefPol("KPKUPiCStKosz", pola)) return false;
            
            pola.Clear();
            // DataZmiany is added with a fixed default written as a quoted SQL literal, so
            // existing rows get a value before the column joins the key.
            pola.Add(new DefPolTabeli(5,"DataZmiany", "datetime", 10, 0, 0, "", false, "'2011.08.21'"));
            if (!analBazy.DodajPolaDoTabeli("KPKUPiCStKosz", pola)) return false;

            // Here pola holds plain column names instead of field definitions. The new key ends
            // with DataZmiany, which is why the column had to be added first.
            pola.Clear();
            pola.Add("NrEwid"); pola.Add("TypUmowy"); pola.Add("NrUmowy"); pola.Add("OkresO"); pola.Add("DataZmiany");
            if (!analBazy.ZmienPKTabeli("KPKUPiCStKosz", pola)) return false;

            pola.Clear();
            // DoDnia is redefined before the foreign key on KodSkladnika is added to the same
            // table.
            pola.Add(new DefPolTabeli(0, "DoDnia", "datetime", 10, 0, 0, "", true, ""));
            if (!analBazy.ZmienDefPol("KPStaleSkladniki", pola)) return false;

            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_KPStaleSkladniki_FK1", "XSlSkPl", "KodSkladnika", "no action", "no action"));
            if (!analBazy.DodajFK("KPStaleSkladniki", pola)) return false;

            // Created only when absent. Its foreign key uses SySlow, OkresO and Kod together, so
            // each row has to match a single XSlowSO row on all three columns.
            String sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKUPiCSlowSO') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKUPiCSlowSO (
                OkresO smallint not null,
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                SySlow varchar(3) not null,
                DataZmiany datetime not null,
                Kod varchar(7) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPKUPiCSlowSO
                    add constraint KPKUPiCSlowSO_PK primary key clustered 
                    (OkresO, NrEwid, TypUmowy, NrUmowy, SySlow, DataZmiany, Kod)

                alter table KPKUPiCSlowSO
                    add constraint XSlowSO_KPKUPiCSlowSO_FK1 foreign key 
                        (SySlow, OkresO, Kod)
                     references XSlowSO
                        (SySlow, OkresO, Kod)
                        on update no action on delete no action
                end
            ";
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            


            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Removes DoDnia from KPZasChor, adds PodstawaNetto to KPPodstChorMc, redefines SrProcZUS
        /// in that same table, and renames SyMPK to KontoKosztow in XIndeksKosztow.
        /// </summary>
        private bool Wersja1_96()
        {          
            splash.Napis = "Zmieniam struktury do wersji 1.96";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList pola = new ArrayList();
            ArrayList fk = new ArrayList();

            pola.Clear();
            // For this removal, DefPolTabeli is called without the default argument that the
            // additions pass.
            pola.Add(new DefPolTabeli(0, "DoDnia", "datetime", 10, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("KPZasChor", pola)) return false;

            pola.Clear();
            // The new column is given position 15 and default 0, so existing monthly rows receive
            // a value.
            pola.Add(new DefPolTabeli(15, "PodstawaNetto", "decimal", 0, 10, 2, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("KPPodstChorMc", pola)) return false;

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "SrProcZUS", "decimal", 0, 9, 3, "", false, "0"));
            if (!analBazy.ZmienDefPol("KPPodstChorMc", pola)) return false;

            if (!analBazy.ZmienNazweKolumny("XIndeksKosztow", "SyMPK", "KontoKosztow")) 
                return false;
            
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Renames LMcy in KPZasChor, then adds LMcyDoPodstawy with default 0 and RokMc1Podstawy
        /// with a quoted SQL literal as its default.
        /// </summary>
        private bool Wersja1_97()
        {          
            splash.Napis = "Zmieniam struktury do wersji 1.97";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList pola = new ArrayList();

            // The rename comes before the additions, so the new columns are added next to the
            // renamed column, not the old name.
            if (!analBazy.ZmienNazweKolumny("KPZasChor", "LMcy", "LMcyZaliczonych")) 
                return false;

            pola.Clear();
            pola.Add(new DefPolTabeli(26, "LMcyDoPodstawy", "smallint", 16, 0, 0, "", false, 
                "0"));
            pola.Add(new DefPolTabeli(27, "RokMc1Podstawy", "varchar", 6, 0, 0, "", false, 
                "''"));
            if (!analBazy.DodajPolaDoTabeli("KPZasChor", pola)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Redefines CzasPracy in KPCzPEwid, adds a foreign key from KPZasChor.KodZasilku to
        /// XSlSkPl, and creates KPPodstUrlop.
        /// </summary>
        private bool Wersja1_98()
        {          
            splash.Napis = "Zmieniam struktury do wersji 1.98";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList pola = new ArrayList();
            ArrayList fk=new ArrayList();

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "CzasPracy", "decimal", 0, 6, 2, "", false));
            if (!analBazy.ZmienDefPol("KPCzPEwid", pola)) return false;

            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_KPZasChor_FK1", "XSlSkPl", "KodZasilku", "no action",
                "no action"));
            if (!analBazy.DodajFK("KPZasChor", pola)) return false;

            // KPPodstUrlop is keyed by NrEwid, KodUrlopu, PodstDodat, RokPodstawy and
            // MiesPodstawy. Its two foreign keys point to KPKOP by NrEwid and to XSlSkPl, where
            // KodUrlopu is matched against KodSkl, and both block changes to rows they reference.
            String sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPPodstUrlop') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPPodstUrlop (
                NrEwid int not null,
                KodUrlopu varchar(8) not null,
                PodstDodat char(1) not null,
                RokPodstawy smallint not null,
                MiesPodstawy smallint not null,
                TypUmowy char(1) not null,
                PlacaZasadnicza decimal(10,2) not null,
                Etat varchar(7) not null,
                PodsZmiennaWypl decimal(10,2) not null,
                PodsZmiennaObr decimal(10,2) not null,
                PodsZasadnWypl decimal(10,2) not null,
                PodsZasadnObr decimal(10,2) not null,
                CzasPracy decimal(6,2) not null,
                SysWynagr varchar(7) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPPodstUrlop
                    add constraint KPPodstUrlop_PK primary key clustered 
                    (NrEwid, KodUrlopu, PodstDodat, RokPodstawy, MiesPodstawy)

                alter table KPPodstUrlop
                    add constraint KPKOP_KPPodstUrlop_FK1 foreign key 
                        (NrEwid)
                     references KPKOP
                        (NrEwid)
                        on update no action on delete no action
                alter table KPPodstUrlop
                    add constraint XSlSkPl_KPPodstUrlop_FK1 foreign key 
                        (KodUrlopu)
                     references XSlSkPl
                        (KodSkl)
                        on update no action on delete no action
                end
            ";
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Prepares and keys XKOPBank.KodSklad, rebuilds the primary key of XIndeksKosztow, and
        /// creates the document list table and the two template tables.
        /// </summary>
        private bool Wersja1_99()
        {          
            splash.Napis = "Zmieniam struktury do wersji 1.99";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList pola = new ArrayList();
            ArrayList fk = new ArrayList();

            pola.Clear();
            // KodSklad is redefined before the cleanup update below writes NULL into it.
            pola.Add(new DefPolTabeli(0, "KodSklad", "varchar", 8, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("XKOPBank", pola)) return false;

            // Codes without a matching XSlSkPl.KodSkl are set to NULL, so the foreign key added
            // next finds no row to reject. Unlike the helper calls, this update is not tested for
            // failure.
            baza.PolBezW("update XKOPBank set KodSklad=@0 where not exists"+
                " (select * from XSlSkPl where XKOPBank.KodSklad=XSlSkPl.KodSkl)",
                new Object[] { DBNull.Value, DbType.Int32, 1});

            pola.Clear();
            pola.Add(new KluczeObce("XSlSkPl_XKOPBank_FK1", "XSlSkPl", "KodSklad", 
                "no action", "no action"));
            if (!analBazy.DodajFK("XKOPBank", pola)) return false;

            //PK
            analBazy.UsunFKMiedzyTabelami("XIndeksKosztow", "KPWyplatySkladniki");
            // This call and the one just above it remove the foreign keys between XIndeksKosztow
            // and KPWyplatySkladniki and KPUCRachSkl, so nothing refers to XIndeksKosztow while
            // its primary key is replaced. Their results are ignored.
            analBazy.UsunFKMiedzyTabelami("XIndeksKosztow", "KPUCRachSkl");
            // The new primary key of XIndeksKosztow is IndeksK alone. The key from
            // KPWyplatySkladniki is added back in 2.01, after the IndeksK values there are
            // cleared.
            pola.Clear();
            pola.Add("IndeksK");
            if (!analBazy.ZmienPKTabeli("XIndeksKosztow", pola)) return false;
            // Runs after the primary key change; a false result stops the upgrade like the other
            // helper steps.
            if (!analBazy.ZmienFKDoTabeli("KPUCRachunki", "KPUCRachSkl", false)) return false;

            

            // Each of the three tables is created in its own guarded batch with its own try block,
            // so a failure in a later batch returns false and leaves the tables already created in
            // place.
            String sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPWyplatyWykazDokumentow') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPWyplatyWykazDokumentow (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                RokObrach smallint not null,
                McObrach smallint not null,
                NrListy smallint not null,
                Komorka varchar(7) not null,
                SymbDokPlac varchar(7) not null,
                NrDokumentu varchar(15) not null,
                KodSkladnika varchar(8) not null,
                RokNal smallint not null,
                McNal smallint not null,
                KwartalNal smallint not null,
                Blokada bit not null,
                OperBlokuje varchar(10) not null,
                DataBlokuje datetime null,
                Akceptacja bit not null,
                OperAkceptuje varchar(10) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPWyplatyWykazDokumentow
                    add constraint KPWyplatyWykazDokumentow_PK primary key clustered 
                    (OkresO, RejestrLP, RokObrach, McObrach, NrListy, Komorka, SymbDokPlac, NrDokumentu, KodSkladnika)

                alter table KPWyplatyWykazDokumentow
                    add constraint KPWyplatyRejestr_KPWyplatyWykazDokumentow_FK1 foreign key 
                        (OkresO, RejestrLP, RokObrach, McObrach, NrListy)
                     references KPWyplatyRejestr
                        (OkresO, RejestrLP, RokObrach, McObrach, NrListy)
                        on update no action on delete no action
                end
            ";
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // KPSzablonyDokPlac has to exist before KPSzablonyDokPlacDef, whose foreign key
            // references it.
            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPSzablonyDokPlac') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPSzablonyDokPlac (
                SymbolSzablonu varchar(7) not null,
                NazwaSzablonu varchar(40) not null,
                CzyDokument bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPSzablonyDokPlac
                    add constraint KPSzablonyDokPlac_PK primary key clustered 
                    (SymbolSzablonu)
                end

            ";
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Deleting or recoding a template in KPSzablonyDokPlac cascades to its definition rows
            // here, while the key on KodSkl blocks changes to XSlSkPl codes that are still
            // referenced.
            sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPSzablonyDokPlacDef') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPSzablonyDokPlacDef (
                SymbolSzablonu varchar(7) not null,
                KodSkl varchar(8) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPSzablonyDokPlacDef
                    add constraint KPSzablonyDokPlacDef_PK primary key clustered 
                    (SymbolSzablonu, KodSkl)
                alter table KPSzablonyDokPlacDef
                    add constraint KPSzablonyDokPlac_KPSzablonyDokPlacDef_FK1 foreign key 
                        (SymbolSzablonu)
                     references KPSzablonyDokPlac
                        (SymbolSzablonu)
                        on update cascade on delete cascade
                alter table KPSzablonyDokPlacDef
                    add constraint XSlSkPl_KPSzablonyDokPlacDef_FK1 foreign key 
                        (KodSkl)
                     references XSlSkPl
                        (KodSkl)
                        on update no action on delete no action
            end
            ";
            try
            {
                baza.PolBezW(sql);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Adds back the foreign key from KPWyplatySkladniki to XIndeksKosztow that the 1.99 step
        /// removed; the splash shows 2.1 for this step.
        /// </summary>
        private bool Wersja2_01()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.1";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList pola = new ArrayList();
            ArrayList fk = new ArrayList();

            // The update has no WHERE clause, so every row loses its IndeksK, not only rows
            // without a match. That leaves no existing value to block the new foreign key. The
            // update is not tested for failure.
            baza.PolBezW("update KPWyplatySkladniki set IndeksK=@0", new Object[] { 
                DBNull.Value, DbType.Int32, 1});

            pola.Clear();
            pola.Add(new KluczeObce("XIndeksKosztow_KPWyplatySkladniki_FK1", "XIndeksKosztow", 
                "IndeksK", "no action", "no action"));
            if (!analBazy.DodajFK("KPWyplatySkladniki", pola)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Makes no structural change. It only enters and leaves single mode, so the version step
        /// still runs and can fail only there.
        /// </summary>
        private bool Wersja2_02()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.2";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList pola = new ArrayList();
            ArrayList fk = new ArrayList();

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Adds Identyfikator to KPWyplatyRaport and appends it to the table's existing primary
        /// key.
        /// </summary>
        private bool Wersja2_03()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.3";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList pola = new ArrayList();
            ArrayList fk = new ArrayList();

            pola.Clear();
            // This is the only DefPolTabeli call here that passes a trailing argument after the
            // default, the value 1.
            pola.Add(new DefPolTabeli(6, "Identyfikator", "int", 16, 0, 0, "", false, "", 1)); 
            if (!analBazy.DodajPolaDoTabeli("KPWyplatyRaport", pola)) return false;

            // pola is replaced by the current key column list from DajPKTabeli, and Identyfikator
            // is appended after it, so a key of (A, B) becomes (A, B, Identyfikator). The column
            // must already exist, which is why it is added above.
            pola = analBazy.DajPKTabeli("KPWyplatyRaport");
            pola.Add("Identyfikator");
            if (!analBazy.ZmienPKTabeli("KPWyplatyRaport", pola)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Like 2.02, only enters and leaves single mode.
        /// </summary>
        private bool Wersja2_04()
        {
            splash.Napis = "Zmieniam struktury do wersji 2.4";
            if (!analBazy.DajSingleMode(true)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
    }
}

/*
 * Schema upgrade steps that bring the database from version 4.82 to 4.88, each a private method of
 * the partial ZmianaStruktur class returning true on success. The steps for 4.82 through 4.87
 * share one frame: set the splash text, show it only when pokazujKomunikaty is set, call
 * analBazy.DajSingleMode(true), apply the changes, then hide the splash and call
 * DajSingleMode(false). Any checked call that fails makes the step return false at once, and every
 * later change in that step is skipped. Changes go either through analBazy helpers for columns and
 * keys or through raw SQL run by baza. Each raw table creation is guarded by an existence check,
 * so a rerun leaves existing tables alone. The 4.88 step widens many columns to varchar(50):
 * Konto30Na50 drops the blocking foreign keys through UsunFKDoTabeli and gathers them in two
 * parallel lists, and PrzywrocFKDoTabel recreates them once every column has been widened.
 */
using System;
using System.Collections;

using System.Data.SqlClient;


using Microsoft.Win32;
using System.Windows.Forms;

using Infra.Bazy;
using Infra.Formy;
using Infra;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Adds the CzynszKlucz (varchar 25) and CzynszAdres (varchar 100) columns to
        /// FAFaktNagDodInfo in a single DodajPolaDoTabeli call.
        /// </summary>
        private bool Wersja4_82()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.82";
            if(pokazujKomunikaty)
                splash.Show();

            // Every step acquires single mode before touching the schema; if DajSingleMode(true)
            // fails, nothing in the step runs and false goes back to the caller.
            if(!analBazy.DajSingleMode(true))
                return false;

            ArrayList dodajPola = new ArrayList();
            ArrayList zmienPola = new ArrayList();
            ArrayList usunPola = new ArrayList();
            ArrayList nieZmieniajPol = new ArrayList();

            dodajPola.Clear();
            dodajPola.Add(new DefPolTabeli(13, "CzynszKlucz", "varchar", 25, 0, 0, "''", false, "''"));
            dodajPola.Add(new DefPolTabeli(14, "CzynszAdres", "varchar", 100, 0, 0, "''", false, "''"));

            if(!analBazy.DodajPolaDoTabeli("FAFaktNagDodInfo", dodajPola))
                return false;
               
            splash.Hide();

            if(!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds the PPK contract number and a one-character RejestrLP column to three tables, then
        /// sets KodPrzych of two XSlSkPl components to income codes looked up in KPSlRodzPrzy.
        /// </summary>
        private bool Wersja4_83()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.83";
            if(pokazujKomunikaty)
                splash.Show();

            if(!analBazy.DajSingleMode(true))
                return false;

            ArrayList dodajPola = new ArrayList();
            ArrayList zmienPola = new ArrayList();
            ArrayList usunPola = new ArrayList();
            ArrayList nieZmieniajPol = new ArrayList();

            // The list is cleared before each table so that the definitions from the previous call
            // are not added again to the next table.
            dodajPola.Clear();
            dodajPola.Add(new DefPolTabeli(7, "NrUmowyPPK", "varchar", 50, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XFirmaCechyPPK", dodajPola))
                return false;


            dodajPola.Clear();
            // RejestrLP is added to both PPKSkladki and PPKKorekty. The 4.84 step appends it to
            // their primary keys, so this step must run first.
            dodajPola.Add(new DefPolTabeli(13, "RejestrLP", "char", 1, 0, 0, "' '", false, "' '"));
            if (!analBazy.DodajPolaDoTabeli("PPKSkladki", dodajPola))
                return false;


            dodajPola.Clear();
            dodajPola.Add(new DefPolTabeli(13, "RejestrLP", "char", 1, 0, 0, "' '", false, "' '"));
            if (!analBazy.DodajPolaDoTabeli("PPKKorekty", dodajPola))
                return false;

            // Reads one income code from KPSlRodzPrzy with RejestrLp P, TypPodatku Z and TypKup S,
            // excluding RR.
            string przychodPPOZ17 = baza.PolDajStr(@"select top 1 KodPrzych from KPSlRodzPrzy where RejestrLp='P' and TypPodatku='Z' and TypKup='S' and KodPrzych<>'RR'");
            // Single quotes in the code are doubled so the value stays one SQL string literal. A
            // null result becomes '', so the update still runs and sets KodPrzych of component
            // S5PPK to an empty string.
            baza.PolBezW(@"update XSlSkPl set KodPrzych='" + (przychodPPOZ17 ?? "").Replace("'", "''") + @"' where KodSkl='S5PPK'");

            // Picks a code with RejestrLP C, TypPodatku Z and TypKup P whose SklProcKUP component
            // has an NrTablicyKP with a KPLimityMc row where MaxMc is 20.
            string przychodPPON = baza.PolDajStr(@"select top 1 KodPrzych from KPSlRodzPrzy where RejestrLP='C' and TypPodatku='Z' and TypKup='P' and 
                         exists (select * from XSlSkPl where XSlSkPl.KodSkl=KPSlRodzPrzy.SklProcKUP and  XSlSkPl.NrTablicyKP is not null and 
                         exists (select * from KPLimityMc where KPLimityMc.NrTablicyKP=XSlSkPl.NrTablicyKP and MaxMc=20))");
            // Same quoting and null handling as above, applied to component S7PPK.
            baza.PolBezW(@"update XSlSkPl set KodPrzych='" + (przychodPPON ?? "").Replace("'", "''") + @"' where KodSkl='S7PPK'");

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Extends two PPK primary keys with RejestrLp, adds three columns to KPKOP_PPKInfo and
        /// creates four tables if they are missing, each create running in its own transaction.
        /// </summary>
        private bool Wersja4_84()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.84";
            if(pokazujKomunikaty)
                splash.Show();

            if(!analBazy.DajSingleMode(true))
                return false;

            ArrayList dodajPola = new ArrayList();
            ArrayList zmienPola = new ArrayList();
            ArrayList usunPola = new ArrayList();
            ArrayList nieZmieniajPol = new ArrayList();

            ArrayList pKey = new ArrayList();

            pKey.Clear();
            // The key is rebuilt from the current key column list with RejestrLp appended, so
            // ZmienPKTabeli receives the whole new key and not just the added column.
            pKey = analBazy.DajPKTabeli("PPKSkladki");
            pKey.Add("RejestrLp");

            if (!analBazy.ZmienPKTabeli("PPKSkladki", pKey))
                return false;

            pKey.Clear();
            pKey = analBazy.DajPKTabeli("PPKKorekty");
            pKey.Add("RejestrLp");

            if (!analBazy.ZmienPKTabeli("PPKKorekty", pKey))
                return false;
            
            dodajPola.Clear();
            dodajPola.Add(new DefPolTabeli(14, "AdStalyPoczta", "varchar", 30, 0, 0, "''", false, "''"));
            dodajPola.Add(new DefPolTabeli(21, "AdKorespPoczta", "varchar", 30, 0, 0, "''", false, "''"));
            dodajPola.Add(new DefPolTabeli(25, "DataUrodzenia", "datetime", 10, 0, 0, "", true));

            if (!analBazy.DodajPolaDoTabeli("KPKOP_PPKInfo", dodajPola))
                return false;

            // The batch looks in sysobjects for a user table of this name and creates the table
            // and its four-column clustered primary key only when none exists. A rerun of the step
            // therefore leaves an existing table and its data untouched.
            string zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZLokaleZmiany') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZLokaleZmiany( 
                KodBudynku varchar(7) not null, 
                NrDomu varchar(4) not null, 
                NrLokalu varchar(4) not null,
                DataObowOd datetime not null,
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

            ALTER TABLE CZLokaleZmiany
                    ADD CONSTRAINT CZLokaleZmiany_PK PRIMARY KEY CLUSTERED 
                    (KodBudynku, NrDomu, NrLokalu, DataObowOd)
            end

            ";

            // The create and the key constraint run under one transaction opened by
            // OtworzTransakcje. On an exception the catch closes that transaction with false,
            // stores the full exception text with the table name as prefix in ostatniKomunikat,
            // and shows it only when pokazujKomunikaty is set.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "CZLokaleZmiany: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // KPPlanPracaZdalna is keyed by NrEwid, GrupaUmow and DataPracy. Its foreign key to
            // KPKOP cascades, so changing or deleting an NrEwid in KPKOP updates or removes the
            // matching rows here.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPPlanPracaZdalna') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table KPPlanPracaZdalna( 
                NrEwid int not null, 
                GrupaUmow char(1) not null, 
                DataPracy datetime not null,
                IloscGodzin decimal(4,2) not null, 
                OdGodz datetime null,
                Zlecajacy varchar(50) not null default '', 
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE KPPlanPracaZdalna
                    ADD CONSTRAINT KPPlanPracaZdalna_PK PRIMARY KEY CLUSTERED 
                    (NrEwid, GrupaUmow, DataPracy)


                    ALTER TABLE KPPlanPracaZdalna 
                        ADD CONSTRAINT KPKOP_KPPlanPracaZdalna_FK1 FOREIGN KEY
                            (NrEwid)
                        REFERENCES KPKOP
                            (NrEwid) 
                            ON UPDATE CASCADE ON DELETE CASCADE
            end

            ";

            // Same transaction and error handling as for CZLokaleZmiany; the table name prefix
            // shows which create failed.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPPlanPracaZdalna: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // Same pattern for KPPlanDyzury, keyed by NrEwid, GrupaUmow and DataDyzuru, again
            // cascading from KPKOP.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPPlanDyzury') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table KPPlanDyzury( 
                NrEwid int not null, 
                GrupaUmow char(1) not null,
                DataDyzuru datetime not null,
                IloscGodzin decimal (4,2) not null,
                OdGodz datetime null,
                MiejsceDyzuru char(1) not null,
                GodzKorektyNadliczbowe decimal(4,2) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE KPPlanDyzury
                    ADD CONSTRAINT KPPlanDyzury_PK PRIMARY KEY CLUSTERED 
                    (NrEwid, GrupaUmow, DataDyzuru)


                    ALTER TABLE KPPlanDyzury 
                        ADD CONSTRAINT KPKOP_KPPlanDyzury_FK1 FOREIGN KEY
                            (NrEwid)
                        REFERENCES KPKOP
                            (NrEwid) 
                            ON UPDATE CASCADE ON DELETE CASCADE
            end

            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPPlanDyzury: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // KPHarmCzPIndyw keys its rows by NrEwid, GrupaUmow and OdDnia, with DoDnia nullable.
            // It holds three numbered sets of seven columns: ND, GRozPracy and GRozPrzerwy.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPHarmCzPIndyw') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table KPHarmCzPIndyw( 
                NrEwid int not null, 
                GrupaUmow char(1) not null,
                OdDnia datetime not null,
                DoDnia datetime null,
                ND1 decimal(4,2) not null,
                ND2 decimal(4,2) not null,
                ND3 decimal(4,2) not null,
                ND4 decimal(4,2) not null,
                ND5 decimal(4,2) not null,
                ND6 decimal(4,2) not null,
                ND7 decimal(4,2) not null,
                GRozPracy1 datetime null,
                GRozPracy2 datetime null,
                GRozPracy3 datetime null,
                GRozPracy4 datetime null,
                GRozPracy5 datetime null,
                GRozPracy6 datetime null,
                GRozPracy7 datetime null,
                GRozPrzerwy1 datetime null,
                GRozPrzerwy2 datetime null,
                GRozPrzerwy3 datetime null,
                GRozPrzerwy4 datetime null,
                GRozPrzerwy5 datetime null,
                GRozPrzerwy6 datetime null,
                GRozPrzerwy7 datetime null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

                ALTER TABLE KPHarmCzPIndyw
                    ADD CONSTRAINT KPHarmCzPIndyw_PK PRIMARY KEY CLUSTERED 
                    (NrEwid, GrupaUmow, OdDnia)


                ALTER TABLE KPHarmCzPIndyw 
                        ADD CONSTRAINT KPKOP_KPHarmCzPIndyw_FK1 FOREIGN KEY
                            (NrEwid)
                        REFERENCES KPKOP
                            (NrEwid) 
                            ON UPDATE CASCADE ON DELETE CASCADE
            end

            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPHarnCzPIndyw: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // Reached only when all four creates have succeeded.
            splash.Hide();

            if(!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Adds TypDokumentuVat varchar(8) to FAFaktNagDodInfo and XIDokDoD, then creates
        /// FAFaktNagZnaczniki if it does not exist.
        /// </summary>
        private bool Wersja4_85()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.85";
            if(pokazujKomunikaty)
                splash.Show();

            if(!analBazy.DajSingleMode(true))
                return false;

            ArrayList dodajPola = new ArrayList();

            dodajPola.Clear();
            dodajPola.Add(new DefPolTabeli(15, "TypDokumentuVat", "varchar", 8, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("FAFaktNagDodInfo", dodajPola))
                return false;

            dodajPola.Clear();
            dodajPola.Add(new DefPolTabeli(75, "TypDokumentuVat", "varchar", 8, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("XIDokDoD", dodajPola))
                return false;

            // Each row links one FAFaktNag row, identified by its four key columns, to one
            // ZnacznikiGrupa and ZnacznikiSymb pair. The primary key allows many pairs per
            // FAFaktNag row but each pair only once. The cascading foreign key follows key changes
            // and deletions in FAFaktNag.
            string zapytanie =  @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FAFaktNagZnaczniki')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin

                    CREATE TABLE FAFaktNagZnaczniki
                    (
                        RejestrFaktur varchar(8) not null,
                        NrFaktury int not null,
                        RokSprzedazy INT NOT NULL,
                        MiesiacSprzedazy INT NOT NULL,
                        ZnacznikiGrupa VARCHAR(6) NOT NULL,
                        ZnacznikiSymb VARCHAR(10) NOT NULL,
                        Oper VARCHAR(10) NOT NULL,
                        DataCzas DATETIME NOT NULL
                    )

                    ALTER TABLE FAFaktNagZnaczniki 
                        ADD CONSTRAINT FAFaktNagZnaczniki_PK PRIMARY KEY clustered
                            (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy, ZnacznikiGrupa, ZnacznikiSymb)

                    ALTER TABLE FAFaktNagZnaczniki 
                        ADD CONSTRAINT FAFaktNag_FAFaktNagZnaczniki_FK1 FOREIGN KEY
                            (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy)
                        REFERENCES FAFaktNag
                            (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy) 
                            ON UPDATE CASCADE ON DELETE CASCADE
                end
            ";

            // Handled like the 4.84 creates: roll back, store the message prefixed with the table
            // name, return false.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FAFaktNagZnaczniki: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();

            if(!analBazy.DajSingleMode(false))
                return false;

            return true;
        }

        /// <summary>
        /// Deletes the FKFormularzePodatkowePozDef rows with NumerWzoru 1 for the JPK_V7M and
        /// JPK_V7K declaration symbols; no table structure changes.
        /// </summary>
        private bool Wersja4_86()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.86";
            if(pokazujKomunikaty)
                splash.Show();

            if(!analBazy.DajSingleMode(true))
                return false;

            ArrayList dodajPola = new ArrayList();
            string zapytanie = @"DELETE FROM FKFormularzePodatkowePozDef 
                                  WHERE(SymbolDeklaracji = 'JPK_V7M' AND NumerWzoru = 1) OR(SymbolDeklaracji = 'JPK_V7K'AND NumerWzoru = 1)";
            // The delete runs through PolBezW alone, without a transaction of its own. Rerunning
            // it does nothing more, because the condition matches no rows once they are gone.
            baza.PolBezW(zapytanie);


            splash.Hide();

            if(!analBazy.DajSingleMode(false))
                return false;

            return true;
        }


        /// <summary>
        /// Redefines named columns in ten AM tables as varchar with length 50 through ZmienDefPol,
        /// making one call per table with that table's columns in the list.
        /// </summary>
        private bool Wersja4_87()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.87";
            if(pokazujKomunikaty)
                splash.Show();

            if(!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "KontoMPK", "varchar", 50, 0, 0, "", false));
            // Each ZmienDefPol call sits in its own try with an empty catch. An exception for one
            // table is ignored, the remaining tables are still processed, and the step returns
            // true either way.
            try { analBazy.ZmienDefPol("AMZestZd", pola); } catch { }  

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "KontoWyp", "varchar", 50, 0, 0, "", false));
            pola.Add(new DefPolTabeli(0, "KontoUmorz", "varchar", 50, 0, 0, "", false));
            try { analBazy.ZmienDefPol("AMStanKosz", pola); } catch { }  

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "KontoMPK", "varchar", 50, 0, 0, "", false));
            try { analBazy.ZmienDefPol("AMSMPK", pola); } catch { }

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "Konto", "varchar", 50, 0, 0, "", false));
            try { analBazy.ZmienDefPol("AMSKonta", pola); } catch { }

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "MPKSKUP", "varchar", 50, 0, 0, "", false));
            pola.Add(new DefPolTabeli(0, "MPKNSKUP", "varchar", 50, 0, 0, "", false));
            try { analBazy.ZmienDefPol("AMDefKont", pola); } catch { }  

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "MPKSKUP", "varchar", 50, 0, 0, "", false));
            pola.Add(new DefPolTabeli(0, "MPKNSKUP", "varchar", 50, 0, 0, "", false));
            try { analBazy.ZmienDefPol("AMRozKosz", pola); } catch {}

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "MPKSKUP", "varchar", 50, 0, 0, "", false));
            pola.Add(new DefPolTabeli(0, "MPKNSKUP", "varchar", 50, 0, 0, "", false));
            try { analBazy.ZmienDefPol("AMRozKoszK", pola); } catch {}

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "AmBilMa", "varchar", 50, 0, 0, "", false));
            pola.Add(new DefPolTabeli(0, "AmPodWn", "varchar", 50, 0, 0, "", false));
            pola.Add(new DefPolTabeli(0, "AmNKUPWn", "varchar", 50, 0, 0, "", false));
            pola.Add(new DefPolTabeli(0, "DodKlucz", "varchar", 50, 0, 0, "", false));
            try { analBazy.ZmienDefPol("AMPKOdpis", pola); } catch {}  

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "KontoMPK", "varchar", 50, 0, 0, "", false));
            try { analBazy.ZmienDefPol("AMDefDodZd", pola); } catch {}

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "KontoMPKSKUP", "varchar", 50, 0, 0, "", false));
            pola.Add(new DefPolTabeli(0, "KontoMPKNSKUP", "varchar", 50, 0, 0, "", false));
            try { analBazy.ZmienDefPol("AMRozKDoD", pola); } catch {}


            splash.Hide();

            if(!analBazy.DajSingleMode(false))
                return false;

            return true;
        }


        /// <summary>
        /// Widens a fixed list of table and column pairs to varchar(50), restores the foreign keys
        /// that were dropped to allow this, and adds a composite foreign key from CZLokaleZmiany to
        /// CZLokale.
        /// </summary>
        private bool Wersja4_88()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.88";
            if(pokazujKomunikaty)
                splash.Show();

            if(!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();

            // Names of the tables present in the database; Konto30Na50 skips any pair whose table
            // is not in this list.
            ArrayList nazwyTabel = analBazy.DajNazwyTabel();
            // Both lists are filled in parallel by Konto30Na50. For each dropped foreign key,
            // kluczeObce receives its KluczeObce entry, and parentKontaTabele receives, at the
            // same index, the table whose column was widened.
            ArrayList kluczeObce = new ArrayList();
            ArrayList parentKontaTabele = new ArrayList();

            // Each argument has the form "table - column". Spaces around either part are trimmed,
            // so padded entries such as this one still name AMDefKontPodzial and MPKSKUP.
            Konto30Na50("AMDefKontPodzial      - MPKSKUP  ", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("AMDefKontPodzial - MPKNSKUP", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("AMPKOdpisWart - AmBilMa", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("AMPKOdpisWart - AmPodWn", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("AMPKOdpisWart - AmNKUPWn", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKOpis - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKOpis - KontoParent", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKOpisJez - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborKontWyk - WyborKontSymbDef", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("CZDoplaty - KontoWN", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("CZDoplaty - KontoMA", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("EMDokOper - SyMPK", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKDekrety - KontoWN", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKDekrety - KontoMA", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKDekretyKonwersja - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKEtykietyFunkcjeGdzie - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKEtykietyFunkcjeJakKonta - KontoPodstawy", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKEtykietyFunkcjeJakKonta - KontoDocelowe", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborObEwWyk - WyborObEwSymbDef", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKEtykietyFunkcjeWyk - WyborKontSymbDef", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKEtykietyFunkcjeWyk - WyborObEwSymbDef", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKProjekty - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKProjekty - KontoParent", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKProjektyJez - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKGeneratorPKDef - PKKontoWN", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKGeneratorPKDef - PKKontoMA", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKGeneratorPKWykaz - PKKontoRoznic", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKKontaDU - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKKontaDUProjekty - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKWzorce - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKWzorce - KontoParent", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKWzorceJez - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKKontaDUWzorce - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKKragKosztowyDef - KontoMaska", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKKragKosztowyDef - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKNagObEwWzorce - ZakresOd", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKNagObEwWzorce - ZakresDo", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKNagObEwWzorce - Obraz", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKRDekrety - OstatnieKonto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKRDekretyRozliczenia - OstatnieKonto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKRDekretyRozliczeniaTemp - OstatnieKonto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKRejestry - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKRozrachunkiCechy - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKSchematyDef - KontoWN", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKSchematyDef - KontoMA", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKTPKDefinicjaKonta - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKTPKDefinicjaKonta - Obraz", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKTPKDefinicjaKontaProjekty - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKTPKDefinicjaKontaProjekty - Obraz", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKTPKDefinicjaKontaWzorce - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKTPKDefinicjaKontaWzorce - Obraz", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKTPKObroty - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKTPKObrotyBiezace - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKTPKObrotyBiezaceWaluta - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKTPKObrotyWaluta - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKVatWzorceSzablonyUzgadnianieKonta - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborKontDef - WyborKontSymbDef", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborKontDef - WyborKontKluczMaska", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborKontDef - WyborKontPrzedzOd", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborKontDef - WyborKontPrzedzDo", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborKontDef - WyborKontKontoZTPK", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborObEwDef - WyborObEwSymbDef", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborObEwDef - WyborObEwKlucz", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborObEwDef - WyborObEwKluczOd", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborObEwDef - WyborObEwKluczDo", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("FKWyborObEwDef - WyborObEwKluczMaska", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("HBDyspozycjePrzelewu - KodProgWys", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("HBWBImpDet - KontoKsiegowe", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("HBWBImpDetRozrachunki - KontoKsiegowe", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("HBWBKontoParametr - KontoKsiegowe", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("HBWBKontrahentSchemat - KontoKsiegowe", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("HBWBOperacjaSchemat - KontoKsiegowe", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XIDokDoD - KontoWN", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XIDokDoD - KontoMA", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XIPozDoD - KontoWN", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XIPozDoD - KontoMA", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XSlAnal - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XSlObiektyDekretacjiKP2 - KontoFKWn", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XSlObiektyDekretacjiKP2 - KontoFKMa", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTabKonwSymbole - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTabWskSymbole - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKPrzeciwstawne - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKPrzeciwstawne - KontoPrzeciw", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKPrzeciwstawneProjekty - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKPrzeciwstawneProjekty - KontoPrzeciw", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKPrzeciwstawneWzorce - Konto", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XTPKPrzeciwstawneWzorce - KontoPrzeciw", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XIndeksKosztow  - KontoKosztow", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("XKPRozdKo   - KontoKosztow", nazwyTabel, kluczeObce, parentKontaTabele);
            Konto30Na50("KPKUPiCStKosz   - KontoKosztow", nazwyTabel, kluczeObce, parentKontaTabele);

            // Foreign keys are recreated only after every pair above has been widened, when the
            // referencing and referenced columns already share varchar(50). SQL Server requires
            // foreign key columns to match in length. "4.88" is passed along with the two lists.
            PrzywrocFKDoTabel(parentKontaTabele, kluczeObce, "4.88");

            pola.Clear();
            // Three entries share the constraint name CZLokale_CZLokaleZmiany_FK1, one per column,
            // with CZLokale as the referenced table and "cascade" passed for both actions.
            pola.Add(new KluczeObce("CZLokale_CZLokaleZmiany_FK1", "CZLokale", "KodBudynku", "cascade", "cascade"));
            pola.Add(new KluczeObce("CZLokale_CZLokaleZmiany_FK1", "CZLokale", "NrDomu", "cascade", "cascade"));
            pola.Add(new KluczeObce("CZLokale_CZLokaleZmiany_FK1", "CZLokale", "NrLokalu", "cascade", "cascade"));
            // DodajFK works on CZLokaleZmiany, the table created in the 4.84 step, so that step
            // must have run first.
            if (!analBazy.DodajFK("CZLokaleZmiany", pola))
                return false;

            

            return true;
        }

        /// <summary>
        /// Widens one column, given as "table - column", to varchar(50). Entries without a dash and
        /// tables not in tabele are skipped. Otherwise the method drops the blocking foreign keys,
        /// records them for later restore and runs the alter in its own SQL transaction. Both exits
        /// return true.
        /// </summary>
        private bool Konto30Na50(string pStr, ArrayList tabele, ArrayList kluczeObce, ArrayList nazwyTabel)
        {
            splash.Napis = "Zmieniam struktury do wersji 4.88 (" + pStr + ")";

            // For example, "FKDekrety - KontoWN" splits into "FKDekrety " and " KontoWN", which
            // are trimmed below to FKDekrety and KontoWN. A third part from a second dash would be
            // ignored.
            string[] tabPol = pStr.Split(new char[] { '-' });
            if (tabPol.Length < 2)
                return true;


            // IndexOf compares with Equals, so the trimmed name must match an entry of tabele
            // exactly.
            bool tabelaNaLiscie = tabele.IndexOf(tabPol[0].Trim()) >= 0;

            string nullable = "";
            if (tabelaNaLiscie)
            {
                ArrayList fkTabeli = new ArrayList();
                ArrayList pkTabeli = new ArrayList();

                // An empty list comes back when the column is not in the table's primary key, and
                // then nothing is recorded.
                fkTabeli = UsunFKDoTabeli(tabPol[0].Trim(), tabPol[1].Trim());
                for (int i = 0; i < fkTabeli.Count; i++)
                {
                    // The table name is added once per key so both lists stay the same length and
                    // index i in one matches index i in the other.
                    kluczeObce.Add(fkTabeli[i]);
                    nazwyTabel.Add(tabPol[0].Trim());
                }
                // Only the nullable flag of the current column definition is used.
                DefPolTabeli kK = analBazy.DajDefKolumnyTabeli(tabPol[0].Trim(), tabPol[1].Trim());

                // Spelling out null or not null keeps the column's existing nullability instead of
                // leaving it to the default that ALTER COLUMN applies when neither is given.
                nullable = kK.nullable ? " null " : " not null ";

                // The batch opens its own transaction, adds @@error after the alter to @e, and
                // commits only when @e is still 0; otherwise it rolls back.
                string zapytanie = "declare @e int\r\n" +
                "                            select @e = 0\r\n" +
                "                            begin tran\r\n\r\n" +
                "                            alter table " + tabPol[0].Trim() + " alter column " + tabPol[1].Trim() + " varchar(50) " + nullable + "\r\n" +
                "                            select @e = @e + @@error\r\n\r\n" +
                "                            if @e > 0\r\n" +
                "                               rollback tran\r\n" +
                "                            else\r\n" +
                "                               commit tran";


                baza.PolBezW(zapytanie);
            }

            return true;
        }
        /// <summary>
        /// Drops the foreign keys that DajFKDoTabeli returns for tabela, but only when kolumna is
        /// part of tabela's primary key, and returns them so the caller can recreate them.
        /// Otherwise it returns an empty list.
        /// </summary>
        private ArrayList UsunFKDoTabeli(string tabela, string kolumna)
        {
            ArrayList kK = new ArrayList();
            ArrayList pk = new ArrayList();

            pk = analBazy.DajPKTabeli(tabela);
            if (!pk.Contains(kolumna))
                return kK;

            kK = analBazy.DajFKDoTabeli(tabela, false);

            string tabelaPoprz = "";

            // From here pk is reused as the batch of keys that belong to one owning table.
            pk.Clear();
            for (int i = 0; i < kK.Count; i++)
            {
                KluczeObce kluczObcy = (KluczeObce)kK[i];
                // The owning table of each constraint is looked up by name in
                // INFORMATION_SCHEMA.KEY_COLUMN_USAGE, with quotes doubled. That is the table
                // UsunFK drops the batch from.
                string nazwaTabeliFK = baza.PolDajStr("SELECT top 1 TABLE_NAME FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE WHERE CONSTRAINT_NAME = '" + (kluczObcy.nazwaKlucza ?? "").Replace("'", "''") + "'");
                // Consecutive entries with the same owning table are batched. Entries on tables A,
                // A, B give UsunFK(A, [k1, k2]) when B is reached and UsunFK(B, [k3]) after the
                // loop. Entries for one table that are not adjacent produce separate calls.
                if (nazwaTabeliFK != tabelaPoprz)
                {
                    // On the first entry tabelaPoprz is still empty, so nothing is dropped; the
                    // check also keeps an empty batch from reaching UsunFK.
                    if (!String.IsNullOrEmpty(tabelaPoprz) && pk.Count > 0)
                    {
                        analBazy.UsunFK(tabelaPoprz, pk);
                    }

                    tabelaPoprz = nazwaTabeliFK;
                    pk.Clear();
                }
                pk.Add(kK[i]);
            }

            // Drops the last batch, which the loop never flushes because no later change of table
            // follows it.
            if (!String.IsNullOrEmpty(tabelaPoprz) && pk.Count > 0)
            {
                analBazy.UsunFK(tabelaPoprz, pk);
            }

            // The full list from every batch is returned for Konto30Na50 to store for the restore.
            return kK;
        }
    }
}

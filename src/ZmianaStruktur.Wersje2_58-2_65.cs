/*
 * Brings the database schema through the steps labelled 2.58 to 2.65, one private bool method per
 * step, all in the partial ZmianaStruktur class and sharing its fields baza, analBazy, splash,
 * ostatniKomunikat and pokazujKomunikaty. Each method sets the splash text, calls
 * analBazy.DajSingleMode(true), applies its changes and ends with DajSingleMode(false), returning
 * true only when every call along the way succeeded. Changes are either T-SQL batches run through
 * baza.PolBezW, each inside its own OtworzTransakcje/ZamknijTransakcje pair, or column and key
 * lists handed to analBazy helpers. Every CREATE TABLE batch checks sysobjects first, so running a
 * step again skips tables that already exist. Wersja2_64 differs from the others: it changes data,
 * copying a value from KPWyplatyOsoby into KPWyplatySkladniki.
 */
using System;
using System.Collections;
using System.Data;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia {
    /// <summary>
    /// Podmiana struktur bazy danych potrzebnych dla konkretnej wersji.
    /// </summary>
    public partial class ZmianaStruktur {

        /// <summary>
        /// Creates FKDekretyKlucz, FKDokPismaWyk and FKDokPismaPoz in that order, each in a
        /// separate batch and transaction. The order matters because FKDokPismaPoz declares foreign
        /// keys to both earlier tables, so its batch would fail if either were missing. The first
        /// batch that throws ends the method with false, and the later batches are never attempted.
        /// </summary>
        private bool Wersja2_58 () {
            splash.Napis = "Zmieniam struktury do wersji 2.58";
            // Every change below depends on this call returning true; on false nothing has been
            // touched yet and the method returns false at once.
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList tabele = new ArrayList();
            ArrayList struktury = new ArrayList();
            string zapytanie;

            // The begin...end block runs only when no user table named FKDekretyKlucz exists, so a
            // rerun does not try to create the table or its constraints again, and an existing
            // table with other columns is left as it is. All six columns of the foreign key to
            // FKDekrety are nullable, and SQL Server does not check a composite foreign key when
            // any of its columns is NULL, so a row here can exist without matching any FKDekrety
            // row.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDekretyKlucz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDekretyKlucz (
                FKDekretKlucz varchar(50) not null,
                OkresO smallint null,
                Rok smallint  null,
                Mies smallint null,
                DowodNr varchar(15) null,
                NrPozycjiKs smallint null,
                NrDekretu smallint null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDekretyKlucz
                add constraint FKDEkretyKlucz_PK primary key clustered 
                (FKDekretKlucz)
            alter table FKDekretyKlucz
                add constraint FKDekrety_FKDekretyKlucz_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu)
                references FKDekrety
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu)
                    on update no action on delete no action
            end
            ";
            // Opens a transaction around this one batch; ZamknijTransakcje gets true after PolBezW
            // returns normally and false in the catch below, so the transaction opened here is
            // closed on both paths.
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception err) {
                baza.ZamknijTransakcje(false);
                // ostatniKomunikat keeps the full exception text from ToString, stack trace
                // included; the message box appears only when pokazujKomunikaty is true, otherwise
                // the failure is reported through the false result and this field alone.
                ostatniKomunikat = err.ToString();
                if (pokazujKomunikaty) System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // FKDokPismaWyk is keyed by (OkresO, TypDok, SymbDok, NrDok) and refers to eight
            // tables, all of which must already exist or the batch fails. Column names differ
            // across two keys: TypDok matches FKGrupyDok.GrupaDok and KorespNrKol matches
            // XSlKthKoresp.NrKol. Since SyKth, NrEwid, SyAnal, NrUS, NrBanku and KorespNrKol are
            // nullable, a NULL in one of them skips every foreign key that includes it; for
            // example NrEwid NULL with SySlow set is not checked against XKOP.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokPismaWyk') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokPismaWyk (
                OkresO smallint not null,
                TypDok varchar(6) not  null,
                SymbDok varchar(10) not null,
                NrDok varchar(15) not null,
                NazwaDok varchar(30) not null,
                SySlow varchar(3) not null,
                SyKth varchar(15) null,
                KorespNrKol smallint null,
                NrEwid int null,
                SyAnal varchar(15) null,
                NrUS varchar(3) null,
                NrBanku varchar(8) null,
                Rok smallint not null,
                SymbDziennika varchar(10) not null,
                LpDok smallint not null,
                StanNaDzien datetime not null,
                DataDok datetime not null,
                DataUtworz datetime not null,
                Data1Druk datetime null,
                DataDruk datetime null,
                DataBlokady datetime null,
                DataPrzekaz datetime null,
                BlokadaEdycji bit not null,
                OperAkcept varchar(10) not null,
                DataAkcept datetime null,
                Komentarz varchar(50) not null,
                OpisDok varchar(50) not null,
                CzyZwrotka bit not null,
                DataZwrotki datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokPismaWyk
                add constraint FKDokPismaWyk_PK primary key clustered 
                (OkresO, TypDok, SymbDok, NrDok)
            alter table FKDokPismaWyk
                add constraint XOkresy_FKDokPismaWyk_FK1 foreign key 
                    (OkresO)
                references XOkresy
                    (OkresO)
                    on update no action on delete no action
            alter table FKDokPismaWyk
                add constraint XKOP_FKDokPismaWyk_FK1 foreign key 
                    (NrEwid, SySlow)
                references XKOP
                    (NrEwid, SySlow)
                    on update no action on delete no action
            alter table FKDokPismaWyk
                add constraint XSlAnal_FKDokPismaWyk_FK1 foreign key 
                    (OkresO, SySlow, SyAnal)
                references XSlAnal
                    (OkresO, SySlow, SyAnal)
                    on update no action on delete no action
            alter table FKDokPismaWyk
                add constraint XSlUS_FKDokPismaWyk_FK1 foreign key 
                    (NrUS)
                references XSlUS
                    (NrUS)
                    on update no action on delete no action
            alter table FKDokPismaWyk
                add constraint XSlBank_FKDokPismaWyk_FK1 foreign key 
                    (NrBanku)
                references XSlBank
                    (NrBanku)
                    on update no action on delete no action
            alter table FKDokPismaWyk
                add constraint XSlKthKoresp_FKDokPismaWyk_FK1 foreign key 
                    (SySlow, SyKth, KorespNrKol)
                references XSlKthKoresp
                    (SySlow, SyKth, NrKol)
                    on update no action on delete no action
            alter table FKDokPismaWyk
                add constraint XSlKth_FKDokPismaWyk_FK1 foreign key 
                    (SySlow, SyKth)
                references XSlKth
                    (SySlow, SyKth)
                    on update no action on delete no action
            alter table FKDokPismaWyk
                add constraint FKGrupyDok_FKDokPismaWyk_FK1 foreign key 
                    (OkresO, TypDok)
                references FKGrupyDok
                    (OkresO, GrupaDok)
                    on update no action on delete no action
            end
            ";
            // Reached only when the FKDekretyKlucz batch succeeded; a failure here returns false,
            // so FKDokPismaPoz is never attempted.
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception err) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = err.ToString();
                if (pokazujKomunikaty) System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // FKDokPismaPoz depends on both tables made above: its key prefix (OkresO, GrupaDok,
            // SymbDok, NrDok) points at the FKDokPismaWyk primary key, with GrupaDok matched to
            // TypDok. Two separate columns, FKDekretKluczPodst and FKDekretKluczKsieg, each point
            // at FKDekretyKlucz, which is why two constraints with FK1 and FK2 suffixes are
            // declared. The primary key adds NrKol to the parent key, so one FKDokPismaWyk row can
            // own many rows here.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokPismaPoz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokPismaPoz (
                OkresO smallint not null,
                GrupaDok varchar(6) not  null,
                SymbDok varchar(10) not null,
                NrDok varchar(15) not null,
                NrKol smallint not null,
                RodzajInf varchar(5) not null,
                Opis varchar(50) not null,
                Algorytm varchar(5) not null,
                FKDekretKluczPodst varchar(50) null,
                ZStronyPodst varchar(2) not null,
                OkresORozlicz smallint not null,
                RokRozlicz smallint not null,
                MiesRozlicz smallint not null,
                NrRozlicz varchar(50) not null,
                KwotaPodst decimal(12,2) not null,
                DataDokPodst datetime null,
                NrDokPodst varchar(30) null,
                TerminPlatnosci datetime null,
                DataNalicz datetime null,
                CzyZaksieg char(1) not null,
                OkresOKsieg smallint null,
                RdRejestru varchar(2) null,
                KwotaKod varchar(15) null,
                SyKlasyfPoz varchar(10) null,
                FkDekretKluczKsieg varchar(50) null,
                ZStronyKsieg varchar(2) not null,
                NrPozRozrKsieg smallint not null,
                KwotaDok decimal(12,2) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokPismaPoz
                add constraint FKDokPismaPoz_PK primary key clustered 
                (OkresO, GrupaDok, SymbDok, NrDok, NrKol)
            alter table FKDokPismaPoz
                add constraint FKRejestryRodzaje_FKDokPismaPoz_FK1 foreign key 
                    (OkresOKsieg, RdRejestru)
                references FKRejestryRodzaje
                    (OkresO, RdRejestru)
                    on update no action on delete no action
            alter table FKDokPismaPoz
                add constraint FKKwotyDoDekretacji_FKDokPismaPoz_FK1 foreign key 
                    (OkresOKsieg, KwotaKod)
                references FKKwotyDoDekretacji
                    (OkresO, KwotaKod)
                    on update no action on delete no action
            alter table FKDokPismaPoz
                add constraint FKKlasyfikatoryPozDok_FKDokPismaPoz_FK1 foreign key 
                    (OkresO, RdRejestru, SyKlasyfPoz)
                references FKKlasyfikatoryPozDok
                    (OkresO, RdRejestru, SyKlasyfPoz)
                    on update no action on delete no action
            alter table FKDokPismaPoz
                add constraint FKDekretyKlucz_FKDokPismaPoz_FK1 foreign key 
                    (FKDekretKluczPodst)
                references FKDekretyKlucz
                    (FKDekretKlucz)
                    on update no action on delete no action
            alter table FKDokPismaPoz
                add constraint FKDekretyKlucz_FKDokPismaPoz_FK2 foreign key 
                    (FKDekretKluczKsieg)
                references FKDekretyKlucz
                    (FKDekretKlucz)
                    on update no action on delete no action
            alter table FKDokPismaPoz
                add constraint FKDokPismaWyk_FKDokPismaPoz_FK1 foreign key 
                    (OkresO, GrupaDok, SymbDok, NrDok)
                references FKDokPismaWyk
                    (OkresO, TypDok, SymbDok, NrDok)
                    on update no action on delete no action
            end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception err) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = err.ToString();
                if (pokazujKomunikaty) System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Reached only after all three batches succeeded; the true result also depends on this
            // closing DajSingleMode call succeeding.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Creates four tables as two parent-child pairs, FKRozrachunkiFunkcje before
        /// FKRozrachunkiFunkcjeJez and FKRozrachunkiWzorce before FKRozrachunkiWzorceSzablony,
        /// because each child batch declares a foreign key to its parent. As in Wersja2_58, the
        /// first failing batch ends the method with false.
        /// </summary>
        private bool Wersja2_59 () {
            splash.Napis = "Zmieniam struktury do wersji 2.59";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList tabele = new ArrayList();
            ArrayList struktury = new ArrayList();
            string zapytanie;

            // FKRozrachunkiFunkcje has only a primary key on (WzrRozrRodz, NrFunkcji) and no
            // foreign keys, so this batch depends on no other table.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRozrachunkiFunkcje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRozrachunkiFunkcje (
                WzrRozrRodz varchar(10) not null,
                NrFunkcji smallint not null,
                TypKol char(1) not  null,
                RozrFunNzRaport1 varchar(30) not null,
                RozrFunNzRaport2 varchar(30) not null,
                RozrFunFunkcjaNz varchar(60) not null,
                IloscZnakow smallint not null,
                CzySort bit not null,
                CzyKluczSumy bit not null,
                CzyTylko1Wiersz bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKRozrachunkiFunkcje
                add constraint FKRozrachunkiFunkcje_PK primary key clustered 
                (WzrRozrRodz, NrFunkcji)
            end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception err) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = err.ToString();
                if (pokazujKomunikaty) System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The link to FKRozrachunkiFunkcje cascades on update and delete: deleting a
            // (WzrRozrRodz, NrFunkcji) row there removes its rows here for every SyJezyka, and
            // changing that key changes them as well. The link to XJezyki uses no action, so a
            // language still referenced here cannot be deleted from XJezyki.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRozrachunkiFunkcjeJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRozrachunkiFunkcjeJez (
                WzrRozrRodz varchar(10) not null,
                NrFunkcji smallint not null,
                SyJezyka varchar(3) not null,
                RozrFunNzRaport1 varchar(30) not null,
                RozrFunNzRaport2 varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKRozrachunkiFunkcjeJez
                add constraint FKRozrachunkiFunkcjeJez_PK primary key clustered 
                (WzrRozrRodz, NrFunkcji, SyJezyka)
            alter table FKRozrachunkiFunkcjeJez
                add constraint FKRozrachunkiFunkcje_FKRozrachunkiFunkcjeJez_FK1 foreign key 
                    (WzrRozrRodz, NrFunkcji)
                references FKRozrachunkiFunkcje
                    (WzrRozrRodz, NrFunkcji)
                    on update cascade on delete cascade
            alter table FKRozrachunkiFunkcjeJez
                add constraint XJezyki_FKRozrachunkiFunkcjeJez_FK1 foreign key 
                    (SyJezyka)
                references XJezyki
                    (SyJezyka)
                    on update no action on delete no action
            end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception err) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = err.ToString();
                if (pokazujKomunikaty) System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The primary key spans four columns including WzrRozrRodz, but the only foreign key
            // is OkresO to XOkresy, so WzrRozrRodz is not checked against FKRozrachunkiFunkcje.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRozrachunkiWzorce') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRozrachunkiWzorce (
                OkresO smallint not null,
                Operat varchar(10) not null,
                WzrRozrSymb varchar(30) not null,
                WzrRozrRodz varchar(10) not null,
                WzrRozrNazwa varchar(120) not null,
                WzrRozrOpis varchar(512) not null,
                WzrRozrInfo char(1) not null,
                WzrRozrAtrybut char(1) not null,
                WzrRozrIlZnakow smallint not null,
                CzyWpisInstalacyjny bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKRozrachunkiWzorce
                add constraint FKRozrachunkiWzorce_PK primary key clustered 
                (OkresO, Operat, WzrRozrSymb, WzrRozrRodz)
            alter table FKRozrachunkiWzorce
                add constraint XOkresy_FKRozrachunkiWzorce_FK1 foreign key 
                    (OkresO)
                references XOkresy
                    (OkresO)
                    on update no action on delete no action
            end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception err) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = err.ToString();
                if (pokazujKomunikaty) System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The primary key adds NrKolWyd and NrWierszaWyd to the four key columns of
            // FKRozrachunkiWzorce, so one parent row can own many rows here, and the cascading
            // foreign key carries deletes and key changes of that parent row to all of them.
            // NrFunkcji gets no foreign key in this batch.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRozrachunkiWzorceSzablony') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRozrachunkiWzorceSzablony (
                OkresO smallint not null,
                Operat varchar(10) not null,
                WzrRozrSymb varchar(30) not null,
                WzrRozrRodz varchar(10) not null,
                NrKolWyd smallint not null,
                NrWierszaWyd smallint not null,
                NrFunkcji smallint not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKRozrachunkiWzorceSzablony
                add constraint FKRozrachunkiWzorceSzablony_PK primary key clustered 
                (OkresO, Operat, WzrRozrSymb, WzrRozrRodz, NrKolWyd, NrWierszaWyd)
            alter table FKRozrachunkiWzorceSzablony
                add constraint FKRozrachunkiWzorce_FKRozrachunkiWzorce_FK1 foreign key 
                    (OkresO, Operat, WzrRozrSymb, WzrRozrRodz)
                references FKRozrachunkiWzorce
                    (OkresO, Operat, WzrRozrSymb, WzrRozrRodz)
                    on update cascade on delete cascade
            end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception err) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = err.ToString();
                if (pokazujKomunikaty) System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Adds NrPozycjiRozrPodst to FKDokPismaPoz, the table that Wersja2_58 creates, then
        /// creates FKDokPismaRejestry. The column goes through analBazy.DodajPolaDoTabeli instead
        /// of raw SQL, and a false result there ends the method before the table batch runs.
        /// </summary>
        private bool Wersja2_60 () {
            splash.Napis = "Zmieniam struktury do wersji 2.60";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList polaTabeli = new ArrayList();
            ArrayList struktury = new ArrayList();
            string zapytanie;
            
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(27, "NrPozycjiRozrPodst", "smallint", 16, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("FKDokPismaPoz", polaTabeli)) return false;

            // FKDokPismaRejestry has a three-column primary key and no foreign keys, so this batch
            // depends on no other table; an existing table with that name skips the whole block.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokPismaRejestry') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokPismaRejestry (
                TypDok varchar(6) not null,
                SymbDok varchar(10) not null,
                RodzSySlow char(1) not  null,
                Opis varchar(50) not null,
                ObowDo datetime null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokPismaRejestry
                add constraint FKDokPismaRejestry_PK primary key clustered 
                (TypDok, SymbDok, RodzSySlow)
            end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception err) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = err.ToString();
                if (pokazujKomunikaty) System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Creates only XSlObiektyDekretacjiKP_VAT, with the same guarded batch and transaction
        /// handling as the steps above.
        /// </summary>
        private bool Wersja2_61 () {
            splash.Napis = "Zmieniam struktury do wersji 2.61";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList polaTabeli = new ArrayList();
            ArrayList struktury = new ArrayList();
            string zapytanie;

            // The key (OkresO, KodKlucza, OdMca) allows several rows for one KodKlucza within an
            // OkresO, told apart by OdMca. No foreign keys are declared.
            zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSlObiektyDekretacjiKP_VAT') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSlObiektyDekretacjiKP_VAT (
                OkresO smallint not null,
                KodKlucza varchar(7) not null,
                OdMca smallint not null,
                PozVAT varchar(5) not  null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XSlObiektyDekretacjiKP_VAT
                add constraint XSlObiektyDekretacjiKP_VAT_PK primary key clustered 
                (OkresO, KodKlucza, OdMca)
            end
            ";
            try {
                baza.OtworzTransakcje();
                baza.PolBezW(zapytanie);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception err) {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = err.ToString();
                if (pokazujKomunikaty) System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                return false;
            }
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Runs no SQL of its own: the definitions of three XSlKth columns go to
        /// analBazy.ZmienDefPol together in one list, and a false result from that call returns
        /// false.
        /// </summary>
        private bool Wersja2_62 () {
            splash.Napis = "Zmieniam struktury do wersji 2.62";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList polaTabeli = new ArrayList();
            ArrayList struktury = new ArrayList();

            polaTabeli.Add(new DefPolTabeli(0, "SyKraj", "varchar", 2, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(0, "IdPocztaMiejsc", "smallint", 16, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(0, "IdMiejscowosc", "smallint", 16, 0, 0, "", true));
            if (!analBazy.ZmienDefPol("XSlKth", polaTabeli)) return false;


            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Adds one column to FKDokNag and nine to FKDokPoz, then declares a foreign key from
        /// FKDokPoz.SyFunKwVat to FKFunKwVat. The key has to come last, since SyFunKwVat is among
        /// the columns added just before it; if adding the columns fails, the method returns false
        /// and DodajFK is never called.
        /// </summary>
        private bool Wersja2_63 () {
            splash.Napis = "Zmieniam struktury do wersji 2.63";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList polaTabeli = new ArrayList();
            ArrayList struktury = new ArrayList();

            // FKDokNag
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(41, "CzyVatWgPozycji", "bit", 1, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("FKDokNag", polaTabeli)) return false;

            // The same list is reused, so Clear is needed here: without it the FKDokNag column
            // above would be passed again, this time for FKDokPoz.
            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(24, "SyFunKwVat", "varchar", 10, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(25, "RokVatNalezny", "smallint", 4, 0, 0, "", false, "0"));
            polaTabeli.Add(new DefPolTabeli(26, "MiesiacVatNalezny", "smallint", 4, 0, 0, "", false, "0"));
            polaTabeli.Add(new DefPolTabeli(27, "DataObVatNalezny", "datetime", 8, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(28, "CzyVatNalezny", "bit", 4, 0, 0, "", false, "0"));
            polaTabeli.Add(new DefPolTabeli(29, "RokVatNaliczony", "smallint", 4, 0, 0, "", false, "0"));
            polaTabeli.Add(new DefPolTabeli(30, "MiesiacVatNaliczony", "smallint", 4, 0, 0, "", false, "0"));
            polaTabeli.Add(new DefPolTabeli(31, "DataObVatNaliczony", "datetime", 8, 0, 0, "", true));
            polaTabeli.Add(new DefPolTabeli(32, "CzyVatNaliczony", "bit", 4, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("FKDokPoz", polaTabeli)) return false;

            // Cleared again so that DodajFK receives only the key; the ArrayList now holds a
            // KluczeObce entry in place of the DefPolTabeli entries.
            polaTabeli.Clear();
            polaTabeli.Add(new KluczeObce ("FK_FKFunKwVat_FKDokPoz_FK1", "FKFunKwVat", 
                "SyFunKwVat", "no action", "no action"));
            if (!analBazy.DodajFK("FKDokPoz", polaTabeli)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Changes no schema: it fills blank PodstDodat values in KPWyplatySkladniki from the
        /// matching KPWyplatyOsoby row. Unlike the other steps, these reads and updates are not
        /// wrapped in OtworzTransakcje, and no exception is caught here.
        /// </summary>
        private bool Wersja2_64 () {
            splash.Napis = "Zmieniam struktury do wersji 2.64";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList polaTabeli = new ArrayList();
            ArrayList struktury = new ArrayList();

            // Selects rows whose PodstDodat is a single space, the value the loop fills in. The
            // queries below pass parameters as a flat object array read in groups of three, value,
            // DbType and a number, matched in order to @0, @1 and so on.
            DataTable tabKPpozycje = baza.PolDajDT_DA("select * from KPWyplatySkladniki where PodstDodat=' '");
            int licznik = 0;
            // Worked example: if three rows come back here and KPWyplatyOsoby has a matching row
            // for two of them, those two are updated and licznik ends at 2, while the third keeps
            // its blank value.
            foreach (DataRow wierszP in tabKPpozycje.Rows) {
                // Looks the person up by eight columns: OkresO, RejestrLP, RokObrach, McObrach,
                // NrListy, NrEwid, NrUmowyWyplaty and TypUmowy. RejestrLP and TypUmowy are passed
                // as their first character only, and NrUmowyWyplaty takes its own length as the
                // third value of its group.
                DataTable tabOsoba = baza.PolDajDT_DA("select * from KPWyplatyOsoby where OkresO=@0 AND RejestrLP=@1 AND RokObrach=@2 AND McObrach=@3 AND NrListy=@4 AND NrEwid=@5 AND NrUmowyWyplaty=@6 AND TypUmowy=@7",
                    new object[] { int.Parse(wierszP["OkresO"].ToString()), DbType.Int16, 16,
                     wierszP["RejestrLP"].ToString()[0], DbType.StringFixedLength, 1,
                     int.Parse(wierszP["RokObrach"].ToString()), DbType.Int16, 16,
                     int.Parse(wierszP["McObrach"].ToString()), DbType.Int16, 16,
                     int.Parse(wierszP["NrListy"].ToString()), DbType.Int16, 16,
                     int.Parse(wierszP["NrEwid"].ToString()), DbType.Int32, 16,
                     wierszP["NrUmowyWyplaty"].ToString(), DbType.AnsiString,wierszP["NrUmowyWyplaty"].ToString().Length,
                     wierszP["TypUmowy"].ToString()[0], DbType.StringFixedLength, 1});
                // A null result or an empty table both mean no matching person, and such a row is
                // skipped without being counted.
                if (tabOsoba != null && tabOsoba.Rows.Count > 0) {
                    // Only the first matching row is used when several match. Its PodsDodat column
                    // is copied as one character into PodstDodat, and the update picks the target
                    // row by OkresO, RejestrLP, RokObrach, McObrach, NrListy and IdPozycjiLP, not
                    // by NrEwid.
                    DataRow ro = tabOsoba.Rows[0];
                    // uzupełniamy PodstDodat z "osoby"
                    baza.PolBezW(@"update KPWyplatySkladniki set PodstDodat=@0  " +
                        "where OkresO=@1 and RejestrLP=@2 and RokObrach=@3 and McObrach=@4 " +
                        "and NrListy=@5 and IdPozycjiLP=@6",
                        new object[] { ro["PodsDodat"].ToString()[0], DbType.AnsiStringFixedLength, 1,
                            int.Parse(wierszP["OkresO"].ToString()), DbType.Int16, 16,
                            wierszP["RejestrLP"].ToString()[0], DbType.StringFixedLength, 1,
                            int.Parse(wierszP["RokObrach"].ToString()), DbType.Int16, 16,
                            int.Parse(wierszP["McObrach"].ToString()), DbType.Int16, 16,
                            int.Parse(wierszP["NrListy"].ToString()), DbType.Int16, 16,
                            int.Parse(wierszP["IdPozycjiLP"].ToString()), DbType.Int32, 32});
                    // Counts rows for which an update was issued; the result of PolBezW is not
                    // checked.
                    licznik++;
                }
            }
            // The summary appears only when at least one row was updated and pokazujKomunikaty is
            // true; with licznik at 0 the step ends silently. A rerun selects only rows that are
            // still blank, so rows already filled with a non-blank value are not touched again.
            if (licznik > 0 &&  pokazujKomunikaty) System.Windows.Forms.MessageBox.Show("Funkcja wykonana." 
                + Environment.NewLine + "W KPWyplatySkladniki poprawiono " + licznik.ToString()
                + " pozycji (uzupełniono PodstDodat wg KPWyplatyOsoby)");


            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Passes a single new definition of LimitDni in KPLimityAbsPrac to analBazy.ZmienDefPol;
        /// the method returns true only when that call and both DajSingleMode calls succeed.
        /// </summary>
        private bool Wersja2_65 () {
            splash.Napis = "Zmieniam struktury do wersji 2.65";
            if (!analBazy.DajSingleMode(true)) return false;
            ArrayList polaTabeli = new ArrayList();
            ArrayList struktury = new ArrayList();

            polaTabeli.Clear();
            polaTabeli.Add(new DefPolTabeli(0, "LimitDni", "decimal", 0, 7, 3, "", false, ""));
            if (!analBazy.ZmienDefPol("KPLimityAbsPrac", polaTabeli)) return false;
            
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
    }
}

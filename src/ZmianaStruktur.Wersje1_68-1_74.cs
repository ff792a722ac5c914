/*
 * Brings the database schema up through versions 1.68 to 1.74, one method per version, each named
 * by the text it puts in splash.Napis. Every method first calls analBazy.DajSingleMode(true). It
 * then applies its changes in one of two ways: analBazy helpers that rename, redefine, add or drop
 * columns and keys, or T-SQL batches passed to baza.PolBezW. It ends with DajSingleMode(false) and
 * returns true. A failed step returns false at once, so the closing DajSingleMode(false) is
 * reached only when every step succeeds. A batch exception is caught, its full text kept in
 * ostatniKomunikat, and shown in a message box only when pokazujKomunikaty is set.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Infra;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Reworks KPSlSklZUS and KPSlTytUZUS, renames the NFZ code columns, redefines two
        /// KPEUslugiRaport fields, creates three ZUS tables and rewrites two symbol values in
        /// XSLSKPL. The order is fixed by dependencies between the steps. UsunFKMiedzyTabelami runs
        /// on the table pair before KodTytulu is renamed in both. The key on KodUbZUS is added back
        /// only after both renames. The SQL batch also refers to KPSlTytUZUS(KodUbZUS), a column
        /// that exists only after the rename.
        /// </summary>
        bool Wersja1_68()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.68";
            // If this first call fails, nothing in this method has been changed yet, so returning
            // false leaves the schema as it was.
            if (!analBazy.DajSingleMode(true)) return false;

            // listaPol is reused for every helper call below and cleared before each. Depending on
            // the call it holds DefPolTabeli definitions, plain column names or a KluczeObce
            // entry, so its contents must match what the next call takes.
            ArrayList listaPol = new ArrayList();

            //KPSlSklZUS - struktura zmieniona
            listaPol.Clear();
            // Unlike every later step, this call is not inside an if, so the method goes on
            // whatever it reports.
            analBazy.UsunFKMiedzyTabelami("KPSlTytUZUS", "KPSlSklZUS");
            // Both renames in KPSlSklZUS must come before the next steps, because those already
            // use the new names StatusUb and KodUbZUS.
            if (!analBazy.ZmienNazweKolumny("KPSlSklZUS", "KodTytulu", "KodUbZUS")) return false;
            if (!analBazy.ZmienNazweKolumny("KPSlSklZUS", "Status", "StatusUb")) return false;

            listaPol.Clear();
            // Redefines only StatusUb, as char of length 1. The definition uses the new name, so
            // it depends on the rename just above.
            listaPol.Add(new DefPolTabeli(0, "StatusUb", "char", 1, 0, 0, "", false, ""));
            if (!analBazy.ZmienDefPol("KPSlSklZUS", listaPol)) return false;

            listaPol.Clear();
            // DataZmiany is added with getdate() in the last argument. It has to exist before the
            // primary key change below, which includes it as the fourth column.
            listaPol.Add(new DefPolTabeli(5, "DataZmiany", "datetime", 8, 0, 0, "", false, "getdate()"));
            if (!analBazy.DodajPolaDoTabeli("KPSlSklZUS", listaPol)) return false;

            listaPol.Clear();
            // For the key change the list holds plain column names in key order rather than
            // DefPolTabeli objects.
            listaPol.Add("KodUbZUS");
            listaPol.Add("StatusUb");
            listaPol.Add("TypSkladki");
            listaPol.Add("DataZmiany");
            if (!analBazy.ZmienPKTabeli("KPSlSklZUS", listaPol)) return false;

            listaPol.Clear();
            // For the removal only the name in each DefPolTabeli matters to the reader. The other
            // arguments are zeros, empty strings and false. The removal comes after the key
            // change, so none of these six columns is in the new key.
            listaPol.Add(new DefPolTabeli(0, "Rok", "", 0, 0, 0, "", false, ""));
            listaPol.Add(new DefPolTabeli(0, "UdzialPlatnik", "", 0, 0, 0, "", false, ""));
            listaPol.Add(new DefPolTabeli(0, "UdzialUbezp", "", 0, 0, 0, "", false, ""));
            listaPol.Add(new DefPolTabeli(0, "KodSklPlatnik", "", 0, 0, 0, "", false, ""));
            listaPol.Add(new DefPolTabeli(0, "KodSklUbezp", "", 0, 0, 0, "", false, ""));
            listaPol.Add(new DefPolTabeli(0, "KodDniUbezp", "", 0, 0, 0, "", false, ""));
            if (!analBazy.UsunPolaTabeli("KPSlSklZUS", listaPol)) return false;

            // KPSlTytUZUS gets the same rename, so both ends of the key added below use KodUbZUS.
            if (!analBazy.ZmienNazweKolumny("KPSlTytUZUS", "KodTytulu", "KodUbZUS")) return false;

            listaPol.Clear();
            // The name follows the pattern of the SQL-created keys in this file: parent table
            // first, then child, then FK1. The two CASCADE arguments correspond to "on update
            // CASCADE on delete CASCADE" in those batches.
            listaPol.Add(new KluczeObce("KPSlTytUZUS_KPSLSklZUS_FK1", "KPSlTytUZUS", "KodUbZUS", "CASCADE", "CASCADE"));
            // Added only after both renames, since the entry names KPSlTytUZUS and KodUbZUS while
            // KPSlSklZUS, the table passed here, carries KodUbZUS only since the rename above.
            if (!analBazy.DodajFK("KPSlSklZUS", listaPol)) return false;


            //KPNFZPrac i KPNFZExp
            if (!analBazy.ZmienNazweKolumny("KPNFZPrac", "KodNFZ", "KodNFZNum")) return false;
            // The second rename runs only if the first succeeded, so a failure here leaves
            // KPNFZPrac renamed and KPNFZExp not.
            if (!analBazy.ZmienNazweKolumny("KPNFZExp", "KodNFZ", "KodNFZNum")) return false;

            //KPEUslugiRaport
            listaPol.Clear();
            // These two definitions use the eight-argument DefPolTabeli form, with no final
            // argument after false, unlike every other DefPolTabeli in this file. NrEwid becomes
            // int and NrKol smallint.
            listaPol.Add(new DefPolTabeli(0, "NrEwid", "int", 8, 0, 0, "0", false));
            listaPol.Add(new DefPolTabeli(0, "NrKol", "smallint", 4, 0, 0, "0", false));
            if (!analBazy.ZmienDefPol("KPEUslugiRaport", listaPol)) return false;
            
            //Dodanie tablic KPSlTytUZUSDef, KPKUPiCUZUS, KPKUPiCSklZUS
            string bs = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPSlTytUZUSDef') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPSlTytUZUSDef (
                KodUbZUS varchar(10) not null,
                TypSkladki varchar(2) not null,
                OdDnia datetime not null,
                KodProcSklPlatnik varchar(8) not null,
                KodProcSklUbezp varchar(8) not null,
                KluczPodstawy varchar(8) not null,
                KodSklPlatnik varchar(8) not null,
                KodSklUbezp varchar(8) not null,
                KodDniUbezp varchar(8) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPSlTytUZUSDef
                add constraint KPSlTytUZUSDef_PK primary key clustered 
                (KodUbZUS, TypSkladki, OdDnia)  
            alter table KPSlTytUZUSDef
                add constraint KPSlTytUZUS_KPSlTytUZUSDef_FK1 foreign key 
                    (KodUbZUS)
                 references KPSlTytUZUS (KodUbZUS) 
                    on update CASCADE on delete CASCADE   
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKUPiCUZUS') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKUPiCUZUS (
                TypUmowy char(1) not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                KodUbZUS varchar(10) not null,
                OkresOd datetime not null,
                OkresDo datetime null,
                StatusUb char(1) not null,
                KodNFZ varchar(7) not null,
                UbPodstDodat char(1) not null,
                UbezpieczPrzerwa char(1) not null,
                DataDokZglosz datetime null,
                DataDokWyrej datetime null,
                KodZUSPrzerwy varchar(3) not null,
                KodAbsUbDodat varchar(8) not null,
                OpisPrzyczynyUbDod varchar(50) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKUPiCUZUS
                add constraint KPKUPiCUZUS_PK primary key clustered 
                (TypUmowy, NrEwid, NrUmowy, KodUbZUS, OkresOd)  
            alter table KPKUPiCUZUS
                add constraint KPKUPiC_KPKUPiCUZUS_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC (TypUmowy, NrEwid, NrUmowy) 
                    on update no action on delete no action   
            alter table KPKUPiCUZUS
                add constraint KPSlTytUZUS_KPKUPiCUZUS_FK1 foreign key 
                    (KodUbZUS)
                 references KPSlTytUZUS (KodUbZUS) 
                    on update no action on delete no action   
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKUPiCSklZUS') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKUPiCSklZUS (
                NrEwid int not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                KodUbZUS varchar(10) not null,
                OkresOd datetime not null,
                TypSkladki varchar(2) not null,
                DataZmiany datetime not null,
                ObowUbezp char(1) not null,
                ObowPlatnik char(1) not null,
                TypZapisu char(1) not null,
                DataWaznosci datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKUPiCSklZUS
                add constraint KPKUPiCSklZUS_PK primary key clustered 
                (NrEwid, TypUmowy, NrUmowy, KodUbZUS, OkresOd, TypSkladki, DataZmiany)  
            alter table KPKUPiCSklZUS
                add constraint KPKUPiCUZUS_KPKUPiCSklZUS_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy, KodUbZUS, OkresOd)
                 references KPKUPiCUZUS (TypUmowy, NrEwid, NrUmowy, KodUbZUS, OkresOd) 
                    on update CASCADE on delete CASCADE   
            end

            ";
            // The batch creates KPSlTytUZUSDef, KPKUPiCUZUS and KPKUPiCSklZUS. Each is guarded by
            // a dbo.sysobjects lookup with OBJECTPROPERTY IsUserTable, so a table that already
            // exists is skipped together with its constraints. KPKUPiCSklZUS comes last because
            // its foreign key points at the five-column primary key of KPKUPiCUZUS. Of its two
            // cascading keys, the one from KPSlTytUZUSDef refers to KPSlTytUZUS(KodUbZUS).
            try
            {
                baza.PolBezW(bs);
            }
            catch (Exception ex)
            {
                // ex.ToString() keeps the exception type, message and stack trace, not just the
                // message, so ostatniKomunikat holds all of it.
                ostatniKomunikat = ex.ToString();
                // Without pokazujKomunikaty the text is only stored, and the false return is the
                // only sign of failure.
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                // Returning here skips the XSLSKPL updates and the DajSingleMode(false) call.
                return false;
            }

            //Zmiana skrótów na OPerowe - w slownikach
            try
            {
                // Rows already rewritten no longer match the where clause, so running these
                // updates again changes nothing. For example, a row with SySlowSkPl 'A' and
                // TypSkPl 'O' is left alone.
                baza.PolBezW("update XSLSKPL set TypSkPl = 'O' where SySlowSkPl = 'A' and TypSkPl = 'K'");
                baza.PolBezW("update XSLSKPL set TypSkPl = 'RP' where SySlowSkPl = 'R' and TypSkPl = 'RO'");
            }
            catch (Exception ex)
            {
                // Both updates share this handler, so the stored text does not say which of the
                // two statements failed.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Reached only when every step above returned true and no batch threw.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Redefines the single column TypUmowy of KPPlanUrlopu as char of length 1. Its
        /// DefPolTabeli is the only one in this file with true as the eighth argument.
        /// </summary>
        bool Wersja1_69()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.69";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList listaPol = new ArrayList();

            listaPol.Clear();
            listaPol.Add(new DefPolTabeli(0, "TypUmowy", "char", 1, 0, 0, "", true, ""));
            // No SQL batch runs in this version, so the helper's bool result is the only failure
            // signal and ostatniKomunikat is not set here.
            if (!analBazy.ZmienDefPol("KPPlanUrlopu", listaPol)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Adds OkresR to KPCzPBilans and makes it part of the primary key. It then creates
        /// algorithm, ZUS registration and declaration tables, and replaces KPRodzina with
        /// XKOPRodzina. The SQL runs as four separate batches, each with its own catch, so a
        /// failure in a later batch leaves tables from earlier batches in place.
        /// </summary>
        bool Wersja1_70()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.70";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList listaPol = new ArrayList();

            listaPol.Clear();
            // OkresR is added with "0" in the last argument. It has to exist before the key change
            // below, which lists it last.
            listaPol.Add(new DefPolTabeli(7, "OkresR", "smallint", 4, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("KPCzPBilans", listaPol)) return false;

            listaPol.Clear();
            // New key order: NrEwid, Rok, Miesiac, PodstDodat, TypUmowy, NrUmowy, NrKal, OkresR.
            // After this, two rows equal in the first seven columns can both exist if one has
            // OkresR 0 and the other 1.
            listaPol.Add("NrEwid");
            listaPol.Add("Rok");
            listaPol.Add("Miesiac");
            listaPol.Add("PodstDodat");
            listaPol.Add("TypUmowy");
            listaPol.Add("NrUmowy");
            listaPol.Add("NrKal");
            listaPol.Add("OkresR");
            if (!analBazy.ZmienPKTabeli("KPCzPBilans", listaPol)) return false;

            string bs = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPSlAlgorytm') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPSlAlgorytm (
                NrAlgorytmu smallint not null,
                NazwaAlgorytmu varchar(255) not null,
                Par1_typ char(1) not null,
                Par1_Format varchar(10) not null,
                Par1_Opis varchar(40) not null,
                Par2_Typ char(1) not null,
                Par2_Format varchar(10) not null,
                Par2_Opis varchar(40) not null,
                Par3_Typ char(1) not null,
                Par3_Format varchar(10) not null,
                Par3_Opis varchar(40) not null,
                Par4_Typ char(1) not null,
                Par4_Format varchar(10) not null,
                Par4_Opis varchar(40) not null,
                Par5_Typ char(1) not null,
                Par5_Format varchar(10) not null,
                Par5_Opis varchar(40) not null,
                Par6_Typ char(1) not null,
                Par6_Format varchar(10) not null,
                Par6_Opis varchar(40) not null,
                Par7_Typ char(1) not null,
                Par7_Format varchar(10) not null,
                Par7_Opis varchar(40) not null,
                Par8_Typ char(1) not null,
                Par8_Format varchar(10) not null,
                Par8_Opis varchar(40) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPSlAlgorytm
                add constraint KPSlAlgorytm_PK primary key clustered 
                (NrAlgorytmu)   
            end

            ";
            // The first batch creates KPSlAlgorytm alone, keyed by NrAlgorytmu, with eight groups
            // of Typ, Format and Opis columns. It runs first because KPAlgorytmy in the next batch
            // references it.
            try
            {
                baza.PolBezW(bs);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }


            // bs is reused for the next batch, which creates KPAlgorytmy. Its foreign key on
            // NrAlgorytmu needs KPSlAlgorytm from the batch above.
            bs = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPAlgorytmy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPAlgorytmy (
                IdAlgorytmu smallint not null,
                DataZmiany datetime not null,
                KodSkladn varchar(8) not null,
                SysWynagr varchar(7) not null,
                KodSklPodstawy varchar(8) not null,
                NrAlgorytmu smallint not null,
                KodSklIlosc varchar(8) not null,
                Wart_Par1 varchar(10) not null,
                Wart_Par2 varchar(10) not null,
                Wart_Par3 varchar(10) not null,
                Wart_Par4 varchar(10) not null,
                Wart_Par5 varchar(10) not null,
                Wart_Par6 varchar(10) not null,
                Wart_Par7 varchar(10) not null,
                Wart_Par8 varchar(10) not null,
                WagaOpis varchar(50) not null,
                WagaWyrazenie varchar(50) not null,
                IloscMcyWstecz smallint not null,
                McStartowy smallint not null,
                KontrolujWynik bit not null,
                OkresKontrolny char(1) not null,
                SklZakresuWyniku varchar(17) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPAlgorytmy
                add constraint KPAlgorytmy_PK primary key clustered 
                (IdAlgorytmu, DataZmiany)
            alter table KPAlgorytmy
                add constraint KPSlAlgorytm_KPAlgorytmy_FK1 foreign key 
                    (NrAlgorytmu)
                 references KPSlAlgorytm 
                    (NrAlgorytmu) 
                    on update NO ACTION on delete NO ACTION

            end

            ";
            // KPAlgorytmy is keyed by IdAlgorytmu and DataZmiany, so one IdAlgorytmu can have
            // several rows that differ only in DataZmiany. With NO ACTION, a KPSlAlgorytm row
            // still referenced through NrAlgorytmu cannot be deleted or have its number changed.
            try
            {
                baza.PolBezW(bs);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Creates KPZUSDokZglosz, KPSlOswiadczenia and KPKOPOswiadczRok. KPKOPOswiadczRok
            // references KPSlOswiadczenia on (Dotyczy, NrOswiadczenia), the latter's whole primary
            // key, so the two must be created in this order. KPZUSDokZglosz has no foreign key and
            // can stand anywhere in the batch.
            bs = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPZUSDokZglosz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPZUSDokZglosz (
                SyForm varchar(7) not null,
                DataDokZglosz datetime not null,
                NrEwid int not null,
                LpCzR smallint not null,
                Pesel char(11) not null,
                NIPZUS char(10) not null,
                InnyDokTozsam char(10) not null,
                NazwiskoZUS char(31) not null,
                Imie1ZUS char(22) not null,
                DataUrodz datetime not null,
                KodPokrewZUS char(2) not null,
                CzyUtrzymOsUbezp char(1) not null,
                CzyWspolneGospDom char(1) not null,
                KodStNiepelnospr char(1) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPZUSDokZglosz
                add constraint KPZUSDokZglosz_PK primary key clustered 
                (SyForm, DataDokZglosz, NrEwid, LpCzR)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPSlOswiadczenia') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPSlOswiadczenia (
                Dotyczy char(1) not null,
                NrOswiadczenia smallint not null,
                Opis varchar(80) not null,
                FormatInf char(1) not null,
                ListaWartosci varchar(255) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPSlOswiadczenia
                add constraint KPSlOswiadczenia_PK primary key clustered 
                (Dotyczy, NrOswiadczenia)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPKOPOswiadczRok') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPKOPOswiadczRok (
                NrEwid int not null,
                Dotyczy char(1) not null,
                RokPodatkowy smallint not null,
                NrOswiadczenia smallint not null,
                DataOswiadczenia datetime not null,
                FormatInf char(1) not null,
                Tekst varchar(50) not null,
                WartLiczba decimal(10,3) not null,
                WartBit bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPKOPOswiadczRok
                add constraint KPKOPOswiadczRok_PK primary key clustered 
                (NrEwid, Dotyczy, RokPodatkowy, NrOswiadczenia)
            alter table KPKOPOswiadczRok
                add constraint KPSlOswiadczenia_KPKOPOswiadczRok_FK1 foreign key 
                    (Dotyczy, NrOswiadczenia)
                 references KPSlOswiadczenia
                    (Dotyczy, NrOswiadczenia) 
                    on update NO ACTION on delete NO ACTION
            end

            ";
            try
            {
                baza.PolBezW(bs);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // KPRodzina is dropped whenever it is a user table, even if XKOPRodzina already
            // exists. Nothing in this batch copies its rows anywhere. XKOPRodzina is keyed by
            // (SySlow, NrEwid, LpCzR), and its foreign key on (NrEwid, SySlow) requires a matching
            // XKOP row for every row inserted.
            bs = @"
            if exists
            (select * from dbo.sysobjects where id = object_id('KPRodzina') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                drop table KPRodzina
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XKOPRodzina') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XKOPRodzina (
                SySlow varchar(3) not null,
                NrEwid int not null,
                LpCzR smallint not null,
                KodPokrew varchar(2) not null,
                Nazwisko varchar(50) not null,
                Imie1 varchar(15) not null,
                Imie2 varchar(15) not null,
                Pesel varchar(20) not null,
                NIP varchar(20) not null,
                DataUrodz datetime not null,
                TypDokum varchar(7) not null,
                NrDokum varchar(15) not null,
                InnyAdresZam bit not null,
                AdStKraj varchar(2) null,
                AdStNrMiasta smallint null,
                AdStNrPoczta smallint null,
                AdStKod varchar(15) not null,
                AdStUlica varchar(50) not null,
                AdStNrDomu varchar(10) not null,
                AdStNrMiesz varchar(10) not null,
                CzyUtrzymOsUbezp char(1) not null,
                CzyWspGospDom char(1) not null,
                KodStNiepelnospr char(1) not null,
                DataOdNiepelnospr datetime null,
                DataDoNiepelnospr datetime null,
                CzyUbezpZUS bit not null,
                DataOdZUS datetime null,
                DataDoZUS datetime null,
                DataDokZglosz datetime null,
                DataDokWyrej datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XKOPRodzina
                add constraint XKOPRodzina_PK primary key clustered 
                (SySlow, NrEwid, LpCzR)
            alter table XKOPRodzina
                add constraint XKOP_XKOPRodzina_FK1 foreign key 
                    (NrEwid, SySlow)
                 references XKOP
                    (NrEwid, SySlow) 
                    on update NO ACTION on delete NO ACTION

            end

            ";
            try
            {
                // The drop and the create share one call, so an exception here may come from
                // either part.
                baza.PolBezW(bs);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // Reached only after all four batches and both helper calls succeeded.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Creates only KPCzPOdbiorWolnego, keyed by NrEwid and LpPoz, in one guarded batch.
        /// </summary>
        bool Wersja1_71()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.71";
            if (!analBazy.DajSingleMode(true)) return false;

            // Each foreign key includes a nullable column: LpZapisu in the one to KPCzPEwid,
            // NrAbsencji in the one to KPAbsenc. SQL Server does not check a multi-column foreign
            // key when any of its columns is NULL, so a row may point to a KPCzPEwid entry, a
            // KPAbsenc entry, both, or neither. Each referenced column list must match a primary
            // or unique key of the target table.
            string bs = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPCzPOdbiorWolnego') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPCzPOdbiorWolnego (
                NrEwid int not null,
                LpPoz smallint not null,
                TypZapisu char(1) not null,
                TypUmowy char(1) not null,
                NrUmowy varchar(10) not null,
                LpZapisu int null,
                NrUmowyAbs varchar(10) not null,
                NrAbsencji int null,
                DataOdbioru datetime null,
                GodzWolnego decimal(4,2) not null,
                DecyzjaPracodawcy bit not null,
                Rozliczony bit not null,
                DataBO datetime null,
                BOGodzNadl decimal(8,2) not null,
                BOGodzWolne decimal(8,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPCzPOdbiorWolnego
                add constraint KPCzPOdbiorWolnego_PK primary key clustered 
                (NrEwid, LpPoz)
            alter table KPCzPOdbiorWolnego
                add constraint KPCzPEwid_KPCzPOdbiorWolnego_FK1 foreign key 
                    (NrEwid, TypUmowy, NrUmowy, LpZapisu)
                 references KPCzPEwid
                    (NrEwid, TypUmowy, NrUmowy, LpZapisu) 
                    on update NO ACTION on delete NO ACTION
            alter table KPCzPOdbiorWolnego
                add constraint KPAbsenc_KPCzPOdbiorWolnego_FK1 foreign key 
                    (TypUmowy, Nrewid, NrAbsencji)
                 references KPAbsenc
                    (TypUmowy, Nrewid, NrAbsencji) 
                    on update NO ACTION on delete NO ACTION
            end


            ";
            try
            {
                baza.PolBezW(bs);
            }
            catch (Exception ex)
            {
                // As in the other versions, the text is kept even when no message box is shown, so
                // it can be read after a false return.
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Creates KPTPowEKPLp with sixteen varchar(8) Kod columns. RodzajGodzin alone is its
        /// primary key, so the table holds at most one row per RodzajGodzin value.
        /// </summary>
        bool Wersja1_72()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.72";
            if (!analBazy.DajSingleMode(true)) return false;

            // This table has no foreign keys, so it can be created whether or not any other table
            // from these versions exists.
            string bs = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPTPowEKPLp') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPTPowEKPLp (
                RodzajGodzin char(1) not null,
                KodGodz0 varchar(8) not null,
                KodGodz1_50 varchar(8) not null,
                KodGodz1_100 varchar(8) not null,
                KodGodz1_Noc varchar(8) not null,
                KodGodz2 varchar(8) not null,
                KodGodz3 varchar(8) not null,
                KodGodzWolne varchar(8) not null,
                KodGodzSIN varchar(8) not null,
                KodGodzSwBranz varchar(8) not null,
                KodGodz2ZM varchar(8) not null,
                KodGodz3Zm varchar(8) not null,
                KodGodzSzk1 varchar(8) not null,
                KodGodzSzk2 varchar(8) not null,
                KodGodzSzk3 varchar(8) not null,
                KodGodzSzk4 varchar(8) not null,
                KodGodzNiebezp varchar(8) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPTPowEKPLp
                add constraint KPTPowEKPLp_PK primary key clustered 
                (RodzajGodzin)
            end


            ";
            try
            {
                baza.PolBezW(bs);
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
        /// Redefines only WniosekOperAkcept in KPAbsenc, as varchar of length 10, through
        /// ZmienDefPol rather than SQL.
        /// </summary>
        bool Wersja1_73()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.73";
            if (!analBazy.DajSingleMode(true)) return false;

            ArrayList listaPol = new ArrayList();
            listaPol.Clear();
            listaPol.Add(new DefPolTabeli(0, "WniosekOperAkcept", "varchar", 10, 0, 0, "", false, ""));
            if (!analBazy.ZmienDefPol("KPAbsenc", listaPol)) return false;


            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }

        /// <summary>
        /// Creates four tables in one guarded batch: FKTPKObroty, FKTPKObrotyWaluta, FKSerwisGrupy
        /// and FKSerwisFunkcje. Each has its own existence check, so if only some already exist,
        /// only the missing ones are created.
        /// </summary>
        bool Wersja1_74()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.74";
            if (!analBazy.DajSingleMode(true)) return false;
            // FKTPKObroty is keyed by (OkresO, Rok, Mies, Konto) and references XTPKOpis on
            // (OkresO, Konto). FKTPKObrotyWaluta adds SyWaluty to that key and references both
            // FKTPKObroty on the four shared columns and XWykazWalut on SyWaluty. Every row in it
            // therefore needs an FKTPKObroty row with the same OkresO, Rok, Mies and Konto.
            // FKSerwisFunkcje follows FKSerwisGrupy because its FunSerwGrupa references that
            // table's key.
            string bs = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKTPKObroty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKTPKObroty (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                Konto varchar(30) not null,
                Poziom smallint not null,
                KontoDekret bit not null,
                ObrotyWN decimal(12,2) not null,
                ObrotyMA decimal(12,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKTPKObroty
                add constraint FKTPKObroty_PK primary key clustered 
                (OkresO, Rok, Mies, Konto)
            alter table FKTPKObroty
                add constraint XTPKOpis_FKTPKObroty_FK1 foreign key 
                    (OkresO, Konto)
                 references XTPKOpis
                    (OkresO, Konto) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKTPKObrotyWaluta') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKTPKObrotyWaluta (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                Konto varchar(30) not null,
                SyWaluty varchar(3) not null,
                Poziom smallint not null,
                KontoDekret bit not null,
                ObrotyWN decimal(12,2) not null,
                ObrotyMA decimal(12,2) not null,
                ObrotyWalWN decimal(12,2) not null,
                ObrotyWalMA decimal(12,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKTPKObrotyWaluta
                add constraint FKTPKObrotyWaluta_PK primary key clustered 
                (OkresO, Rok, Mies, Konto, SyWaluty)
            alter table FKTPKObrotyWaluta
                add constraint FKTPKObroty_FKTPKObrotyWaluta_FK1 foreign key 
                    (OkresO, Rok, Mies, Konto)
                 references FKTPKObroty
                    (OkresO, Rok, Mies, Konto) 
                    on update NO ACTION on delete NO ACTION
            alter table FKTPKObrotyWaluta
                add constraint XWykazWalut_FKTPKObrotyWaluta_FK1 foreign key 
                    (SyWaluty)
                 references XWykazWalut
                    (SyWaluty) 
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKSerwisGrupy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKSerwisGrupy (
                FunSerwGrupa varchar(15) not null,
                FunRodz varchar(3) not null,
                FunSerwGrupaNz varchar(30) not null,
                FunSerwGrupaOpis varchar(512) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKSerwisGrupy
                add constraint FKSerwisGrupy_PK primary key clustered 
                (FunSerwGrupa)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKSerwisFunkcje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKSerwisFunkcje (
                FunSerwGrupa varchar(15) not null,
                FunSerwSymbol varchar(15) not null,
                FunSerwTyt varchar(120) not null,
                FunSerwOpis varchar(512) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKSerwisFunkcje
                add constraint FKSerwisFunkcje_PK primary key clustered 
                (FunSerwGrupa, FunSerwSymbol)
            alter table FKSerwisFunkcje
                add constraint FKSerwisGrupy_FKSerwisFunkcje_FK1 foreign key 
                    (FunSerwGrupa)
                 references FKSerwisGrupy
                    (FunSerwGrupa) 
                    on update NO ACTION on delete NO ACTION
            end

            ";
            try
            {
                // All four tables go through this single call. If a later statement fails, the
                // tables created before it are not removed by this method.
                baza.PolBezW(bs);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = ex.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // Reached only after the batch ran without an exception, which ends the last version
            // step with true.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
    }
}

/*
 * Brings a database's structure up to version 1.42 in one method of the partial ZmianaStruktur
 * class. It first calls analBazy.DajSingleMode(true). It then passes six parameter tables, one at
 * a time, a list of DefPolTabeli field definitions through analBazy.ZmienDefPol. Next it sends one
 * large T-SQL batch through baza inside a transaction, and that batch creates a family of FK
 * tables with their primary and foreign keys, each only if the table is missing. It ends with
 * DajSingleMode(false) and returns true only when every step succeeded; the first step that fails
 * makes it return false at once.
 */
using System;
using System.Collections;

using Infra;

namespace Infra.Narzedzia
{
    /// <summary>
    /// Klasa wykorzystywana w module Narzedzia i AnalizaBazy
    /// Uaktualnia usunięte tabele, utworzone w danej wersji oraz nowe nazwy pol
    /// </summary>
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Runs its steps strictly in sequence and returns false at the first one that fails, so a
        /// caller learns only success or failure, not which step stopped it. Every table in the
        /// batch has an existence check, so running the method again on a database that already
        /// holds some or all of these tables skips them instead of failing on a duplicate create.
        /// An existing table keeps whatever columns and constraints it already has, because keys
        /// are added only inside the create branch.
        /// </summary>
        bool Wersja1_42()
        {
            // One list object is reused for all six field updates. Each block empties it first, so
            // every ZmienDefPol call receives only the definitions added just before it.
            ArrayList alNowePol = new ArrayList();

            // Sets the status text on splash before the first database call, so it stays in place
            // for the whole upgrade, including the long SQL batch; nothing later in this method
            // changes it.
            splash.Napis = "Zmieniam struktury do wersji 1.42";

            // Paired with the DajSingleMode(false) call near the end, so the two calls bracket
            // every change this method makes. If this call fails, the method returns false before
            // any table is touched.
            if (!analBazy.DajSingleMode(true)) return false;

            // The list was just created and is already empty here; the Clear keeps this first
            // block shaped like the five that follow, which do depend on it.
            alNowePol.Clear();
            // Each DefPolTabeli gets a field name, the type name varchar and a number after it.
            // The first argument (0) and the last five arguments are identical in all ten
            // definitions in this method, so the definitions differ only in name and in that
            // number. TekstParam gets 512 and goes to four of the six tables.
            alNowePol.Add(new DefPolTabeli(0, "TekstParam", "varchar", 512, 0, 0, "", false, "''"));
            // NaParam gets 64 in the same position. It is the one field added to all six tables,
            // so an identical definition is built six times below.
            alNowePol.Add(new DefPolTabeli(0, "NaParam", "varchar", 64, 0, 0, "", false, "''"));

            // ZmienDefPol receives the target table's name and the whole list. A false result
            // stops the upgrade here, and neither the remaining tables nor the SQL batch are
            // attempted. FKParGlob is the first of four tables that get both TekstParam and
            // NaParam.
            if (!analBazy.ZmienDefPol("FKParGlob", alNowePol)) return false;

            // Emptying the list drops the two definitions already passed for FKParGlob. Without
            // it, KPParGlob would be sent four definitions, with each field name appearing twice.
            alNowePol.Clear();
            // Same pair as for FKParGlob, built as new DefPolTabeli objects instead of reusing the
            // ones passed before.
            alNowePol.Add(new DefPolTabeli(0, "TekstParam", "varchar", 512, 0, 0, "", false, "''"));
            alNowePol.Add(new DefPolTabeli(0, "NaParam", "varchar", 64, 0, 0, "", false, "''"));

            // If this call fails, FKParGlob stays changed: each ZmienDefPol call stands on its
            // own, and nothing in this method reverses an earlier one.
            if (!analBazy.ZmienDefPol("KPParGlob", alNowePol)) return false;

            // Reset again before the pair for XWydrukiPar.
            alNowePol.Clear();
            alNowePol.Add(new DefPolTabeli(0, "TekstParam", "varchar", 512, 0, 0, "", false, "''"));
            alNowePol.Add(new DefPolTabeli(0, "NaParam", "varchar", 64, 0, 0, "", false, "''"));

            // XWydrukiPar is the third table to receive the 512 and 64 pair.
            if (!analBazy.ZmienDefPol("XWydrukiPar", alNowePol)) return false;

            // Reset before XWydrukiParOpcje, the last table given both fields.
            alNowePol.Clear();
            alNowePol.Add(new DefPolTabeli(0, "TekstParam", "varchar", 512, 0, 0, "", false, "''"));
            alNowePol.Add(new DefPolTabeli(0, "NaParam", "varchar", 64, 0, 0, "", false, "''"));

            // Once this call succeeds, all four tables that get TekstParam are done; the remaining
            // two receive NaParam only.
            if (!analBazy.ZmienDefPol("XWydrukiParOpcje", alNowePol)) return false;

            // From here the list holds a single definition. Clearing is still needed, because
            // otherwise EMParGlob would also be sent TekstParam and a second NaParam left over
            // from XWydrukiParOpcje.
            alNowePol.Clear();
            // Only NaParam, with the same arguments as in the four blocks above.
            alNowePol.Add(new DefPolTabeli(0, "NaParam", "varchar", 64, 0, 0, "", false, "''"));

            // EMParGlob receives a one-element list.
            if (!analBazy.ZmienDefPol("EMParGlob", alNowePol)) return false;

            // Reset before the last field update.
            alNowePol.Clear();
            alNowePol.Add(new DefPolTabeli(0, "NaParam", "varchar", 64, 0, 0, "", false, "''"));

            // This is the last of the six field updates, and it must succeed before the SQL batch
            // runs. These updates go through analBazy before baza opens its connection and
            // transaction, so they sit outside that transaction, and a later SQL failure does not
            // undo them anywhere in this method.
            if (!analBazy.ZmienDefPol("XParGlob", alNowePol)) return false;
            
            // Blocks run parent before child: FKDowNag first, then FKDowObEw, then FKDokNag and
            // the tables keyed on it, then FKDekrety and its children, and finally FKRDekrety
            // before FKRDekretyRozliczenia. A child block moved above its parent would add a
            // foreign key to a table that does not yet exist. FKDekrety reaches FKDowNag both
            // directly with CASCADE and through FKDokNag, which itself cascades from FKDowNag, and
            // its FKDokNag link is NO ACTION. SQL Server rejects a table with two cascading paths
            // from the same table, so making that link CASCADE would make the block fail.
            string sSQL = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDowNag') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDowNag (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                SyDanych varchar(6) not null,
                OkresStatusRej smallint not null,
                DowodStatus varchar(2) not null,
                SyRejestru varchar(6) not null,
                SyDokumentu varchar(6) null,
                DowodLpDz smallint not null,
                DowodLpDzKolWpr smallint not null,
                DowodDtSporzadzenia datetime not null,
                DowodDtOperacji datetime not null,
                DowodDtWpisuWKsiegach datetime null,
                DowodTresc varchar(40) not null,
                DowodOpis varchar(255) not null,
                DowodObWN decimal(12,2) not null,
                DowodObMA decimal(12,2) not null,
                OperRejestrujacy varchar(10) not null,
                DowodDtrejestracji datetime not null,
                OperZatwierdzajacy varchar(10) not null,
                DowodDtZatwierdzenia datetime null,
                OperKsiegujacy varchar(10) not null,
                DowodDtKsiegowania datetime null,
                TrybEdycji bit not null,
                OperEdycji varchar(10) not null,
                DowodDtEdycji datetime null,
                Korekta bit not null,
                DowKorOkresO smallint null,
                DowKorMies smallint null,
                DowKorRok smallint null,
                DowKorDowodNr varchar(15) null,
                DowodBezFaktury bit not null,
                DowodNrStos smallint not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDowNag
                add constraint FKDowNag_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr)
            alter table FKDowNag
                add constraint FKOkresySprawozdawcze_FKDowNag_FK1 foreign key 
                    (OkresO, Rok, Mies)
                 references FKOkresySprawozdawcze (OkresO, Rok, Mies) 
                    on update NO ACTION on delete NO ACTION
            alter table FKDowNag
                add constraint FKRejestry_FKDowNag_FK1 foreign key
                    (OkresO, SyRejestru)
                references FKRejestry (OkresO, SyRejestru)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDowNag
                add constraint FKZrodloDanych_FKDowNag_FK1 foreign key
                    (OkresO, SyDanych)
                references FKZrodloDanych (OkresO, SyDanych)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDowNag
                add constraint FKDokumenty_FKDowNag_FK1 foreign key
                    (OkresO, SyDokumentu)
                references FKDokumenty (OkresO, SyDokumentu)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDowNag
                add constraint FKOkresyStatusyRejestracji_FKDowNag_FK1 foreign key
                    (OkresO, OkresStatusRej)
                references FKOkresyStatusyRejestracji (OkresO, OkresStatusRej)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDowNag
                add constraint FKDowNag_FKDowNag_FK1 foreign key
                    (DowKorOkresO, DowKorRok, DowKorMies, DowKorDowodNr)
                references FKDowNag (OkresO, Rok, Mies, DowodNr)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDowObEw') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDowObEw (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                SySlow varchar(3) not null,
                Analityka varchar(20) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDowObEw
                add constraint FKDowObEw_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, SySlow, Analityka)
            alter table FKDowObEw
                add constraint FKDowNag_FKDowObEw_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr)
                 references FKDowNag (OkresO, Rok, Mies, DowodNr) 
                    on update CASCADE on delete CASCADE
            alter table FKDowObEw
                add constraint FKObEw_FKDowObEw_FK1 foreign key
                    (OkresO, SySlow)
                references FKObEw (OkresO, SySlow)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokNag') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokNag (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                DokLp smallint not null,
                SyDokumentu varchar(6) null,
                DokNr varchar(30) not null,
                KluczObcy varchar(80) not null,
                SySlow varchar(3) null,
                Analityka varchar(20) not null,
                DokDtWys datetime not null,
                DokDtSp datetime null,
                DokDtWp datetime null,
                DokDtOdprCelnej datetime null,
                DokTermZapl datetime null,
                DokIloscDniZapl smallint not null,
                DokKwotaTranVatPln decimal(12,2) not null,
                DokKwotaTranKsiegiPln decimal(12,2) not null,
                RozrachTran char(1) not null,
                NrPary varchar(30) not null,
                DokTresc varchar(40) not null,
                DokOpis varchar(255) not null,
                RodzajFaktury varchar(3) not null,
                SySchematu varchar(15) null,
                JakKth char(1) not null,
                DokDtWysFW datetime null,
                DokNrFW varchar(30) not null,
                DokDtSpFW datetime null,
                BezFaktKthFW bit not null,
                JakLiczycVat char(1) not null,
                PozWaluta bit not null,
                DokKorekta bit not null,
                DokKorOkresO smallint null,
                DokKorMies smallint null,
                DokKorRok smallint null,
                DokKorDowodNr varchar(15) not null,
                DokKorDokLp smallint null,
                DokKorDokNr varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokNag
                add constraint FKDokNag_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, DokLp)
            alter table FKDokNag
                add constraint FKDowNag_FKDokNag_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr)
                 references FKDowNag (OkresO, Rok, Mies, DowodNr) 
                    on update CASCADE on delete CASCADE
            alter table FKDokNag
                add constraint FKDokumenty_FKDokNag_FK1 foreign key
                    (OkresO, SyDokumentu)
                references FKDokumenty (OkresO, SyDokumentu)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDoKNag
                add constraint FKObEw_FKDokNag_FK1 foreign key
                    (OkresO, SySlow)
                references FKObEw (OkresO, SySlow)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDokNag
                add constraint FKSchematyWykaz_FKDokNag_FK1 foreign key
                    (OkresO, SySchematu)
                references FKSchematyWykaz (OkresO, SySchematu)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDokNag
                add constraint FKDokNag_FKDokNag_FK1 foreign key
                    (DokKorOkresO, DokKorRok, DokKorMies, DokKorDowodNr, DokKorDokLp)
                references FKDokNag (OkresO, Rok, Mies, DowodNr, DokLp)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokNagWaluta') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokNagWaluta (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                DokLp smallint not null,
                SyWalTran varchar(3) null,
                DokKwotaWalTran decimal(12,2) not null,
                DataKursTranVat datetime null,
                KursTranVat real not null,
                KursJednPrzelTran smallint not null,
                DataKursTranKsiegi datetime null,
                KursTranKsiegi real not null,
                SyWalRozl varchar(3) null,
                KursTranRozl real not null,
                DataKursRozl datetime null,
                KursJednPrzelRozl smallint not null,
                DokKwotaWalRozl decimal(12,2) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokNagWaluta
                add constraint FKDokNagWaluta_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, DokLp)
            alter table FKDokNagWaluta
                add constraint FKDokNag_FKDokNagWaluta_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, DokLp)
                 references FKDokNag (OkresO, Rok, Mies, DowodNr, DokLp) 
                    on update CASCADE on delete CASCADE
            alter table FKDokNagWaluta
                add constraint XWykazWalut_FKDokNagWaluta_FK1 foreign key
                    (SyWalTran)
                references XWykazWalut (SyWaluty)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDokNagWaluta
                add constraint XWykazWalut_FKDokNagWaluta_FK2 foreign key
                    (SyWalRozl)
                references XWykazWalut (SyWaluty)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokNagWalutaRaportowa') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokNagWalutaRaportowa (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                DokLp smallint not null,
                SyWalPrzelicz varchar(3) not null,
                DokKwotaVatWalPrzelicz decimal(12,2) not null,
                DokKwotaKsiegiWalPrzelicz decimal(12,2) not null,
                DataKursPrzelicz datetime null,
                KursPrzelicz real not null,
                KursJednPrzelPrzelicz smallint not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokNagWalutaRaportowa
                add constraint FKDokNagWalutaRaportowa_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, DokLp, SyWalPrzelicz)
            alter table FKDokNagWalutaRaportowa
                add constraint FKDokNag_FKDokNagWalutaRaportowa_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, DokLp)
                 references FKDokNag (OkresO, Rok, Mies, DowodNr, DokLp) 
                    on update CASCADE on delete CASCADE
            alter table FKDokNagWalutaRaportowa
                add constraint XWykazWalut_FKDokNagWalutaRaportowa_FK1 foreign key
                    (SyWalPrzelicz)
                references XWykazWalut (SyWaluty)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokPoz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokPoz (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                DokLp smallint not null,
                DokLpPoz smallint not null,
                PozVat varchar(5) not null,
                PozEwVat varchar(15) null,
                SyKlasyfPoz varchar(10) null,
                RdRejestru varchar(2) null,
                ProcVat real not null,
                KwotaPozBrutto decimal(12,2) not null,
                KwotaPozNetto decimal(12,2) not null,
                KwotaPozVat decimal(12,2) not null,
                ProcentR real not null,
                KwotaPozBruttoR decimal(12,2) not null,
                KwotaPozNettoR decimal(12,2) not null,
                KwotaPozVatR decimal(12,2) not null,
                KwotaPozBruttoWal decimal(12,2) not null,
                KwotaPozNettoWal decimal(12,2) not null,
                KwotaPozBruttoKsiegi decimal(12,2) not null,
                KwotaPozNettoKsiegi decimal(12,2) not null,
                KwotaPozVatKsiegi decimal(12,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokPoz
                add constraint FKDokPoz_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz)
            alter table FKDokPoz
                add constraint XTabVat_FKDokPoz_FK1 foreign key 
                    (OkresO, PozVat)
                 references XTabVat (OkresO, PozVat) 
                    on update NO ACTION on delete NO ACTION
            alter table FKDokPoz
                add constraint FKPozEwidencjiVat_FKDokPoz_FK1 foreign key 
                    (OkresO, PozEwVat)
                 references FKPozEwidencjiVat (OkresO, PozEwVat) 
                    on update NO ACTION on delete NO ACTION
            alter table FKDokPoz
                add constraint FKKlasyfikatoryPozDok_FKDokPoz_FK1 foreign key 
                    (OkresO, RdRejestru, SyKlasyfPoz)
                 references FKKlasyfikatoryPozDok (OkresO, RdRejestru, SyKlasyfPoz) 
                    on update NO ACTION on delete NO ACTION
            alter table FKDokPoz
                add constraint FKDokNag_FKDokPoz_FK1 foreign key
                    (OkresO, Rok, Mies, DowodNr, DokLp)
                references FKDokNag (OkresO, Rok, Mies, DowodNr, DokLp)
                    on update CASCADE on delete CASCADE  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokKontrahenci') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokKontrahenci (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                DokLp smallint not null,
                SyKraj varchar(2) not null,
                NaSkrKth varchar(35) not null,
                NaKth1 varchar(35) not null,
                NaKth2 varchar(35) not null,
                NaKth3 varchar(35) not null,
                NaKth4 varchar(35) not null,
                KodPoczt varchar(15) not null,
                NMiasta varchar(30) not null,
                NrMiasta smallint null,
                Ulica varchar(50) not null,
                NrDomu varchar(10) not null,
                NrLokalu varchar(10) not null,
                NIP varchar(20) not null,
                NIPKlucz varchar(20) not null,
                NIPUE varchar(20) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokKontrahenci
                add constraint FKDokKontraheci_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, DokLp)
            alter table FKDokKontrahenci
                add constraint FKDokNag_FKDokKontraheci_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, DokLp)
                 references FKDokNag (OkresO, Rok, Mies, DowodNr, DokLp) 
                    on update CASCADE on delete CASCADE
            alter table FKDokKontrahenci
                add constraint XPanstwa_FKDokKontrahenci_FK1 foreign key
                    (SyKraj)
                references XPanstwa (SyKraj)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDokKontrahenci
                add constraint XSlMiast_FKDokKontrahenci_FK1 foreign key
                    (NrMiasta)
                references XSlMiast (NrMiasta)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokPozWalutaRaportowa') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokPozWalutaRaportowa (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                DokLp smallint not null,
                DokLpPoz smallint not null,
                SyWaluty varchar(3) not null,
                KwotaPozBruttoWalPrzelicz decimal(12,2) not null,
                KwotaPozNettoWalPrzelicz decimal(12,2) not null,
                KwotaPozVatWalPrzelicz decimal(12,2) not null,
                KwotaPozBruttoRPrzelicz decimal(12,2) not null,
                KwotaPozNettoRPrzelicz decimal(12,2) not null,
                KwotaPozVatRPrzelicz decimal(12,2) not null,
                KwotaPozBruttoKsiegiWalPrzelicz decimal(12,2) not null,
                KwotaPozNettoKsiegiWalPrzelicz decimal(12,2) not null,
                KwotaPozVatKsiegiWalPrzelicz decimal(12,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokPozWalutaRaportowa
                add constraint FKDokPozWalutaRaportowa_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz, SyWaluty)
            alter table FKDokPozWalutaRaportowa
                add constraint FKDokPoz_FKDokPozWalutaRaportowa_FK1 foreign key
                    (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz)
                references FKDokPoz (OkresO, Rok, Mies, DowodNr, DokLp, DokLpPoz)
                    on update CASCADE on delete CASCADE 
            alter table FKDokPozWalutaRaportowa
                add constraint XWykazWalut_FKDokPozWalutaRaportowa_FK1 foreign key
                    (SyWaluty)
                references XWykazWalut (SyWaluty)
                    on update NO ACTION on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDokVat') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDokVat (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                DokLp smallint not null,
                RokVatNalezny smallint not null,
                MiesiacVatNalezny smallint not null,
                DataObVatNalezny datetime null,
                DataGranicznaVatNalezny datetime null,
                CzyVatNalezny bit not null,
                RokVatNaliczony smallint not null,
                MiesiacVatNaliczony smallint not null,
                DataObVatNaliczony datetime null,
                DataGranicznaVatNaliczony datetime null,
                CzyVatNaliczony bit not null,
                SyRejestru varchar(6) not null,
                SyRejestruVat varchar(6) not null,
                SyFunKwVat varchar(10) null,
                TranTrojstronna bit not null,
                TTSySlow varchar(3) null,
                TTAnalityka varchar(20) null,
                VatRozliczenie char(1) not null,
                VatAtrubut char(1) not null,
                VatAutoAtrybut char(1) not null,
                VatAutoMiesiac smallint not null,
                VatAutoRok smallint not null,
                OperatorAuto varchar(10) not null,
                DataCzasAuto datetime null,
                VatDecAtrybut char(1) not null,
                VatDecMiesiac smallint not null,
                VatDecRok smallint not null,
                DataCzasDec datetime null,
                OperDec varchar(10) not null,
                CzyKorDeklaracji bit not null,
                KorDekMc smallint not null,
                KorDekRok smallint not null,
                VatOpis varchar(255) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDokVat
                add constraint FKDokVat_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, DokLp)
            alter table FKDokVat
                add constraint FKDokNag_FKDokVat_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, DokLp)
                 references FKDokNag (OkresO, Rok, Mies, DowodNr, DokLp) 
                    on update CASCADE on delete CASCADE
            alter table FKDokVat
                add constraint FKRejestry_FKDokVat_FK1 foreign key
                    (OkresO, SyRejestru)
                references FKRejestry (OkresO, SyRejestru)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDokVat
                add constraint FKRejestry_FKDokVat_FK2 foreign key
                    (OkresO, SyRejestruVat)
                references FKRejestry (OkresO, SyRejestru)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDokVat
                add constraint FKFunKwVat_FKDokVat_FK1 foreign key
                    (SyFunKwVat)
                references FKFunKwVat (SyFunKwVat)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDokVat
                add constraint FKObEw_FKDokVat_FK1 foreign key
                    (OkresO, TTSySlow)
                references FKObEw (OkresO, SySlow)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDekrety') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDekrety (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                DokLp smallint null,
                DekretLpDz smallint not null,
                DekretDokNr varchar(30) not null,
                DokretDokDtWys datetime not null,
                DekretTresc varchar(40) not null,
                DekretOpis varchar(255) not null,
                KontoWN varchar(30) null,
                DekretKwotaWN decimal(12,2) not null,
                KontoMA varchar(30) null,
                DekretKwotaMA decimal(12,2) not null,
                DekretySySchematu varchar(15) null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDekrety
                add constraint FKDekrety_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu)
            alter table FKDekrety
                add constraint FKDowNag_FKDekrety_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr)
                 references FKDowNag (OkresO, Rok, Mies, DowodNr) 
                    on update CASCADE on delete CASCADE
            alter table FKDekrety
                add constraint XTPKOpis_FKDekrety_FK1 foreign key
                    (OkresO, KontoWN)
                references XTPKOpis (OkresO, Konto)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDekrety
                add constraint XTPKOpis_FKDekrety_FK2 foreign key
                    (OkresO, KontoMA)
                references XTPKOpis (OkresO, Konto)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDekrety
                add constraint FKDokNag_FKDekrety_FK1 foreign key
                    (OkresO, Rok, Mies, DowodNr, DokLp)
                references FKDokNag (OkresO, Rok, Mies, DowodNr, DokLp)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDekrety
                add constraint FKSchematyWykaz_FKDekrety_FK1 foreign key
                    (OkresO, DekretySySchematu)
                references FKSchematyWykaz (OkresO, SySchematu)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDekretyWaluta') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDekretyWaluta (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                DekretKwotaWalWN decimal(12,2) not null,
                SyWalWN varchar(3) null,
                DekretTataKursuWN datetime null,
                KursWN real not null,
                KursJednPrzelWN smallint not null,
                DekretKwotaWalMA decimal(12,2) not null,
                SyWalMA varchar(3) null,
                DekretDataKursuMA datetime null,
                KursMA real not null,
                KursJednPrzelMA smallint not null,
                DekretKwotaWalRozlWN decimal(12,2) not null,
                SyWalRozlWN varchar(3) null,
                RursRozlWN real not null,
                KursJednPrzelRozlWN smallint not null,
                DekretKwotaWalRozlMA decimal(12,2) not null,
                SyWalRozlMA varchar(3) null,
                RursRozlMA real not null,
                KursJednPrzelRozlMA smallint not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDekretyWaluta
                add constraint FKDekretyWaluta_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu)
            alter table FKDekretyWaluta
                add constraint FKDekrety_FKDekretyWaluta_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu)
                 references FKDekrety (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu) 
                    on update CASCADE on delete CASCADE
            alter table FKDekretyWaluta
                add constraint XWykazWalut_FKDekretyWaluta_FK1 foreign key
                    (SyWalWN)
                references XWykazWalut (SyWaluty)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDekretyWaluta
                add constraint XWykazWalut_FKDekretyWaluta_FK2 foreign key
                    (SyWalMA)
                references XWykazWalut (SyWaluty)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDekretyWaluta
                add constraint XWykazWalut_FKDekretyWaluta_FK3 foreign key
                    (SyWalRozlWN)
                references XWykazWalut (SyWaluty)
                    on update NO ACTION on delete NO ACTION  
            alter table FKDekretyWaluta
                add constraint XWykazWalut_FKDekretyWaluta_FK4 foreign key
                    (SyWalRozlMA)
                references XWykazWalut (SyWaluty)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDekretyDU') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDekretyDU (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                SySlow varchar(3) not null,
                DUSymbol varchar(20) not null,
                ZStrony varchar(2) not null,
                DekretKwotaDU decimal(12,2) not null,
                DekretKwotaWalDU decimal(12,2) not null,
                ProcKwoty decimal(7,4) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDekretyDU
                add constraint FKDekretyDU_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, SySlow, DUSymbol, ZStrony)
            alter table FKDekretyDU
                add constraint FKDekrety_FKDekretyDU_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu)
                 references FKDekrety (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu) 
                    on update CASCADE on delete CASCADE
            alter table FKDekretyDU
                add constraint FKObEw_FKDekretyDU_FK1 foreign key
                    (OkresO, SySlow)
                references FKObEw (OkresO, SySlow)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDekretyWalutaRaportowa') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDekretyWalutaRaportowa (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                SyWalPrzelicz varchar(3) not null,
                DataKursPrzelicz datetime not null,
                KursPrzelicz real not null,
                KursJednPrzelPrzelicz smallint not null,
                DekretKwotaWNWalPrzelicz decimal(12,2) not null,
                DekretKwotaMAWalPrzelicz decimal(12,2) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDekretyWalutaRaportowa
                add constraint FKDekretyWalutaRaportowa_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, SyWalPrzelicz)
            alter table FKDekretyWalutaRaportowa
                add constraint FKDekrety_FKDekretyWalutaRaportowa_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu)
                 references FKDekrety (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu) 
                    on update CASCADE on delete CASCADE
            alter table FKDekretyWalutaRaportowa
                add constraint XWykazWalut_FKDekretyWalutaRaportowa_FK1 foreign key
                    (SyWalPrzelicz)
                references XWykazWalut (SyWaluty)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDekretyDUWalutaRaportowa') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDekretyDUWalutaRaportowa (
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                SySlow varchar(3) not null,
                DUSymbol varchar(20) not null,
                SyWalPrzelicz varchar(3) not null,
                ZStrony varchar(2) not null,
                DekretKwotaWalDU decimal(12,2) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDekretyDUWalutaRaportowa
                add constraint FKDekretyDUWalutaRaportowa_PK primary key clustered 
                (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, SySlow, DUSymbol, 
                 SyWalPrzelicz, ZStrony)
            alter table FKDekretyDUWalutaRaportowa
                add constraint FKDekretyDU_FKDekretyDUWalutaRaportowa_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, SySlow, DUSymbol, ZStrony)
                 references FKDekretyDU (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, 
                                         SySlow, DUSymbol, ZStrony) 
                    on update CASCADE on delete CASCADE
            alter table FKDekretyDUWalutaRaportowa
                add constraint XWykazWalut_FKDekretyDUWalutaRaportowa_FK1 foreign key
                    (SyWalPrzelicz)
                references XWykazWalut (SyWaluty)
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRDekrety') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRDekrety (
                WarstwaRozr smallint not null,
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                ZStrony varchar(2) not null,
                StatusR char(1) not null,
                SaldoRozlWN decimal(12,2) not null,
                SaldoRozlMA decimal(12,2) not null,
                SaldoRozlWalWN decimal(12,2) not null,
                SaldoRozlWalMA decimal(12,2) not null,
                RozrachTran char(1) not null,
                NrPary varchar(30) not null,
                NrParyArchiwum smallint not null,
                RozlZatwierdzone bit not null,
                DekretTermZapl datetime null,
                DekretIloscDniZapl smallint not null,
                DekretDtZaplaty datetime null,
                CzyRKursowaZr bit not null,
                CzyRKursowaBl bit not null,
                WskNotyOds bit not null,
                NrNoty varchar(15) not null,
                WskPrzelewu bit not null,
                NrPrzelewu varchar(15) not null,
                Archiwum bit not null,
                KonwersjaKonta bit not null,
                KontoKonwer varchar(30) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKRDekrety
                add constraint FKRDekrety_PK primary key clustered 
                (WarstwaRozr, OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, ZStrony)
            alter table FKRDekrety
                add constraint FKDekrety_FKRDekrety_FK1 foreign key 
                    (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu)
                 references FKDekrety (OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu) 
                    on update CASCADE on delete CASCADE
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRDekretyRozliczenia') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRDekretyRozliczenia (
                WarstwaRozr smallint not null,
                OkresO smallint not null,
                Rok smallint not null,
                Mies smallint not null,
                DowodNr varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,
                ZStrony varchar(2) not null,
                OkresORozl smallint not null,
                RokRozl smallint not null,
                MiesRozl smallint not null,
                DowodNrRozl varchar(15) not null,
                NrPozycjiKsRozl smallint not null,
                NrDekretuRozl smallint not null,
                ZStronyRozl varchar(2) not null,

                KwotaRozlWN decimal(12,2) not null,
                KwotaRozlMA decimal(12,2) not null,
                KwotaRozlWalWN decimal(12,2) not null,
                KwotaRozlWalMA decimal(12,2) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKRDekretyRozliczenia
                add constraint FKRDekretyRozliczenia_PK primary key clustered 
                (WarstwaRozr, Rok, Mies, OkresO, DowodNr, NrPozycjiKs, NrDekretu, ZStrony,
                 RokRozl, MiesRozl, OkresORozl, DowodNrRozl, NrPozycjiKsRozl, NrDekretuRozl, ZStronyRozl)
            alter table FKRDekretyRozliczenia
                add constraint FKRDekrety_FKRDekretyRozliczenia_FK1 foreign key 
                    (WarstwaRozr, OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, ZStrony)
                 references FKRDekrety 
                    (WarstwaRozr, OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, ZStrony) 
                    on update NO ACTION on delete NO ACTION
            alter table FKRDekretyRozliczenia
                add constraint FKRDekrety_FKRDekretyRozliczenia_FK2 foreign key 
                    (WarstwaRozr, OkresORozl, RokRozl, MiesRozl, DowodNrRozl, 
                     NrPozycjiKsRozl, NrDekretuRozl, ZStronyRozl)
                 references FKRDekrety 
                    (WarstwaRozr, OkresO, Rok, Mies, DowodNr, NrPozycjiKs, NrDekretu, ZStrony) 
                    on update NO ACTION on delete NO ACTION
            end

";

            // The try covers opening the connection, opening the transaction, running the batch
            // and closing both, so an exception from any of these five calls lands in the same
            // catch. Exceptions thrown by the DajSingleMode or ZmienDefPol calls above are outside
            // this try and leave the method without being caught here.
            try
            {
                // The connection opens only now, after all field updates. It is closed on both the
                // success path and the failure path below.
                baza.OtworzPolaczenie();
                // The whole batch runs under this one transaction. What happens to it is decided
                // by the true or false later passed to ZamknijTransakcje, and that depends only on
                // whether a call in this try threw.
                baza.OtworzTransakcje();

                // Executes the whole batch in one call. Its foreign keys point at tables the batch
                // never creates, among them FKOkresySprawozdawcze, FKRejestry, FKDokumenty,
                // FKObEw, FKSchematyWykaz, XWykazWalut, XTabVat, XPanstwa and XTPKOpis. Each must
                // already exist with the referenced key, or adding the constraint throws, the
                // catch runs and the method returns false. SQL Server does not check a foreign key
                // when any of its columns is null. So nullable columns such as SyDokumentu, the
                // DowKor and DokKor correction columns, or SyWalTran let a row through without a
                // matching parent.
                baza.PolBezW(sSQL);

                // Reached only when PolBezW returned without throwing, and this is the only place
                // true is passed. If this call or the next one throws, control moves to the catch,
                // which then calls ZamknijTransakcje(false).
                baza.ZamknijTransakcje(true);
                // On success the connection is closed here, before the final DajSingleMode call.
                // The catch closes it on the failure path, so both paths leave it closed unless a
                // closing call itself throws.
                baza.ZamknijPolaczenie();
            }
            catch (Exception e)
            {
                // e.ToString() keeps the exception type, message, stack trace and any inner
                // exception, not just the message. The text is stored whether or not it is shown,
                // so a caller can read ostatniKomunikat after a false result. Only exceptions
                // caught here are recorded. A false from DajSingleMode or ZmienDefPol leaves
                // ostatniKomunikat as it was.
                ostatniKomunikat = e.ToString();

                // MessageBox.Show is modal and blocks until the user closes it, so with
                // pokazujKomunikaty set, the closing calls below wait for the user. With it off,
                // the method returns without showing anything.
                if (pokazujKomunikaty) System.Windows.Forms.MessageBox.Show(ostatniKomunikat);

                // Called with false no matter which call in the try threw. That includes
                // OtworzPolaczenie or OtworzTransakcje, before a transaction was opened, and a
                // ZamknijTransakcje(true) that threw. An exception from this call or the next one
                // is not caught in this method and leaves it without reaching the return false.
                baza.ZamknijTransakcje(false);
                // Closes the connection on the failure path, matching the success path.
                baza.ZamknijPolaczenie();

                // Returns before DajSingleMode(false), so after an SQL failure this method does
                // not switch back the mode it set at the start.
                return false;
            }

            // Reached only after the batch and both closing calls succeeded. A false here still
            // makes the method return false, even though the field changes and new tables are
            // already in place.
            if (!analBazy.DajSingleMode(false)) return false;

            // True means every step ran: all six field updates, the batch and both mode calls.
            return true;
        }
    }
}

/*
 * Upgrades a SQL Server database schema in two steps, to version 1.34 and then 1.35, as two
 * private methods of the partial ZmianaStruktur class. Each method returns true only when every
 * step succeeded. Each one writes a progress text to splash and asks analBazy for single mode. It
 * then applies column changes through analBazy helpers and sends one T-SQL batch to baza.PolBezW
 * that creates new tables with their keys, before asking analBazy for multi mode again. A helper
 * that returns false ends the method at once with false; an exception from the batch is kept in
 * ostatniKomunikat, optionally shown in a message box, and also gives false. Order matters inside
 * each method: column changes run before the batch, and tables are created before the tables whose
 * foreign keys point at them.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Resources;
using System.Xml.Linq;
using System.Linq;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        //===================================================================================

        private bool Wersja1_34()   
        {
        // The four lists are local to this step and are built fresh on each call, so nothing
        // carries over from a previous upgrade step.
        ArrayList definicjaPol, kluczePrimarne, kluczeObce, opisyTabel;
         
        definicjaPol = new ArrayList();
        kluczePrimarne = new ArrayList();
        kluczeObce = new ArrayList();
        opisyTabel = new ArrayList();

        // Napis is assigned before any database work, so the version text is already set when
        // single mode is requested or the first helper fails.
        splash.Napis = "Zmieniam struktury do wersji 1.34";

        //przechodzenie na pracę w trybie single-user 
        if (!analBazy.DajSingleMode(true))
        { return false; }

        //1.34.-----------000------------------------

        //1.34--------FKNagObEwWzorce---------------

        definicjaPol.Clear();
        
        // The list is cleared before each table's section, so each call gets only its own
        // definitions. Here there is one definition: column Tabela with type varchar and 60, with
        // the remaining arguments passed as given.
        definicjaPol.Add(new DefPolTabeli(0, "Tabela", "varchar", 60, 0, 0, "", false));

        // ZmienDefPol gets the table name and the list. A false result ends the upgrade with false
        // before the SQL batch is sent.
        if (!analBazy.ZmienDefPol("FKNagObEwWzorce", definicjaPol))
        { return false; }

        //1.34--------XNagObEw------------------

        definicjaPol.Clear();

        // XNagObEw gets the same Tabela definition as FKNagObEwWzorce, built anew after the clear.
        definicjaPol.Add(new DefPolTabeli(0, "Tabela", "varchar", 60, 0, 0, "", false));

        // Each table is handled by a separate checked call. If this one fails, FKNagObEwWzorce has
        // already been processed and XSlowOperator has not.
        if (!analBazy.ZmienDefPol("XNagObEw", definicjaPol))
        { return false; }

        //1.34--------XSlowOperator------------------

        definicjaPol.Clear();

        // This is the third table given the identical Tabela varchar 60 definition in this step.
        definicjaPol.Add(new DefPolTabeli(0, "Tabela", "varchar", 60, 0, 0, "", false));

        if (!analBazy.ZmienDefPol("XSlowOperator", definicjaPol))
        { return false; }

        //1.34--------XKOP------------------

        definicjaPol.Clear();

        // Two definitions go to XKOP in one call: Plec as char with 1, and ZrodloInfor on the next
        // line as varchar with 60. The leading numbers 10 and 35 are passed as given.
        definicjaPol.Add(new DefPolTabeli(10, "Plec", "char", 1, 0, 0, "", false));
        // ZrodloInfor uses the same varchar 60 shape as the Tabela definitions above.
        definicjaPol.Add(new DefPolTabeli(35, "ZrodloInfor", "varchar", 60, 0, 0, "", false));

        // This section goes through DodajPolaDoTabeli rather than ZmienDefPol. Both definitions
        // travel in the same list, so a single false result covers both columns.
        if (!analBazy.DodajPolaDoTabeli("XKOP", definicjaPol))
        { return false; }
       
        //1.34----- -----------000-------------

        string c;
        definicjaPol.Clear();
        kluczePrimarne.Clear();
        kluczeObce.Clear();
        opisyTabel.Clear();

        // The batch holds seven CREATE TABLE blocks. Each is guarded by a sysobjects lookup with
        // IsUserTable, so a table that already exists is skipped together with the key constraints
        // in its block. A rerun only creates tables that are still absent. KPLimityNaglowki comes
        // first because KPSlTypSkPl, KPLimityMc, KPLimityRok, KPSlKlZal and XSlSkPl all reference
        // its NrTablicyKP. XSlSkPl follows KPSlTypSkPl because of its two-column key reference.
        // KPOpisKlZal is last because it references both XSlSkPl and KPSlKlZal.
        c = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPLimityNaglowki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPLimityNaglowki (
                NrTablicyKP smallint not null,
                NazwaSkr varchar(35) not null,
                Kalendarzowo bit not null,
                RazyEtat bit not null,
                CzyKategorie bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPLimityNaglowki
                add constraint KPLimityNaglowki_PK primary key clustered 
                (NrTablicyKP)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPSlTypSkPl') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPSlTypSkPl (
                SySlowSkPl char(1) not null,
                TypSkPl varchar(2) not null,
                NazwaSkr varchar(35) not null,
                ZaliczacSwieta bit not null,
                NrTablicyKP smallint null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPSlTypSkPl
                add constraint KPSlTypSkPl_PK primary key clustered 
                (SySlowSkPl, TypSkPl)
            alter table KPSlTypSkPl
                add constraint KPLimityNaglowki_KPSlTypSkPl_FK1 foreign key 
                    (NrTablicyKP)
                 references KPLimityNaglowki (NrTablicyKP) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPLimityMc') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPLimityMc (
                NrTablicyKP smallint not null,
                DataZmiany datetime not null,
                Lp smallint not null,
                CzyPrzedzial bit not null,
                Kateg varchar(7) not null,
                MinMc decimal(10,2) not null,
                MaxMc decimal(10,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPLimityMc
                add constraint KPLimityMc_PK primary key clustered 
                (NrTablicyKP, DataZmiany, Lp)
            alter table KPLimityMc
                add constraint KPLimityNaglowki_KPLimityMc_FK1 foreign key 
                    (NrTablicyKP)
                 references KPLimityNaglowki (NrTablicyKP) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPLimityRok') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPLimityRok (
                NrTablicyKP smallint not null,
                DataZmiany datetime not null,
                Lp smallint not null,
                CzyPrzedzial bit not null,
                Kateg varchar(7) not null,
                MinRok decimal(10,2) not null,
                MaxRok decimal(10,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPLimityRok
                add constraint KPLimityRok_PK primary key clustered 
                (NrTablicyKP, DataZmiany, Lp)
            alter table KPLimityRok
                add constraint KPLimityNaglowki_KPLimityRok_FK1 foreign key 
                    (NrTablicyKP)
                 references KPLimityNaglowki (NrTablicyKP) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPSlKlZal') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPSlKlZal (
                KodKlucza varchar(7) not null,
                NazwaSkr varchar(35) not null,
                Prywatny bit not null,
                NrTablicyKP smallint null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPSlKlZal
                add constraint KPSlKlZal_PK primary key clustered 
                (KodKlucza)
            alter table KPSlKlZal
                add constraint KPLimityNaglowki_KPSlKlZal_FK1 foreign key 
                    (NrTablicyKP)
                 references KPLimityNaglowki (NrTablicyKP) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSlSkPl') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSlSkPl (
                KodSkl varchar(7) not null,
                SySlowSkPl char(1) not null,
                NazwaSkr varchar(35) not null,
                NazwaDoPaska varchar(12) not null,
                RodzajMiaryEw char(1) not null,
                TypSkPl varchar(2) not null,
                Kod1 char(1) not null,
                DrukAngaz bit not null,
                WylacznoscKadr bit not null,
                PisacSlownie bit not null,
                SyWaluty varchar(3) null,
                KolejnoscOblicz smallint not null,
                KolejnoscPotrac smallint not null,
                KolumnaPaska char(1) not null,
                SposKorektyTerU char(1) not null,
                Cykl char(1) not null,
                ZaliczacSwieta bit not null,
                ZawieszaUmowe bit not null,
                ObnizaWymCzP bit not null,
                MetodaZaokr char(1) not null,
                Dokladnosc decimal(10,2) not null,
                NrTablicyKP smallint null,
                KodZusP varchar(3) not null,
                KodZusPKorekta varchar(3) not null,
                KodZusP3 varchar(3) not null,
                KodPrzych varchar(7) null,
                DataWaznosci datetime null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XSlSkPl
                add constraint XSlSkPl_PK primary key clustered 
                (KodSkl)
            alter table XSlSkPl
                add constraint KPLimityNaglowki_XSlSkPl_FK1 foreign key 
                    (NrTablicyKP)
                 references KPLimityNaglowki (NrTablicyKP) 
                    on update no action on delete no action  
            alter table XSlSkPl
                add constraint KPSlTypSkPl_XSlSkPl_FK1 foreign key 
                    (SySlowSkPl, TypSkPl)
                 references KPSlTypSkPl (SySlowSkPl, TypSkPl) 
                    on update no action on delete no action  
            alter table XSlSkPl
                add constraint KpSlRodzPrzy_XSlSkPl_FK1 foreign key 
                    (KodPrzych)
                 references KPSlRodzPrzy (KodPrzych) 
                    on update no action on delete no action  
            alter table XSlSkPl
                add constraint XWykazWalut_XSlSkPl_FK1 foreign key 
                    (SyWaluty)
                 references XWykazWalut (SyWaluty) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPOpisKlZal') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPOpisKlZal (
                KodKlucza varchar(7) not null,
                KodSkl varchar(7) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPOpisKlZal
                add constraint KPOpisKlZal_PK primary key clustered 
                (KodKlucza, KodSkl)
            alter table KPOpisKlZal
                add constraint XSlSkPl_KPOpisKlZal_FK1 foreign key 
                    (KodSkl)
                 references XSlSkPl (KodSkl) 
                    on update no action on delete no action  
            alter table KPOpisKlZal
                add constraint KPSlKlZal_KPOpisKlZal_FK1 foreign key 
                    (KodKlucza)
                 references KPSlKlZal (KodKlucza) 
                    on update no action on delete no action  
            end

            ";
        // The whole string goes to PolBezW in one call. The foreign keys of XSlSkPl also point at
        // KPSlRodzPrzy and XWykazWalut, which this batch does not create, so those tables must
        // already exist or the alter table statement throws into the catch below. The limit
        // columns are decimal(10,2), which holds up to 99999999.99; for example, 168.50 fits.
        try
        { baza.PolBezW(c); }
        catch (Exception e)
        {
            // e.ToString() keeps the exception type, message and stack trace, so ostatniKomunikat
            // holds the full detail for the caller even when no box is shown.
            ostatniKomunikat = e.ToString();
            // pokazujKomunikaty only controls the message box. The caller learns of the failure
            // through the false result either way.
            if (pokazujKomunikaty)
                System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
            // Only exceptions thrown by PolBezW are caught here. The analBazy helpers above report
            // failure through their bool results instead.
            return false;
        }

        //----------------------000-------------------------

        //przechodzenie na pracę w trybie multi-user 
        if (!analBazy.DajSingleMode(false))
        { return false; }

        // This line is reached only after every helper call, the batch and the request for multi
        // mode have all succeeded.
        return true;
        }

        /// <summary>
        /// Follows the same sequence as Wersja1_34. Here the added column must exist before the
        /// batch, because the batch's first statements write to it.
        /// </summary>
        private bool Wersja1_35()
        {
            // As in 1.34, these lists are local and start empty on every call.
            ArrayList definicjaPol, kluczePrimarne, kluczeObce, opisyTabel;

            definicjaPol = new ArrayList();
            kluczePrimarne = new ArrayList();
            kluczeObce = new ArrayList();
            opisyTabel = new ArrayList();

            // The progress text changes to the 1.35 message before single mode is requested.
            splash.Napis = "Zmieniam struktury do wersji 1.35";

            //przechodzenie na pracę w trybie single-user 

            if (!analBazy.DajSingleMode(true))
            { return false; }

            //1.35-----------XNagObEw-------------------

            definicjaPol.Clear();

            // Defines UdostepnioneFK as bit with 1 for XNagObEw. The leading 21 is passed as
            // given.
            definicjaPol.Add(new DefPolTabeli(21, "UdostepnioneFK", "bit", 1, 0, 0, "", false));

            // This call must succeed before the batch runs, since the batch's update statements
            // set UdostepnioneFK; the early return guarantees that ordering.
            if (!analBazy.DodajPolaDoTabeli("XNagObEw", definicjaPol))
            { return false; }

            //1.35-------------FKSchematyWykaz---------------

            if (!analBazy.ZmienFKDoTabeli("FKSchematyWykaz", "FKSchematyDef", false))
            { return false; }

            //1.35---------------FKSchematyDef---------------

            if (!analBazy.ZmienFKDoTabeli("FKSchematyDef", "FKSchematyDefDU", false))
            { return false; }

            // FKSchematyDef is paired twice in separate calls, first with FKSchematyDefDU and then
            // with FKSchematyDefKont, after the earlier call for FKSchematyWykaz. The first false
            // result stops the remaining pairs and the batch.
            if (!analBazy.ZmienFKDoTabeli("FKSchematyDef", "FKSchematyDefKont", false))
            { return false; }

            //1.35----- -----------000-------------

            {
                // The surrounding braces limit c to this block. The lists are cleared again before
                // the batch.
                string c;
                definicjaPol.Clear();
                kluczePrimarne.Clear();
                kluczeObce.Clear();
                opisyTabel.Clear();

                // The two updates derive UdostepnioneFK from Kategoria: 'X' gives 0 and any other
                // non-null value gives 1. A row whose Kategoria is NULL matches neither
                // comparison, so both statements leave it unchanged. Nine guarded CREATE TABLE
                // blocks follow, each skipped with its constraints when the table already exists.
                // They are ordered so that a referenced table comes first: XStruSymb before
                // XStruSymbCzl, FKZarzadzanieDowGrupy before FKZarzadzanieDowGlob before
                // FKZarzadzanieDowOper, and XTabKursowBanki before XTabKursowWalut.
                c = @"
            update XNagObEw set UdostepnioneFK=0 where Kategoria='X'            
            update XNagObEw set UdostepnioneFK=1 where Kategoria<>'X'

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XStruSymbSlow') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XStruSymbSlow (
                OkresO smallint not null,
                Symbol varchar(20) not null,
                Nazwa varchar(50) not null,
                Opis varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XStruSymbSlow
                add constraint XStruSymbSlow_PK primary key clustered 
                (OkresO, Symbol)
            alter table XStruSymbSlow
                add constraint XOkresy_XStruSymbSlow_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XStruSymb') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XStruSymb (
                OkresO smallint not null,
                Tablica varchar(20) not null,
                Kolumna varchar(20) not null,
                NaKolumny varchar(30) not null,
                DlugKol smallint not null,
                IloCzl smallint not null,
                OpisDef varchar(70) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XStruSymb
                add constraint XStruSymb_PK primary key clustered 
                (OkresO, Tablica, Kolumna)
            alter table XStruSymb
                add constraint XOkresy_XStruSymb_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XStruSymbCzl') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XStruSymbCzl (
                OkresO smallint not null,
                Tablica varchar(20) not null,
                Kolumna varchar(20) not null,
                NrCzl smallint not null,
                DlCzl smallint not null,
                Funkcja varchar(20) not null,
                TablicaCzl varchar(20) not null,
                KolumnaCzl varchar(20) not null,
                OdZnaku smallint not null,
                ZnakRozdz char(1) not null,
                ObrazCzl char(1) not null,
                DefKontr bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XStruSymbCzl
                add constraint XStruSymbCzl_PK primary key clustered 
                (OkresO, Tablica, Kolumna, NrCzl)
            alter table XStruSymbCzl
                add constraint XStruSymb_XStruSymbCzl_FK1 foreign key 
                    (OkresO, Tablica, Kolumna)
                 references XStruSymb (OkresO, Tablica, Kolumna) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKZarzadzanieDowGrupy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKZarzadzanieDowGrupy (
                OkresO smallint not null,
                SyFunkcja varchar(20) not null,
                SyGrupa varchar(10) not null,
                OpisFunkcja varchar(60) not null,
                OpisGrupa varchar(60) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKZarzadzanieDowGrupy
                add constraint FKZarzadzanieDowGrupy_PK primary key clustered 
                (OkresO, SyFunkcja, SyGrupa)
            alter table FKZarzadzanieDowGrupy
                add constraint XOkresy_FKZarzadzanieDowGrupy_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKZarzadzanieDowGlob') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKZarzadzanieDowGlob (
                OkresO smallint not null,
                SymbolAkcji varchar(20) not null,
                SyFunkcja varchar(20) not null,
                SyGrupa varchar(10) not null,
                OpisAkcja1 varchar(60) not null,
                OpisAkcja2 varchar(60) not null,
                Aktywny bit not null,
                Akcja varchar(3) not null,
                EdycjaGlob bit not null,
                EdycjaIndyw bit not null,
                WartoscNum real not null,
                WartoscChr varchar(20) not null,
                WartoscBit bit not null,
                Opis255 varchar(255) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKZarzadzanieDowGlob
                add constraint FKZarzadzanieDowGlob_PK primary key clustered 
                (OkresO, SymbolAkcji)
            alter table FKZarzadzanieDowGlob
                add constraint FKZarzadzanierDowGrupy_FKZarzadzanieDowGlob_FK1 foreign key 
                    (OkresO, SyFunkcja, SyGrupa)
                 references FKZarzadzanieDowGrupy (OkresO, SyFunkcja, SyGrupa) 
                    on update no action on delete no action  
            end


            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKZarzadzanieDowOper') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKZarzadzanieDowOper (
                OkresO smallint not null,
                OperDef varchar(10) not null,
                SymbolAkcji varchar(20) not null,
                Aktywny bit not null,
                Akcja varchar(2) not null,
                WartoscNum real not null,
                WartoscChr varchar(20) not null,
                WartoscBit bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKZarzadzanieDowOper
                add constraint FKZarzadzanieDowOper_PK primary key clustered 
                (OkresO, OperDef, SymbolAkcji)
            alter table FKZarzadzanieDowOper
                add constraint FKZarzadzanierDowGlob_FKZarzadzanieDowOper_FK1 foreign key 
                    (OkresO, SymbolAkcji)
                 references FKZarzadzanieDowGlob (OkresO, SymbolAkcji) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKTresciDekrety') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKTresciDekrety (
                GrupaTresci char(1) not null,
                Tresc varchar(40) not null,
                Opis255 varchar(255) not null,
                TrescDowod bit not null,
                TrescDekret bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKTresciDekrety
                add constraint FKTresciDekrety_PK primary key clustered 
                (GrupaTresci, Tresc)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XTabKursowBanki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XTabKursowBanki (
                OkresO smallint not null,
                TKursuBank varchar(8) not null,
                RodzTab char(1) not null,
                KodDostepu varchar(30) not null,
                BankNazwa varchar(35) not null,
                DataCzasTran datetime null,
                OperTran varchar(10) not null,
                StatusTran char(1) not null,
                Http varchar(120) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XTabKursowBanki
                add constraint XTabKursowBanki_PK primary key clustered 
                (OkresO, TKursuBank)
            alter table XTabKursowBanki
                add constraint XOkresy_XTabKursowBanki_FK1 foreign key 
                    (OkresO)
                 references XOkresy (OkresO) 
                    on update no action on delete no action  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XTabKursowWalut') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XTabKursowWalut (
                OkresO smallint not null,
                TKursuBank varchar(8) not null,
                SyWaluty varchar(3) not null,
                DataObOd datetime not null,
                DataObDo datetime null,
                NrTabeli varchar(30) not null,
                KursKupno decimal(6,4) not null,
                KursSprzedaz decimal(6,4) not null,
                KursSredni decimal(6,4) null,
                RodzajAkt char(1) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,  
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XTabKursowWalut
                add constraint XTabKursowWalut_PK primary key clustered 
                (OkresO, TKursuBank, SyWaluty, DataObOd)
            alter table XTabKursowWalut
                add constraint XTabKursowBanki_XTabKursowWalut_FK1 foreign key 
                    (OkresO, TKursuBank)
                 references XTabKursowBanki (OkresO, TKursuBank) 
                    on update no action on delete no action  
            alter table XTabKursowWalut
                add constraint XWykazWalut_XTabKursowWalut_FK1 foreign key 
                    (SyWaluty)
                 references XWykazWalut (SyWaluty) 
                    on update no action on delete no action  
            end

            ";
                // The batch is sent in one PolBezW call. XStruSymbSlow, XStruSymb,
                // FKZarzadzanieDowGrupy and XTabKursowBanki reference XOkresy, and XTabKursowWalut
                // references XWykazWalut. Neither of those is created here, so both must already
                // exist. The rate columns are decimal(6,4) and hold at most 99.9999: 4.3215 fits,
                // while 123.5 would raise an overflow error on insert.
                try
                { baza.PolBezW(c); }
                catch (Exception e)
                {
                    // Failure handling matches Wersja1_34: the full exception text is kept, the
                    // box is optional, and false is returned.
                    ostatniKomunikat = e.ToString();
                    if (pokazujKomunikaty)
                        System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
                    // Returning here skips the request for multi mode below.
                    return false;
                }

                //----------------------000-------------------------
            }

            //przechodzenie na pracę w trybie multi-user 
            if (!analBazy.DajSingleMode(false))
            { return false; }

            // True means the column change, the three key calls, the batch and the switch back to
            // multi mode all succeeded.
            return true;
        }
    }
}

/*
 * Upgrades the database schema to version 1.23 in a fixed sequence of steps, with single-user mode
 * switched on first and off last. The steps in between go through analBazy: they drop and
 * re-create keys around the warehouse and plant tables, rename columns, add and redefine fields,
 * and add foreign keys. Each change is described by a reused field or key descriptor that is
 * filled and appended to an ArrayList before each call. A single T-SQL batch sent through baza
 * then creates the new tables and seeds the module and dictionary rows. Any step that reports
 * failure ends the upgrade with false, and no later step runs.
 */
using System;
using System.Windows.Forms;

using Infra;
using Infra.Bazy;
using Infra.Narzedzia;
using Infra.Formy;

namespace Infra.Narzedzia
{
public partial class ZmianaStruktur
{
    //================================ W e r s j a 1 . 2 3 ====================

    bool Wersja1_23()
    {
        // Holds the whole T-SQL batch built near the end and executed in one PolBezW call.
        string zapytanie;
        // The reusable lists and descriptors are cleared or overwritten before each use, so values
        // from an earlier step must not leak into a later one.
        System.Collections.ArrayList pola = new System.Collections.ArrayList();
        System.Collections.ArrayList pk = new System.Collections.ArrayList();
        DefPolTabeli pol = new DefPolTabeli();
        KluczeObce fk = new KluczeObce();
        System.Collections.ArrayList klucze = new System.Collections.ArrayList();
        System.Collections.ArrayList klucze2 = new System.Collections.ArrayList();

        // Sets the progress text on splash before any schema change begins.
        splash.Napis = "Zmieniam struktury do wersji 1.23";

        //wejdz w tryb pojedynczej pracy
        if (analBazy.DajSingleMode(true) == false)
            return false;

        //usun klucze obce do zakładów w tabeli magazynów
        klucze = analBazy.DajFKTabeli("EMMagazyny");
        // Only foreign keys of EMMagazyny that point at XZaklady are collected, so keys to other
        // tables stay in place; for example, if EMMagazyny also had a key to XOkresy, only the
        // XZaklady key would be dropped.
        klucze2.Clear();
        foreach (KluczeObce k in klucze)
            if (k.tabela == "XZaklady") klucze2.Add(k);
        // These keys must be gone before the XZaklady primary key changes, because SQL Server
        // refuses to drop a primary key that a foreign key still references.
        if (analBazy.UsunFK("EMMagazyny", klucze2) == false)
            return false;

        //zmien klucz glowny w tabeli zakładów
        pk.Clear();
        // XZaklady becomes keyed by period plus plant symbol, so the same plant symbol can exist
        // once per OkresO.
        pk.Add("OkresO");
        pk.Add("SyZak");
        if (analBazy.ZmienPKTabeli("XZaklady", pk) == false)
            return false;

        //zmien klucz glowny w tabeli magazynów
        pk.Clear();
        // The warehouse key repeats the new two-column plant key and adds SyMag, which lets the
        // composite foreign key below match it.
        pk.Add("OkresO");
        pk.Add("SyZak");
        pk.Add("SyMag");
        if (analBazy.ZmienPKTabeli("EMMagazyny", pk) == false)
            return false;

        //dodaj klucz obcy do zakładu w tabeli magazynów
        klucze.Clear();

        // Both entries share one constraint name, so OkresO and SyZak are added together as a
        // single two-column key against the new XZaklady primary key.
        fk.tabela = "XZaklady";
        fk.pole = "OkresO";
        fk.nazwaKlucza = "XZaklady_EMMagazyny_FK1";
        fk.deleteRule = "NO ACTION";
        fk.updateRule = "NO ACTION";
        klucze.Add(fk);

        fk.tabela = "XZaklady";
        fk.pole = "SyZak";
        fk.nazwaKlucza = "XZaklady_EMMagazyny_FK1";
        fk.deleteRule = "NO ACTION";
        fk.updateRule = "NO ACTION";
        klucze.Add(fk);

        // Runs only after both primary keys have changed, since the referenced columns must
        // already form XZaklady's key.
        if (analBazy.DodajFK("EMMagazyny", klucze) == false)
            return false;

        //dodaj klucz obcy grupy asortymentowej w tabeli magazynów
        klucze.Clear();

        // Ties EMMagazyny.SySlow to the dictionary header table XNagObEw; the descriptor fields
        // are all reassigned here, so nothing from the previous key is carried over.
        fk.tabela = "XNagObEw";
        fk.pole = "SySlow";
        fk.nazwaKlucza = "XNagObEw_EMMagazyny_FK1";
        fk.deleteRule = "NO ACTION";
        fk.updateRule = "NO ACTION";
        klucze.Add(fk);

        if (analBazy.DodajFK("EMMagazyny", klucze) == false)
            return false;

        //nazwa pola dla firmy
        if (analBazy.ZmienNazweKolumny("XFirmaCechy", "DokRejest", "DokRejestr") == false)
            return false;

        //dodaj pole grupa asortymentowa do tabeli typów asortymentów
        pola.Clear();

        // pozycja sets where each new column goes, rozmiar its length, and the empty default
        // applies because both columns are declared not null.
        pol.nazwa = "SySlow";
        pol.nullable = false;
        pol.pozycja = 3;
        pol.rozmiar = 3;
        pol.typ = "varchar";
        pol.wartoscDomyslna = "";
        pola.Add(pol);

        pol.nazwa = "Opis";
        pol.nullable = false;
        pol.pozycja = 5;
        pol.rozmiar = 80;
        pol.typ = "varchar";
        pol.wartoscDomyslna = "";
        pola.Add(pol);

        // Both EMTypyAsort columns are sent in one call, and the foreign key on SySlow below
        // depends on this column existing.
        if (analBazy.DodajPolaDoTabeli("EMTypyAsort", pola) == false)
            return false;

        //dodaj klucz obcy do grupy asortymentowej w typach asortymentów
        klucze.Clear();

        fk.tabela = "XNagObEw";
        fk.pole = "SySlow";
        fk.nazwaKlucza = "XNagObEw_EMTypyAsort_FK1";
        fk.deleteRule = "NO ACTION";
        fk.updateRule = "NO ACTION";
        klucze.Add(fk);

        if (analBazy.DodajFK("EMTypyAsort", klucze) == false)
            return false;

        //zmien def pol w tab kpslzumowy
        pola.Clear();

        // ZmienDefPol redefines existing columns, so precyzja and skala are reset to 0 for the
        // char and varchar types, where only rozmiar matters.
        pol.nazwa = "TypUmowy";
        pol.nullable = false;
        pol.precyzja = 0;
        pol.rozmiar = 1;
        pol.typ = "char";
        pol.skala = 0;
        pol.wartoscDomyslna = "";
        pola.Add(pol);

        pol.nazwa = "PodstPrawna";
        pol.nullable = false;
        pol.precyzja = 0;
        pol.rozmiar = 255;
        pol.typ = "varchar";
        pol.skala = 0;
        pol.wartoscDomyslna = "";
        pola.Add(pol);

        // After this call TypUmowy is char(1) and PodstPrawna is varchar(255), both not null.
        if (analBazy.ZmienDefPol("KpSlZUmowy", pola) == false)
            return false;

        //dodaj pole: symbol modelu załączonego w wykazie - ruchomości
        pola.Clear();

        // Adds a ten-character, not-null varchar SymbolModZal to XSOWykaz at position 3.
        pol.nazwa = "SymbolModZal";
        pol.nullable = false;
        pol.pozycja = 3;
        pol.rozmiar = 10;
        pol.typ = "varchar";
        pol.wartoscDomyslna = "";
        pola.Add(pol);

        if (analBazy.DodajPolaDoTabeli("XSOWykaz", pola) == false)
            return false;

        //dodaj klucz obcy do okresu  w wykazie - ruchomości
        klucze.Clear();

        // Links XSOWykaz.OkresO to the periods table XOkresy, following the same per-period keying
        // used for plants and warehouses.
        fk.tabela = "XOkresy";
        fk.pole = "OkresO";
        fk.nazwaKlucza = "XOkresy_XSOWykaz_FK1";
        fk.deleteRule = "NO ACTION";
        fk.updateRule = "NO ACTION";
        klucze.Add(fk);

        if (analBazy.DodajFK("XSOWykaz", klucze) == false)
            return false;

        //zmien nazwe pola SymbSlow na SySlowSegm w modelach wykazu - ruchomości
        if (analBazy.ZmienNazweKolumny("XSOModel", "SymbSlow", "SySlowSegm") == false)
            return false;

        //dodaj pola koloru do modelu wykazu ruchomości
        pola.Clear();

        // The three colour components are smallint columns, which take 2 bytes each, hence rozmiar
        // 2; they take positions 6, 7 and 8 in XSOModel.
        pol.nazwa = "Czerwony";
        pol.nullable = false;
        pol.pozycja = 6;
        pol.rozmiar = 2;
        pol.typ = "smallint";
        pol.wartoscDomyslna = "";
        pola.Add(pol);

        pol.nazwa = "Niebieski";
        pol.nullable = false;
        pol.pozycja = 7;
        pol.rozmiar = 2;
        pol.typ = "smallint";
        pol.wartoscDomyslna = "";
        pola.Add(pol);

        pol.nazwa = "Zielony";
        pol.nullable = false;
        pol.pozycja = 8;
        pol.rozmiar = 2;
        pol.typ = "smallint";
        pol.wartoscDomyslna = "";
        pola.Add(pol);

        if (analBazy.DodajPolaDoTabeli("XSOModel", pola) == false)
            return false;

        // Each CREATE is guarded by a sysobjects existence check, so rerunning it keeps existing
        // tables. The exception is XSODef, which is dropped first if present and then always
        // recreated empty. EMParRoAsort is created before EMRoAsort because EMRoAsort's foreign
        // key references it. XSODef's key references XSOModel and XSOUser's references XSOWykaz,
        // so those tables must already exist. Dictionary rows in XModuly and XNagObEw are inserted
        // only when their symbol is missing. The XModuly insert lists no columns and therefore
        // depends on that table's column order.
        zapytanie = @"
if not exists 
(select * from dbo.sysobjects where id = object_id('EMParRoAsort') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table EMParRoAsort ( 
	OkresO smallint not null,
	SyParRoAs varchar(3) not null,
	NaParRoAs varchar(30) not null,
    Opis varchar(80) not null,
    Status varchar(3) not null,
    Aktywny bit not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table EMParRoAsort
	add constraint EMParRoAsort_PK primary key clustered 
    (OkresO, SyParRoas)   
alter table EMParRoAsort
	add constraint XOkresy_EMParRoAsort_FK1 foreign key 
        (OkresO)
	 references XOkresy (OkresO) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('EMRoAsort') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table EMRoAsort ( 
	OkresO smallint not null,
	SyParRoAs varchar(3) not null,
    SyRoAs varchar(10) not null,
    SySlow varchar(3) not null,
	NaRoAs varchar(30) not null,
    Opis varchar(80) not null,
    Status varchar(3) not null,
    Aktywny bit not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table EMRoAsort
	add constraint EMRoAsort_PK primary key clustered 
    (OkresO, SyParRoas, SyRoAs)   
alter table EMRoAsort
	add constraint XNagObEw_EMRoAsort_FK1 foreign key 
        (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action  
alter table EMRoAsort
	add constraint EMParRoAsort_EMRoAsort_FK1 foreign key 
        (OkresO, SyParRoAs)
	 references EMParRoAsort (OkresO, SyParRoAs) on update no action on delete no action  
end

if exists 
(select * from dbo.sysobjects where id = object_id('XSODef') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
   drop table XSODef

if not exists 
(select * from dbo.sysobjects where id = object_id('XSODef') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XSODef ( 
	OkresO smallint not null,
	NrDef smallint not null,
    LpPoz smallint not null,
    NrSegmPop smallint not null,
	SySlowPop varchar(3) not null,
    KodPop varchar(7) not null,
    SySlowSegm varchar(3) not null,
    KodElem varchar(7) not null,
    AdresPop varchar(100) not null,
    OdDnia datetime null,
    DoDnia datetime null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XSODef
	add constraint XSODef_PK primary key clustered 
    (OkresO, NrDef, LpPoz)   
alter table XSODef
	add constraint XSOModel_XSODef_FK1 foreign key 
        (NrDef, OkresO, NrSegmPop)
	 references XSOModel (NrDef, OkresO, NrSegm) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('XSOUser') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XSOUser ( 
	OkresO smallint not null,
	NrDef smallint not null,
	TypModulUser char(1) not null,
    SymbolModulu varchar(10) not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XSOUser
	add constraint XSOUser_PK primary key clustered 
    (OkresO, NrDef)   
alter table XSOUser
	add constraint XSOWykaz_XSOUser_FK1 foreign key 
        (NrDef, OkresO)
	 references XSOWykaz (NrDef, OkresO) on update no action on delete no action  
end

if not exists (select * from XModuly where SymbolModulu = 'NEM')
   insert into XModuly values('NEM', 2, 2, 'INFRA - Gospodarka materiałowa', 
                                  1, 0, '', getdate())

if not exists (select * from XNagObEw where SySlow = 'XSZ')
     insert into XNagObEw (SySlow, Kategoria, CechaKat, LpPrezentacji, NzSlow, 
		KlasaDanych, NzKlasyDanych, TypSymb, DlSymbInst, DlSymbUzyt, 
		CzySymbWgStrukt, KonstrukcjaWykazu, Opis, ZakresOd, ZakresDo, NrAuto, PodzOkresy,  
		Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA, Obraz, Oper, DataCzas)
		values('XSZ', 'X', '', 100, 'Wykaz zakładów',
		'', '', 'N', 2, 2, 0, '', 'Wykaz zakładów',
		'01', '99', 0, 1, 'XZaklady', null, 0, 
		'Instalacja', getdate(), '99', 'Instalacja', getdate())
if not exists (select * from XNagObEw where SySlow = 'XGA')
     insert into XNagObEw (SySlow, Kategoria, CechaKat, LpPrezentacji, NzSlow, 
		KlasaDanych, NzKlasyDanych, TypSymb, DlSymbInst, DlSymbUzyt, 
		CzySymbWgStrukt, KonstrukcjaWykazu, Opis, ZakresOd, ZakresDo, NrAuto, PodzOkresy,  
		Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA, Obraz, Oper, DataCzas)
		values('XGA', 'X', '', 100, 'Wykaz grup asortymentowych',
		'', '', 'X', 6, 6, 0, '', 'Wykaz grup asortymentowych dla NORWEX',
		'', 'ZZZZZZ', 0, 1, 'EMGrAsort', 'NEM', 0, 
		'Instalacja', getdate(), 'CCCCCC', 'Instalacja', getdate())
if not exists (select * from XNagObEw where SySlow = 'XRA')
     insert into XNagObEw (SySlow, Kategoria, CechaKat, LpPrezentacji, NzSlow, 
		KlasaDanych, NzKlasyDanych, TypSymb, DlSymbInst, DlSymbUzyt, 
		CzySymbWgStrukt, KonstrukcjaWykazu, Opis, ZakresOd, ZakresDo, NrAuto, PodzOkresy,  
		Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA, Obraz, Oper, DataCzas)
		values('XRA', 'X', '', 100, 'Wykaz rodzajów asortymentów',
		'', '', 'X', 3, 3, 0, '', 'Wykaz rodzajów asortymentów dla BELMAR',
		'', 'ZZZ', 0, 1, 'EMRoAsort', 'NEM', 0, 
		'Instalacja', getdate(), 'CCC', 'Instalacja', getdate())
if not exists (select * from XNagObEw where SySlow = 'XTA')
     insert into XNagObEw (SySlow, Kategoria, CechaKat, LpPrezentacji, NzSlow, 
		KlasaDanych, NzKlasyDanych, TypSymb, DlSymbInst, DlSymbUzyt, 
		CzySymbWgStrukt, KonstrukcjaWykazu, Opis, ZakresOd, ZakresDo, NrAuto, PodzOkresy,  
		Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA, Obraz, Oper, DataCzas)
		values('XTA', 'X', '', 100, 'Wykaz typów asortymentów',
		'', '', 'X', 6, 6, 0, '', 'Wykaz typów asortymentów dla NORWEX',
		'', 'ZZZZZZ', 0, 1, 'EMTypyAsort', 'NEM', 0, 
		'Instalacja', getdate(), 'CCCCCC', 'Instalacja', getdate())
if not exists (select * from XNagObEw where SySlow = 'XSM')
     insert into XNagObEw (SySlow, Kategoria, CechaKat, LpPrezentacji, NzSlow, 
		KlasaDanych, NzKlasyDanych, TypSymb, DlSymbInst, DlSymbUzyt, 
		CzySymbWgStrukt, KonstrukcjaWykazu, Opis, ZakresOd, ZakresDo, NrAuto, PodzOkresy,  
		Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA, Obraz, Oper, DataCzas)
		values('XSM', 'X', '', 100, 'Wykaz magazynów',
		'', '', 'N', 2, 2, 0, '', 'Wykaz magazynów',
		'01', '99', 0, 1, 'EMMagazyny', 'NEM', 0, 
		'Instalacja', getdate(), 'CC', 'Instalacja', getdate())

";
        // Any exception from executing the batch is caught and turned into a false result, so the
        // caller learns only that the upgrade failed.
        try { baza.PolBezW(zapytanie); }
        catch (Exception ex) { ex.ToString(); return false;  }

        //zwolnij tryb pojedynczej pracy
        if (analBazy.DajSingleMode(false) == false)
            return false;

        // Reached only when every schema step, the batch and the release of single-user mode have
        // all succeeded.
        return true;
    }
}
}

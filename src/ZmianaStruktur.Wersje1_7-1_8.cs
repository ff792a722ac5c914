/*
 * Brings the database schema up to structure levels 1.7 and 1.8 as two private steps of the
 * partial ZmianaStruktur class. Each step returns true when its changes go through and false when
 * one fails; the single exception is a foreign key on XNagObEw that is retried once. Both steps
 * set splash.Napis and wrap their work in analBazy.DajSingleMode(true) and DajSingleMode(false).
 * Wersja1_7 passes lists of DefPolTabeli and KluczeObce entries to analBazy helpers to add, remove
 * and redefine columns and to drop and re-add foreign keys. It also sends raw SQL batches to
 * baza.PolBezW, which create seven tables and then link them to other tables. Wersja1_8 sends one
 * guarded batch that creates two register tables only if they are missing.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Windows.Forms;

using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Applies the 1.7 changes listed in the block comment below, in a fixed order: column
        /// additions and removals, the seven new tables, the XNagObEw rework, a
        /// drop/redefine/re-add cycle for the foreign keys of five tables, and finally keys on the
        /// new tables. A false result means one step failed. Steps that ran before it are not
        /// undone here, so a later run meets a partly changed schema. For that reason the table
        /// batch and the key lists look at what already exists before acting.
        /// </summary>
        private bool Wersja1_7()
        /*  
         *  Struktury:
         *      - XKOP
         *          - nowa definicja pola NazwaSkr
         *          - AdStKraj, AdTKraj, AdKKraj
         *      - XSlUS
         *          - nowa definicja pola NazwaSkr
         *          - usunieto dodatkowe pola KontoPDOF i KontoPDOP
         *          
         *      - KPSlRodzPrzy
         *          - nowa definicja pola Nazwa
         *      - XSlBank
         *          - dodane pola: SyKraj, NazwaSkr, KodSwift, HBProgram
         *          
         *      - XSlUSKontaB - nowa tabela
         *      - XMedia - nowe tabele: XMediaSl, XMediaOgolne, XMediaKontakt
         *      - XBanki - nowe tabele: XKontaBankoweU
         *          
         *      - XTytulKonta - nowa tabela
         *      - XSlHBProgram - nowa tabela
         *      
         *      - XNagObEw 
         *          - usunieto pola: LpKateg, NzSymb, FormatD, DlSymb
         *          - dodano pola: CechaKat, LpPrezentacji, KlasaDanych, NzKlasyDanych, 
         *                     DlSymbInst, DlSymbUzyt, CzySymbWgStrukt,
         *                      Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA
         
         *ISWNTNagDok
                *zmienione definicje pol: SySlow (na varchar(3) null)
                
         *ISOplNagDok
                *zmienione definicje pol: SySlow (na varchar(3) null)
                
         *KPKOP
                *zmienione definicje pol: SySlow (na varchar(3) not null)
                
         *XKOP
                *zmienione definicje pol: SySlow (na varchar(3) not null)
                
         *XSlKth
                *zmienione definicje pol: SySlow (na varchar(3) not null)
                
         *XNagObEw
                *zmienione definicje pol: SySlow (na varchar(3) not null)
                                       NzSlow (na varchar(35) not null)
        */
        {
            splash.Napis="Zmieniam struktury do wersji 1.7";
            // One KluczeObce variable is reused for every foreign key entry. Fields not reassigned
            // before an Add keep the values set for the previous entry. For example,
            // XPanstwa_XKOP_FK2 and FK3 set only nazwaKlucza and pole and take tabela and both
            // rules from FK1.
            KluczeObce kluczeObce=new KluczeObce();
            // If single mode cannot be switched on, the method returns before touching any table.
            if(!analBazy.DajSingleMode(true))
                return false;
            // Reused the same way as kluczeObce. Blocks that add columns reset pozycja, typ,
            // rozmiar, nullable and wartoscDomyslna for every entry. Blocks that remove or
            // redefine columns set only nazwa (and typ), so the other fields still hold the last
            // addition's values when the list is passed on.
            DefPolTabeli definicja=new DefPolTabeli();
            ArrayList defPol=new ArrayList();
            ArrayList fk=new ArrayList();

            // Each list is cleared before it is filled, so a call receives only the entries meant
            // for it.
            defPol.Clear();
            // XKOP gets NazwaSkr at pozycja 7 and three nullable two-character country columns at
            // pozycja 10, 17 and 24.
            definicja.pozycja = 7;
            definicja.nazwa = "NazwaSkr";
            definicja.typ = "varchar";
            definicja.rozmiar = 35;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 10;
            definicja.nazwa = "AdStKraj";
            definicja.typ = "varchar";
            definicja.rozmiar = 2;
            definicja.nullable = true;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 17;
            definicja.nazwa = "AdTKraj";
            definicja.typ = "varchar";
            definicja.rozmiar = 2;
            definicja.nullable = true;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 24;
            definicja.nazwa = "AdKKraj";
            definicja.typ = "varchar";
            definicja.rozmiar = 2;
            definicja.nullable = true;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            // Any false result from an analBazy helper ends the method at once, because later
            // steps depend on earlier ones; for example, the XPanstwa keys below need the three
            // country columns.
            if (!analBazy.DodajPolaDoTabeli("XKOP", defPol))
                return false;
            // One XPanstwa key per new country column. The same three key names appear again in
            // the XKOP rebuild list further down. With them in place, a complete XKOP has exactly
            // the 11 entries that the rebuild expects, so its fetched list is reused as is.
            fk.Clear();
            kluczeObce.tabela = "XPanstwa";
            kluczeObce.nazwaKlucza = "XPanstwa_XKOP_FK1";
            kluczeObce.pole = "AdStKraj";
            kluczeObce.deleteRule = "NO ACTION";
            kluczeObce.updateRule = "NO ACTION";            
            fk.Add(kluczeObce);
            kluczeObce.nazwaKlucza = "XPanstwa_XKOP_FK2";
            kluczeObce.pole = "AdTKraj";
            fk.Add(kluczeObce);
            kluczeObce.nazwaKlucza = "XPanstwa_XKOP_FK3";
            kluczeObce.pole = "AdKKraj";
            fk.Add(kluczeObce);
            if (!analBazy.DodajFK("XKOP", fk))
                return false;
            defPol.Clear();
            definicja.pozycja = 4;
            definicja.nazwa = "NazwaSkr";
            definicja.typ = "varchar";
            definicja.rozmiar = 35;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            if (!analBazy.DodajPolaDoTabeli("XSlUS", defPol))
                return false;
            // Only nazwa changes for the two removed columns. pozycja, typ, rozmiar and the other
            // fields still hold the NazwaSkr values and are passed to UsunPolaTabeli with them.
            defPol.Clear();
            definicja.nazwa = "KontoPDOF";
            defPol.Add(definicja);
            definicja.nazwa = "KontoPDOP";
            defPol.Add(definicja);
            if (!analBazy.UsunPolaTabeli("XSlUS", defPol))
                return false;
            defPol.Clear();
            // For ZmienDefPol, typ carries the whole new column type with size and nullability in
            // one string, such as varchar(50) not null. Additions instead use the separate typ,
            // rozmiar and nullable fields.
            definicja.nazwa = "Nazwa";
            definicja.typ = "varchar(50) not null";
            defPol.Add(definicja);
            if (!analBazy.ZmienDefPol("KPSlRodzPrzy", defPol))
                return false;

            // XSlBank gets SyKraj at pozycja 2, NazwaSkr at 5, the eight-character KodSwift at 7
            // and HBProgram at 8. The final batch ties SyKraj to XPanstwa and HBProgram to
            // XSlHBProgram. HBProgram is nullable, and SQL Server does not check a foreign key on
            // null values, so banks with no program are not held by that key.
            defPol.Clear();
            definicja.pozycja = 2;
            definicja.nazwa = "SyKraj";
            definicja.typ = "varchar";
            definicja.rozmiar = 2;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 5;
            definicja.nazwa = "NazwaSkr";
            definicja.typ = "varchar";
            definicja.rozmiar = 35;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 7;
            definicja.nazwa = "KodSwift";
            definicja.typ = "varchar";
            definicja.rozmiar = 8;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 8;
            definicja.nazwa = "HBProgram";
            definicja.typ = "varchar";
            definicja.rozmiar = 30;
            definicja.nullable = true;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            if (!analBazy.DodajPolaDoTabeli("XSlBank", defPol))
                return false;

            // Creates seven tables with their primary keys. Their foreign keys are added only in
            // the last batch, after XSlBank has its new columns and the SySlow changes are done.
            // XSlHBProgram is the last table the batch creates.
            string polecenie = @"
create table XSlUSKontaB ( 
	NrUS varchar(3) not null,
	SyKraj varchar(2) not null,
	NrBanku varchar(8) not null,
	NrKonta varchar(60) not null,
	KodTytuluKonta varchar(10) not null,
	KontoIBAN bit not null,
	SyWaluty varchar(3) not null,
	CzyGlowne bit not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XSlUSKontaB
	add constraint XSlUSKontaB_PK primary key (NrUS, SyKraj, NrBanku, NrKonta)   

create table XTytulKonta ( 
	KodTytuluKonta varchar(10) not null,
	Opis varchar(80) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XTytulKonta
	add constraint XTytulKonta_PK primary key (KodTytuluKonta)   

create table XMediaSl ( 
	SymbMedia varchar(20) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XMediaSl
	add constraint XMediaSl_PK primary key (SymbMedia)   

create table XMediaOgolne ( 
	OkresO	smallint not null,
	SySlow	varchar(3) not null,
	IdSlow	varchar(15) not null,
	SymbMedia varchar(20) not null,
	Zawartosc	varchar(50) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XMediaOgolne
	add constraint XMediaOgolne_PK primary key (OkresO, SySlow, IdSlow)   

create table XMediaKontakt ( 
	OkresO	smallint not null,
	SySlow	varchar(3) not null,
	IdSlow	varchar(15) not null,
	Nazwisko varchar(50),
	Imie varchar(20),
	Stanowisko	varchar(50),
	SymbMedia varchar(20) not null,
	Zawartosc varchar(50) not null,
	Komentarz varchar(50) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XMediaKontakt
	add constraint XMediaKontakt_PK primary key (OkresO, SySlow, IdSlow)   

create table XKontaBankoweU ( 
	NrBanku varchar(8) not null,
	SyKraj varchar(2) not null,
	OkresO	smallint not null,
	NrKonta	varchar(60) not null,
	KontoIBAN bit,
	CzyGlowne bit,
	SyWaluty varchar(3) not null,
	KodTytuluKonta varchar(10) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XKontaBankoweU
	add constraint XKontaBankoweU_PK primary key (NrBanku, SyKraj, OkresO, NrKonta)   

create table XSlHBProgram ( 
	HBProgram varchar(30) not null,
	Opis varchar(80) not null,
	WersjaHB varchar(10) not null,
	Aktywny bit,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XSlHBProgram 
	add constraint XSlHBProgram_PK primary key (HBProgram)   

";
            // The presence of XSlHBProgram alone decides whether the batch runs. If that table is
            // already listed, none of the seven create statements is sent, even if some of the
            // other tables are missing.
            if (!analBazy.DajNazwyTabel().Contains("XSlHBProgram"))
            {
                try
                {
                    // Any exception from PolBezW is caught and turned into a false result.
                    baza.PolBezW(polecenie);
                }
                catch
                {
                    return false;
                }
            }

            // The four old XNagObEw columns are removed before the twelve replacements are added;
            // only nazwa is set for them.
            defPol.Clear();
            definicja.nazwa = "LpKateg";
            defPol.Add(definicja);
            definicja.nazwa = "NzSymb";
            defPol.Add(definicja);
            definicja.nazwa = "FormatD";
            defPol.Add(definicja);
            definicja.nazwa = "DlSymb";
            defPol.Add(definicja);

            if (!analBazy.UsunPolaTabeli("XNagObEw", defPol))
                return false;

            // Adds twelve XNagObEw columns at positions 3 to 21. The smallint columns get rozmiar
            // 0 and the default text "0". The bit, char, varchar and datetime columns get an
            // empty-string default.
            defPol.Clear();
            definicja.pozycja = 3;
            definicja.nazwa = "CechaKat";
            definicja.typ = "char";
            definicja.rozmiar = 1;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 4;
            definicja.nazwa = "LpPrezentacji";
            definicja.typ = "smallint";
            definicja.rozmiar = 0;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "0";
            defPol.Add(definicja);
            definicja.pozycja = 6;
            definicja.nazwa = "KlasaDanych";
            definicja.typ = "varchar";
            definicja.rozmiar = 3;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 7;
            definicja.nazwa = "NzKlasyDanych";
            definicja.typ = "varchar";
            definicja.rozmiar = 35;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 9;
            definicja.nazwa = "DlSymbInst";
            definicja.typ = "smallint";
            definicja.rozmiar = 0;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "0";
            defPol.Add(definicja);
            definicja.pozycja = 10;
            definicja.nazwa = "DlSymbUzyt";
            definicja.typ = "smallint";
            definicja.rozmiar = 0;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "0";
            defPol.Add(definicja);
            definicja.pozycja = 11;
            definicja.nazwa = "CzySymbWgStrukt";
            definicja.typ = "bit";
            definicja.rozmiar = 0;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 17;
            definicja.nazwa = "Tabela";
            definicja.typ = "varchar";
            definicja.rozmiar = 20;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 18;
            definicja.nazwa = "SymbolModulu";
            definicja.typ = "varchar";
            definicja.rozmiar = 10;
            // SymbolModulu is nullable. It is redefined below and later receives the XModuly
            // foreign key.
            definicja.nullable = true;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 19;
            definicja.nazwa = "Akceptacja";
            definicja.typ = "bit";
            definicja.rozmiar = 0;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 20;
            definicja.nazwa = "OperA";
            definicja.typ = "varchar";
            definicja.rozmiar = 10;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);
            definicja.pozycja = 21;
            definicja.nazwa = "DataCzasA";
            definicja.typ = "datetime";
            definicja.rozmiar = 10;
            definicja.nullable = false;
            definicja.wartoscDomyslna = "";
            defPol.Add(definicja);

            if (!analBazy.DodajPolaDoTabeli("XNagObEw", defPol))
                return false;

            defPol.Clear();

            // SymbolModulu, just added as nullable, is redefined explicitly as varchar(10) null
            // through ZmienDefPol.
            definicja.nazwa = "SymbolModulu";
            definicja.typ = "varchar(10) null";
            defPol.Add(definicja);

            if (!analBazy.ZmienDefPol("XNagObEw", defPol))
                return false;

            // Five lists for the tables whose keys are rebuilt. The empty lists created here are
            // replaced by the results of DajFKTabeli.
            ArrayList fkSlKth = new ArrayList();
            ArrayList fkKOP = new ArrayList();
            ArrayList fkKPKOP = new ArrayList();
            ArrayList fkISOplNagDok = new ArrayList();
            ArrayList fkISWNTNagDok = new ArrayList();


            // Current keys of all five tables are read before any are dropped. For XKOP this read
            // includes the three XPanstwa keys added above.
            fkSlKth = analBazy.DajFKTabeli("XSlKth");
            fkKOP = analBazy.DajFKTabeli("XKOP");
            fkKPKOP = analBazy.DajFKTabeli("KPKOP");
            fkISOplNagDok = analBazy.DajFKTabeli("ISOplNagDok");
            fkISWNTNagDok = analBazy.DajFKTabeli("ISWNTNagDok");

            // For each of the five tables, the keys found are dropped (skipped when there are
            // none), so that the SySlow redefinitions below are not blocked by constraints on that
            // column. If the fetched list has exactly the expected entry count, that same list is
            // re-added later. Any other count, including zero, replaces it with the full set
            // written out here.
            if (fkISWNTNagDok.Count != 0 && !analBazy.UsunFK("ISWNTNagDok", fkISWNTNagDok))
                return false;
            // 19 counts column entries, not constraints. A multi-column key has one entry per
            // column sharing nazwaKlucza; ISWNTNagKpl_ISWNTNagDok_FK1, for example, contributes
            // OkresO, Mies, TypObr, NrKpl and Rok. The ten keys give 2+2+2+1+1+1+1+2+2+5 = 19.
            if (fkISWNTNagDok.Count != 19)
            {
                fkISWNTNagDok.Clear();
                kluczeObce.tabela = "XRodzTrans";
                kluczeObce.nazwaKlucza = "XRodzTrans_ISWNTNagDok_FK1";
                kluczeObce.pole = "Rok";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.pole = "SyRoTrans";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XRodzTransp";
                kluczeObce.nazwaKlucza = "XRodzTransp_ISWNTNagDok_FK1";
                kluczeObce.pole = "Rok";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.pole = "SyTransp";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XWarDost";
                kluczeObce.nazwaKlucza = "XWarDost_ISWNTNagDok_FK1";
                kluczeObce.pole = "Rok";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.pole = "SyWarDost";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XWykazWalut";
                kluczeObce.nazwaKlucza = "XWykazWalut_ISWNTNagDok_FK1";
                kluczeObce.pole = "SyWaluty";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XPanstwa";
                kluczeObce.nazwaKlucza = "XPanstwa_ISWNTNagDok_FK1";
                kluczeObce.pole = "KrajWys";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XPanstwa";
                kluczeObce.nazwaKlucza = "XPanstwa_ISWNTNagDok_FK2";
                kluczeObce.pole = "KrajKTH";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XPanstwa";
                kluczeObce.nazwaKlucza = "XPanstwa_ISWNTNagDok_FK3";
                kluczeObce.pole = "Kraj3";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XRodzDok";
                kluczeObce.nazwaKlucza = "XRodzDok_ISWNTNagDok_FK1";
                kluczeObce.pole = "OkresO";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.pole = "SyRoDok";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XSlKth";
                kluczeObce.nazwaKlucza = "XSlKth_ISWNTNagDok_FK1";
                kluczeObce.pole = "SySlow";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.pole = "SyKth";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.tabela = "ISWNTNagKpl";
                kluczeObce.nazwaKlucza = "ISWNTNagKpl_ISWNTNagDok_FK1";
                kluczeObce.pole = "OkresO";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.pole = "Mies";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.pole = "TypObr";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.pole = "NrKpl";
                fkISWNTNagDok.Add(kluczeObce);
                kluczeObce.pole = "Rok";
                fkISWNTNagDok.Add(kluczeObce);
            }
            // Same drop-then-decide step for ISOplNagDok.
            if (fkISOplNagDok.Count != 0 && !analBazy.UsunFK("ISOplNagDok", fkISOplNagDok))
                return false;
            // Seven keys give 2+2+1+1+1+2+5 = 14 entries. The two-column XSlKth key includes
            // SySlow, which is redefined below.
            if (fkISOplNagDok.Count != 14)
            {
                fkISOplNagDok.Clear();
                kluczeObce.tabela = "XRodzTrans";
                kluczeObce.nazwaKlucza = "XRodzTrans_ISOplNagDok_FK1";
                kluczeObce.pole = "Rok";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.pole = "SyRoTrans";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XWarDost";
                kluczeObce.nazwaKlucza = "XWarDost_ISOplNagDok_FK1";
                kluczeObce.pole = "Rok";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.pole = "SyWarDost";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XWykazWalut";
                kluczeObce.nazwaKlucza = "XWykazWalut_ISOplNagDok_FK1";
                kluczeObce.pole = "SyWaluty";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XPanstwa";
                kluczeObce.nazwaKlucza = "XPanstwa_ISOplNagDok_FK1";
                kluczeObce.pole = "KrajWyk";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XPanstwa";
                kluczeObce.nazwaKlucza = "XPanstwa_ISOplNagDok_FK2";
                kluczeObce.pole = "KrajKTH";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.tabela = "XSlKth";
                kluczeObce.nazwaKlucza = "XSlKth_ISOplNagDok_FK1";
                kluczeObce.pole = "SySlow";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.pole = "SyKth";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.tabela = "ISWNTNagKpl";
                kluczeObce.nazwaKlucza = "ISWNTNagKpl_ISOplNagDok_FK1";
                kluczeObce.pole = "OkresO";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.pole = "Mies";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.pole = "TypObr";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.pole = "NrKpl";
                fkISOplNagDok.Add(kluczeObce);
                kluczeObce.pole = "Rok";
                fkISOplNagDok.Add(kluczeObce);
            }
            // Same step for KPKOP.
            if (fkKPKOP.Count != 0 && !analBazy.UsunFK("KPKOP", fkKPKOP))
                return false;
            // Three entries: the ObywKraj key to XPanstwa and the two-column XKOP_KPKOP_FK1
            // (NrEwid, SySlow). The SySlow entry takes tabela, nazwaKlucza and both rules from the
            // NrEwid entry.
            if (fkKPKOP.Count != 3)
            {
                fkKPKOP.Clear();
                kluczeObce.tabela = "XPanstwa";
                kluczeObce.nazwaKlucza = "XPanstwa_KPKOP_FK1";
                kluczeObce.pole = "ObywKraj";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkKPKOP.Add(kluczeObce);
                kluczeObce.tabela = "XKOP";
                kluczeObce.nazwaKlucza = "XKOP_KPKOP_FK1";
                kluczeObce.pole = "NrEwid";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkKPKOP.Add(kluczeObce);

                kluczeObce.pole = "SySlow";
                fkKPKOP.Add(kluczeObce);
            }
            // Same step for XKOP.
            if (fkKOP.Count != 0 && !analBazy.UsunFK("XKOP", fkKOP))
                return false;
            // Eleven single-column keys: XSlUS, XNagObEw on SySlow, six XSlMiast keys and the
            // three XPanstwa keys added earlier in this method.
            if (fkKOP.Count != 11)
            {
                fkKOP.Clear();
                kluczeObce.tabela = "XSlUS";
                kluczeObce.nazwaKlucza = "XSlUS_XKOP_FK1";
                kluczeObce.pole = "NrUS";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkKOP.Add(kluczeObce);
                kluczeObce.tabela = "XNagObEw";
                kluczeObce.nazwaKlucza = "XNagObEw_XKOP_FK1";
                kluczeObce.pole = "SySlow";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkKOP.Add(kluczeObce);
                kluczeObce.tabela = "XSlMiast";
                kluczeObce.nazwaKlucza = "XSlMiast_XKOP_FK1";
                kluczeObce.pole = "AdStNrMiasta";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkKOP.Add(kluczeObce);
                kluczeObce.tabela = "XSlMiast";
                kluczeObce.nazwaKlucza = "XSlMiast_XKOP_FK2";
                kluczeObce.pole = "AdTNrMiasta";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkKOP.Add(kluczeObce);
                kluczeObce.tabela = "XSlMiast";
                kluczeObce.nazwaKlucza = "XSlMiast_XKOP_FK3";
                kluczeObce.pole = "AdKNrMiasta";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkKOP.Add(kluczeObce);
                kluczeObce.tabela = "XSlMiast";
                kluczeObce.nazwaKlucza = "XSlMiast_XKOP_FK4";
                kluczeObce.pole = "AdStNrPoczta";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkKOP.Add(kluczeObce);
                kluczeObce.tabela = "XSlMiast";
                kluczeObce.nazwaKlucza = "XSlMiast_XKOP_FK5";
                kluczeObce.pole = "AdNrKPoczta";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkKOP.Add(kluczeObce);
                kluczeObce.tabela = "XSlMiast";
                kluczeObce.nazwaKlucza = "XSlMiast_XKOP_FK6";
                kluczeObce.pole = "AdTNrPoczta";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkKOP.Add(kluczeObce);
                kluczeObce.tabela = "XPanstwa";
                kluczeObce.nazwaKlucza = "XPanstwa_XKOP_FK1";
                kluczeObce.pole = "AdStKraj";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkKOP.Add(kluczeObce);
                kluczeObce.nazwaKlucza = "XPanstwa_XKOP_FK2";
                kluczeObce.pole = "AdTKraj";
                fkKOP.Add(kluczeObce);
                kluczeObce.nazwaKlucza = "XPanstwa_XKOP_FK3";
                kluczeObce.pole = "AdKKraj";
                fkKOP.Add(kluczeObce);
            }
            // Same step for XSlKth.
            if (fkSlKth.Count != 0 && !analBazy.UsunFK("XSlKth", fkSlKth))
                return false;
            // Four single-column keys. XNagObEw_XSlKth_FK1 covers SySlow, the column redefined
            // next.
            if (fkSlKth.Count != 4)
            {
                fkSlKth.Clear();
                kluczeObce.tabela = "XNagObEw";
                kluczeObce.nazwaKlucza = "XNagObEw_XSlKth_FK1";
                kluczeObce.pole = "SySlow";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkSlKth.Add(kluczeObce);
                kluczeObce.tabela = "XPanstwa";
                kluczeObce.nazwaKlucza = "XPanstwa_XSlKth_FK1";
                kluczeObce.pole = "SyKraj";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkSlKth.Add(kluczeObce);

                kluczeObce.tabela = "XFormyPrawne";
                kluczeObce.nazwaKlucza = "XFormyPrawne_XSlKth_FK1";
                kluczeObce.pole = "SyFormyPraw";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkSlKth.Add(kluczeObce);

                kluczeObce.tabela = "XJezyki";
                kluczeObce.nazwaKlucza = "XJezyki_XSlKth_FK1";
                kluczeObce.pole = "SyJezyka";
                kluczeObce.deleteRule = "NO ACTION";
                kluczeObce.updateRule = "NO ACTION";
                fkSlKth.Add(kluczeObce);
            }


            // With the keys of the five tables dropped, SySlow is redefined. It becomes nullable
            // in ISWNTNagDok and ISOplNagDok and not null in KPKOP, XKOP and XSlKth.
            defPol.Clear();
            definicja.nazwa = "SySlow";
            definicja.typ = "varchar(3) null";
            defPol.Add(definicja);

                
            // The same one-entry list is passed to both tables.
            if (!analBazy.ZmienDefPol("ISWNTNagDok", defPol))
                return false;
            if (!analBazy.ZmienDefPol("ISOplNagDok", defPol))
                return false;
            defPol.Clear();
            definicja.nazwa = "SySlow";
            definicja.typ = "varchar(3) not null";
            defPol.Add(definicja);
            if (!analBazy.ZmienDefPol("KPKOP", defPol))
                return false;
            if (!analBazy.ZmienDefPol("XKOP", defPol))
                return false;
            if (!analBazy.ZmienDefPol("XSlKth", defPol))
                return false;

            // defPol is not cleared here, so XNagObEw gets two redefinitions in one call: SySlow
            // as varchar(3) not null and NzSlow as varchar(35) not null. The XKOP and XSlKth keys
            // that reference XNagObEw.SySlow are dropped at this point. The XMedia keys to it are
            // only added in the final batch.
            definicja.nazwa = "NzSlow";
            definicja.typ = "varchar(35) not null";
            defPol.Add(definicja);
            if (!analBazy.ZmienDefPol("XNagObEw", defPol))
                return false;
            // Re-adds the keys of the five tables now that their columns have the new definitions.
            // Each list is either the one fetched earlier or the rebuilt set.
            if(!analBazy.DodajFK("XSlKth", fkSlKth))
                return false;
            if(!analBazy.DodajFK("XKOP", fkKOP))
                return false;
            if(!analBazy.DodajFK("KPKOP", fkKPKOP))
                return false;
            if(!analBazy.DodajFK("ISOplNagDok", fkISOplNagDok))
                return false;
            if(!analBazy.DodajFK("ISWNTNagDok", fkISWNTNagDok))
                return false;

            //foreign keys XNagObEw: polecenie ALTER 
            fk.Clear();
            // The XModuly key on SymbolModulu is tried once as is. If DodajFK fails, SymbolModulu
            // is set to null in every row and the key is tried again. SQL Server does not check
            // foreign keys on null values, so existing values no longer stand in the way. All
            // stored SymbolModulu values are lost in that case.
            kluczeObce.tabela = "XModuly";
            kluczeObce.nazwaKlucza = "XModuly_XNagObEw_FK1";
            kluczeObce.pole = "SymbolModulu";
            kluczeObce.deleteRule = "NO ACTION";
            kluczeObce.updateRule = "NO ACTION";
            fk.Add(kluczeObce);
            if(!analBazy.DodajFK("XNagObEw", fk))
            {
                polecenie="update XNagObEw set SymbolModulu=null";
                try
                {
                    baza.PolBezW(polecenie);
                }
                catch
                {
                    return false;
                }
                if(!analBazy.DodajFK("XNagObEw", fk))
                    return false;
            }

            // Single mode is switched off before the final batch rather than after it. If this
            // call fails, the method returns before the new tables get their keys.
            if(!analBazy.DajSingleMode(false))
                return false;

            // Sixteen keys on XSlBank, XMediaKontakt, XSlUSKontaB, XKontaBankoweU and
            // XMediaOgolne. Some point at the new XSlHBProgram, XTytulKonta and XMediaSl tables
            // and some at existing ones such as XPanstwa, XOkresy and XNagObEw. Unlike the create
            // batch above, these statements carry no existence check.
            polecenie = @"
alter table XSlBank
	add constraint XPanstwa_XSlBank_FK1 foreign key (
		SyKraj)
	 references XPanstwa (
		SyKraj) on update no action on delete no action  

alter table XSlBank
	add constraint XSlHBProgram_XSlBank_FK1 foreign key (
		HBProgram)
	 references XSlHBProgram (
		HBProgram) on update no action on delete no action  

alter table XMediaKontakt
	add constraint XOkresy_XMediaKontakt_FK1 foreign key (
		OkresO)
	 references XOkresy (
		OkresO) on update no action on delete no action  

alter table XMediaKontakt
	add constraint XNagObEw_XMediaKontakt_FK1 foreign key (
		SySlow)
	 references XNagObEw (
		SySlow) on update no action on delete no action  

alter table XMediaKontakt
	add constraint XMediaSl_XMediaKontakt_FK1 foreign key (
		SymbMedia)
	 references XMediaSl (
		SymbMedia) on update no action on delete no action  

alter table XSlUSKontaB
	add constraint XSlUS_XSlUSKontaB_FK1 foreign key (
		NrUS)
	 references XSlUS (
		NrUS) on update no action on delete no action  

alter table XSlUSKontaB
	add constraint XPanstwa_XSlUSKontaB_FK1 foreign key (
		SyKraj)
	 references XPanstwa (
		SyKraj) on update no action on delete no action  

alter table XSlUSKontaB
	add constraint XSlBank_XSlUSKontaB_FK1 foreign key (
		NrBanku)
	 references XSlBank (
		NrBanku) on update no action on delete no action  

alter table XKontaBankoweU
	add constraint XTytulKonta_XKontaBankoweU_FK1 foreign key (
		KodTytuluKonta)
	 references XTytulKonta (
		KodTytuluKonta) on update no action on delete no action  

alter table XKontaBankoweU
	add constraint XSlBank_XKontaBankoweU_FK1 foreign key (
		NrBanku)
	 references XSlBank (
		NrBanku) on update no action on delete no action  

alter table XKontaBankoweU
	add constraint XPanstwa_XKontaBankoweU_FK1 foreign key (
		SyKraj)
	 references XPanstwa (
		SyKraj) on update no action on delete no action  

alter table XKontaBankoweU
	add constraint XOkresy_XKontaBankoweU_FK1 foreign key (
		OkresO)
	 references XOkresy (
		OkresO) on update no action on delete no action  

alter table XKontaBankoweU
	add constraint XWykazWalut_XKontaBankoweU_FK1 foreign key (
		SyWaluty)
	 references XWykazWalut (
		SyWaluty) on update no action on delete no action  

alter table XMediaOgolne
	add constraint XOkresy_XMediaOgolne_FK1 foreign key (
		OkresO)
	 references XOkresy (
		OkresO) on update no action on delete no action  

alter table XMediaOgolne
	add constraint XNagObEw_XMediaOgolne_FK1 foreign key (
		SySlow)
	 references XNagObEw (
		SySlow) on update no action on delete no action  

alter table XMediaOgolne
	add constraint XMediaSl_XMediaOgolne_FK1 foreign key (
		SymbMedia)
	 references XMediaSl (
		SymbMedia) on update no action on delete no action  

";
            // An exception from this batch gives false, even though all earlier changes are
            // already applied.
            try
            {
                baza.PolBezW(polecenie);
            }
            catch
            {
                return false;
            }

            // Reached only after every step, including the final batch, went through.
            return true;
                
        }
            
        /// <summary>
        /// Creates FKRodzRej and FKRejTypDok in one batch. Each table is guarded by a sysobjects
        /// lookup limited to user tables, so a rerun creates only a table that is missing. The
        /// guard covers each table together with its keys, so a table that exists without its keys
        /// is left unchanged.
        /// </summary>
        private bool Wersja1_8()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.8";
            if (!analBazy.DajSingleMode(true))
                return false;
            // FKRodzRej must be created first. The composite key of FKRejTypDok references
            // FKRodzRej (OkresO, RdRejestru), which is FKRodzRej's primary key. A row with OkresO
            // 5 and RdRejestru "ABC" in FKRejTypDok therefore needs a FKRodzRej row with the same
            // two values.
            string polecenie = @"

if not exists 
(select * from dbo.sysobjects where id = object_id('FKRodzRej') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
	create table FKRodzRej ( 
		OkresO smallint not null,
		RdRejestru varchar(6) not null,
		KolWyswietl smallint not null,
		LpInstal smallint not null,
		NzInstal varchar(50) not null,
		NzUzytk varchar(50) not null,
		Oper varchar(10) not null,
		DataCzas datetime not null)  

	alter table FKRodzRej
		add constraint FKRodzRej_PK primary key clustered (OkresO, RdRejestru)   

	alter table FKRodzRej
		add constraint XOkresy_FKRodzRej_FK1 foreign key (
			OkresO)
	 references XOkresy (
			OkresO) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKRejTypDok') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
	create table FKRejTypDok ( 
		OkresO smallint not null,
		TypDok varchar(6) not null,
		RdRejestru varchar(6) not null,
		Nazwa varchar(50) not null,
		Aktywne bit not null,
		Oper varchar(10) not null,
		DataCzas datetime not null)  

	alter table FKRejTypDok
		add constraint FKRejTypDok_PK primary key clustered (OkresO, TypDok)   

	alter table FKRejTypDok
		add constraint FKRodzRej_FKRejTypDok_FK1 foreign key (
			OkresO,
			RdRejestru)
		 references FKRodzRej (
			OkresO,
			RdRejestru) on update no action on delete no action  
end
";
            // Any exception from the batch gives false, and DajSingleMode(false) is reached only
            // after the batch went through.
            try
            {
                baza.PolBezW(polecenie);
            }
            catch
            {
                return false;
            }
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }
    }
}

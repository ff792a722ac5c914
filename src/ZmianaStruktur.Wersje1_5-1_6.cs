/*
 * Upgrades the database schema in two ordered steps, first to the 1.5 layout and then to the 1.6
 * layout. splash supplies progress text, baza.PolBezW runs raw T-SQL batches, and analBazy
 * supplies schema helpers that redefine columns, add columns, replace a primary key or rename a
 * table. Each analBazy call reports success as a bool, and the first false ends the step with
 * false, leaving earlier changes in place. Wersja1_6 alters or renames tables that Wersja1_5
 * creates or redefines, such as XOkresyModuly, KPSlRozne, KPSlSklZUS, KPRodzina, KAIM and PCN, so
 * it expects 1.5 to have run first.
 */
using System.Collections;

namespace Infra.Narzedzia
{
	/// <summary>
	/// Klasa przeznaczona do przerabiania miedzywersyjnego
	/// </summary>
	public partial class ZmianaStruktur
	{
		/// <summary>
		/// Returns true once all column redefinitions and the final table-creation batch have gone
		/// through. Returns false at the first redefinition that fails or when the last batch
		/// throws; the two guarded batches at the start never cause a false.
		/// </summary>
		private bool Wersja1_5()
		{
			splash.Napis = "Zmieniam struktury do wersji 1.5";
			string cmd;
            // @e adds up @@error right after each statement, because @@error is reset by every
            // following statement. A failure in either the create or the primary-key step leaves
            // @e above zero, and the transaction is then rolled back as a whole instead of keeping
            // the table without its key.
            cmd = @"
declare @e int
select @e=0

begin tran
create table XParGlob ( 
	OkresO smallint not null,
	SyParam varchar(10) not null,
	Typ char(1) not null,
	Tekst varchar(50) not null,
	NaParam varchar(30) not null,
	DodOpis varchar(60) not null,
	Status varchar(3) not null,
	Aktywna bit not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
select @e=@e+@@error

alter table XParGlob
	add constraint XParGlob_PK primary key (OkresO, SyParam)   
select @e=@e+@@error

if @e > 0
	rollback tran
else
begin
	commit tran
end";
            // Any exception from this batch is caught and ignored, so the step carries on whether
            // or not XParGlob was created here.
            try { baza.PolBezW(cmd); } catch {}
            // Adds a composite primary key on OkresO and SyParam to ISParGlob, which this code
            // does not create. It uses the same @@error sum and rollback pattern as the batch
            // above.
            cmd = @"
declare @e int
select @e=0

begin tran
alter table ISParGlob
	add constraint ISParGlob_PK primary key (OkresO, SyParam)   
select @e=@e+@@error

if @e > 0
	rollback tran
else
begin
	commit tran
end";
            // As with the first batch, an exception here is swallowed and does not stop the column
            // changes that follow.
            try { baza.PolBezW(cmd); } catch {}

            // aktualizuj definicje pol 
			DefPolTabeli aktPol = new DefPolTabeli();
			// One DefPolTabeli variable is reused throughout. Its name and type are overwritten
			// before each Add, and pol collects the definitions handed to ZmienDefPol for the
			// tables that follow.
			aktPol.nazwa = "Status";
			aktPol.typ = "varchar(3) not null";
			ArrayList pol = new ArrayList();
			pol.Add(aktPol);
            // A false from ZmienDefPol stops the whole step at once. Tables later in the method
            // keep their old definitions, and those already changed are not reverted.
            if (!analBazy.ZmienDefPol("XRodzTrans", pol)) return false;

			aktPol.nazwa = "Opis";
			aktPol.typ = "varchar(80) not null";
			// pol is not cleared before this Add, so the four tables below receive two entries,
			// one added for Status and one for Opis. XRodzTrans above received only the Status
			// entry.
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("XRodzTransp", pol)) return false;
            if (!analBazy.ZmienDefPol("Magazyny", pol)) return false;
            if (!analBazy.ZmienDefPol("XWarDost", pol)) return false;
            if (!analBazy.ZmienDefPol("RodzAsort", pol)) return false;

			// Clearing resets pol, so the next three tables get a single Status entry instead of
			// the two-entry list used above.
			pol.Clear();
			aktPol.nazwa = "Status";
			aktPol.typ = "varchar(3) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("XWykazWalut", pol)) return false;
            if (!analBazy.ZmienDefPol("XPanstwa", pol)) return false;
            if (!analBazy.ZmienDefPol("XJeMiary", pol)) return false;

			pol.Clear();
			aktPol.nazwa = "Opis";
			aktPol.typ = "varchar(80) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("XRodzDok", pol)) return false;
            if (!analBazy.ZmienDefPol("GrupyAsort", pol)) return false;
            if (!analBazy.ZmienDefPol("XOplaty", pol)) return false;

			// XSlKth gets four entries in one call: Nazwa, Status, Ulica and KorespUlica.
			pol.Clear();
			aktPol.nazwa = "Nazwa";
			aktPol.typ = "varchar(50) not null";
			pol.Add(aktPol);
            aktPol.nazwa = "Status";
            aktPol.typ = "varchar(3) not null";
            pol.Add(aktPol);
			aktPol.nazwa = "Ulica";
			aktPol.typ = "varchar(50) not null";
			pol.Add(aktPol);
			aktPol.nazwa = "KorespUlica";
			aktPol.typ = "varchar(50) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("XSlKth", pol)) return false;

			pol.Clear();
			aktPol.nazwa = "Status";
			aktPol.typ = "varchar(3) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("XParGlob", pol)) return false;
			// NIP is appended without clearing. XParGlob therefore gets only Status, while XKOP,
			// called next, gets both Status and NIP.
			aktPol.nazwa = "NIP";
			aktPol.typ = "varchar(20) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("XKOP", pol)) return false;

			pol.Clear();
			aktPol.nazwa = "Status";
			aktPol.typ = "varchar(3) not null";
			pol.Add(aktPol);
            // The same single Status entry is applied to thirteen tables in a row, from XSlWoj
            // through XSOWykaz.
            if (!analBazy.ZmienDefPol("XSlWoj", pol)) return false;
            if (!analBazy.ZmienDefPol("XSlPow", pol)) return false;
            if (!analBazy.ZmienDefPol("XSlGmin", pol)) return false;
            if (!analBazy.ZmienDefPol("EMParGlob", pol)) return false;
            if (!analBazy.ZmienDefPol("ISParGlob", pol)) return false;
            if (!analBazy.ZmienDefPol("KAIM", pol)) return false;
            if (!analBazy.ZmienDefPol("KPParGlob", pol)) return false;
            if (!analBazy.ZmienDefPol("PCN", pol)) return false;
            if (!analBazy.ZmienDefPol("PCNBezMasy", pol)) return false;
            if (!analBazy.ZmienDefPol("PCNBezUzup", pol)) return false;
            if (!analBazy.ZmienDefPol("SekcjePCN", pol)) return false;
            if (!analBazy.ZmienDefPol("TypyAsort", pol)) return false;
            if (!analBazy.ZmienDefPol("XSOWykaz", pol)) return false;

			pol.Clear();
			aktPol.nazwa = "Ulica";
			aktPol.typ = "varchar(50) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("WNTNagDok", pol)) return false;
            if (!analBazy.ZmienDefPol("OplNagDok", pol)) return false;

			// ISStopkaDekl receives three entries at once: Miejsce, Nazwisko and Status.
			pol.Clear();
			aktPol.nazwa = "Miejsce";
			aktPol.typ = "varchar(30) not null";
			pol.Add(aktPol);
			aktPol.nazwa = "Nazwisko";
			aktPol.typ = "varchar(50) not null";
			pol.Add(aktPol);
			aktPol.nazwa = "Status";
			aktPol.typ = "varchar(3) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("ISStopkaDekl", pol)) return false;

			pol.Clear();
			aktPol.nazwa = "UlicaZobow";
			aktPol.typ = "varchar(50) not null";
			pol.Add(aktPol);
			aktPol.nazwa = "Status";
			aktPol.typ = "varchar(3) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("ISVATUENag", pol)) return false;
			// Opis and UlicaPrzedst are appended to the two entries used for ISVATUENag. ISNagDekl
			// therefore receives four entries: UlicaZobow, Status, Opis and UlicaPrzedst.
			aktPol.nazwa = "Opis";
			aktPol.typ = "varchar(80) not null";
			pol.Add(aktPol);
			aktPol.nazwa = "UlicaPrzedst";
			aktPol.typ = "varchar(50) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("ISNagDekl", pol)) return false;

			// NagDekl gets its own four entries here. Wersja1_6 later renames NagDekl to
			// ISNagDekl, after the ISNagDekl table changed just above has become ISDefDekl.
			pol.Clear();
			aktPol.nazwa = "UlicaZobow";
			aktPol.typ = "varchar(50) not null";
			pol.Add(aktPol);
			aktPol.nazwa = "Status";
			aktPol.typ = "varchar(3) not null";
			pol.Add(aktPol);
			aktPol.nazwa = "Tabela";
			aktPol.typ = "varchar(20) not null";
			pol.Add(aktPol);
			aktPol.nazwa = "UlicaPrzedst";
			aktPol.typ = "varchar(50) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("NagDekl", pol)) return false;

			pol.Clear();
			aktPol.nazwa = "CenaEw";
			// decimal(11,2) keeps 11 digits in total with 2 after the point, so CenaEw can hold
			// values up to 999999999.99.
			aktPol.typ = "decimal(11,2) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("KAIMWC", pol)) return false;

			pol.Clear();
			aktPol.nazwa = "NazRodMatki";
			aktPol.typ = "varchar(50) not null";
			pol.Add(aktPol);
			aktPol.nazwa = "NazRodowe";
			aktPol.typ = "varchar(50) not null";
			pol.Add(aktPol);
            if (!analBazy.ZmienDefPol("KPKOP", pol)) return false;

            // This batch opens no transaction of its own and has no @@error checks. Statements run
            // in order, each table is created before its primary key, and every foreign key comes
            // after the tables it joins. For example, XOkresyModuly gets its keys to XOkresy and
            // XModuly only after both are created further down. KPKOPBank and KPRodzina also refer
            // to XWykazWalut and KPKOP, which this batch does not create, so those tables must
            // already exist.
            cmd = @"
create table XOkresyModuly (
	SymbolModulu	varchar(10) not null,
	OkresO			smallint	not null,
	Status			varchar(3)	not null,
	OperOtw			varchar(10) not null,
	DataOtw			datetime	not null,
	OperZamkn		varchar(10)	not null,
	DataZamkn		datetime	not null,
	OperArch		varchar(10)	not null,
	DataArch		datetime	not null,
	Oper			varchar(10)	not null,
	DataCzas		datetime	not null)
alter table XOkresyModuly 
	add constraint XOkresyModuly_PK primary key (SymbolModulu, OkresO)

create table XModuly (
	SymbolModulu	varchar(10) not null,
	SymbolModuluNum	int			not null,
	NrPrezentacji	int			not null,
	Nazwa			varchar(50) not null,
	WersjaNumer1	int			not null,
	WersjaNumer2	int			not null,
	WersjaZnak		char(1)		not null,
	DataAktual		datetime	not null)
alter table XModuly 
	add constraint XModuly_PK primary key (SymbolModulu)

create table XOkresy (
	OkresO			smallint	not null,
	DataOd			datetime	not null,
	DataDo			datetime	not null,
	Opis			varchar(80)	not null,
	OperOtw			varchar(10)	not null,
	DataOtw			datetime	not null,
	Oper			varchar(10)	not null,
	DataCzas		datetime	not null)
alter table XOkresy 
	add constraint XOkresy_PK primary key (OkresO)

alter table XOkresyModuly
	add constraint XOkresy_XOkresyModuly_FK1 foreign key (OkresO)
	references XOkresy (OkresO) on update no action on delete no action

alter table XOkresyModuly
	add constraint XModuly_XOkresyModuly_FK1 foreign key (SymbolModulu)
	references XModuly (SymbolModulu) on update no action on delete no action

create table XSlBank ( 
	NrBanku varchar(8) not null,
	NzBank1 varchar(50) not null,
	NzBank2 varchar(50) not null,
	WzorKonta varchar(60) not null,
	KodPoczt varchar(15) not null,
	NrMiasta smallint not null,
	Ulica varchar(50) not null,
	NrDomu varchar(10) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
alter table XSlBank
	add constraint XSlBank_PK primary key (NrBanku)   

create table KPKOPBank ( 
	NrEwid int not null,
	Rachunek varchar(60) not null,
	NrBanku varchar(8) not null,
	OdDnia datetime not null,
	DoDnia datetime null,
	SyWaluty varchar(3) null,
	Priorytet int not null,
	ZLStKwota decimal(10,2) not null,
	ZlStProc decimal(6,2) not null,
	KodSklad varchar(7) not null,
	NazwaRach varchar(100) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)    
alter table KPKOPBank
	add constraint KPKOPBank_PK primary key (NrEwid, Rachunek)   

create table KPSlowniki ( 
	SymbSlow varchar(3) not null,
	Nazwa varchar(50) not null,
	KlasyfGus bit not null,
	KlasyfZus bit not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
alter table KPSlowniki
	add constraint KPSlowniki_PK primary key (SymbSlow)   

create table KPRodzina ( 
	Imie1 varchar(15) not null,
	DataUrodz datetime not null,
	NrEwid int not null,
	KodPokrew char(1) not null,
	LpCzR smallint not null,
	Nazwisko varchar(50) not null,
	Imie2 varchar(15) not null,
	PESEL varchar(10) not null,
	NIP varchar(20) not null,
	DataUbezpZUS datetime null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
alter table KPRodzina
	add constraint KPRodzina_PK primary key (NrEwid, DataUrodz, Imie1)   


create table KPSlRozne ( 
	SymbSlow varchar(3) not null,
	Kod varchar(7) not null,
	Nazwa varchar(50) not null,
	KodGUS varchar(10) not null,
	KodZus varchar(10) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)   
alter table KPSlRozne
	add constraint KPSlRozne_PK primary key (SymbSlow, Kod)   


create table KPSlUmowy ( 
	TypUmowy char(1) not null,
	Kod varchar(7) not null,
	Nazwa varchar(50) not null,
	LimitIlosc smallint not null,
	MaxPrzerwaMce smallint not null,
	MaxPrzerwaDni smallint not null,
	StatusZatrud varchar(3) not null,
	SposNumeracji char(1) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
alter table KPSlUmowy
	add constraint KPSlUmowy_PK primary key (TypUmowy, Kod)   


create table KPSlTytUZus ( 
	KodTytulu varchar(10) not null,
	Nazwa varchar(50) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
alter table KPSlTytUZus
	add constraint KPSlTytUZus_PK primary key (KodTytulu)   


create table KPSlSklZUS ( 
	Rok smallint not null,
	KodTytulu varchar(10) not null,
	Status varchar(3) not null,
	TypSkladki varchar(2) not null,
	ObowPlatnik char(1) not null,
	UdzialPlatnik decimal(6,2) not null,
	ObowUbezp char(1) not null,
	UdzialUbezp decimal(6,2) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
alter table KPSlSklZUS
	add constraint KPSlSklZUS_PK primary key (Rok, Status, TypSkladki, KodTytulu)   


alter table KPKOPBank
	add constraint XSlBank_KPKOPBank_FK1 foreign key (
		NrBanku)
	 references XSlBank (
		NrBanku) on update no action on delete no action  

alter table KPSlRozne
	add constraint KPSlowniki_KPSlRozne_FK1 foreign key (
		SymbSlow)
	 references KPSlowniki (
		SymbSlow) on update no action on delete no action  

alter table KPSlSklZUS
	add constraint KPSlTytUZus_KPSlSklZUS_FK1 foreign key (
		KodTytulu)
	 references KPSlTytUZus (
		KodTytulu) on update no action on delete no action  

alter table KPKOPBank
	add constraint XWykazWalut_KPKOPBank_FK1 foreign key (
		SyWaluty)
	 references XWykazWalut (
		SyWaluty) on update no action on delete no action  

alter table KPKOPBank
	add constraint KPKOP_KPKOPBank_FK1 foreign key (
		NrEwid)
	 references KPKOP (
		NrEwid) on update no action on delete no action  

alter table KPRodzina
	add constraint KPKOP_KPRodzina_FK1 foreign key (
		NrEwid)
	 references KPKOP (
		NrEwid) on update no action on delete no action  

";
            // Unlike the two batches at the start, an exception here ends the step with false.
            // Statements that ran before the failing one are not undone by anything in this
            // method.
            try { baza.PolBezW(cmd); }
            catch { return false; }

			return true;
		}

        /// <summary>
        /// Returns false at the first helper that fails or when the new-table batch throws. All
        /// later changes are then skipped, including every rename after the failing one.
        /// </summary>
        private bool Wersja1_6()
        {
            splash.Napis = "Zmieniam struktury do wersji 1.6";
            string cmd;

            // aktPol is reused for every definition. In this method it also carries pozycja,
            // rozmiar, nullable and wartoscDomyslna for DodajPolaDoTabeli, and any field not set
            // again keeps the value from the previous definition.
            DefPolTabeli aktPol = new DefPolTabeli();
            ArrayList colList = new ArrayList();
            // arr holds the column names passed to ZmienPKTabeli as the new primary key.
            ArrayList arr = new ArrayList();

            colList.Clear();
            // ModulDll goes in at position 1 and Oper at position 4 of XWersjaDb. Both are
            // non-null varchar(10) with an empty-string default.
            aktPol.pozycja = 1;
            aktPol.nazwa = "ModulDll";
            aktPol.typ = "varchar";
            aktPol.rozmiar = 10;
            aktPol.nullable = false;
            aktPol.wartoscDomyslna = "";
            colList.Add(aktPol);
            aktPol.pozycja = 4;
            aktPol.nazwa = "Oper";
            aktPol.typ = "varchar";
            aktPol.rozmiar = 10;
            aktPol.nullable = false;
            aktPol.wartoscDomyslna = "";
            colList.Add(aktPol);

            // The key column has to exist before ZmienPKTabeli names it below, which is why the
            // columns are added first.
            if (!analBazy.DodajPolaDoTabeli("XWersjaDb", colList))
                return false;

            arr.Clear();
            arr.Add("ModulDll");
            // The key becomes the single column ModulDll. Once it is in place, XWersjaDb can hold
            // at most one row per ModulDll value.
            if (!analBazy.ZmienPKTabeli("XwersjaDb", arr))
                return false;

            colList.Clear();
            // Here only nazwa and typ are set, with typ written in the full form that ZmienDefPol
            // takes in Wersja1_5. In KPRodzina, which Wersja1_5 creates with PESEL varchar(10),
            // this doubles the length to 20.
            aktPol.nazwa = "PESEL";
            aktPol.typ = "varchar(20) not null";
            colList.Add(aktPol);

            if (!analBazy.ZmienDefPol("XSlKth", colList))
                return false;
            if (!analBazy.ZmienDefPol("XKOP", colList))
                return false;
            if (!analBazy.ZmienDefPol("KPRodzina", colList))
                return false;

            // nowe pola

            colList.Clear();
            // Rok and Mies are non-null smallint columns at positions 3 and 4 of XOkresyModuly.
            // Their default is the text 0, whereas the varchar columns in this method use an empty
            // string.
            aktPol.pozycja = 3;
            aktPol.nazwa = "Rok";
            aktPol.typ = "smallint";
            aktPol.nullable = false;
            aktPol.wartoscDomyslna = "0";
            colList.Add(aktPol);
            aktPol.pozycja = 4;
            aktPol.nazwa = "Mies";
            aktPol.typ = "smallint";
            aktPol.nullable = false;
            aktPol.wartoscDomyslna = "0";
            colList.Add(aktPol);

            if (!analBazy.DodajPolaDoTabeli("XOkresyModuly", colList))
                return false;

            colList.Clear();
            // Narodowosc is added to KPKOP at position 19 as a non-null varchar(7) with an empty
            // default.
            aktPol.pozycja = 19;
            aktPol.nazwa = "Narodowosc";
            aktPol.typ = "varchar";
            aktPol.rozmiar = 7;
            aktPol.nullable = false;
            aktPol.wartoscDomyslna = "";
            colList.Add(aktPol);

            if (!analBazy.DodajPolaDoTabeli("KPKOP", colList))
                return false;

            colList.Clear();
            // KPSlRozne, created in Wersja1_5, gets a non-null Opis varchar(80) at position 4.
            aktPol.pozycja = 4;
            aktPol.nazwa = "Opis";
            aktPol.typ = "varchar";
            aktPol.rozmiar = 80;
            aktPol.nullable = false;
            aktPol.wartoscDomyslna = "";
            colList.Add(aktPol);

            if (!analBazy.DodajPolaDoTabeli("KPSlRozne", colList))
                return false;

            colList.Clear();
            // KodSklPlatnik at position 9 and KodSklUbezp at position 10 extend KPSlSklZUS.
            // Wersja1_5 creates that table with ten columns.
            aktPol.pozycja = 9;
            aktPol.nazwa = "KodSklPlatnik";
            aktPol.typ = "varchar";
            aktPol.rozmiar = 7;
            aktPol.nullable = false;
            aktPol.wartoscDomyslna = "";
            colList.Add(aktPol);
            aktPol.pozycja = 10;
            aktPol.nazwa = "KodSklUbezp";
            aktPol.typ = "varchar";
            aktPol.rozmiar = 7;
            aktPol.nullable = false;
            aktPol.wartoscDomyslna = "";
            colList.Add(aktPol);

            if (!analBazy.DodajPolaDoTabeli("KPSlSklZUS", colList))
                return false;

            // nowe tabele

            cmd = @"
create table KPSlRodzPrzy ( 
	KodPrzych varchar(7) not null,
	Nazwa varchar(40) not null,
	ProcKoszt decimal(5,2) not null,
	ProcPodat decimal(5,2) not null,
	SklProcKoszt varchar(7) not null,
	SklProcPodat varchar(7) not null,
	TyPodatku char(1) not null,
	GranPodR decimal(10,2) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPSlRodzPrzy
	add constraint KPSlRodzPrzy_PK primary key (KodPrzych)   

create table KPSlFormPit ( 
	Rok smallint not null,
	SymbPit varchar(10) not null,
	NumerWzoru smallint not null,
	NrLicencji varchar(40) null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPSlFormPit
	add constraint KPSlFormPit_PK primary key (SymbPit, Rok)   

create table KPTPrzychPIT ( 
	Rok smallint not null,
	KodPrzych varchar(7) not null,
	SymbPit varchar(10) not null,
	NrPolaPrzych smallint null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPTPrzychPIT
	add constraint KPTPrzychPIT_PK primary key (Rok, KodPrzych, SymbPit)   

alter table KPTPrzychPIT
	add constraint KPSlRodzPrzy_KPTPrzychPIT_FK1 foreign key (
		KodPrzych)
	 references KPSlRodzPrzy (
		KodPrzych) on update no action on delete no action  

alter table KPTPrzychPIT
	add constraint KPSlFormPit_KPTPrzychPIT_FK1 foreign key (
		SymbPit,
		Rok)
	 references KPSlFormPit (
		SymbPit,
		Rok) on update no action on delete no action  

";
            // The batch creates KPSlRodzPrzy and KPSlFormPit before KPTPrzychPIT and adds the
            // foreign keys last. The two-column reference lists SymbPit then Rok, the same order
            // as the KPSlFormPit primary key. An exception here ends the step with false before
            // any table is renamed.
            try { baza.PolBezW(cmd); }
            catch { return false; }

            // zmiany nazw tabel
            if (!analBazy.ZmianaNazwyTabeli("GrupyAsort", "EMGrAsort"))
                return false;
            // ZmianaNazwyTabeli takes the current table name first and the new name second. Each
            // rename must succeed before the next one is tried.
            if (!analBazy.ZmianaNazwyTabeli("KAIM", "EMKAIM"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("KAIMOpis", "EMKAIMOpis"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("KAIMWC", "EMKAIMWC"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("Magazyny", "EMMagazyny"))
                return false;
            // ISNagDekl must become ISDefDekl before NagDekl takes the name ISNagDekl on the next
            // line. Swapping these two calls would rename NagDekl onto a name that is still in
            // use.
            if (!analBazy.ZmianaNazwyTabeli("ISNagDekl", "ISDefDekl"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("NagDekl", "ISNagDekl"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("OplNagDok", "ISOplNagDok"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("OplPozDok", "ISOplPozDok"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("PCN", "ISPCN"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("PCNBezMasy", "ISPCNBezMasy"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("PCNBezUzup", "ISPCNBezUzup"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("PozDekl", "ISPozDekl"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("RodzAsort", "EMRodzAsort"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("SDOKM", "EMSDokM"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("SekcjePCN", "ISSekcjePCN"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("TypyAsort", "EMTypyAsort"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("WNTNagDok", "ISWNTNagDok"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("WNTNagKpl", "ISWNTNagKpl"))
                return false;
            if (!analBazy.ZmianaNazwyTabeli("WNTPozDok", "ISWNTPozDok"))
                return false;

            return true;
        }

    }
}

/*
 * Upgrades the analytic database's table structures to the 1.18 level in one long sequence of
 * steps. The sequence runs under single mode from analBazy and stops at the first failing step,
 * returning false. The steps add and remove columns, rename columns and change keys through
 * analBazy helpers, and run raw T-SQL batches through baza.PolBezW. Order matters throughout:
 * foreign keys are removed before the columns, keys or tables they depend on are changed or
 * dropped, and they are rebuilt afterwards. Each CREATE TABLE is guarded by an existence check, so
 * those batches skip tables that already exist.
 */
using Infra.Bazy;
using System.Windows.Forms;
using System.Collections;

namespace Infra.Narzedzia
{
  public partial class ZmianaStruktur
  {
    #region ZMIANY _W_ STRUKTURACH TABEL BAZY ANALITYCZNEJ Z WERSJI 1.18
    // Wersja oprogramowania - 1.18
    // Wersja struktur - 63
    private bool Wersja1_18()
    {
      // Holds each raw T-SQL batch before it is passed to baza.PolBezW.
      string s;
      // Foreign key lists returned by analBazy; the same variable is later cleared and refilled
      // with the keys to recreate.
      ArrayList lFk;
      // One shared list is cleared before every step and reused for column definitions, column
      // names or primary key columns, depending on the helper that receives it.
      ArrayList l = new ArrayList();
      DefPolTabeli p;
      // One DefPolTabeli instance has its fields overwritten before each Add, and fields not set
      // again keep their values from the previous entry.
      p = new DefPolTabeli();

      splash.Napis = "Zmieniam struktury do wersji 1.18";
      // Single mode is taken before any structure change, and the matching DajSingleMode(false)
      // call is the last step before success is reported.
      if (!analBazy.DajSingleMode(true))
        return false;


      #region Dodanie kolumn PlikDll i NazwaMetody do tabeli XWydrukiWykJez

      // Three varchar(250) not-null columns with an empty default are sent to XWydrukiWykJez in a
      // single DodajPolaDoTabeli call.
      l.Clear();
      p.pozycja = 14;
      p.nazwa = "PlikDll";
      p.typ = "varchar";
      p.rozmiar = 250;
      p.nullable = false;
      p.wartoscDomyslna = "";
      l.Add(p);

      p.pozycja = 15;
      p.nazwa = "NazwaMetody";
      p.typ = "varchar";
      p.rozmiar = 250;
      p.nullable = false;
      p.wartoscDomyslna = "";
      l.Add(p);

      p.pozycja = 15;
      p.nazwa = "SciezkaKlasy";
      p.typ = "varchar";
      p.rozmiar = 250;
      p.nullable = false;
      p.wartoscDomyslna = "";
      l.Add(p);

      if (!analBazy.DodajPolaDoTabeli("XWydrukiWykJez", l))
        return false;
      #endregion

      #region Drop FK do FKTPKFormatKonta z tabeli XTPKOpis
      // Here typ holds a complete type clause rather than a bare type name plus rozmiar, because
      // ZmienDefPol redefines TpKonta and RdKonta on XTPKOpis as varchar(2) not null.
      l.Clear();
      p.nazwa = "TpKonta";
      p.typ = "varchar(2) not null";
      l.Add(p);

      p.nazwa = "RdKonta";
      p.typ = "varchar(2) not null";
      l.Add(p);

      if (!analBazy.ZmienDefPol("XTPKOpis", l))
        return false;

      // The keys tied to FKTPKFormatKonta are collected, and any of them are removed from XTPKOpis
      // before the table is dropped. SQL Server refuses to drop a table that a foreign key still
      // references. An empty list skips the removal.
      lFk = analBazy.DajFKDoTabeli("FKTPKFormatKonta", true);
      if (lFk.Count > 0)
        if (!analBazy.UsunFK("XTPKOpis", lFk))
          return false;


      // Drop Tabeli FKTPKFormatKonta
      s =
      @"
if exists 
(select * from dbo.sysobjects where id = object_id('FKTPKFormatKonta') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
    drop table FKTPKFormatKonta
end
";
      // The batch checks sysobjects first, so it runs without error when FKTPKFormatKonta no
      // longer exists.
      try { baza.PolBezW(s); }
      catch (System.Exception e)
      {
        // The exception is discarded, and the caller only sees the false result.
        e.ToString();
        return false;
      }
      #endregion

      // Zmiana nazwy kolumny KontoKlucz w tabeli XTPKOpisJez oraz XSlAnal
      if (!analBazy.ZmienNazweKolumny("XTPKOpisJez", "KontoKlucz", "Konto"))
        return false;
      // The renames must come before the primary key change below, because the new key is built on
      // the Konto column that exists only after KontoKlucz is renamed.
      if (!analBazy.ZmienNazweKolumny("XSlAnal", "KontoKlucz", "Konto"))
        return false;

      // Zmiana nazwy kolumny KontoKlucz w tabeli XTPKOpis
      if (!analBazy.ZmienNazweKolumny("XTPKOpis", "KontoKlucz", "Konto"))
        return false;

      // Drop FK do SySlow, NrFormatuKonta i SyWaluty
      lFk = analBazy.DajFKTabeli("XTPKOpis");
      // Only the XTPKOpis foreign keys whose pole is SyWaluty, NrFormatuKonta or SySlow are
      // collected. Those three columns are dropped below, and SQL Server rejects dropping a column
      // that a constraint still uses.
      ArrayList lfkd = new ArrayList();
      foreach (KluczeObce k in lFk)
        if (k.pole == "SyWaluty" || k.pole == "NrFormatuKonta" || k.pole == "SySlow")
          lfkd.Add(k);
      // An empty filtered list skips the call entirely.
      if (lfkd.Count > 0)
        if (!analBazy.UsunFK("XTPKOpis", lfkd))
          return false;

      // Only nazwa is set for each entry, because UsunPolaTabeli receives the names of the eleven
      // XTPKOpis columns to drop.
      l.Clear();
      p.nazwa = "NrFormatuKonta";
      l.Add(p);
      p.nazwa = "ObrazKonta";
      l.Add(p);
      p.nazwa = "KontoObraz";
      l.Add(p);
      p.nazwa = "Synt";
      l.Add(p);
      p.nazwa = "RodzDefAnal";
      l.Add(p);
      p.nazwa = "SySlow";
      l.Add(p);
      p.nazwa = "DlAnal";
      l.Add(p);
      p.nazwa = "RodzAktWgListy";
      l.Add(p);
      p.nazwa = "SyWaluty";
      l.Add(p);
      p.nazwa = "KontrolaSalda";
      l.Add(p);
      p.nazwa = "KontrolaZapisu";
      l.Add(p);

      if (!analBazy.UsunPolaTabeli("XTPKOpis", l))
        return false;

      // StronaSalda, Typsalda and KartotekaRozr are added to XTPKOpis as not-null columns with an
      // empty default, after the old columns have been removed.
      l.Clear();
      p.pozycja = 11;
      p.nazwa = "StronaSalda";
      p.typ = "varchar";
      p.rozmiar = 2;
      p.nullable = false;
      p.wartoscDomyslna = "";
      l.Add(p);
      p.pozycja = 12;
      p.nazwa = "Typsalda";
      p.typ = "char";
      p.rozmiar = 1;
      p.nullable = false;
      p.wartoscDomyslna = "";
      l.Add(p);
      p.pozycja = 15;
      p.nazwa = "KartotekaRozr";
      p.typ = "char";
      p.rozmiar = 1;
      p.nullable = false;
      p.wartoscDomyslna = "";
      l.Add(p);

      if (!analBazy.DodajPolaDoTabeli("XTPKOpis", l))
        return false;


      // Drop FK do XTPKOpisJez
      lFk = analBazy.DajFKTabeli("XTPKOpisJez");
      // The foreign keys of XTPKOpisJez are removed before the primary key of XTPKOpis is
      // replaced, since a key that references it would block dropping that primary key.
      if (!analBazy.UsunFK("XTPKOpisJez", lFk))
        return false;

      // The list now holds plain column names, so XTPKOpis gets the composite primary key OkresO,
      // Konto. Later steps depend on this key: the FKTPKDefinicjaKonta foreign key and the
      // XTPKOpisJez key rebuilt at the end both reference those two columns.
      l.Clear();
      l.Add("OkresO");
      l.Add("Konto");
      if (!analBazy.ZmienPKTabeli("XTPKOpis", l))
        return false;

      #region Nowe tabele KPK

      // KPKUPiC
      s =
        @"
if not exists 
(select * from dbo.sysobjects where id = object_id('KPKUPiC') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPKUPiC ( 
	TypUmowy char(1) not null,
	NrEwid int not null,
	NrUmowy varchar(10) not null,
	PodstDodat char(1) not null,
	KodUmowy varchar(7) not null,
	DataUmowyOd datetime not null,
	DataUmowyDo datetime null,
	DataZakoncz datetime null,
	KodZakoncz varchar(7) null,
	LLMMDD varchar(8) not null,
	PierwszaPraca bit not null,
	KierunPrzyj varchar(7) not null,
	StatusZatrudn varchar(3) not null,
	PrzedmUC varchar(255) not null,
	NrUmSwiadPr varchar(15) not null,
	DzienWypl smallint not null,
	IloscRatUC smallint not null,
	IlMcyPowt smallint not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  


alter table KPKUPiC
	add constraint KPKUPiC_PK primary key clustered 
    (TypUmowy, NrEwid, NrUmowy)   

alter table KPKUPiC
	add constraint KPKOP_KPKUPiC_FK1 foreign key (NrEwid)
	 references KPKOP (NrEwid) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('KPKUPlace') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPKUPlace ( 
	NrEwid int not null,
	TypUmowy char(1) not null,
	NrUmowy varchar(10) not null,
	DataZmiany datetime not null,
	KodSkladn varchar(7) not null,
	KodSklPodstawy varchar(7) null,
	KwotaBazowa decimal(6,2) not null,
	ProcPodstawy decimal(6,2) not null,
	DataWazn datetime null,
	Kateg varchar(7) not null,
	Waluta varchar(3) null,
	Wartosc decimal(10,2) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPKUPlace
	add constraint KPKUPplace_PK primary key clustered 
    (NrEwid, NrUmowy, KodSkladn, DataZmiany, TypUmowy)   

alter table KPKUPlace
	add constraint KPKUPIC_KPKUPlace_FK1 foreign key (
		TypUmowy, NrEwid, NrUmowy)
	 references KPKUPIC (
		TypUmowy, NrEwid, NrUmowy) on update no action on delete no action  

end

if not exists 
(select * from dbo.sysobjects where id = object_id('KPKHP') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPKHP ( 
	NrEwid int not null,
	TypUmowy char(1) not null,
	NrUmowy varchar(10) not null,
	DataZmiany datetime not null,
	TypZmiany char(1) not null,
	KodUmowy varchar(7) not null,
	DataUmowy datetime null,
	DataWazn datetime null,
	DataZakoncz datetime null,
	Zaklad varchar(7) not null,
	Komorka varchar(7) not null,
	StanowPr varchar(7) not null,
	SysWynagr varchar(7) not null,
	Kalendarz varchar(7) not null,
	KodZawiesz varchar(7) not null,
	DZawieszOd datetime null,
	DZawieszDo datetime null,
	KodZwoln varchar(7) not null,
	Etat varchar(7) not null,
	MiejsceWypl varchar(7) not null,
	MiejscePracy varchar(160) not null,
	NzZaklad varchar(40) not null,
	NzKomorka varchar(40) not null,
	NzStanowPr varchar(40) not null,
	NzSysWynagr varchar(30) not null,
	NzKalendarz varchar(30) not null,
	NzMiejsceWypl varchar(30) not null,	
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPKHP
	add constraint KPKHP_PK primary key clustered
    (DataZmiany, NrEwid, TypUmowy, NrUmowy)   

alter table KPKHP
	add constraint KPKUPIC_KPKHP_FK1 foreign key (
		TypUmowy, NrEwid, NrUmowy)
	 references KPKUPIC (
		TypUmowy, NrEwid, NrUmowy) on update no action on delete no action  

end

";
      // One batch creates KPKUPiC first, then KPKUPlace and KPKHP, because both of those reference
      // KPKUPiC's key TypUmowy, NrEwid, NrUmowy. KPKUPiC itself references KPKOP by NrEwid, so
      // KPKOP must already exist. Every table is skipped when it already exists.
      try { baza.PolBezW(s); }
      catch (System.Exception e)
      {
        // The failure is reported only through the false return value.
        e.ToString();
        // Tables already created by this batch are not removed on failure. A rerun skips them
        // because of the existence checks.
        return false;
      }
      #endregion Nowe tabele KPK

      #region Nowe tabele WTiNP_TPK

      // FKTPKDefinicjaKonta 
      s =
      @"
if not exists 
(select * from dbo.sysobjects where id = object_id('FKTPKDefinicjaKonta') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKTPKDefinicjaKonta ( 
	OkresO smallint not null,
	Konto varchar(30) not null,
	Poziom smallint not null,
	RodzDefAnal char(1) not null,
	RodzAktWgListy char(1) not null,
	SySlow varchar(3) null,
	TypSymb char(1) not null,
	DlSymb smallint not null,
	Obraz varchar(30) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKTPKDefinicjaKonta
	add constraint FKTPKDefinicjeKonta_PK primary key clustered (OkresO, Konto)   
alter table FKTPKDefinicjaKonta
	add constraint XNagObEw_FKTPKDefinicjaKonta_FK1 foreign key (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action
alter table FKTPKDefinicjaKonta
	add constraint XTPKOpis_FKTPKDefinicjaKonta_FK1 foreign key (OkresO, Konto)
	 references XTPKOpis (OkresO, Konto) on update cascade on delete cascade
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKWykazWzorceTPK') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKWykazWzorceTPK ( 
	SymbolWzorca smallint not null,
	NzWzorca varchar(35) not null,
	Opis512 varchar(512) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
alter table FKWykazWzorceTPK
	add constraint FKWykazWzorceTPK_PK primary key clustered (SymbolWzorca)   
end

if not exists 
(select * from dbo.sysobjects where id = object_id('XTPKWzorce') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XTPKWzorce ( 
	SymbolWzorca smallint not null,
	Konto varchar(30) not null,
	Poziom smallint not null,
	NzKonta varchar(35) not null,
	NzPelnaKonta varchar(120) not null,
	SySlow varchar(3) null,
	SyAnal varchar(15) not null,
	StatusDopisania char(1) not null,
	Ksiegowalny bit not null,
	TpKonta varchar(2) not null,
	RdKonta varchar(2) not null,
	StronaSalda varchar(2) not null,
	JakieSaldo char(1) not null,
	TypSalda char(1) not null,
	Walutowe bit not null,
	KartotekaRozr char(1) not null,
	Rozrachunkowe bit not null,
	RodzRozrach char(1) not null,
	Blokada bit not null,
	Komentarz512 varchar(512) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
alter table XTPKWzorce
	add constraint XTPKWzorce_PK primary key clustered (SymbolWzorca, Konto)   
alter table XTPKWzorce
	add constraint XNagObEw_XTPKWzorce_FK1 foreign key (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action
alter table XTPKWzorce
	add constraint FKWykazWzorceTPK_XTPKWzorce_FK1 foreign key (SymbolWzorca)
	 references FKWykazWzorceTPK (SymbolWzorca) on update cascade on delete cascade
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKTPKDefinicjaKontaWzorce') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKTPKDefinicjaKontaWzorce ( 
	SymbolWzorca smallint not null,
	Konto varchar(30) not null,
	Poziom smallint not null,
	RodzDefAnal char(1) not null,
	RodzAktWgListy char(1) not null,
	SySlow varchar(3) null,
	TypSymb char(1) not null,
	DlSymb smallint not null,
	Obraz varchar(30) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  
alter table FKTPKDefinicjaKontaWzorce
	add constraint FKTPKDefinicjaKontaWzorce_PK primary key clustered (SymbolWzorca, Konto)   
alter table FKTPKDefinicjaKontaWzorce
	add constraint XNagObEw_FKTPKDefinicjaKontaWzorce_FK1 foreign key (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action
alter table FKTPKDefinicjaKontaWzorce
	add constraint XTPKWzorce_FKTPKDefinicjaKontaWzorce_FK1 foreign key (
        SymbolWzorca, Konto)
	references XTPKWzorce (SymbolWzorca, Konto) 
    on update cascade on delete cascade
end

if not exists 
(select * from dbo.sysobjects where id = object_id('XTPKWzorceJez') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XTPKWzorceJez ( 
	SymbolWzorca smallint not null,
	Konto varchar(30) not null,
	NzKontaJez varchar(35) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,
	Oper varchar(10) not null,
	DataCzas datetime not null) ON 'PRIMARY'  

alter table XTpkWzorceJez
	add constraint XTPKWzorceJez_PK primary key clustered (SymbolWzorca, Konto)   
alter table XTPKWzorceJez
	add constraint XTPKWzorce_XTPKWzorceJez_FK1 foreign key (
        SymbolWzorca, Konto)
	references XTPKWzorce (SymbolWzorca, Konto) 
    on update cascade on delete cascade
end


if not exists 
(select * from dbo.sysobjects where id = object_id('FKWykazProjektyTPK') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKWykazProjektyTPK ( 
	SymbolProjektu smallint not null,
	NzProjektu varchar(35) not null,
	Opis512 varchar(512) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKWykazProjektyTPK
	add constraint FKWykazProjektyTPK_PK primary key clustered (SymbolProjektu)   
end

if not exists 
(select * from dbo.sysobjects where id = object_id('XTPKProjekty') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XTPKProjekty ( 
	SymbolProjektu smallint not null,
	Konto varchar(30) not null,
	Poziom smallint not null,
	NzKonta varchar(35) not null,
	NzPelnaKonta varchar(120) not null,
	SySlow varchar(3) null,
	SyAnal varchar(15) not null,
	StatusDopisania char(1) not null,
	Ksiegowalny bit not null,
	TpKonta varchar(2) not null,
	RdKonta varchar(2) not null,
	StronaSalda varchar(2) not null,
	TypSalda char(1) not null,
	JakieSaldo char(1) not null,
	Walutowe bit not null,
	KartotekaRozr char(1) not null,
	Rozrachunkowe bit not null,
	RodzRozrach char(1) not null,
	Blokada bit not null,
	Komentarz512 varchar(512) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XTPKProjekty
	add constraint XTPKProjekty_PK primary key clustered (SymbolProjektu, Konto)   
alter table XTPKProjekty
	add constraint XNagObEw_XTPKProjekty_FK1 foreign key (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action
alter table XTPKProjekty
	add constraint FKWykazProjektyTPK_XTPKProjekty_FK1 foreign key (SymbolProjektu)
	 references FKWykazProjektyTPK (SymbolProjektu) on update cascade on delete cascade
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKTPKDefinicjaKontaProjekty') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKTPKDefinicjaKontaProjekty ( 
	SymbolProjektu smallint not null,
	Konto varchar(30) not null,
	Poziom smallint not null,
	RodzDefAnal char(1) not null,
	RodzAktWgListy char(1) not null,
	SySlow varchar(3) null,
	TypSymb char(1) not null,
	DlSymb smallint not null,
	Obraz varchar(30) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKTPKDefinicjaKontaProjekty
	add constraint FKTPKDefinicjaKontaProjekty_PK primary key clustered (SymbolProjektu, Konto)   
alter table FKTPKDefinicjaKontaProjekty
	add constraint XNagObEw_FKTPKDefinicjaKontaProjekty_FK1 foreign key (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action
alter table FKTPKDefinicjaKontaProjekty
	add constraint XTPKProjekty_FKTPKDefinicjaKontaProjekty_FK1 foreign key 
    (SymbolProjektu, Konto)
	 references XTPKProjekty
    (SymbolProjektu, Konto) on update cascade on delete cascade
end

if not exists 
(select * from dbo.sysobjects where id = object_id('XTPKProjektyJez') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XTPKProjektyJez ( 
	SymbolProjektu smallint not null,
	Konto varchar(30) not null,
	NzKontaJez varchar(35) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,
	Oper varchar(10) not null,
	DataCzas datetime not null) ON 'PRIMARY'  

alter table XTPKProjektyJez
	add constraint XTPKProjektyJez_PK primary key clustered (SymbolProjektu, Konto)   
alter table XTPKProjektyJez
	add constraint XTPKProjekty_XTPKProjektyJez_FK1 foreign key 
    (SymbolProjektu, Konto)
	 references XTPKProjekty 
    (SymbolProjektu, Konto) on update cascade on delete cascade
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKNagObEwWzorce') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKNagObEwWzorce ( 
	SySlow varchar(3) not null,
	Kategoria char(1) not null,
	CechaKat char(1) not null,
	LpPrezentacji smallint not null,
	NzSlow varchar(35) not null,
	KlasaDanych varchar(3) not null,
	NzKlasyDanych varchar(35) not null,
	TypSymb char(1) not null,
	DlSymbInst smallint default 0 not null,
	DlSymbUzyt smallint default 0 not null,
	CzySymbWgStrukt bit not null,
	Opis varchar(80) not null,
	ZakresOd varchar(15) not null,
	ZakresDo varchar(15) not null,
	NrAuto bit not null,
	PodzOkresy bit not null,
	Tabela varchar(20) not null,
	SymbolModulu varchar(10) null,
	Akceptacja bit not null,
	OperA varchar(10) not null,
	DataCzasA datetime not null,
	Obraz varchar(30) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null) ON 'PRIMARY'  

alter table FKNagObEwWzorce
	add constraint FKNagObEwWzorce_PK primary key clustered (SySlow)   
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKObEwWzorce') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKObEwWzorce ( 
	SymbolWzorca smallint not null,
	SySlow varchar(3) not null,
	FormatAnal char(1) not null,
	Poziom smallint not null,
	CzyZnakiRozdz bit not null,
	WgZespolu varchar(10) not null,
	CzyDopisanie bit not null,
	Blokada bit not null,
	Komentarz512 varchar(512) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,
	Oper varchar(10) not null,
	DataCzas datetime not null) ON 'PRIMARY'  

alter table FKObEwWzorce
	add constraint FKObEwWzorce_PK primary key clustered (SymbolWzorca, SySlow)   

alter table FKObEwWzorce
	add constraint FKWykazWzorceTPK_FKObEwWzorce_FK1 foreign key (
		SymbolWzorca)
	 references FKWykazWzorceTpk (
		SymbolWzorca) on update no action on delete no action  

alter table FKObEwWzorce
	add constraint FKNagObEwWzorce_FKObEwWzorce_FK1 foreign key (
		SySlow)
	 references FKNagObEwWzorce (
		SySlow) on update no action on delete no action  

end
";
      // The creation order inside the batch follows the foreign keys. FKWykazWzorceTPK comes
      // before XTPKWzorce, which comes before FKTPKDefinicjaKontaWzorce and XTPKWzorceJez. The
      // same chain applies to the Projekty tables, and FKNagObEwWzorce comes before FKObEwWzorce.
      // FKTPKDefinicjaKonta cascades updates and deletes from XTPKOpis through OkresO, Konto.
      // Several tables also reference XNagObEw by SySlow, so XNagObEw must exist.
      try { baza.PolBezW(s); }
      catch (System.Exception e)
      {
        // The exception text is dropped; failure is signalled only by returning false.
        e.ToString();
        return false;
      }
      #endregion Nowe tabele WTiNP_TPK

      // lFk still holds the list read from XTPKOpisJez, so it is emptied and refilled with the key
      // to recreate there.
      KluczeObce f = new KluczeObce();
      lFk.Clear();

      // Both entries carry the key name XTPKOpis_XTPKOpisJez_FK1 and cascade rules, one entry for
      // each column of XTPKOpis's new composite key.
      f.tabela = "XTPKOpis";
      f.pole = "OkresO";
      f.nazwaKlucza = "XTPKOpis_XTPKOpisJez_FK1";
      f.deleteRule = "CASCADE";
      f.updateRule = "CASCADE";
      lFk.Add(f);

      // The second entry names the Konto column. Together with OkresO it matches the primary key
      // set by ZmienPKTabeli, which a foreign key can reference.
      f.tabela = "XTPKOpis";
      f.pole = "Konto";
      f.nazwaKlucza = "XTPKOpis_XTPKOpisJez_FK1";
      f.deleteRule = "CASCADE";
      f.updateRule = "CASCADE";
      lFk.Add(f);

      // The key is added only after the primary key change, because a foreign key to OkresO, Konto
      // needs that key to exist on XTPKOpis.
      if (!analBazy.DodajFK("XTPKOpisJez", lFk))
        return false;

      // Single mode is released only after every structure change has succeeded. Failing to
      // release it also makes the upgrade report false.
      if (!analBazy.DajSingleMode(false))
        return false;
      return true;
    }

    #endregion ZMIANY STRUKTUR TABEL Z WERSJI 1.18 BAZY ANALITYCZNEJ
  }
}

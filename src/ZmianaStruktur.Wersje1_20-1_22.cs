/*
 * Upgrades an existing database schema step by step through versions 1.20, 1.21 and 1.22, one
 * method per version. Each method sets a progress text on splash, calls
 * analBazy.DajSingleMode(true), and then applies column, key and rename changes through analBazy
 * helpers. Next it sends one T-SQL batch through baza.PolBezW to create missing tables and seed
 * rows, and finally calls DajSingleMode(false). Every step reports success as a bool, and the
 * first false (or an exception from the batch) ends the method with false, so a caller can stop
 * the upgrade chain there. The batches guard each create and insert with an existence check so
 * they can be run again.
 */
using System;
using System.Collections;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
  /// <summary>
  /// Miejsce, w ktorym umieszczane sa kody SQL realizujace zmiany struktur baz.
  /// </summary>
  public partial class ZmianaStruktur
  {
    /// <summary>
    /// Brings the schema to 1.20: adds a SyJezyka column, a key to XJezyki and a new primary key to
    /// the three language tables; adds KontoParent and a self-referencing key to XTPKOpis,
    /// XTPKWzorce and XTPKProjekty; retypes StatusDopisania; then creates the KP dictionary tables
    /// and registers them in XNagObEw.
    /// </summary>
    bool Wersja1_20()
    {
      // The lists and the two descriptor variables are reused for every table below, so each block
      // clears its list first, and any descriptor field a block does not set keeps the value from
      // the block before it.
      string komenda;
      ArrayList poleDoDodania = new ArrayList();
      ArrayList pk = new ArrayList();
      DefPolTabeli definicjaPola = new DefPolTabeli();
      KluczeObce kluczObcy = new KluczeObce();
      ArrayList kluczeObce = new ArrayList();

      // Progress text shown while this version's changes run.
      splash.Napis = "Zmieniam struktury do wersji 1.20";

      // Paired with DajSingleMode(false) at the end of the method; if this call fails, nothing
      // below is touched.
      if (!analBazy.DajSingleMode(true))
        return (false);

      poleDoDodania.Clear();
      // New non-nullable varchar(3) SyJezyka column with empty default and pozycja 2; it must be
      // non-null because it becomes part of the primary key below.
      definicjaPola.pozycja = 2;
      definicjaPola.nazwa = "SyJezyka";
      definicjaPola.typ = "varchar";
      definicjaPola.rozmiar = 3;
      definicjaPola.nullable = false;
      definicjaPola.wartoscDomyslna = "";
      poleDoDodania.Add (definicjaPola);
      if (!analBazy.DodajPolaDoTabeli("XTPKOpisJez", poleDoDodania))
        return(false);
      // The column has to exist before the foreign key to XJezyki and the primary key can name it,
      // so these three calls keep this order.
      kluczeObce.Clear();
      kluczObcy.tabela = "XJezyki";
      kluczObcy.pole = "SyJezyka";
      kluczObcy.nazwaKlucza = "XJezyki_XTPKOpisJez_FK1";
      kluczObcy.deleteRule = "NO ACTION";
      kluczObcy.updateRule = "NO ACTION";
      kluczeObce.Add (kluczObcy);
      if (!analBazy.DodajFK("XTPKOpisJez", kluczeObce))
        return(false);
      // Replaces the primary key with the listed columns in this order: OkresO, SyJezyka, Konto.
      pk.Clear();
      pk.Add ("OkresO");
      pk.Add ("SyJezyka");
      pk.Add ("Konto");
      if (!analBazy.ZmienPKTabeli("XTPKOpisJez", pk))
        return(false);
      // Only nazwa is reassigned here; pozycja 2, varchar(3), not null and the empty default carry
      // over from the SyJezyka block when Poziom and NzPelnaKontaJez are passed for removal.
      poleDoDodania.Clear();
      definicjaPola.nazwa = "Poziom";
      poleDoDodania.Add (definicjaPola);
      definicjaPola.nazwa = "NzPelnaKontaJez";
      poleDoDodania.Add (definicjaPola);
      if (!analBazy.UsunPolaTabeli("XTPKOpisJez", poleDoDodania))
        return(false);

      // Adds a char(1) KonstrukcjaWykazu column at pozycja 12 to FKNagObEw.
      poleDoDodania.Clear();
      definicjaPola.pozycja = 12;
      definicjaPola.nazwa = "KonstrukcjaWykazu";
      definicjaPola.typ = "char";
      definicjaPola.rozmiar = 1;
      definicjaPola.nullable = false;
      definicjaPola.wartoscDomyslna = "";
      poleDoDodania.Add (definicjaPola);
      if (!analBazy.DodajPolaDoTabeli("FKNagObEwWzorce", poleDoDodania))
        return(false);
        
      // Same three-step pattern as for XTPKOpisJez: column, key to XJezyki, then a primary key of
      // SymbolProjektu, SyJezyka, Konto.
      poleDoDodania.Clear();
      definicjaPola.pozycja = 2;
      definicjaPola.nazwa = "SyJezyka";
      definicjaPola.typ = "varchar";
      definicjaPola.rozmiar = 3;
      definicjaPola.nullable = false;
      definicjaPola.wartoscDomyslna = "";
      poleDoDodania.Add (definicjaPola);
      if (!analBazy.DodajPolaDoTabeli("XTPKProjektyJez", poleDoDodania))
        return(false);
      kluczeObce.Clear();
      kluczObcy.tabela = "XJezyki";
      kluczObcy.pole = "SyJezyka";
      kluczObcy.nazwaKlucza = "XJezyki_XTPKProjektyJez_FK1";
      kluczObcy.deleteRule = "NO ACTION";
      kluczObcy.updateRule = "NO ACTION";
      kluczeObce.Add (kluczObcy);
      if (!analBazy.DodajFK("XTPKProjektyJez", kluczeObce))
        return(false);
      pk.Clear();
      pk.Add ("SymbolProjektu");
      pk.Add ("SyJezyka");
      pk.Add ("Konto");
      if (!analBazy.ZmienPKTabeli("XTPKProjektyJez", pk))
        return(false);
 
      // Same pattern for XTPKWzorceJez, with SymbolWzorca leading the new primary key.
      poleDoDodania.Clear();
      definicjaPola.pozycja = 2;
      definicjaPola.nazwa = "SyJezyka";
      definicjaPola.typ = "varchar";
      definicjaPola.rozmiar = 3;
      definicjaPola.nullable = false;
      definicjaPola.wartoscDomyslna = "";
      poleDoDodania.Add (definicjaPola);
      if (!analBazy.DodajPolaDoTabeli("XTPKWzorceJez", poleDoDodania))
        return(false);
      kluczeObce.Clear();
      kluczObcy.tabela = "XJezyki";
      kluczObcy.pole = "SyJezyka";
      kluczObcy.nazwaKlucza = "XJezyki_XTPKWzorceJez_FK1";
      kluczObcy.deleteRule = "NO ACTION";
      kluczObcy.updateRule = "NO ACTION";
      kluczeObce.Add (kluczObcy);
      if (!analBazy.DodajFK("XTPKWzorceJez", kluczeObce))
        return(false);
      pk.Clear();
      pk.Add ("SymbolWzorca");
      pk.Add ("SyJezyka");
      pk.Add ("Konto");
      if (!analBazy.ZmienPKTabeli("XTPKWzorceJez", pk))
        return(false);

      // Two columns go into one call: a bit SkOkWyp with default 0 at pozycja 16 and a varchar(30)
      // SkOkWypPodst at pozycja 17.
      poleDoDodania.Clear();
      definicjaPola.pozycja = 16;
      definicjaPola.nazwa = "SkOkWyp";
      definicjaPola.typ = "bit";
      definicjaPola.rozmiar = 1;
      definicjaPola.nullable = false;
      definicjaPola.wartoscDomyslna = "0";
      poleDoDodania.Add (definicjaPola);
      definicjaPola.pozycja = 17;
      definicjaPola.nazwa = "SkOkWypPodst";
      definicjaPola.typ = "varchar";
      definicjaPola.rozmiar = 30;
      definicjaPola.nullable = false;
      definicjaPola.wartoscDomyslna = "";
      poleDoDodania.Add (definicjaPola);
      if (!analBazy.DodajPolaDoTabeli("KPKUPiC", poleDoDodania))
        return(false);

      // KontoParent is nullable, and SQL Server does not check a foreign key for a row whose key
      // column holds null, so rows without a parent still pass the key added below.
      poleDoDodania.Clear();
      definicjaPola.pozycja = 7;
      definicjaPola.nazwa = "KontoParent";
      definicjaPola.typ = "varchar";
      definicjaPola.rozmiar = 30;
      definicjaPola.nullable = true;
      definicjaPola.wartoscDomyslna = "";
      poleDoDodania.Add (definicjaPola);
      if (!analBazy.DodajPolaDoTabeli("XTPKOpis", poleDoDodania))
        return(false);
      kluczeObce.Clear();
      kluczObcy.tabela = "XTPKOpis";
      kluczObcy.pole = "OkresO";
      kluczObcy.nazwaKlucza = "XTPKOpis_XTPKOpis_FK1";
      kluczObcy.deleteRule = "NO ACTION";
      kluczObcy.updateRule = "NO ACTION";
      kluczeObce.Add (kluczObcy);
      // The second entry keeps the same key name and referenced table as the first, so both OkresO
      // and KontoParent are listed under XTPKOpis_XTPKOpis_FK1, a key from XTPKOpis to itself.
      kluczObcy.tabela = "XTPKOpis";
      kluczObcy.pole = "KontoParent";
      kluczObcy.nazwaKlucza = "XTPKOpis_XTPKOpis_FK1";
      kluczObcy.deleteRule = "NO ACTION";
      kluczObcy.updateRule = "NO ACTION";
      kluczeObce.Add (kluczObcy);
      if (!analBazy.DodajFK("XTPKOpis", kluczeObce))
        return(false);
      // Renames Typsalda to TypSalda; the two names differ only in letter case.
      if (!analBazy.ZmienNazweKolumny("XTPKOpis", "Typsalda", "TypSalda"))
        return(false);

      poleDoDodania.Clear();
      definicjaPola.pozycja = 6;
      definicjaPola.nazwa = "KontoParent";
      definicjaPola.typ = "varchar";
      definicjaPola.rozmiar = 30;
      definicjaPola.nullable = true;
      definicjaPola.wartoscDomyslna = "";
      poleDoDodania.Add (definicjaPola);
      // Same KontoParent column as on XTPKOpis, here at pozycja 6.
      if (!analBazy.DodajPolaDoTabeli("XTPKWzorce", poleDoDodania))
        return(false);
      // Self-referencing key XTPKWzorce_XTPKWzorce_FK1 listed over SymbolWzorca and KontoParent.
      kluczeObce.Clear();
      kluczObcy.tabela = "XTPKWzorce";
      kluczObcy.pole = "SymbolWzorca";
      kluczObcy.nazwaKlucza = "XTPKWzorce_XTPKWzorce_FK1";
      kluczObcy.deleteRule = "NO ACTION";
      kluczObcy.updateRule = "NO ACTION";
      kluczeObce.Add (kluczObcy);
      kluczObcy.tabela = "XTPKWzorce";
      kluczObcy.pole = "KontoParent";
      kluczObcy.nazwaKlucza = "XTPKWzorce_XTPKWzorce_FK1";
      kluczObcy.deleteRule = "NO ACTION";
      kluczObcy.updateRule = "NO ACTION";
      kluczeObce.Add (kluczObcy);
      if (!analBazy.DodajFK("XTPKWzorce", kluczeObce))
        return(false);
      // StatusDopisania is renamed first, and the redefinition below then addresses it by its new
      // name StatusDopisaniaInt.
      if (!analBazy.ZmienNazweKolumny("XTPKWzorce", "StatusDopisania", "StatusDopisaniaInt"))
        return(false);
      // Redefines the column as a non-null smallint with precyzja 5, skala 0 and rozmiar 0;
      // pozycja 6 and the empty default carry over from the KontoParent block.
      poleDoDodania.Clear();
      definicjaPola.nazwa = "StatusDopisaniaInt";
      definicjaPola.typ = "smallint";
      definicjaPola.nullable = false;
      definicjaPola.precyzja = 5;
      definicjaPola.skala = 0;
      definicjaPola.rozmiar = 0;
      poleDoDodania.Add (definicjaPola);
      if (!analBazy.ZmienDefPol("XTPKWzorce", poleDoDodania))
        return(false);

      poleDoDodania.Clear();
      definicjaPola.pozycja = 6;
      definicjaPola.nazwa = "KontoParent";
      definicjaPola.typ = "varchar";
      definicjaPola.rozmiar = 30;
      definicjaPola.nullable = true;
      definicjaPola.wartoscDomyslna = "";
      poleDoDodania.Add (definicjaPola);
      // Same KontoParent column and self-referencing key pattern for XTPKProjekty, with
      // SymbolProjektu as the other listed field.
      if (!analBazy.DodajPolaDoTabeli("XTPKProjekty", poleDoDodania))
        return(false);
      kluczeObce.Clear();
      kluczObcy.tabela = "XTPKProjekty";
      kluczObcy.pole = "SymbolProjektu";
      kluczObcy.nazwaKlucza = "XTPKProjekty_XTPKProjekty_FK1";
      kluczObcy.deleteRule = "NO ACTION";
      kluczObcy.updateRule = "NO ACTION";
      kluczeObce.Add (kluczObcy);
      kluczObcy.tabela = "XTPKProjekty";
      kluczObcy.pole = "KontoParent";
      kluczObcy.nazwaKlucza = "XTPKProjekty_XTPKProjekty_FK1";
      kluczObcy.deleteRule = "NO ACTION";
      kluczObcy.updateRule = "NO ACTION";
      kluczeObce.Add (kluczObcy);
      if (!analBazy.DodajFK("XTPKProjekty", kluczeObce))
        return(false);
      // Same rename and retype as for XTPKWzorce; skala is not set here and keeps the 0 assigned
      // in the XTPKWzorce block.
      if (!analBazy.ZmienNazweKolumny("XTPKProjekty", "StatusDopisania", "StatusDopisaniaInt"))
        return(false);
      poleDoDodania.Clear();
      definicjaPola.nazwa = "StatusDopisaniaInt";
      definicjaPola.typ = "smallint";
      definicjaPola.rozmiar = 0;
      definicjaPola.precyzja = 5;
      definicjaPola.nullable = false;
      poleDoDodania.Add (definicjaPola);
      if (!analBazy.ZmienDefPol("XTPKProjekty", poleDoDodania))
        return(false);

      // The batch creates KPSlKOrg, KPSlStPr, KPSlSysPl, KPTerminy and KPSlMWyp only when they are
      // not user tables yet, and adds the XNagObEw rows XSK, XSS and XSW only when their SySlow is
      // absent. Because of these checks the batch can run on a partly upgraded database. Three of
      // the tables have a foreign key to XNagObEw(SySlow).
      komenda = @"
if not exists 
(select * from dbo.sysobjects where id = object_id('KPSlKOrg') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPSlKOrg ( 
	SySlow varchar(3) not null,
	Kod varchar(7) not null,
	Nazwa varchar(50) not null,
	NazwaSkr varchar(35) not null,
	Lokalizacja varchar(50) not null,
	OdDnia datetime null,
	DoDnia datetime null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPSlKOrg
	add constraint KPSlKOrg_PK primary key clustered 
    (SySlow, Kod)   

alter table KPSlKorg
	add constraint XNagObEw_KPSlKOrg_FK1 foreign key 
        (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('KPSlStPr') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPSlStPr ( 
	SySlow varchar(3) not null,
	Kod varchar(7) not null,
	Nazwa varchar(50) not null,
	NazwaSkr varchar(35) not null,
    RodzajStPr char(1) not null,
	OdDnia datetime null,
	DoDnia datetime null,
    Waga smallint not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPSlStPr
	add constraint KPSlStPr_PK primary key clustered 
    (SySlow, Kod)   

alter table KPSlStPr
	add constraint XNagObEw_KPSlStPr_FK1 foreign key 
        (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('KPSlSysPl') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPSlSysPl ( 
	SySlow varchar(3) not null,
	Kod varchar(7) not null,
	NazwaSkr varchar(35) not null,
    RodzajStawki char(1) not null,
    KodZasad varchar(7) not null,
    TerminWyp smallint not null,
	OdDnia datetime null,
	DoDnia datetime null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPSlSysPl
	add constraint KPSlSysPl_PK primary key clustered 
    (SySlow, Kod)   

alter table KPSlSysPl
	add constraint XNagObEw_KPSlSysPl_FK1 foreign key 
        (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('KPTerminy') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPTerminy ( 
	AkcjaTermin varchar(10) not null,
    Termin smallint not null,
    KodTerminu varchar(10) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPTerminy
	add constraint KPTerminy_PK primary key clustered 
    (AkcjaTermin, Termin)   
end

if not exists 
(select * from dbo.sysobjects where id = object_id('KPSlMWyp') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPSlMWyp ( 
	NrMWyp varchar(2) not null,
    NazwaSkr varchar(35) not null,
    Lokalizacja varchar(50) not null,
	OdDnia datetime null,
	DoDnia datetime null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPSlMWyp
	add constraint KPSlMWyp_PK primary key clustered 
    (NrMWyp)   
end


if not exists (select * from XNagObEw where SySlow = 'XSK')
     insert into XNagObEw (SySlow, Kategoria, CechaKat, LpPrezentacji, NzSlow, 
		KlasaDanych, NzKlasyDanych, TypSymb, DlSymbInst, DlSymbUzyt, 
		CzySymbWgStrukt, KonstrukcjaWykazu, Opis, ZakresOd, ZakresDo, NrAuto, PodzOkresy,  
		Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA, Obraz, Oper, DataCzas)
		values('XSK', 'X', 'W', 100, 'Komórki org. - kadry i płace',
		'', '', 'X', 4, 4, 0, '', 'Wykaz komórek organizacyjnych używanych w umowach o pracę',
		'', 'ZZZZ', 0, 0, 'KPSlKOrg', 'NKP', 0, 
		'Instalacja', getdate(), 'CCCC', 'Instalacja', getdate())

if not exists (select * from XNagObEw where SySlow = 'XSS')
     insert into XNagObEw (SySlow, Kategoria, CechaKat, LpPrezentacji, NzSlow, 
		KlasaDanych, NzKlasyDanych, TypSymb, DlSymbInst, DlSymbUzyt, 
		CzySymbWgStrukt, KonstrukcjaWykazu, Opis, ZakresOd, ZakresDo, NrAuto, PodzOkresy,  
		Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA, Obraz, Oper, DataCzas)
		values('XSS', 'X', 'W', 100, 'Stanow. służbowe - kadry i płace',
		'', '', 'X', 4, 4, 0, '', 'Wykaz stanowisk słuzbowych używanych w umowach o pracę',
		'', 'ZZZZ', 0, 0, 'KPSlStPr', 'NKP', 0, 
		'Instalacja', getdate(), 'CCCC', 'Instalacja', getdate())

if not exists (select * from XNagObEw where SySlow = 'XSW')
     insert into XNagObEw (SySlow, Kategoria, CechaKat, LpPrezentacji, NzSlow, 
		KlasaDanych, NzKlasyDanych, TypSymb, DlSymbInst, DlSymbUzyt, 
		CzySymbWgStrukt, KonstrukcjaWykazu, Opis, ZakresOd, ZakresDo, NrAuto, PodzOkresy,  
		Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA, Obraz, Oper, DataCzas)
		values('XSW', 'X', 'W', 100, 'Syst. wynagradzania - kadry i płace',
		'', '', 'X', 2, 2, 0, '', 'Wykaz systemów wynagradzania używanych w um. o pracę',
		'', 'ZZ', 0, 0, 'KPSlSysPl', 'NKP', 0, 
		'Instalacja', getdate(), 'CC', 'Instalacja', getdate())

";
      // The whole batch goes to the server in one PolBezW call.
      try 
      {
        this.baza.PolBezW (komenda);
      } 
      catch (Exception exc)
      { 
        // The exception is not rethrown; the caller only sees the false result.
        exc.ToString();
        return(false);
      }

      // Reached only after every step above succeeded.
      if (!analBazy.DajSingleMode(false))
        return (false);
      
      return(true);
    }

    /// <summary>
    /// Brings the schema to 1.21: changes the XSlKthKoresp primary key, sets the old magazine table
    /// aside under a new name, and creates XZaklady and a new EMMagazyny before dropping the
    /// renamed table.
    /// </summary>
    bool Wersja1_21()
    {
      string komenda;
      ArrayList poleDoDodania = new ArrayList();
      ArrayList fkTabeli = new ArrayList();

      splash.Napis = "Zmieniam struktury do wersji 1.21";

      // Same pairing with DajSingleMode(false) at the end as in Wersja1_20.
      if (!analBazy.DajSingleMode(true))
        return (false);
      
      // Here the list holds plain column names, not DefPolTabeli descriptors: the new primary key
      // is SySlow, SyKth, NrKol in this order.
      poleDoDodania.Clear();
      poleDoDodania.Add ("SySlow");
      poleDoDodania.Add ("SyKth");
      poleDoDodania.Add ("NrKol");
      if (!analBazy.ZmienPKTabeli("XSlKthKoresp", poleDoDodania))
        return(false);
        
      // Renaming EMmagazyny to ISEMMagazyny frees the name, so the batch's not-exists check for
      // EMMagazyny passes and it creates a table with the new layout.
      if (!analBazy.ZmianaNazwyTabeli("EMmagazyny", "ISEMMagazyny"))
        return(false);
      // Reads the foreign keys tied to ISEMMagazyny and removes them from ISWNTPozDok. SQL Server
      // refuses to drop a table that a foreign key still references, so this has to happen before
      // the batch drops ISEMMagazyny.
      fkTabeli = analBazy.DajFKDoTabeli("ISEMMagazyny", true);
      // With an empty list no removal is attempted, and the method goes on to the batch.
      if (fkTabeli.Count != 0)
        if (!analBazy.UsunFK("ISWNTPozDok", fkTabeli))
          return(false);

      // XZaklady is created before EMMagazyny because the EMMagazyny key (OkresO, SySlow, SyZak)
      // references it. The new EMMagazyny is created empty, and ISEMMagazyny is dropped only if it
      // still exists.
      komenda = @"
if not exists 
(select * from dbo.sysobjects where id = object_id('XZaklady') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XZaklady ( 
	OkresO smallint not null,
	SySlow varchar(3) not null,
	SyZak varchar(3) not null,
	GrZak varchar(3) not null,
	NaZak varchar(30) not null,
    Lokalizacja varchar(50) not null,
    Opis varchar(80) not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XZaklady
	add constraint XZaklady_PK primary key clustered 
    (OkresO, SySlow, SyZak)   

alter table XZaklady
	add constraint XNagObEw_XZaklady_FK1 foreign key 
        (SySlow)
	 references XNagObEw (SySlow) on update no action on delete no action  
alter table XZaklady
	add constraint XOkresy_XZaklady_FK1 foreign key 
        (OkresO)
	 references XOkresy (OkresO) on update no action on delete no action  

end

if not exists 
(select * from dbo.sysobjects where id = object_id('EMMagazyny') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table EMMagazyny ( 
	OkresO smallint not null,
	SySlow varchar(3) not null,
	SyZak varchar(3) not null,
    SyMag varchar(3) not null,
	NaMag varchar(30) not null,
    Lokalizacja varchar(50) not null,
    MetodaWyceny char(1) not null,
    Etapy bit not null,
    LpDz smallint not null,
    DataInwent datetime,
    Opis varchar(80) not null,
    Status varchar(3) not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table EMMagazyny
	add constraint EMMagazyny_PK primary key clustered 
    (OkresO, SySlow, SyZak, SyMag)   

alter table EMMagazyny
	add constraint XZaklady_EMMagazyny_FK1 foreign key 
        (OkresO, SySlow, SyZak)
	 references XZaklady (OkresO, SySlow, SyZak) on update no action on delete no action  

end

if exists 
(select * from dbo.sysobjects where id = object_id('ISEMMagazyny') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
    drop table ISEMMagazyny

";

      // As in Wersja1_20, any exception from the batch becomes a false result.
      try 
      {
        this.baza.PolBezW (komenda);
      } 
      catch (Exception exc)
      { 
        exc.ToString();
        return(false);
      }

      if (!analBazy.DajSingleMode(false))
        return (false);
      
      return(true);
    }

    /// <summary>
    /// Brings the schema to 1.22: adds SySlow with a key to XNagObEw to EMGrAsort and removes its
    /// Aktywna column, then creates KPSlMPracy and KPSlZUmowy and seeds KPSlMPracy.
    /// </summary>
    bool Wersja1_22()
    {
      string komenda;
      ArrayList poleDoDodania = new ArrayList();
      DefPolTabeli definicjaPola = new DefPolTabeli();
      KluczeObce kluczObcy = new KluczeObce();
      ArrayList kluczeObce = new ArrayList();

      splash.Napis = "Zmieniam struktury do wersji 1.22";

      if (!analBazy.DajSingleMode(true))
        return (false);
        
      // Non-nullable varchar(3) SySlow column at pozycja 3 with empty default; it must exist
      // before the key to XNagObEw below can use it.
      poleDoDodania.Clear();
      definicjaPola.pozycja = 3;
      definicjaPola.nazwa = "SySlow";
      definicjaPola.typ = "varchar";
      definicjaPola.rozmiar = 3;
      definicjaPola.nullable = false;
      definicjaPola.wartoscDomyslna = "";
      poleDoDodania.Add (definicjaPola);
      if (!analBazy.DodajPolaDoTabeli("EMGrAsort", poleDoDodania))
        return(false);
      kluczeObce.Clear();
      kluczObcy.tabela = "XNagObEw";
      kluczObcy.pole = "SySlow";
      kluczObcy.nazwaKlucza = "XNagObEw_EMGrAsort_FK1";
      kluczObcy.deleteRule = "NO ACTION";
      kluczObcy.updateRule = "NO ACTION";
      kluczeObce.Add (kluczObcy);
      if (!analBazy.DodajFK("EMGrAsort", kluczeObce))
        return(false);

      // Only nazwa changes to Aktywna; the other descriptor fields are still those of the SySlow
      // block.
      poleDoDodania.Clear();
      definicjaPola.nazwa = "Aktywna";
      poleDoDodania.Add (definicjaPola);
      if (!analBazy.UsunPolaTabeli("EMGrAsort", poleDoDodania))
        return(false);

      // Each seed row of KPSlMPracy is inserted only if its (IdRodzica, IdMPracy) pair is missing,
      // matching the table's primary key, so a rerun adds no duplicates. The doubled quotes in the
      // last value are the verbatim-string escape, so the SQL literal itself contains double quote
      // characters.
      komenda = @"
if not exists 
(select * from dbo.sysobjects where id = object_id('KPSlMPracy') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPSlMPracy ( 
	IdRodzica smallint not null,
	IdMPracy smallint not null,
	Znacznik varchar(160) not null,
    Domyslny bit not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPSlMPracy
	add constraint KPSlMPracy_PK primary key clustered 
    (IdRodzica, IdMPracy)   

end

if not exists 
(select * from dbo.sysobjects where id = object_id('KPSlZUmowy') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table KPSlZUmowy (
    TypUmowy varchar(3) not null,
    Kod varchar(7) not null,
    DataZmUstawy datetime not null,
    Nazwa varchar(50) not null,
    PodstPrawna varchar(255),
    TrybZakoncz char(1) not null,
    Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table KPSlZUmowy
	add constraint KPSlZUmowy_PK primary key clustered 
    (TypUmowy, Kod, DataZmUstawy)   

end

if not exists (select * from KPSlMPracy where IdRodzica=0 and IdMPracy=0)
   insert into KPSlMPracy (IdRodzica, IdMPracy, Znacznik, Domyslny, Oper, DataCzas)
   values (0, 0, 'Dane pracodawcy', 0, 'Instalacja', getdate())
if not exists (select * from KPSlMPracy where IdRodzica=1 and IdMPracy=1)
   insert into KPSlMPracy (IdRodzica, IdMPracy, Znacznik, Domyslny, Oper, DataCzas)
   values (1, 1, 'Dane zakładu', 0, 'Instalacja', getdate())
if not exists (select * from KPSlMPracy where IdRodzica=2 and IdMPracy=2)
   insert into KPSlMPracy (IdRodzica, IdMPracy, Znacznik, Domyslny, Oper, DataCzas)
   values (2, 2, 'Dane komórki', 0, 'Instalacja', getdate())
if not exists (select * from KPSlMPracy where IdRodzica=3 and IdMPracy=0)
   insert into KPSlMPracy (IdRodzica, IdMPracy, Znacznik, Domyslny, Oper, DataCzas)
   values (3, 0, '<Adres pracodawcy - miejscowość', 0, 'Instalacja', getdate())
if not exists (select * from KPSlMPracy where IdRodzica=4 and IdMPracy=0)
   insert into KPSlMPracy (IdRodzica, IdMPracy, Znacznik, Domyslny, Oper, DataCzas)
   values (4, 0, '<Nazwa skrócona pracodawcy>', 0, 'Instalacja', getdate())
if not exists (select * from KPSlMPracy where IdRodzica=5 and IdMPracy=1)
   insert into KPSlMPracy (IdRodzica, IdMPracy, Znacznik, Domyslny, Oper, DataCzas)
   values (5, 1, '<Lokalizacja zakładu>', 0, 'Instalacja', getdate())
if not exists (select * from KPSlMPracy where IdRodzica=6 and IdMPracy=1)
   insert into KPSlMPracy (IdRodzica, IdMPracy, Znacznik, Domyslny, Oper, DataCzas)
   values (6, 1, '<Nazwa zakładu>', 0, 'Instalacja', getdate())
if not exists (select * from KPSlMPracy where IdRodzica=7 and IdMPracy=2)
   insert into KPSlMPracy (IdRodzica, IdMPracy, Znacznik, Domyslny, Oper, DataCzas)
   values (7, 2, '<Lokalizacja komórki>', 0, 'Instalacja', getdate())
if not exists (select * from KPSlMPracy where IdRodzica=8 and IdMPracy=2)
   insert into KPSlMPracy (IdRodzica, IdMPracy, Znacznik, Domyslny, Oper, DataCzas)
   values (8, 2, '<Nazwa skrócona komórki>', 0, 'Instalacja', getdate())
if not exists (select * from KPSlMPracy where IdRodzica=50 and IdMPracy=50)
   insert into KPSlMPracy (IdRodzica, IdMPracy, Znacznik, Domyslny, Oper, DataCzas)
   values (50, 50, '""obszar działalności pracodawcy""', 0, 'Instalacja', getdate())";
      // Runs the batch and turns any exception into false, as in the two methods above.
      try 
      {
        this.baza.PolBezW (komenda);
      } 
      catch (Exception exc)
      { 
        exc.ToString();
        return(false);
      }

      // Ends the mode entered at the start, and the method returns true only when this call
      // succeeds.
      if (!analBazy.DajSingleMode(false))
        return (false);
      
      return(true);
    }
  }
}

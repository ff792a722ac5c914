/*
 * Changes an SQL Server database schema in three ordered steps, one per version, and each step
 * reports success as a bool. Every step shows its label through splash.Napis and calls
 * analBazy.DajSingleMode(true). It then applies its changes and ends with DajSingleMode(false).
 * Changes arrive two ways: T-SQL batches passed to baza.PolBezW, and column or foreign-key edits
 * described by DefPolTabeli and KluczeObce objects and handed to analBazy methods. A step returns
 * false at the first call that fails or throws, and the remaining calls of that step do not run.
 * Later steps build on earlier ones: Wersja1_16 adds a column to XWydrukiWykJez, which Wersja1_14
 * creates, and updates the XFC row that Wersja1_15 inserts.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Infra.Bazy;
using Infra.Formy;
using Infra;

namespace Infra.Narzedzia
{
  //============================
  /// <summary>
  ///   Klasa zajmuje się zmianami struktur pomiędzy
  ///   starą bazą a nową
  /// </summary>
  //============================
  public partial class ZmianaStruktur
  {
    //============================
    // Zmiany od wersji 1.14
    //============================
    private bool Wersja1_14()
    {
      //============================
      // Tekst poprawek
      //============================
      string strP;
      // Creates five tables, each wrapped in an "if not exists" test on sysobjects with
      // IsUserTable, so a rerun skips tables already present and still creates missing ones. Block
      // order follows the foreign keys. XWydrukiWykJez and XJezykiTeksty come before
      // XWydrukiJezykiTeksty, whose composite keys point at both, and XWydrukiPar comes after
      // XWydrukiWykJez. XJezyki, XModuly and XFirmaCechy are referenced but not created here, so
      // they must already exist. The XFirmaCechyLogo key cascades, so deleting or rekeying an
      // XFirmaCechy row deletes or rekeys its logo rows.
      strP =
"\r\n"
+ "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('XWydrukiWykJez') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table XWydrukiWykJez ( \r\n"
+ "	SyJezyka varchar(3) not null,\r\n"
+ "	SymbolModulu varchar(10) not null,\r\n"
+ "	SymbolWydruku varchar(30) not null,\r\n"
+ "	WersjaOd varchar(10) not null,\r\n"
+ "	Tytul1 varchar(250) not null,\r\n"
+ "	Tytul2 varchar(250) not null,\r\n"
+ "	Tytul3 varchar(250) not null,\r\n"
+ "	Tytul4 varchar(250) not null,\r\n"
+ "	TytulSkrot varchar(250) not null,\r\n"
+ "	CzyTlumacz bit not null,\r\n"
+ "	CzyWydrukZListy bit not null,\r\n"
+ "	Opis512 varchar(512) not null,\r\n"
+ "	OperZaloz varchar(10) not null,\r\n"
+ "	DataCzasZaloz datetime not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null)\r\n"
+ "\r\n"
+ "alter table XWydrukiWykJez\r\n"
+ "	add constraint XWydrukiWykJez_PK primary key clustered \r\n"
+ "	(SyJezyka, SymbolModulu, SymbolWydruku)   \r\n"
+ "\r\n"
+ "\r\n"
+ "alter table XWydrukiWykJez\r\n"
+ "	add constraint XJezyki_XWydrukiWykJez_FK1 foreign key (\r\n"
+ "		SyJezyka)\r\n"
+ "	 references XJezyki (\r\n"
+ "		SyJezyka) on update no action on delete no action  \r\n"
+ "\r\n"
+ "alter table XWydrukiWykJez\r\n"
+ "	add constraint XModuly_XWydrukiWykJez_FK1 foreign key (\r\n"
+ "		SymbolModulu)\r\n"
+ "	 references XModuly (\r\n"
+ "		SymbolModulu) on update no action on delete no action  \r\n"
+ "\r\n"
+ "end\r\n"
+ "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('XJezykiTeksty') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table XJezykiTeksty ( \r\n"
+ "	SyJezyka varchar(3) not null,\r\n"
+ "	SymbolModulu varchar(10) not null,\r\n"
+ "	LpTekstu smallint not null,\r\n"
+ "	DlugoscTekstu smallint not null,\r\n"
+ "	Tekst250 varchar(250) not null,\r\n"
+ "	GrupaTekstu char(1) not null,\r\n"
+ "	DataCzasZaloz datetime not null,\r\n"
+ "	OperZaloz varchar(10) not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null)\r\n"
+ "\r\n"
+ "alter table XJezykiTeksty\r\n"
+ "	add constraint XJezykiTeksty_PK primary key clustered \r\n"
+ "	(SyJezyka, SymbolModulu, LpTekstu)   \r\n"
+ "\r\n"
+ "\r\n"
+ "alter table XJezykiTeksty\r\n"
+ "	add constraint XJezyki_XJezykiTeksty_FK1 foreign key (\r\n"
+ "		SyJezyka)\r\n"
+ "	 references XJezyki (\r\n"
+ "		SyJezyka) on update no action on delete no action  \r\n"
+ "\r\n"
+ "alter table XJezykiTeksty\r\n"
+ "	add constraint XModuly_XJezykiTeksty_FK1 foreign key (\r\n"
+ "		SymbolModulu)\r\n"
+ "	 references XModuly (\r\n"
+ "		SymbolModulu) on update no action on delete no action  \r\n"
+ "\r\n"
+ "end\r\n"
+ "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('XWydrukiJezykiTeksty') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table XWydrukiJezykiTeksty ( \r\n"
+ "	SyJezyka varchar(3) not null,\r\n"
+ "	SymbolModulu varchar(10) not null,\r\n"
+ "	SymbolWydruku varchar(30) not null,\r\n"
+ "	LpTekstu smallint not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null)\r\n"
+ "\r\n"
+ "alter table XWydrukiJezykiTeksty\r\n"
+ "	add constraint XWydrukiJezykiTeksty_PK primary key clustered \r\n"
+ "	(SyJezyka, LpTekstu, SymbolModulu, SymbolWydruku)   \r\n"
+ "\r\n"
+ "alter table XWydrukiJezykiTeksty\r\n"
+ "	add constraint XJezykiTeksty_XWydrukiJezykiTeksty_FK1 foreign key (\r\n"
+ "		SyJezyka, SymbolModulu, LpTekstu)\r\n"
+ "	 references XJezykiTeksty (\r\n"
+ "		SyJezyka, SymbolModulu, LpTekstu) on update no action on delete no action  \r\n"
+ "\r\n"
+ "alter table XWydrukiJezykiTeksty\r\n"
+ "	add constraint XWydrukiWykJez_XWydrukiJezykiTeksty_FK1 foreign key (\r\n"
+ "		SyJezyka, SymbolModulu, SymbolWydruku)\r\n"
+ "	 references XWydrukiWykJez (\r\n"
+ "		SyJezyka, SymbolModulu, SymbolWydruku) on update no action on delete no action  \r\n"
+ "end\r\n"
+ "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('XWydrukiPar') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table XWydrukiPar (\r\n"
+ "    Operator varchar(10) not null,\r\n"
+ "    SymbolModulu varchar(10) not null,\r\n"
+ "    SymbolWydruku varchar(30) not null,\r\n"
+ "    SyParam varchar(10) not null,\r\n"
+ "	SyJezyka varchar(3) not null,\r\n"
+ "    SyGrupy varchar(10) not null,\r\n"
+ "    NaGrupy varchar(30) not null,\r\n"
+ "    Typ char(1) not null,\r\n"
+ "    NaParam varchar(30) not null,\r\n"
+ "    TekstParam varchar(50) not null,\r\n"
+ "    TekstParamInstal varchar(50) not null,\r\n"
+ "    Status varchar(3) not null,\r\n"
+ "    Aktywna bit not null,\r\n"
+ "    DodOpisParam varchar(512) not null,\r\n"
+ "    OperZal varchar(10) not null,\r\n"
+ "    DataCzasZal datetime not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null)\r\n"
+ "\r\n"
+ "alter table XWydrukiPar\r\n"
+ "	add constraint XWydrukiPar_PK primary key clustered \r\n"
+ "	(Operator, SymbolModulu, SymbolWydruku, SyParam)   \r\n"
+ "\r\n"
+ "alter table XWydrukiPar\r\n"
+ "	add constraint XWydrukiWykJez_XWydrukiPar_FK1 foreign key (\r\n"
+ "		SyJezyka, SymbolModulu, SymbolWydruku)\r\n"
+ "	 references XWydrukiWykJez (\r\n"
+ "		SyJezyka, SymbolModulu, SymbolWydruku) on update no action on delete no action  \r\n"
+ "end\r\n"
+ "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('XFirmaCechyLogo') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table XFirmaCechyLogo (\r\n"
+ "    OkresO smallint not null,\r\n"
+ "    SySlow varchar(3) not null,\r\n"
+ "    SyPodm varchar(15) not null,\r\n"
+ "    Logo image not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null)\r\n"
+ "\r\n"
+ "alter table XFirmaCechyLogo\r\n"
+ "	add constraint XFirmaCechyLogo_PK primary key clustered \r\n"
+ "	(OkresO, SySlow, SyPodm)   \r\n"
+ "\r\n"
+ "alter table XFirmaCechyLogo\r\n"
+ "	add constraint XFirmaCechy_XFirmaCechyLogo_FK1 foreign key (\r\n"
+ "		OkresO, SySlow, SyPodm)\r\n"
+ "	 references XFirmaCechy (\r\n"
+ "		OkresO, SySlow, SyPodm) on update cascade on delete cascade  \r\n"
+ "\r\n"
+ "end\r\n"
+ "\r\n"
+ "";

      //---------------
      // Bierzemy analizator
      //---------------
      splash.Napis = "Zmieniam struktury do wersji 1.14";
      // Single mode is requested before any change, so a refused request leaves the database
      // untouched by this step.
      if (!analBazy.DajSingleMode(true))
      {
        return false;
      }

      //---------------
      // Wykonujemy
      //---------------
      try
      {
        // The whole script goes to the database in one call. Any exception, for example from a
        // referenced table that does not exist, is caught below and becomes a false result, so it
        // never reaches the caller.
        baza.PolBezW(strP);
      }
      catch (Exception ex)
      {
        string strKom;
        strKom = ex.ToString();
        return false;
      }

      //---------------
      // Tabela i plsy
      //---------------
      DefPolTabeli pol = new DefPolTabeli();
      // arrL1 carries column definitions, and arrL3 and arrL4 carry KluczeObce foreign keys. The
      // pol and kl objects are refilled before each analBazy call that follows.
      ArrayList arrL1 = new ArrayList();
      ArrayList arrL3 = new ArrayList();
      ArrayList arrL4 = new ArrayList();
      KluczeObce kl = new KluczeObce();

      //---------------
      // Pobieramy FK do tabeli XSlBank
      //---------------
      arrL3.Clear();
      arrL4.Clear();
      // DajFKTabeli returns the foreign keys of XSlBank. Its list replaces arrL3, so the Clear
      // just above only empties the list being thrown away.
      arrL3 = analBazy.DajFKTabeli("XSlBank");
      // Each key of XSlBank is examined in turn, and arrL4 collects only those pointing at
      // XSlHBProgram.
      foreach (KluczeObce klTmp in arrL3)
      {
        // The comparison is made after ToUpper, so "XSlHBProgram", "xslhbprogram" and
        // "XSLHBPROGRAM" all match. Keys to any other table stay in place.
        if (klTmp.tabela.ToUpper() == "XSLHBPROGRAM")
        {
          arrL4.Add(klTmp);
        }
      }

      //---------------
      // Usuwamy FK do XSLHB
      //---------------
      if (arrL4.Count > 0)
      {
        // Keys are dropped only when at least one was found, and this happens before the column
        // goes, because SQL Server refuses to drop a column that a foreign key still uses.
        if (!analBazy.UsunFK("XSlBank", arrL4))
        {
          return false;
        }
      }

      //---------------
      // Usuwamy pole XSlBank.HBProgram
      //---------------
      arrL1.Clear();
      pol.nazwa = "HBProgram";
      pol.nullable = true;
      pol.pozycja = 0;
      pol.precyzja = 0;
      pol.rozmiar = 0;
      pol.skala = 0;
      pol.typ = "";
      arrL1.Add(pol);
      // Removes HBProgram from XSlBank. The steps below put a column of the same name, with its
      // link to XSlHBProgram, on XKontaBankoweU and XSlUSKontaB instead.
      if (!analBazy.UsunPolaTabeli("XSlBank", arrL1))
      {
        return false;
      }

      //---------------
      // Dodajemy do XKontaBankoweU i XSlUSKontaB XSlBank.HBProgram i FK
      //---------------
      arrL1.Clear();
      // pol is redefined as a nullable varchar(30) named HBProgram. The same arrL1 goes to both
      // tables, so the two new columns get the same type and size.
      pol.pozycja = 9;
      pol.nazwa = "HBProgram";
      pol.typ = "varchar";
      pol.rozmiar = 30;
      pol.nullable = true;
      pol.wartoscDomyslna = "";
      arrL1.Add(pol);
      // If this call succeeds but the next one fails, XKontaBankoweU keeps its new column while
      // XSlUSKontaB does not, and the step returns false.
      if (!analBazy.DodajPolaDoTabeli("XKontaBankoweU", arrL1))
      {
        return false;
      }
      if (!analBazy.DodajPolaDoTabeli("XSlUSKontaB", arrL1))
      {
        return false;
      }

      //---------------
      // FK
      //---------------
      arrL3.Clear();
      // kl names the referenced table in tabela and the referencing column in pole. The key name
      // follows the same Referenced_Referencing_FK1 pattern as the constraints in the scripts. The
      // columns were added just above because a key needs its column to exist.
      kl.tabela = "XSlHBProgram";
      kl.nazwaKlucza = "XSlHBProgram_XKontaBankoweU_FK1";
      kl.pole = "HBProgram";
      kl.deleteRule = "NO ACTION";
      kl.updateRule = "NO ACTION";
      arrL3.Add(kl);
      // Only the XKontaBankoweU key is in arrL3 for this call.
      if (!analBazy.DodajFK("XKontaBankoweU", arrL3))
      {
        return false;
      }
      // The list is emptied and kl is rewritten, so the second call sends only the XSlUSKontaB
      // key.
      arrL3.Clear();
      kl.tabela = "XSlHBProgram";
      kl.nazwaKlucza = "XSlHBProgram_XSlUSKontaB_FK1";
      kl.pole = "HBProgram";
      kl.deleteRule = "NO ACTION";
      kl.updateRule = "NO ACTION";
      arrL3.Add(kl);
      if (!analBazy.DodajFK("XSlUSKontaB", arrL3))
      {
        return false;
      }

      //---------------
      // Pozwalamy
      //---------------
      if (!analBazy.DajSingleMode(false))
      {
        // Reached when single mode cannot be given back. The step then reports failure even though
        // all of its changes are already applied.
        return false;
      }

      //---------------
      // Koniec
      //---------------
      return true;
    } // koniec Wersja1_14

    //============================
    // Zmiany od wersji 1.15
    //============================
    private bool Wersja1_15()
    {
      //============================
      // Tekst poprawek
      //============================
      string strP;
      // Inserts the XFC entry into XNagObEw, tied to table XFirmaCechy. A row check on SySlow
      // guards the insert, so a rerun adds no duplicate. The insert runs before KonstrukcjaWykazu
      // is added below, and its column list does not name that column.
      strP =
"\r\n"
+ "if not exists (select * from XNagObEw where SySlow = 'XFC')\r\n"
+ "   insert into XNagObEw (SySlow, Kategoria, CechaKat, LpPrezentacji, NzSlow, \r\n"
+ "		KlasaDanych, NzKlasyDanych, TypSymb, DlSymbInst, DlSymbUzyt, \r\n"
+ "		CzySymbWgStrukt, Opis, ZakresOd, ZakresDo, NrAuto, PodzOkresy,  \r\n"
+ "		Tabela, SymbolModulu, Akceptacja, OperA, DataCzasA, Obraz, Oper, DataCzas)\r\n"
+ "		values('XFC', 'X', '', 101, 'Firma - cechy',\r\n"
+ "		'', '', 'N', 3, 3,\r\n"
+ "		0, 'Firma - cechy', '001', '999', 1, 1, \r\n"
+ "		'XFirmaCechy', null, 1, 'Instalacja', getdate(), '000', 'Instalacja', getdate())\r\n"
+ "";

      //---------------
      // Bierzemy analizator
      //---------------
      splash.Napis = "Zmieniam struktury do wersji 1.15";
      // As in Wersja1_14, a refused single-mode request ends the step before anything is written.
      if (!analBazy.DajSingleMode(true))
      {
        return false;
      }

      //---------------
      // Wykonujemy
      //---------------
      try
      {
        // The batch holds the single guarded insert. If it throws, the step stops before any
        // column of XNagObEw is touched.
        baza.PolBezW(strP);
      }
      catch (Exception ex)
      {
        string strKom;
        strKom = ex.ToString();
        return false;
      }

      //---------------
      // Tabela i pole
      //---------------
      ArrayList arrL1 = new ArrayList();
      DefPolTabeli pol = new DefPolTabeli();

      //---------------
      // Dodajemy do XNagObEw
      //---------------
      arrL1.Clear();
      // Unlike HBProgram in Wersja1_14, this char(1) column is not nullable. Once it is added, the
      // XFC row inserted above and every older row hold a value in it.
      pol.pozycja = 12;
      pol.nazwa = "KonstrukcjaWykazu";
      pol.typ = "char";
      pol.rozmiar = 1;
      pol.nullable = false;
      pol.wartoscDomyslna = "";
      arrL1.Add(pol);
      if (!analBazy.DodajPolaDoTabeli("XNagObEw", arrL1))
      {
        return false;
      }

      //---------------
      // Tekst dodatkowych tabel 1.15
      //---------------
      strP =
  "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('FKObEw') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table FKObEw ( \r\n"
+ "	OkresO smallint not null,\r\n"
+ "	SySlow varchar(3) not null,\r\n"
+ "	FormatAnal char(1) not null,\r\n"
+ "	Poziom smallint not null,\r\n"
+ "	CzyZnakiRozdz bit not null,\r\n"
+ "	WgZespolu varchar(10) not null,\r\n"
+ "	CzyDopisanie bit not null,\r\n"
+ "	Blokada bit not null,\r\n"
+ "	OperZaloz varchar(10) not null,\r\n"
+ "	Komentarz512 varchar(512) not null,\r\n"
+ "	DataCzasZaloz datetime not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null) ON 'PRIMARY'  \r\n"
+ "\r\n"
+ "alter table FKObEw\r\n"
+ "	add constraint FkObEw_PK primary key clustered (OkresO, SySlow)   \r\n"
+ "\r\n"
+ "alter table FKObEw\r\n"
+ "	add constraint XNagObEw_FKObEw_FK1 foreign key (\r\n"
+ "		SySlow)\r\n"
+ "	 references XNagObEw (\r\n"
+ "		SySlow) on update no action on delete no action  \r\n"
+ "\r\n"
+ "alter table FKObEw\r\n"
+ "	add constraint XOkresy_FKObEw_FK1 foreign key (\r\n"
+ "		OkresO)\r\n"
+ "	 references XOkresy (\r\n"
+ "		OkresO) on update no action on delete no action  \r\n"
+ "end\r\n"
+ "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('XNagObEwJez') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table XNagObEwJez ( \r\n"
+ "	SyJezyka varchar(3) not null,\r\n"
+ "	SySlow varchar(3) not null,\r\n"
+ "	NzSlowJez varchar(35) not null,\r\n"
+ "	OperZaloz varchar(10) not null,\r\n"
+ "	DataCzasZaloz datetime not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null)  \r\n"
+ "\r\n"
+ "alter table XNagObEwJez\r\n"
+ "	add constraint XNagObEwJez_PK primary key (SyJezyka, SySlow)   \r\n"
+ "\r\n"
+ "alter table XNagObEwJez\r\n"
+ "	add constraint XNagObEw_XNagObEwJez_FK1 foreign key (\r\n"
+ "		SySlow)\r\n"
+ "	 references XNagObEw (\r\n"
+ "		SySlow) on update no action on delete no action  \r\n"
+ "\r\n"
+ "alter table XNagObEwJez\r\n"
+ "	add constraint XJezyki_XNagObEwJez_FK1 foreign key (\r\n"
+ "		SyJezyka)\r\n"
+ "	 references XJezyki (\r\n"
+ "		SyJezyka) on update no action on delete no action  \r\n"
+ "end\r\n"
+ "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('FKTPKFormatKonta') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table FKTPKFormatKonta ( \r\n"
+ "	NrFormatuKonta smallint not null,\r\n"
+ "	ObrazKonta varchar(30) not null,\r\n"
+ "	IlSegmentow smallint not null,\r\n"
+ "	Długosc smallint not null,\r\n"
+ "	OperZaloz varchar(10) not null,\r\n"
+ "	DataCzasZaloz datetime not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null)  \r\n"
+ "\r\n"
+ "alter table FKTPKFormatKonta\r\n"
+ "	add constraint FKTpkFprmatKonta_PK primary key (NrFormatuKonta)   \r\n"
+ "end\r\n"
+ "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('XTPKOpis') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table XTPKOpis ( \r\n"
+ "	OkresO smallint not null,\r\n"
+ "	Poziom smallint not null,\r\n"
+ "	KontoKlucz varchar(30) not null,\r\n"
+ "	NrFormatuKonta smallint not null,\r\n"
+ "	ObrazKonta varchar(30) not null,\r\n"
+ "	KontoObraz varchar(30) not null,\r\n"
+ "	Synt varchar(3) not null,\r\n"
+ "	NzKonta varchar(35) not null,\r\n"
+ "	NzPelnaKonta varchar(120) not null,\r\n"
+ "	RodzDefAnal char(1) not null,\r\n"
+ "	SySlow varchar(3) null,\r\n"
+ "	SyAnal varchar(15) not null,\r\n"
+ "	DlAnal smallint not null,\r\n"
+ "	StatusDopisaniaInt smallint not null,\r\n"
+ "	Ksiegowalny bit not null,\r\n"
+ "	RodzAktWgListy char(1) not null,\r\n"
+ "	TpKonta char(1) not null,\r\n"
+ "	RdKonta char(1) not null,\r\n"
+ "	JakieSaldo char(1) not null,\r\n"
+ "	Walutowe bit not null,\r\n"
+ "	SyWaluty varchar(3) null,\r\n"
+ "	Rozrachunkowe bit not null,\r\n"
+ "	RodzRozrach char(1) not null,\r\n"
+ "	KontrolaSalda varchar(2) not null,\r\n"
+ "	KontrolaZapisu varchar(2) not null,\r\n"
+ "	Blokada bit not null,\r\n"
+ "	Komentarz512 varchar(512) not null,\r\n"
+ "	OperZaloz varchar(10) not null,\r\n"
+ "	DataCzasZaloz datetime not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null)  \r\n"
+ "\r\n"
+ "alter table XTPKOpis\r\n"
+ "	add constraint XTPKOpis_PK primary key (OkresO, Poziom, KontoKlucz)   \r\n"
+ "\r\n"
+ "alter table XTPKOpis\r\n"
+ "	add constraint XOkresy_XTPKOpis_FK1 foreign key (\r\n"
+ "		OkresO)\r\n"
+ "	 references XOkresy (\r\n"
+ "		OkresO) on update no action on delete no action  \r\n"
+ "\r\n"
+ "alter table XTPKOpis\r\n"
+ "	add constraint XNagObEw_XTPKOpis_FK1 foreign key (\r\n"
+ "		SySlow)\r\n"
+ "	 references XNagObEw (\r\n"
+ "		SySlow) on update no action on delete no action  \r\n"
+ "\r\n"
+ "alter table XTPKOpis\r\n"
+ "	add constraint FKTPKFormatKonta_XTPKOpis_FK1 foreign key (\r\n"
+ "		NrFormatuKonta)\r\n"
+ "	 references FKTPKFormatKonta (\r\n"
+ "		NrFormatuKonta) on update no action on delete no action  \r\n"
+ "\r\n"
+ "alter table XTPKOpis\r\n"
+ "	add constraint XWykazWalut_XTPKOpis_FK1 foreign key (\r\n"
+ "		SyWaluty)\r\n"
+ "	 references XWykazWalut (\r\n"
+ "		SyWaluty) on update no action on delete no action  \r\n"
+ "end\r\n"
+ "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('XTPKOpisJez') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table XTPKOpisJez ( \r\n"
+ "	OkresO smallint not null,\r\n"
+ "	Poziom smallint not null,\r\n"
+ "	KontoKlucz varchar(30) not null,\r\n"
+ "	OperZaloz varchar(10) not null,\r\n"
+ "	DataCzasZaloz datetime not null,\r\n"
+ "	NzKontaJez varchar(35) not null,\r\n"
+ "	NzPelnaKontaJez varchar(120) not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null) ON 'PRIMARY'  \r\n"
+ "\r\n"
+ "alter table XTPKOpisJez\r\n"
+ "	add constraint XTPKOpisJez_PK primary key clustered (OkresO, Poziom, KontoKlucz)   \r\n"
+ "\r\n"
+ "alter table XTPKOpisJez\r\n"
+ "	add constraint XTPKOpis_XTPKOpisJez_FK1 foreign key (\r\n"
+ "		OkresO,\r\n"
+ "		Poziom,\r\n"
+ "		KontoKlucz)\r\n"
+ "	 references XTPKOpis (\r\n"
+ "		OkresO,\r\n"
+ "		Poziom,\r\n"
+ "		KontoKlucz) on update no action on delete no action  \r\n"
+ "end\r\n"
+ "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('XSlAnal') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table XSlAnal ( \r\n"
+ "	OkresO smallint not null,\r\n"
+ "	SySlow varchar(3) not null,\r\n"
+ "	SyAnal varchar(15) not null,\r\n"
+ "	NazwaSkr varchar(35) not null,\r\n"
+ "	NzPelna varchar(120) not null,\r\n"
+ "	Poziom smallint null,\r\n"
+ "	KontoKlucz varchar(30) null,\r\n"
+ "	StatusDopisania char(1) not null,\r\n"
+ "	Komentarz512 varchar(512) not null,\r\n"
+ "	Blokada bit not null,\r\n"
+ "	OperZaloz varchar(10) not null,\r\n"
+ "	DataCzasZaloz datetime not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null) ON 'PRIMARY'  \r\n"
+ "\r\n"
+ "alter table XSlAnal\r\n"
+ "	add constraint XSlAnal_PK primary key clustered (OkresO, SySlow, SyAnal)   \r\n"
+ "\r\n"
+ "alter table XSlAnal\r\n"
+ "	add constraint XOkresy_XSlAnal_FK1 foreign key (\r\n"
+ "		OkresO)\r\n"
+ "	 references XOkresy (\r\n"
+ "		OkresO) on update no action on delete no action  \r\n"
+ "\r\n"
+ "alter table XSlAnal\r\n"
+ "	add constraint XNagObEw_XSlAnal_FK1 foreign key (\r\n"
+ "		SySlow)\r\n"
+ "	 references XNagObEw (\r\n"
+ "		SySlow) on update no action on delete no action  \r\n"
+ "end\r\n"
+ "\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('XSlAnalJez') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table XSlAnalJez ( \r\n"
+ "	OkresO smallint not null,\r\n"
+ "	SySlow varchar(3) not null,\r\n"
+ "	SyAnal varchar(15) not null,\r\n"
+ "	NazwaSkrJez varchar(35) not null,\r\n"
+ "	NaPelnaJez varchar(120) not null,\r\n"
+ "	SyJezyka varchar(3) not null,\r\n"
+ "	OperZaloz varchar(10) not null,\r\n"
+ "	DataCzasZaloz datetime not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null) ON 'PRIMARY'  \r\n"
+ "\r\n"
+ "alter table XSlAnalJez\r\n"
+ "	add constraint XSlAnalJez_PK primary key clustered (OkresO, SySlow, SyAnal, SyJezyka)   \r\n"
+ "\r\n"
+ "alter table XSlAnalJez\r\n"
+ "	add constraint XSlAnal_XSlAnalJez_FK1 foreign key (\r\n"
+ "		OkresO,\r\n"
+ "		SySlow,\r\n"
+ "		SyAnal)\r\n"
+ "	 references XSlAnal (\r\n"
+ "		OkresO,\r\n"
+ "		SySlow,\r\n"
+ "		SyAnal) on update no action on delete no action  \r\n"
+ "end\r\n"
+ "";
      // Runs the second script, seven guarded table creations: FKObEw, XNagObEwJez,
      // FKTPKFormatKonta, XTPKOpis, XTPKOpisJez, XSlAnal and XSlAnalJez. Their order follows the
      // foreign keys: FKTPKFormatKonta comes before XTPKOpis, XTPKOpis before XTPKOpisJez, and
      // XSlAnal before XSlAnalJez. XOkresy, XJezyki and XWykazWalut must already exist. XTPKOpis
      // allows null in SySlow and SyWaluty, so its rows may carry no XNagObEw or XWykazWalut
      // reference. This script runs after KonstrukcjaWykazu was added, so a failure here leaves
      // that column in place.
      try
      {
        baza.PolBezW(strP);
      }
      catch (Exception ex)
      {
        string strKom;
        strKom = ex.ToString();
        return false;
      }

      //---------------
      // Pozwalamy
      //---------------
      if (!analBazy.DajSingleMode(false))
      {
        // As in Wersja1_14, failing to leave single mode fails the step after all its changes are
        // in place.
        return false;
      }

      //---------------
      // Koniec
      //---------------
      return true;
    } // koniec Wersja1_15

    //============================
    // Zmiany od wersji 1.16
    //============================
    private bool Wersja1_16()
    {
      //============================
      // Tekst poprawek
      //============================
      string strP;

      //---------------
      // Bierzemy analizator
      //---------------
      splash.Napis = "Zmieniam struktury do wersji 1.16";
      // Unlike the earlier steps, this one begins with column and key changes through analBazy and
      // runs its script last.
      if (!analBazy.DajSingleMode(true))
      {
        return false;
      }

      //---------------
      // Tabela i pole
      //---------------
      ArrayList arrL1 = new ArrayList();
      DefPolTabeli pol = new DefPolTabeli();
      ArrayList arrL2 = new ArrayList();
      KluczeObce kl = new KluczeObce();

      //---------------
      // Zmieniamy definicję pola XSlMiast.NMiasta
      //---------------
      arrL1.Clear();
      pol.nazwa = "NMiasta";
      // ZmienDefPol gets the whole column definition, including length and nullability, as text in
      // typ. DodajPolaDoTabeli below instead takes typ, rozmiar and nullable separately.
      pol.typ = "varchar(30) not null";
      arrL1.Add(pol);
      if (!analBazy.ZmienDefPol("XSlMiast", arrL1))
      {
        return false;
      }

      //---------------
      // Zmieniamy definicję pola KPKOP.ObywKraj
      //---------------
      arrL1.Clear();
      pol.nazwa = "ObywKraj";
      pol.typ = "varchar(2) null";
      arrL1.Add(pol);
      // KPKOP.ObywKraj becomes varchar(2) null. That matches the type and nullability given below
      // to KPKOPBank.SyKraj, the column tied to XPanstwa by a foreign key.
      if (!analBazy.ZmienDefPol("KPKOP", arrL1))
      {
        return false;
      }

      //---------------
      // Dodajemy do XSlMiast
      //---------------
      arrL1.Clear();
      // arrL1 collects three definitions here, for a single DodajPolaDoTabeli call on XSlMiast.
      pol.pozycja = 6;
      pol.nazwa = "KomentarzKodPoczt";
      pol.typ = "varchar";
      pol.rozmiar = 15;
      pol.nullable = false;
      pol.wartoscDomyslna = "";
      arrL1.Add(pol);
      pol.pozycja = 7;
      pol.nazwa = "KomentarzSyWoj";
      pol.typ = "varchar";
      pol.rozmiar = 2;
      // Of the three new columns, only KomentarzSyWoj accepts null. It receives the foreign key to
      // XSlWoj below, and a null value lets a row carry no XSlWoj reference, since SQL Server does
      // not check null foreign keys.
      pol.nullable = true;
      pol.wartoscDomyslna = "";
      arrL1.Add(pol);
      pol.pozycja = 8;
      pol.nazwa = "MiastoWies";
      pol.typ = "char";
      pol.rozmiar = 1;
      pol.nullable = false;
      pol.wartoscDomyslna = "";
      arrL1.Add(pol);

      //---------------
      // Dodajemy pola
      //---------------
      if (!analBazy.DodajPolaDoTabeli("XSlMiast", arrL1))
      {
        // A failure here leaves the XSlMiast and KPKOP redefinitions above already applied.
        return false;
      }

      //---------------
      // Dodajemy do KPKOPBank
      //---------------
      arrL1.Clear();
      // SyKraj is later the foreign-key column to XPanstwa, so it is added before that key.
      pol.pozycja = 7;
      pol.nazwa = "SyKraj";
      pol.typ = "varchar";
      pol.rozmiar = 2;
      pol.nullable = true;
      pol.wartoscDomyslna = "";
      arrL1.Add(pol);

      //---------------
      // Dodajemy pola
      //---------------
      if (!analBazy.DodajPolaDoTabeli("KPKOPBank", arrL1))
      {
        return false;
      }

      //---------------
      // Dodajemy do XWydrukiWykJez
      //---------------
      arrL1.Clear();
      // XWydrukiWykJez comes from the Wersja1_14 script, so this addition needs that step to have
      // run first.
      pol.pozycja = 13;
      pol.nazwa = "KluczUprawnienie";
      pol.typ = "varchar";
      pol.rozmiar = 50;
      pol.nullable = false;
      pol.wartoscDomyslna = "";
      arrL1.Add(pol);

      //---------------
      // Dodajemy pola
      //---------------
      if (!analBazy.DodajPolaDoTabeli("XWydrukiWykJez", arrL1))
      {
        return false;
      }

      //---------------
      // FK dla XSlMiast
      //---------------
      arrL2.Clear();
      // Keys are added only after every column above exists, since each key's pole must already be
      // a column of its table.
      kl.tabela = "XSlWoj";
      kl.nazwaKlucza = "XSlWoj_XSlMiast_FK1";
      kl.pole = "KomentarzSyWoj";
      kl.deleteRule = "NO ACTION";
      kl.updateRule = "NO ACTION";
      arrL2.Add(kl);
      if (!analBazy.DodajFK("XSlMiast", arrL2))
      {
        return false;
      }

      //---------------
      // FK dla KPKOPBank
      //---------------
      arrL2.Clear();
      // kl is overwritten and arrL2 cleared just before, so only the XPanstwa key reaches
      // KPKOPBank.
      kl.tabela = "XPanstwa";
      kl.nazwaKlucza = "XPanstwa_KPKOPBank_FK1";
      kl.pole = "SyKraj";
      kl.deleteRule = "NO ACTION";
      kl.updateRule = "NO ACTION";
      arrL2.Add(kl);
      if (!analBazy.DodajFK("KPKOPBank", arrL2))
      {
        return false;
      }

      //============================
      // Tekst do XNagKategoriaJez
      //============================
      strP =
"\r\n"
+ "if not exists \r\n"
+ "(select * from dbo.sysobjects where id = object_id('XNagKategoriaJez') \r\n"
+ "and OBJECTPROPERTY(id,'IsUserTable') = 1)\r\n"
+ "begin\r\n"
+ "create table XNagKategoriaJez ( \r\n"
+ "	SyJezyka varchar(3) not null,\r\n"
+ "	Kategoria char(1) not null,\r\n"
+ "	NazwaKatJezyka varchar(35) not null,\r\n"
+ "	OperZaloz varchar(10) not null,\r\n"
+ "	DataCzasZaloz datetime not null,\r\n"
+ "	Oper varchar(10) not null,\r\n"
+ "	DataCzas datetime not null) ON 'PRIMARY'  \r\n"
+ "\r\n"
+ "alter table XNagKategoriaJez\r\n"
+ "	add constraint XNagKategoriaJez_PK primary key clustered (SyJezyka, Kategoria)  \r\n"
+ "\r\n"
+ "insert into XNagKategoriaJez \r\n"
+ "values ('pl', 'K', 'Kontrahenci', 'Instalacja', getdate(), 'Instalacja', getdate())\r\n"
+ "insert into XNagKategoriaJez \r\n"
+ "values ('pl', 'O', 'Osoby', 'Instalacja', getdate(), 'Instalacja', getdate())\r\n"
+ "insert into XNagKategoriaJez \r\n"
+ "values ('pl', 'R', 'Koszty rodzajowe', 'Instalacja', getdate(), 'Instalacja', getdate())\r\n"
+ "insert into XNagKategoriaJez \r\n"
+ "values ('pl', 'I', 'Inne', 'Instalacja', getdate(), 'Instalacja', getdate())\r\n"
+ "\r\n"
+ "update XNagObEw \r\n"
+ "set LpPrezentacji=99, NzSlow='Dane firmy użytkownika', TypSymb='X', \r\n"
+ "DlSymbInst=2, DlSymbUzyt=2, Obraz='CC', ZakresOd='', ZakresDo='', NrAuto=0,\r\n"
+ "DataCzas=getdate()\r\n"
+ "where SySlow='XFC'\r\n"
+ "\r\n"
+ "end\r\n"
+ "";
      // The script creates XNagKategoriaJez. Inside the same existence test it inserts four 'pl'
      // names for categories K, O, R and I, and updates the XFC row added in Wersja1_15. All of
      // this runs only when the table is first created, so a rerun neither duplicates rows nor
      // repeats the update. If no XFC row exists, the update changes nothing. The inserts give no
      // column list, so their values must match the column order of the create statement just
      // above.
      try
      {
        // An exception from the script becomes a false result. Every column and key change above
        // stays applied.
        baza.PolBezW(strP);
      }
      catch (Exception ex)
      {
        string strKom;
        strKom = ex.ToString();
        return false;
      }

      //---------------
      // Pozwalamy
      //---------------
      if (!analBazy.DajSingleMode(false))
      {
        // As in the other steps, failing to leave single mode fails the step though every change
        // is already in place.
        return false;
      }

      //---------------
      // Koniec
      //---------------
      return true;
    } // koniec Wersja1_16

    } // koniec klasy

}

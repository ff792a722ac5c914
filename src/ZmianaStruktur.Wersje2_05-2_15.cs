/*
 * Performs the schema upgrades that take the database from structure version 2.5 to 2.15, one
 * private method per version, all returning true on success and false on a failure they detect.
 * Each method sets the splash text, switches the database into single mode with
 * analBazy.DajSingleMode(true), applies its changes, switches single mode off again and returns
 * true. Column, key and index changes go through the shared analBazy helper, while raw DDL and
 * data updates go through the shared baza connection, whose errors are caught and stored in
 * ostatniKomunikat. Later versions build on tables made by earlier ones: 2.6, 2.11 and 2.12 alter
 * the report tables from 2.5, 2.10 retypes the amounts from 2.9, and 2.13 rekeys the posting
 * tables from 2.7.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
  public partial class ZmianaStruktur
  {

    
    /// <summary>
    /// Adds a column to each of two existing tables, then creates the five report tables. Any
    /// helper call that returns false, or any caught DDL exception, makes it return false at once
    /// without reaching the later steps.
    /// </summary>
    private bool Wersja2_05()
    {
      string polecenieSQL;
      ArrayList defPol = new ArrayList();

      this.splash.Napis = "Zmieniam struktury do wersji 2.5";
      // Single mode is entered before the first change; the matching DajSingleMode(false) is
      // reached only after every step below has succeeded.
      if (!analBazy.DajSingleMode(true))
        return false;

      defPol.Clear();
      // The list holds a single column definition: name, SQL type, length and precision and scale,
      // then further arguments. The last argument is an SQL literal, here an empty string and in
      // the next call 0, which a not-null column can take for rows that already exist.
      defPol.Add(new DefPolTabeli(9, "TabelaListaWartosci", "varchar", 512, 0, 0, "", false, "''"));
      if (!analBazy.DodajPolaDoTabeli("KPParGlob", defPol))
        return false;
      // The list is cleared before each reuse so that DodajPolaDoTabeli receives only the columns
      // meant for that table.
      defPol.Clear();
      defPol.Add(new DefPolTabeli(6, "Wirtualny", "bit", 1, 0, 0, "1", false, "0"));
      if (!analBazy.DodajPolaDoTabeli("XSlowSO", defPol))
        return false;

      // The existence check on sysobjects, limited to user tables, makes the script a no-op when
      // the table is already there, so running the upgrade again does not fail on create table.
      polecenieSQL =
         @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPRaportyTytuly') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPRaportyTytuly (
                SyRaportu varchar(2) not null,
                NrRaportu smallint not null,
                TytulRaportu varchar(80) not null,
                Blokada bit not null,
                Prywatny bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPRaportyTytuly
                    add constraint KPRaportyTytuly_PK primary key clustered 
                    (SyRaportu, NrRaportu)
                end
            ";
      // Every DDL batch in this file uses the same handling: the exception text goes to
      // ostatniKomunikat, is shown in a message box only when pokazujKomunikaty is set, and the
      // method returns false.
      try
      {
        baza.PolBezW(polecenieSQL);
      }
      catch (Exception e)
      {
        // Exception.ToString gives the exception type, message and stack trace, not just the
        // message.
        ostatniKomunikat = e.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }


      // The key is SyKolumny alone, so a column symbol can be defined only once, whatever its
      // SyGrupyRap.
      polecenieSQL =
         @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPRaportyDefKolumny') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPRaportyDefKolumny (
                SyKolumny varchar(5) not null,
                SyGrupyRap varchar(2) not null,
                OpisKolumny varchar(80) not null,
                OpisNaglowek varchar(15) not null,
                Sumowac bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPRaportyDefKolumny
                    add constraint KPRaportyDefKolumny_PK primary key clustered 
                    (SyKolumny)
                end
            ";
      try
      {
        baza.PolBezW(polecenieSQL);
      }
      catch (Exception e)
      {
        ostatniKomunikat = e.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }


      // Questions are keyed by LpPytania alone, so each number identifies one question across all
      // report groups.
      polecenieSQL =
         @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPRaportyDefPytania') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPRaportyDefPytania (
                LpPytania smallint not null,
                SyGrupyRap varchar(2) not null,
                TrescPytania varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPRaportyDefPytania
                    add constraint KPRaportyDefPytania_PK primary key clustered 
                    (LpPytania)
                end
            ";
      try
      {
        baza.PolBezW(polecenieSQL);
      }
      catch (Exception e)
      {
        ostatniKomunikat = e.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }


      // This table refers to both KPRaportyTytuly and KPRaportyDefKolumny, so it has to be created
      // after them. Deleting a report title cascades to its columns. A column definition cannot be
      // deleted, and its symbol cannot be changed, while a report column still points to it.
      polecenieSQL =
         @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPRaportyKolumny') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPRaportyKolumny (
                SyRaportu varchar(2) not null,
                NrRaportu smallint not null,
                LpKolumny smallint not null,
                SyKolumny varchar(5) not null,
                OpisKolumny varchar(80) not null,
                OpisNaglowek varchar(15) not null,
                Widoczna bit not null,
                Sumowac bit not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPRaportyKolumny
                    add constraint KPRaportyKolumny_PK primary key clustered 
                    (SyRaportu, NrRaportu, LpKolumny)

                alter table KPRaportyKolumny
                    add constraint KPRaportyTytuly_KPRaportyKolumny_FK1 foreign key 
                        (SyRaportu, NrRaportu)
                     references KPRaportyTytuly
                        (SyRaportu, NrRaportu)
                        on update cascade on delete cascade
                alter table KPRaportyKolumny
                    add constraint KPRaportyDefKolumny_KPRaportyKolumny_FK1 foreign key 
                        (SyKolumny)
                     references KPRaportyDefKolumny
                        (SyKolumny)
                        on update no action on delete no action
            end
            ";
      try
      {
        baza.PolBezW(polecenieSQL);
      }
      catch (Exception e)
      {
        ostatniKomunikat = e.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }


      // Like KPRaportyKolumny, this needs its two parent tables to exist first. Deleting a report
      // title removes its questions by cascade, and question definitions still in use are
      // protected by the no action rule.
      polecenieSQL =
         @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPRaportyPytania') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPRaportyPytania (
                SyRaportu varchar(2) not null,
                NrRaportu smallint not null,
                SyGrupyRap varchar(2) not null,
                LpPytania smallint not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPRaportyPytania
                    add constraint KPRaportyPytania_PK primary key clustered 
                    (SyRaportu, NrRaportu, SyGrupyRap, LpPytania)

                alter table KPRaportyPytania
                    add constraint KPRaportyTytuly_KPRaportyPytania_FK1 foreign key 
                        (SyRaportu, NrRaportu)
                     references KPRaportyTytuly
                        (SyRaportu, NrRaportu)
                        on update cascade on delete cascade
                alter table KPRaportyPytania
                    add constraint KPRaportyDefPytania_KPRaportyPytania_FK1 foreign key 
                        (LpPytania)
                     references KPRaportyDefPytania
                        (LpPytania)
                        on update no action on delete no action
            end
            ";
      try
      {
        baza.PolBezW(polecenieSQL);
      }
      catch (Exception e)
      {
        ostatniKomunikat = e.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // Leaving single mode is itself checked, so a failure here also makes the upgrade report
      // false.
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Adds a country code column and widens the SyKolumny key to varchar(30) on both sides of the
    /// foreign key between the report column tables.
    /// </summary>
    private bool Wersja2_06()
    {
      ArrayList kluczPoleg;
      ArrayList defPol = new ArrayList();

      this.splash.Napis = "Zmieniam struktury do wersji 2.6";
      if (!analBazy.DajSingleMode(true))
        return false;

      defPol.Clear();
      // SyKraj goes in as a not-null varchar(2), with an empty string literal for existing rows.
      defPol.Add(new DefPolTabeli(11, "SyKraj", "varchar", 2, 0, 0, "", false, "''"));
      if (!analBazy.DodajPolaDoTabeli("KPObcyPrac", defPol))
        return false;

      // A column used by a foreign key cannot be altered while that key exists, so the key is
      // dropped first. The returned list keeps its definition so DodajFK can recreate it
      // afterwards.
      kluczPoleg = analBazy.UsunFKMiedzyTabelami("KPRaportyDefKolumny", "KPRaportyKolumny");
      defPol.Clear();
      // An ordinal of 0 is used for definitions passed to ZmienDefPol here and in the later
      // versions; only DodajPolaDoTabeli calls pass a nonzero first argument.
      defPol.Add(new DefPolTabeli(0, "SyKolumny", "varchar", 30, 0, 0, "", false, ""));
      if (!analBazy.ZmienDefPol("KPRaportyDefKolumny", defPol))
      {
        analBazy.DodajFK("KPRaportyKolumny", kluczPoleg);
        return false;
      }
      defPol.Clear();
      defPol.Add(new DefPolTabeli(0, "SyKolumny", "varchar", 30, 0, 0, "", false, ""));
      // The referencing column is widened to the same varchar(30) as its parent. A foreign key
      // whose varchar columns differ in length would be rejected when it is added back.
      if (!analBazy.ZmienDefPol("KPRaportyKolumny", defPol))
      {
        analBazy.DodajFK("KPRaportyKolumny", kluczPoleg);
        return false;
      }
      // If a widening step fails, the method tries to put the foreign key back before it
      // returns early.
      if (!analBazy.DodajFK("KPRaportyKolumny", kluczPoleg))
        return false;

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Creates the two posting definition tables and the deduction order table, each guarded
    /// against an existing table.
    /// </summary>
    private bool Wersja2_07()
    {
      string polecenieSQL;

      this.splash.Napis = "Zmieniam struktury do wersji 2.7";
      if (!analBazy.DajSingleMode(true))
        return false;

      // The foreign keys point to XOkresy and KPSlKlZal, so those tables must already exist or
      // this batch fails. Each row is keyed by period, register and key code.
      polecenieSQL =
         @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSlObiektyDekretacjiKP') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSlObiektyDekretacjiKP (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                KodKlucza varchar(7) not null,
                SumujSkladniki bit not null,
                SumujOsoby bit not null,
                KontoFKWn varchar(30) not null,
                KontoFKMa varchar(30) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table XSlObiektyDekretacjiKP
                    add constraint XSlObiektyDekretacjiKP_PK primary key clustered 
                    (OkresO, RejestrLP, KodKlucza)

                alter table XSlObiektyDekretacjiKP
                    add constraint XOkresy_XSlObiektyDekretacjiKP_FK1 foreign key 
                        (OkresO)
                     references XOkresy
                        (OkresO)
                        on update no action on delete no action
                alter table XSlObiektyDekretacjiKP
                    add constraint KPSlKlZal_XSlObiektyDekretacjiKP_FK1 foreign key 
                        (KodKlucza)
                     references KPSlKlZal
                        (KodKlucza)
                        on update no action on delete no action
            end
            ";
      try
      {
        baza.PolBezW(polecenieSQL);
      }
      catch (Exception e)
      {
        ostatniKomunikat = e.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // The foreign key links this table's KodSkPl to XSlSkPl's KodSkl column, so the column names
      // differ across the link.
      polecenieSQL =
         @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSlObiektyDekretacjiKP2') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSlObiektyDekretacjiKP2 (
                OkresO smallint not null,
                RejestrLP char(1) not null,
                RodzajWykazu char(1) not null,
                KodSkPl varchar(8) not null,
                SumujOsoby bit not null,
                KontoFKWn varchar(30) not null,
                KontoFKMa varchar(30) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table XSlObiektyDekretacjiKP2
                    add constraint XSlObiektyDekretacjiKP2_PK primary key clustered 
                    (OkresO, RejestrLP, RodzajWykazu, KodSkPl)

                alter table XSlObiektyDekretacjiKP2
                    add constraint XOkresy_XSlObiektyDekretacjiKP2_FK1 foreign key 
                        (OkresO)
                     references XOkresy
                        (OkresO)
                        on update no action on delete no action
                alter table XSlObiektyDekretacjiKP2
                    add constraint XSlSkPl_XSlObiektyDekretacjiKP2_FK1 foreign key 
                        (KodSkPl)
                     references XSlSkPl
                        (KodSkl)
                        on update no action on delete no action
            end
            ";
      try
      {
        baza.PolBezW(polecenieSQL);
      }
      catch (Exception e)
      {
        ostatniKomunikat = e.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // ProcWyplatyWolnejOdPotracen is decimal(5,2), so it holds values up to 999.99; for example,
      // 75.5 is stored as 75.50.
      polecenieSQL =
         @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPTabKolejnoscPotracen') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPTabKolejnoscPotracen (
                KolejnoscPotracen smallint not null,
                OpisRodzajuPotracen varchar(80) not null,
                ProcWyplatyWolnejOdPotracen decimal(5,2) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPTabKolejnoscPotracen
                    add constraint KPTabKolejnoscPotracen_PK primary key clustered 
                    (KolejnoscPotracen)
            end
            ";
      try
      {
        baza.PolBezW(polecenieSQL);
      }
      catch (Exception e)
      {
        ostatniKomunikat = e.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }


    /// <summary>
    /// Changes the single column SymbDokPlac of KPWyplatyWykazDokumentow to varchar(6).
    /// </summary>
    private bool Wersja2_08()
    {
      ArrayList defPol = new ArrayList();

      this.splash.Napis = "Zmieniam struktury do wersji 2.8";
      if (!analBazy.DajSingleMode(true))
        return false;

      defPol.Clear();
      // This DefPolTabeli call has no trailing SQL literal, unlike the calls that add new columns.
      defPol.Add(new DefPolTabeli(0, "SymbDokPlac", "varchar", 6, 0, 0, "", false));
      if (!analBazy.ZmienDefPol("KPWyplatyWykazDokumentow", defPol))
        return false;

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Creates the document header table XIDokDoD and its line table XIPozDoD; both store amounts
    /// as float, which version 2.10 converts.
    /// </summary>
    private bool Wersja2_09()
    {
      string polecenieSQL;

      this.splash.Napis = "Zmieniam struktury do wersji 2.9";
      if (!analBazy.DajSingleMode(true))
        return false;

      // The eight-column key (Rok, RodzajDokumentow, NrSystemu, CzyZaksFK, Info1, Info2, Info3,
      // NrDokumentu) identifies one document. Info4 to Info6 and the dates are not part of it.
      polecenieSQL =
         @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XIDokDoD') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XIDokDoD (
                Rok smallint not null,
                RodzajDokumentow char(1) not null,
                NrSystemu char(1) not null,
                CzyZaksFK bit not null,
                Info1 varchar(15) not null,
                Info2 varchar(15) not null,
                Info3 varchar(15) not null,
                Info4 varchar(15) not null,
                Info5 varchar(15) not null,
                Info6 varchar(15) not null,
                NrDokumentu varchar(15) not null,
                DataWystawienia datetime not null,
                DataSprzedazyWplywu datetime null,
                TerminZaplaty datetime null,
                Analityka varchar(20) not null,
                KluczGlowny varchar(30) not null,
                NrPary varchar(30) not null,
                Tresc varchar(40) not null,
                KwotaBrutto float not null,
                WyekspDoTekstu smallint not null,
                Netto1 float not null,
                ProcVAT1 smallint not null,
                Netto2 float not null,
                ProcVAT2 smallint not null,
                Netto3 float not null,
                ProcVAT3 smallint not null,
                Netto4 float not null,
                ProcVAT4 smallint not null,
                Netto5 float not null,
                ProcVAT5 smallint not null,
                Netto6 float not null,
                ProcVAT6 smallint not null,
                Netto7 float not null,
                ProcVAT7 smallint not null,
                Netto8 float not null,
                ProcVAT8 smallint not null,
                Netto9 float not null,
                ProcVAT9 smallint not null,
                Kwota1 float not null,
                Kwota2 float not null,
                Kwota3 float not null,
                Kwota4 float not null,
                Kwota5 float not null,
                Kwota6 float not null,
                Kwota7 float not null,
                Kwota8 float not null,
                Kwota9 float not null,
                NrDowodu varchar(30) not null,
                NrPartiiFK int not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table XIDokDoD
                    add constraint XIDokDoD_PK primary key clustered 
                    (Rok, RodzajDokumentow, NrSystemu, CzyZaksFK, Info1, Info2, Info3, NrDokumentu)

            end
            ";
      try
      {
        baza.PolBezW(polecenieSQL);
      }
      catch (Exception e)
      {
        ostatniKomunikat = e.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // Lines repeat the parent's eight key columns and add Indeks. The cascading foreign key
      // deletes a document's lines with the document and carries key updates down to them.
      polecenieSQL =
         @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XIPozDoD') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XIPozDoD (
                Rok smallint not null,
                RodzajDokumentow char(1) not null,
                NrSystemu char(1) not null,
                CzyZaksFK bit not null,
                Info1 varchar(15) not null,
                Info2 varchar(15) not null,
                Info3 varchar(15) not null,
                NrDokumentu varchar(15) not null,
                Indeks varchar(15) not null,
                Kwota1 float not null,
                Kwota2 float not null,
                Kwota3 float not null,
                Kwota4 float not null,
                Kwota5 float not null,
                Kwota6 float not null,
                Kwota7 float not null,
                Kwota8 float not null,
                Kwota9 float not null,
                Kwota10 float not null,
                Kwota11 float not null,
                NrPartii int not null,
                NrPary varchar(30) not null,
                Tresc1 varchar(40) not null,
                Tresc2 varchar(40) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table XIPozDoD
                    add constraint XIPozDoD_PK primary key clustered 
                    (Rok, RodzajDokumentow, NrSystemu, CzyZaksFK, Info1, Info2, Info3, NrDokumentu, Indeks)

                alter table XIPozDoD
                    add constraint XIDokDoD_XIPozDoD_FK1 foreign key 
                    (Rok, RodzajDokumentow, NrSystemu, CzyZaksFK, Info1, Info2, Info3, NrDokumentu)
                     references XIDokDoD
                    (Rok, RodzajDokumentow, NrSystemu, CzyZaksFK, Info1, Info2, Info3, NrDokumentu)
                        on update cascade on delete cascade
            end
            ";
      try
      {
        baza.PolBezW(polecenieSQL);
      }
      catch (Exception e)
      {
        ostatniKomunikat = e.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Converts the float amount columns of XIDokDoD and XIPozDoD to decimal(16,2), one table at a
    /// time.
    /// </summary>
    private bool Wersja2_10()
    {
      ArrayList defPol = new ArrayList();

      this.splash.Napis = "Zmieniam struktury do wersji 2.10";
      if (!analBazy.DajSingleMode(true))
        return false;

      // Netto1 alone is checked as the marker for the whole table. If it already reports DECIMAL,
      // which ToUpper makes independent of letter case, all 19 columns are assumed converted and
      // the block is skipped. On a database left at 2.9 it reports float, so all of them are
      // changed.
      if (analBazy.DajDefKolumnyTabeli("XIDokDoD", "Netto1").typ.ToUpper() != "DECIMAL")
      {
        defPol.Clear();
        // For decimal the length argument is 0, and 16 and 2 give precision and scale, so a value
        // such as 1234.567 is held as 1234.57.
        defPol.Add(new DefPolTabeli(0, "KwotaBrutto", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Netto1", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Netto2", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Netto3", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Netto4", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Netto5", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Netto6", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Netto7", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Netto8", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Netto9", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota1", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota2", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota3", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota4", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota5", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota6", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota7", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota8", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota9", "decimal", 0, 16, 2, "", false));
        if (!analBazy.ZmienDefPol("XIDokDoD", defPol))
          return false;
      }
      // The same marker check for the line table, using Kwota1 to decide whether all eleven Kwota
      // columns still need converting.
      if (analBazy.DajDefKolumnyTabeli("XIPozDoD", "Kwota1").typ.ToUpper() != "DECIMAL")
      {
        defPol.Clear();
        defPol.Add(new DefPolTabeli(0, "Kwota1", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota2", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota3", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota4", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota5", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota6", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota7", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota8", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota9", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota10", "decimal", 0, 16, 2, "", false));
        defPol.Add(new DefPolTabeli(0, "Kwota11", "decimal", 0, 16, 2, "", false));
        if (!analBazy.ZmienDefPol("XIPozDoD", defPol))
          return false;
      }

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Makes two absence columns not-null, widens the report column header to 25 characters on both
    /// report tables, and adds LpPrez to the column definitions.
    /// </summary>
    private bool Wersja2_11()
    {
      ArrayList defPol = new ArrayList();

      this.splash.Napis = "Zmieniam struktury do wersji 2.11";
      if (!analBazy.DajSingleMode(true))
        return false;

      // The nullable flag of Odlicz decides whether the change runs, so a database where Odlicz is
      // already not-null skips both columns in this block.
      if (analBazy.DajDefKolumnyTabeli("KPAbsencStaz", "Odlicz").nullable)
      {
        defPol.Clear();
        defPol.Add(new DefPolTabeli(0, "Odlicz", "char", 1, 0, 0, "", false, "' '"));
        // OdlOkrDo is given a fixed date literal and Odlicz a single space, so existing rows have
        // values when the columns become not-null.
        defPol.Add(new DefPolTabeli(0, "OdlOkrDo", "datetime", 10, 0, 0, "", false, 
          "'2012/01/01'"));
        if (!analBazy.ZmienDefPol("KPAbsencStaz", defPol))
          return false;
      }

      defPol.Clear();
      // OpisNaglowek was created as varchar(15) in 2.5; both tables get the same new length so
      // copied headers fit on either side.
      defPol.Add(new DefPolTabeli(0, "OpisNaglowek", "varchar", 25, 0, 0, "", false));
      if (!analBazy.ZmienDefPol("KPRaportyDefKolumny", defPol))
        return false;

      defPol.Clear();
      defPol.Add(new DefPolTabeli(0, "OpisNaglowek", "varchar", 25, 0, 0, "", false));
      if (!analBazy.ZmienDefPol("KPRaportyKolumny", defPol))
        return false;

      defPol.Clear();
      // LpPrez is added as int with 0 for existing rows; version 2.12 turns it into smallint.
      defPol.Add(new DefPolTabeli(6, "LpPrez", "int", 8, 0, 0, "", false, "0"));
      if (!analBazy.DodajPolaDoTabeli("KPRaportyDefKolumny", defPol))
        return false;

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }
    
    /// <summary>
    /// Changes LpPrez in KPRaportyDefKolumny from int to smallint, but only while it is still int,
    /// so running it again does nothing.
    /// </summary>
    private bool Wersja2_12()
    {
      ArrayList defPol = new ArrayList();

      this.splash.Napis = "Zmieniam struktury do wersji 2.12";
      if (!analBazy.DajSingleMode(true))
        return false;

      // An upper-cased type of exactly INT triggers the change; any other type, smallint included,
      // leaves the column untouched.
      if (analBazy.DajDefKolumnyTabeli("KPRaportyDefKolumny", "LpPrez").typ.ToUpper() == "INT")
      {
        defPol.Clear();
        defPol.Add(new DefPolTabeli(0, "LpPrez", "smallint", 16, 0, 0, "", false, "''"));
        if (!analBazy.ZmienDefPol("KPRaportyDefKolumny", defPol))
          return false;
      }

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Adds a sequence number to both posting tables, fills it, and moves it into each primary key
    /// in place of the code column, then creates KPParOper.
    /// </summary>
    private bool Wersja2_13()
    {
      ArrayList defPol;

      this.splash.Napis = "Zmieniam struktury do wersji 2.13";
      if (!analBazy.DajSingleMode(true))
        return false;

      defPol = new ArrayList();
      defPol.Clear();
      // The new columns go into XSlObiektyDekretacjiKP with 0 and an empty string for existing
      // rows, so every row starts with NrKolejny 0.
      defPol.Add(new DefPolTabeli(3, "NrKolejny", "smallint", 4, 0, 0, "", false, "0"));
      defPol.Add(new DefPolTabeli(7, "SyZak", "varchar", 3, 0, 0, "''", false, "''"));
      if (!analBazy.DodajPolaDoTabeli("XSlObiektyDekretacjiKP", defPol))
        return false;


      // Every row is read so that each can be given its own number before the key is changed.
      DataTable dane = baza.PolDajDT_DA(@"select * from XSlObiektyDekretacjiKP");
      for (int i = 0; i < dane.Rows.Count; i++)
      {
        // Each row gets its zero-based position in the result as NrKolejny; three rows get 0, 1
        // and 2. The WHERE clause uses the old key columns, so each update hits exactly one row.
        // String values have their quotes doubled and OkresO is numeric, so it is left unquoted.
        // NrKolejny is smallint, so the numbers stay valid up to 32767 rows.
        baza.PolBezW("update XSlObiektyDekretacjiKP set NrKolejny="+i.ToString()+
          " where OkresO="+dane.Rows[i]["OkresO"].ToString()+
          " and RejestrLP='"+dane.Rows[i]["RejestrLP"].ToString().Replace("'", "''")+
          "' and KodKlucza='"+dane.Rows[i]["KodKlucza"].ToString().Replace("'", "''")+"'");
      }

      // For ZmienPKTabeli the list holds plain column names instead of DefPolTabeli objects. The
      // new key replaces KodKlucza with NrKolejny. The numbering above must come first, because
      // with every row still at 0 the new key would hold duplicates.
      defPol = new ArrayList();
      defPol.Add("OkresO");
      defPol.Add("RejestrLP");
      defPol.Add("NrKolejny");
      if (!analBazy.ZmienPKTabeli("XSlObiektyDekretacjiKP", defPol))
        return false;


      defPol = new ArrayList();
      defPol.Clear();
      // The second table gets the same two columns, at ordinal 4 rather than 3.
      defPol.Add(new DefPolTabeli(4, "NrKolejny", "smallint", 4, 0, 0, "", false, "0"));
      defPol.Add(new DefPolTabeli(7, "SyZak", "varchar", 3, 0, 0, "''", false, "''"));
      if (!analBazy.DodajPolaDoTabeli("XSlObiektyDekretacjiKP2", defPol))
        return false;

      dane = baza.PolDajDT_DA(@"select * from XSlObiektyDekretacjiKP2");
      for (int i = 0; i < dane.Rows.Count; i++)
      {
        // As for the first table, each row is found by its old four-column key and given its row
        // index as NrKolejny, with quotes doubled in the three text values.
        baza.PolBezW("update XSlObiektyDekretacjiKP2 set NrKolejny=" + i.ToString() +
          " where OkresO=" + dane.Rows[i]["OkresO"].ToString() +
          " and RejestrLP='" + dane.Rows[i]["RejestrLP"].ToString().Replace("'", "''") +
          "' and RodzajWykazu='" + dane.Rows[i]["RodzajWykazu"].ToString().Replace("'", "''") +
          "' and KodSkPl='" + dane.Rows[i]["KodSkPl"].ToString().Replace("'", "''")+"'");
      }

      // KodSkPl leaves the key and NrKolejny takes its place, so the same component code can
      // appear on several rows for one period, register and list type.
      defPol = new ArrayList();
      defPol.Add("OkresO");
      defPol.Add("RejestrLP");
      defPol.Add("RodzajWykazu");
      defPol.Add("NrKolejny");
      if (!analBazy.ZmienPKTabeli("XSlObiektyDekretacjiKP2", defPol))
        return false;


      // Creates KPParOper, keyed by period, parameter symbol and Operatr, with the parameter text
      // in a varchar(512) column; the existence check skips it if the table is already there.
      string polecenieSQL =
           @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPParOper') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPParOper (
                OkresO smallint not null,
                SyParam varchar(30) not null,
                Operatr varchar(10) not null,
                TekstParam varchar(512) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

                 alter table KPParOper
                    add constraint KPParOper_PK primary key clustered 
                    (OkresO, SyParam, Operatr)

            end
            ";
      try
      {
        baza.PolBezW(polecenieSQL);
      }
      catch (Exception e)
      {
        ostatniKomunikat = e.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      if (!analBazy.DajSingleMode(false))
        return false;
      return true;
    }

    /// <summary>
    /// Adds the NrZasilkuMagic int column to KPZasChor, with 0 for existing rows.
    /// </summary>
    private bool Wersja2_14()
    {
      ArrayList defPol;

      this.splash.Napis = "Zmieniam struktury do wersji 2.14";
      if (!analBazy.DajSingleMode(true))
        return false;

      defPol = new ArrayList();
      defPol.Clear();
      defPol.Add(new DefPolTabeli(28, "NrZasilkuMagic", "int", 8, 0, 0, "0", false, "0"));
      if (!analBazy.DodajPolaDoTabeli("KPZasChor", defPol))
        return false;

      if (!analBazy.DajSingleMode(false))
        return false;
      return true;
    }

    /// <summary>
    /// Adds the index KPWyplatySkladniki_RokMcNalezny to KPWyplatySkladniki.
    /// </summary>
    private bool Wersja2_15()
    {
      ArrayList defPol;

      this.splash.Napis = "Zmieniam struktury do wersji 2.15";
      if (!analBazy.DajSingleMode(true))
        return false;

      defPol = new ArrayList();
      defPol.Clear();
      // Each entry is a column name followed by its sort direction, in the order the index keys
      // them.
      defPol.Add("RejestrLP asc");
      defPol.Add("NrEwid asc");
      defPol.Add("KodSkPl asc");
      defPol.Add("RokNalezny asc");
      defPol.Add("McNalezny asc");
      // The index name is passed separately from the column list; the final false is passed
      // through to DodajIndex as given.
      if (!analBazy.DodajIndex("KPWyplatySkladniki", "KPWyplatySkladniki_RokMcNalezny", 
        defPol, false))
        return false;

      if (!analBazy.DajSingleMode(false))
        return false;
      return true;
    }
  }
}

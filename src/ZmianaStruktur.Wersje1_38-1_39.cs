/*
 * Upgrades the database schema to versions 1.38 and 1.39 as two private steps of the partial
 * ZmianaStruktur class. Each step sets the splash text, calls analBazy.DajSingleMode(true) before
 * its changes and DajSingleMode(false) after them, and returns false at the first failing call.
 * The 1.38 step sends one T-SQL batch that creates tables only where they are absent and drops
 * three old tables. The 1.39 step reshapes FKRejestry through analBazy helpers, adjusts columns in
 * other tables and ends with a second batch. It relies on 1.38 having run: it alters XKontaBankowe
 * and removes SySlow from FKDowUstawieniaOperator, both created by the 1.38 batch.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Infra;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
  {
  public partial class ZmianaStruktur
    {
    /// <summary>
    /// Returns false if single mode cannot be entered, if the batch throws, or if single mode
    /// cannot be left; otherwise it returns true. Every create is guarded by an existence check and
    /// every drop by an exists check. A second run over an upgraded database therefore skips all
    /// creates and drops and changes nothing.
    /// </summary>
    private bool Wersja1_38()
      {
      // Each version step sets its own splash text the same way, before it touches the database.
      splash.Napis = "Zmieniam struktury do wersji 1.38";

      //ZACZYNAM PRZERWANIE PRACY POZOSTALYCH STACJI **************************

      if (!analBazy.DajSingleMode(true))
        return false;

      // Each table block tests dbo.sysobjects for a user table of that name, and its constraints
      // sit inside the same begin/end. Keys are therefore added only when the table is created in
      // this run, and an existing table with different columns is left as it is. Block order
      // follows the foreign keys: XInfoInstal comes before XSlKthInfo, XSlMedia, XMediaInstal and
      // XMediaKategorie before XMedia, and XGrNotatek before XNotatnik. Referenced tables that are
      // not created here, such as XSlKth, XKOP, XSlBank, XSlUS, KPKUPiC or FKObEw, must already
      // exist with matching keys, or the batch throws.
      const string sql = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPZDokU') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPZDokU (
                TypUmowy char(1) not null,
                KodUmowy varchar(7) not null,
                SysWynagr varchar(7) not null,
                SymbolDok varchar(10) not null,
                TypDok varchar(10) not null,
                OpisDok varchar(50) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPZdokU
                add constraint KPZDokU_PK primary key clustered 
                (TypUmowy, KodUmowy, SysWynagr, SymbolDok)
            alter table KPZDokU
                add constraint KPSlUmowy_KPZDokU_FK1 foreign key 
                    (TypUmowy, KodUmowy)
                 references KPSlUmowy (TypUmowy, Kod) 
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('KPDokPrac') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table KPDokPrac (
                TypDok varchar(10) not null,
                SymbolDok varchar(10) not null,
                NazwaDok varchar(10) not null,
                TypUmowy char(1) not null,
                NrEwid int not null,
                NrUmowy varchar(10) not null,
                Rok smallint not null,
                SymbolDziennika varchar(10) not null,
                LpDok int not null,
                DataDokumentu datetime not null,
                DataUtworzenia datetime not null,
                Data1Druk datetime null,
                DataDruk datetime null,
                DataAkcept datetime null,
                DataBlokowania datetime null,
                DataPrzekazania datetime null,
                BlokadaEdycji bit not null,
                OperAkcept varchar(10) not null,
                Komentarz varchar(50) not null,
                OpisDok varchar(50) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table KPDokPrac
                add constraint KPDokPrac_PK primary key clustered 
                (TypDok, SymbolDok, NazwaDok)
            alter table KPDokPrac
                add constraint KPKUPiC_KPDokPrac_FK1 foreign key 
                    (TypUmowy, NrEwid, NrUmowy)
                 references KPKUPiC (TypUmowy, NrEwid, NrUmowy) 
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XInfoInstal') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XInfoInstal (
                Tabela varchar(60) not null,
                SyInfo varchar(15) not null,
                NaInfo varchar(35) not null,
                GrupaInfo varchar(15) not null,
                Info1Nazwa varchar(35) not null,
                Info1War varchar(255) not null,
                Info2Nazwa varchar(35) not null,
                Info2War varchar(255) not null,
                Opis varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XInfoInstal
                add constraint XInfoInstal_PK primary key clustered 
                (Tabela, SyInfo)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSlKthInfo') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSlKthInfo (
                SySlow varchar(3) not null,
                SyKth varchar(15) not null,
                SyInfo varchar(15) not null,
                Tabela varchar(60) not null,
                GrupaInfo varchar(15) not null,
                Info1War varchar(255) not null,
                Info2War varchar(255) not null,
                Opis varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XSlKthInfo
                add constraint XSlKthInfo_PK primary key clustered 
                (SySlow, SyKth, SyInfo)
            alter table XSlKthInfo
                add constraint XSlKth_XSlKthInfo_FK1 foreign key 
                    (SySlow, SyKth)
                 references XSlKth (SySlow, SyKth) 
                    on update CASCADE on delete CASCADE  
            alter table XSlKthInfo
                add constraint XInfoIntal_XSlKthInfo_FK1 foreign key 
                    (Tabela, SyInfo)
                 references XInfoInstal (Tabela, SyInfo) 
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XSlMedia') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XSlMedia (
                SyMedia varchar(15) not null,
                NaMedia varchar(50) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XSlMedia
                add constraint XSlMedia_PK primary key clustered 
                (SyMedia)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XMediaInstal') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XMediaInstal (
                GrMedia varchar(15) not null,
                NaGrMedia varchar(35) not null,
                NaSkrMed varchar(10) not null,
                TypMedia char(1) not null,
                Opis varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XMediaInstal
                add constraint XMediaInstal_PK primary key clustered 
                (GrMedia)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XMediaKategorie') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XMediaKategorie (
                KategoriaM varchar(15) not null,
                Opis varchar(80) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XMediaKategorie
                add constraint XMediaKategorie_PK primary key clustered 
                (KategoriaM)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XMedia') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XMedia (
                SySlow varchar(3) not null,
                SyKlucz varchar(15) not null,
                SyMedia varchar(15) not null,
                KategoriaM varchar(15) not null,
                GrMedia varchar(15) not null,
                NaMedia varchar(50) not null,
                Stanowisko varchar(50) not null,
                Nazwisko varchar(50) not null,
                Imie varchar(15) not null,
                Zawartosc varchar(50) not null,
                Poufny bit not null,
                SyKth varchar(15) null,
                NrBanku varchar(8) null,
                SyPodm varchar(15) null,
                NrEwid int null,
                NrUS varchar(3) null,
                Opis varchar(80) not null,
                OperPoufny varchar(10) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XMedia
                add constraint XMedia_PK primary key clustered 
                (SySlow, SyKlucz, SyMedia)
            alter table XMedia
                add constraint XSlKth_XMedia_FK1 foreign key 
                    (SySlow, SyKth)
                 references XSlKth (SySlow, SyKth) 
                    on update CASCADE on delete CASCADE
            alter table XMedia
                add constraint XMediaInstal_XMedia_FK1 foreign key 
                    (GrMedia)
                 references XMediaInstal (GrMedia) 
                    on update NO ACTION on delete NO ACTION
            alter table XMedia
                add constraint XKOP_XMedia_FK1 foreign key 
                    (NrEwid, SySlow)
                 references XKOP (NrEwid, SySlow) 
                    on update CASCADE on delete CASCADE
            alter table XMedia
                add constraint XSlBank_XMedia_FK1 foreign key 
                    (NrBanku)
                 references XSlBank (NrBanku) 
                    on update CASCADE on delete CASCADE
            alter table XMedia
                add constraint XSlUS_XMedia_FK1 foreign key 
                    (NrUS)
                 references XSlUS (NrUS) 
                    on update CASCADE on delete CASCADE
            alter table XMedia
                add constraint XSlMedia_XMedia_FK1 foreign key 
                    (SyMedia)
                 references XSlMedia (SyMedia) 
                    on update no action on delete NO ACTION
            alter table XMedia
                add constraint XMediaKategorie_XMedia_FK1 foreign key 
                    (KategoriaM)
                 references XMediaKategorie (KategoriaM) 
                    on update CASCADE on delete CASCADE
            end

            if exists 
            (select * from dbo.sysobjects where id = object_id('XMediaKontakt') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
                drop table XMediaKontakt
            if exists 
            (select * from dbo.sysobjects where id = object_id('XMediaOgolne') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
                drop table XMediaOgolne
            if exists 
            (select * from dbo.sysobjects where id = object_id('XMediaSl') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
                drop table XMediaSl

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XKontaBankowe') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XKontaBankowe (
                SySlow varchar(3) not null,
                SyKlucz varchar(15) not null,
                SyKraj varchar(2) not null,
                NrBanku varchar(8) not null,
                NrKonta varchar(60) not null,
                KodTytuluKonta varchar(10) not null,
                KontoIBAN bit not null,
                SyWaluty varchar(3) not null,
                CzyGlowne bit not null,
                HBProgram varchar(30) not null,
                Aktywny bit not null,
                SyKth varchar(15) null,
                SyPodm varchar(15) null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XKontaBankowe
                add constraint XKontaBankowe_PK primary key clustered 
                (SySlow, SyKlucz, SyKraj, NrBanku, NrKonta)
            alter table XKontaBankowe
                add constraint XSlKth_XKontaBankowe_FK1 foreign key 
                    (SySlow, SyKth)
                 references XSlKth (SySlow, SyKth) 
                    on update CASCADE on delete CASCADE
            alter table XKontaBankowe
                add constraint XSlHBProgram_XKontaBankowe_FK1 foreign key 
                    (HBProgram)
                 references XSlHBProgram (HBProgram) 
                    on update NO ACTION on delete NO ACTION
            alter table XKontaBankowe
                add constraint XSlBank_XKontaBankowe_FK1 foreign key 
                    (NrBanku)
                 references XSlBank (NrBanku) 
                    on update NO ACTION on delete NO ACTION
            alter table XKontaBankowe
                add constraint XTytulKonta_XKontaBankowe_FK1 foreign key 
                    (KodTytuluKonta)
                 references XTytulKonta (KodTytuluKonta) 
                    on update NO ACTION on delete NO ACTION
            alter table XKontaBankowe
                add constraint XWykazWalut_XKontaBankowe_FK1 foreign key 
                    (SyWaluty)
                 references XWykazWalut (SyWaluty) 
                    on update no action on delete NO ACTION
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XGrNotatek') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XGrNotatek (
                GrNotatek varchar(10) not null,
                NaGrNotatek varchar(35) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XGrNotatek
                add constraint XGrNotatek_PK primary key clustered 
                (GrNotatek)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XNotatnik') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XNotatnik (
                SySlow varchar(3) not null,
                SyKlucz varchar(15) not null,
                SyNotatki varchar(15) not null,
                GrNotatek varchar(10) not null,
                Notatka1 varchar(512) not null,
                Notatka2 varchar(512) not null,
                Notatka3 varchar(512) not null,
                Poufna bit not null,
                Aktywna bit not null,
                SyKth varchar(15) null,
                SyPodm varchar(15) null,
                NrEwid int null,
                NrBanku varchar(8) null,
                NrUS varchar(3) null,
                OperPoufny varchar(10) not null,
                DataOtw datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XNotatnik
                add constraint XNotatnik_PK primary key clustered 
                (SySlow, SyKlucz, SyNotatki)
            alter table XNotatnik
                add constraint XSlKth_XNotatnik_FK1 foreign key 
                    (SySlow, SyKth)
                 references XSlKth (SySlow, SyKth) 
                    on update CASCADE on delete CASCADE
            alter table XNotatnik
                add constraint XSlBank_XNotatnik_FK1 foreign key 
                    (NrBanku)
                 references XSlBank (NrBanku) 
                    on update CASCADE on delete CASCADE
            alter table XNotatnik
                add constraint XGrNotatek_XNotatnik_FK1 foreign key 
                    (GrNotatek)
                 references XGrNotatek (GrNotatek) 
                    on update NO ACTION on delete NO ACTION
            alter table XNotatnik
                add constraint XSlUS_XNotatnik_FK1 foreign key 
                    (NrUS)
                 references XSlUS (NrUS) 
                    on update CASCADE on delete CASCADE
            alter table XNotatnik
                add constraint XKOP_XNotatnik_FK1 foreign key 
                    (NrEwid, Syslow)
                 references XKOP (NrEwid, SySlow) 
                    on update CASCADE on delete CASCADE
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKRozrachunkiCechy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKRozrachunkiCechy (
                OkresO smallint not null,
                Konto varchar(30) not null,
                AlgRoz varchar(10) not null,
                MetRoz varchar(5) not null,
                AutoRoz bit not null,
                AutoRozJak varchar(10) not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKRozrachunkiCechy
                add constraint FKRozrachunkiCechy_PK primary key clustered 
                (OkresO, Konto)
            alter table FKRozrachunkiCechy
                add constraint XTPKOpis_FKRozrachunkiCechy_FK1 foreign key 
                    (OkresO, Konto)
                 references XTPKOpis (OkresO, Konto) 
                    on update CASCADE on delete CASCADE
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('FKDowUstawieniaOperator') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKDowUstawieniaOperator (
                OkresO smallint not null,
                Operator varchar(10) not null,
                SySlow varchar(3) not null,
                RokDow smallint not null,
                MiesiacDow smallint not null,
                CzyOkres bit not null,
                SyRejestru varchar(6) null,
                CzySyRejestru bit not null,
                SyDokumentu varchar(6) null,
                CzySyDokumentu bit not null,
                DowodDtSporzadzenia datetime null,
                CzyDowodDtSporzadzenia bit not null,
                DowodDtOperacji datetime null,
                CzyDowodDtOperacji bit not null,
                DowodDtRejestracji datetime null,
                CzyDowodDtRejestracji bit not null,
                DowodTresc varchar(40) not null,
                CzyDowodTresc bit not null,
                GrupaKth varchar(3) null,
                CzyGrupaKth bit not null,
                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKDowUstawieniaOperator
                add constraint FKDowUstawieniaOperator_PK primary key clustered 
                (OkresO, Operator)
            alter table FKDowUstawieniaOperator
                add constraint FKRejestry_FKDowUstawieniaOperator_FK1 foreign key 
                    (OkresO, SyRejestru)
                 references FKRejestry (OkresO, SyRejestru) 
                    on update NO ACTION on delete NO ACTION
            alter table FKDowUstawieniaOperator
                add constraint FKDokumenty_FKDowUstawieniaOperator_FK1 foreign key 
                    (OkresO, SyDokumentu)
                 references FKDokumenty (OkresO, SyDokumentu) 
                    on update NO ACTION on delete NO ACTION
            alter table FKDowUstawieniaOperator
                add constraint FKObEw_FKDowUstawieniaOperator_FK1 foreign key 
                    (OkresO, GrupaKth)
                 references FKObEw (OkresO, SySlow) 
                    on update NO ACTION on delete NO ACTION
            end

";
      // One PolBezW call sends the whole batch, so any SQL or connection error inside it ends up
      // in the single catch below.
      try
        {
        // FKDowUstawieniaOperator is created here with a SySlow column, and its GrupaKth is keyed
        // to FKObEw.SySlow. The SySlow column is removed again in Wersja1_39.
        baza.PolBezW(sql);
        }
      catch (Exception bl)
        {
        // ToString keeps the exception type, message and stack trace, not only Message, so the
        // caller can read the full text from ostatniKomunikat after false comes back.
        ostatniKomunikat = bl.ToString();
        // The text is shown in a message box only when pokazujKomunikaty is set; otherwise it is
        // only stored.
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        // false tells the caller that this version step did not complete.
        return false;
        }

      //KONCZE PRZERWANIE PRACY POZOSTALYCH STACJI *****************************
      //ZAMYKAM SESJE

      if (!analBazy.DajSingleMode(false))
        return false;

      // Reached only after the batch ran without an exception and single mode was left.
      return true;
      }

    /// <summary>
    /// Brings the schema to 1.39. It adds and redefines FKRejestry columns, fills NULL where values
    /// are blank, adds three foreign keys on FKRejestry and calls ZmienFKDoTabeli for four tables.
    /// It then redefines columns in three other tables, removes one column and creates three
    /// tables. Each helper returns a bool, and the first false stops the step at once, so later
    /// steps never run on a half-changed FKRejestry.
    /// </summary>
    private bool Wersja1_39()
      {
      // arpol carries DefPolTabeli column definitions for the analBazy column helpers. It is
      // cleared before each block, so one call's columns are never resent with the next call.
      System.Collections.ArrayList arpol = new System.Collections.ArrayList();
      // ar carries KluczeObce entries for DodajFK. It is cleared before each constraint, so each
      // call receives only that constraint's columns.
      System.Collections.ArrayList ar = new System.Collections.ArrayList();
      // Same splash pattern as the 1.38 step.
      splash.Napis = "Zmieniam struktury do wersji 1.39";

      //ZACZYNAM PRZERWANIE PRACY POZOSTALYCH STACJI **************************

      if (!analBazy.DajSingleMode(true))
        return false;

      // The list is still empty here; the Clear keeps every block in the same shape.
      arpol.Clear();
      // Both new columns are nullable, so rows already in FKRejestry receive NULL. The foreign
      // keys added below on these columns do not check rows that hold NULL.
      arpol.Add(new DefPolTabeli(23, //pozycja
          "SyRejestruVat", //nazwa pola 
          "varchar", //typ
          6, //szerokosc
          0, //dokladnosc
          0, //ID
          "", //wartosc domyslna
          true)); //czy null
      arpol.Add(new DefPolTabeli(25, //pozycja
          "PozVat", //nazwa pola 
          "varchar", //typ
          5, //szerokosc
          0, //dokladnosc
          0, //ID
          "", //wartosc domyslna
          true)); //czy null

      // The FKs below name SyRejestruVat and PozVat, so these columns must exist first; a failure
      // here ends the step before any key is attempted.
      if (!analBazy.DodajPolaDoTabeli("FKRejestry", arpol))
        return false;

      arpol.Clear();
      // Makes SyAutoDekret a nullable varchar(15). It must accept NULL before the update below can
      // write NULL into it.
      arpol.Add(new DefPolTabeli(0, //pozycja
          "SyAutoDekret", //nazwa pola 
          "varchar", //typ
          15, //szerokosc
          0, //dokladnosc
          0, //ID
          "", //wartosc domyslna
          true)); //czy null
      // If the redefinition fails, the step stops before the update, which would otherwise try to
      // put NULL into a column that does not allow it.
      if (!analBazy.ZmienDefPol("FKRejestry", arpol))
        return false;

      // Blank SyAutoDekret values become NULL. SQL Server does not check a foreign key on a row
      // where a key column is NULL, so these rows pass the FKSchematyWykaz key added below. Left
      // blank, each such row would need a matching FKSchematyWykaz row with the same OkresO and a
      // blank SyAutoDekret.
      const string sql = "update FKRejestry set SyAutoDekret=null where SyAutoDekret=''";
      try
        {
        // Same error handling as the batch in Wersja1_38. A failure leaves the new columns in
        // place but adds no key.
        baza.PolBezW(sql);
        }
      catch (Exception bl)
        {
        // Full exception text, as in the 1.38 step.
        ostatniKomunikat = bl.ToString();
        // Shown only when pokazujKomunikaty is set.
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        // Stops before any foreign key is added.
        return false;
        }

      // Each KluczeObce entry names the constraint, the referenced table, a column of FKRejestry
      // and the update and delete actions.
      ar.Clear();
      // Both entries share the name XTabVat_FKRejestry_FK1, so this list describes one constraint
      // over OkresO and PozVat pointing at XTabVat.
      ar.Add(new KluczeObce("XTabVat_FKRejestry_FK1", //nazwa klucza obcego
           "XTabVat", //tabela wskazywana
           "OkresO", //pole w tabeli
           "no action", //on update akcja
           "no action")); //on delete akcja
      ar.Add(new KluczeObce("XTabVat_FKRejestry_FK1", //nazwa klucza obcego
           "XTabVat", //tabela wskazywana
           "PozVat", //pole w tabeli
           "no action", //on update akcja
           "no action")); //on delete akcja
      // Adds the XTabVat key on FKRejestry. PozVat is NULL in existing rows, so those rows are not
      // checked.
      if (!analBazy.DodajFK("FKRejestry", ar))
        return false;
      // Cleared so the XTabVat entries are not sent again with the next constraint.
      ar.Clear();
      // The OkresO and SyAutoDekret pair is added only after the update above turned blank values
      // into NULL.
      ar.Add(new KluczeObce("FKSchematyWykaz_FKRejestry_FK1", //nazwa klucza obcego
           "FKSchematyWykaz", //tabela wskazywana
           "OkresO", //pole w tabeli
           "no action", //on update akcja
           "no action")); //on delete akcja
      ar.Add(new KluczeObce("FKSchematyWykaz_FKRejestry_FK1", //nazwa klucza obcego
           "FKSchematyWykaz", //tabela wskazywana
           "SyAutoDekret", //pole w tabeli
           "no action", //on update akcja
           "no action")); //on delete akcja
      // Fails here if a non-blank SyAutoDekret has no matching FKSchematyWykaz row, and the step
      // then ends.
      if (!analBazy.DodajFK("FKRejestry", ar))
        return false;
      ar.Clear();
      // FKRejestry refers to itself here: through OkresO and SyRejestruVat, a row can point at
      // another row of the same table. Existing rows hold NULL in SyRejestruVat and are not
      // checked.
      ar.Add(new KluczeObce("FKRejestry_FKRejestry_FK1", //nazwa klucza obcego
           "FKRejestry", //tabela wskazywana
           "OkresO", //pole w tabeli
           "no action", //on update akcja
           "no action")); //on delete akcja
      ar.Add(new KluczeObce("FKRejestry_FKRejestry_FK1", //nazwa klucza obcego
           "FKRejestry", //tabela wskazywana
           "SyRejestruVat", //pole w tabeli
           "no action", //on update akcja
           "no action")); //on delete akcja
      // Last of the three keys added on FKRejestry. They run in a fixed order, and a failure in
      // one skips the rest.
      if (!analBazy.DodajFK("FKRejestry", ar))
        return false;
      // Runs only after the FKRejestry columns and keys above are in place. Each of the four calls
      // names another table and passes false. Any failure ends the step, and the calls after it do
      // not run.
      if (!analBazy.ZmienFKDoTabeli("FKRejestry", "FKKragKosztowyRejestry", false))
        return false;
      if (!analBazy.ZmienFKDoTabeli("FKRejestry", "FKRejestryDokumenty", false))
        return false;
      if (!analBazy.ZmienFKDoTabeli("FKRejestry", "FKRejestryJez", false))
        return false;
      if (!analBazy.ZmienFKDoTabeli("FKRejestry", "FKRejestryObEw", false))
        return false;

      // Redefines Akcja in FKZarzadzanieDowOper as varchar(3), NOT NULL and with no default.
      arpol.Clear();
      arpol.Add(new DefPolTabeli(0, //pozycja
          "Akcja", //nazwa pola 
          "varchar", //typ
          3, //szerokosc
          0, //dokladnosc
          0, //ID
          "", //wartosc domyslna
          false)); //czy null
      // This block and the next two each redefine a single column of a separate table, and any
      // failure ends the step.
      if (!analBazy.ZmienDefPol("FKZarzadzanieDowOper", arpol))
        return false;

      // HBProgram in XKontaBankowe was created NOT NULL in the 1.38 batch, with a foreign key to
      // XSlHBProgram. Making it nullable lets a row hold NULL, and such rows are not checked
      // against XSlHBProgram.
      arpol.Clear();
      arpol.Add(new DefPolTabeli(0, //pozycja
          "HBProgram", //nazwa pola 
          "varchar", //typ
          30, //szerokosc
          0, //dokladnosc
          0, //ID
          "", //wartosc domyslna
          true)); //czy null
      if (!analBazy.ZmienDefPol("XKontaBankowe", arpol))
        return false;

      // TekstParam in XParGlob becomes varchar(512) and stays NOT NULL.
      arpol.Clear();
      arpol.Add(new DefPolTabeli(0, //pozycja
          "TekstParam", //nazwa pola 
          "varchar", //typ
          512, //szerokosc
          0, //dokladnosc
          0, //ID
          "", //wartosc domyslna
          false)); //czy null
      if (!analBazy.ZmienDefPol("XParGlob", arpol))
        return false;

      // For removal only the column name is filled in; type, sizes and default are left empty or
      // zero.
      arpol.Clear();
      arpol.Add(new DefPolTabeli(0,//pozycja
          "SySlow",//nazwa
          "",//typ
          0, 0, //szerokosc i dokladnosc
          0, //identyfikator 
          "", //wartosc domyslna
          false));//czy null
      // Drops SySlow from FKDowUstawieniaOperator, the column the 1.38 batch created as NOT NULL.
      // That batch's keys on this table use OkresO, SyRejestru, SyDokumentu and GrupaKth, not
      // SySlow.
      if (!analBazy.UsunPolaTabeli("FKDowUstawieniaOperator", arpol))
        return false;

      // Same existence-guarded pattern as the 1.38 batch, run last after all helper calls.
      // XPKDDzialy comes first, XPKD references it through Rok and SyPKDDzial, and XPKDPodmiot
      // references XPKD and the XSlKth table, which must already exist.
      const string sql2 = @"
            if not exists 
            (select * from dbo.sysobjects where id = object_id('XPKDDzialy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XPKDDzialy (
                Rok smallint not null,
                SyPKDDzial smallint not null,
                NaPKDDzial varchar(256) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XPKDDzialy
                add constraint XPKDDzialy_PK primary key clustered 
                (Rok, SyPKDDzial)
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XPKD') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XPKD (
                Rok smallint not null,
                SyPKD varchar(10) not null,
                NaPKD varchar(256) not null,
                SyPKDDzial smallint not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XPKD
                add constraint XPKD_PK primary key clustered 
                (Rok, SyPKD)
            alter table XPKD
                add constraint XPKDDzialy_XPKD_FK1 foreign key 
                    (Rok, SyPKDDzial)
                 references XPKDDzialy (Rok, SyPKDDzial) 
                    on update NO ACTION on delete NO ACTION  
            end

            if not exists 
            (select * from dbo.sysobjects where id = object_id('XPKDPodmiot') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table XPKDPodmiot (
                SySlow varchar(3) not null,
                SyKlucz varchar(15) not null,
                Rok smallint not null,
                SyPKD varchar(10) not null,
                OpisPKD varchar(512) not null,
                Aktywna bit not null,
                SyKth varchar(15) null,
                SyPodm varchar(15) null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table XPKDPodmiot
                add constraint XPKDPodmiot_PK primary key clustered 
                (SySlow, SyKlucz, Rok, SyPKD)
            alter table XPKDPodmiot
                add constraint XSlKth_XPKDPodmiot_FK1 foreign key 
                    (SySlow, SyKth)
                 references XSlKth (SySlow, SyKth) 
                    on update NO ACTION on delete NO ACTION  
            alter table XPKDPodmiot
                add constraint XPKD_XPKDPodmiot_FK1 foreign key 
                    (Rok, SyPKD)
                 references XPKD (Rok, SyPKD) 
                    on update NO ACTION on delete NO ACTION  
            end

";
      try
        {
        // A failure here leaves every earlier 1.39 change in place, because each helper call above
        // has already finished.
        baza.PolBezW(sql2);
        }
      catch (Exception bl)
        {
        // Full exception text, as in the earlier catches.
        ostatniKomunikat = bl.ToString();
        // Shown only when pokazujKomunikaty is set.
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        // Ends the step with false, as at every earlier failure point.
        return false;
        }

      //KONCZE PRZERWANIE PRACY POZOSTALYCH STACJI *****************************
      //ZAMYKAM SESJE

      if (!analBazy.DajSingleMode(false))
        return false;

      // Reached only when every helper, both SQL calls and leaving single mode succeeded.
      return true;
      }
    }
  }

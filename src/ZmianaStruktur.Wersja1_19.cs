/*
 * Moves the database structure to version 1.19 by running a fixed sequence of column, foreign key
 * and table changes on several tables. The column and key changes go through analBazy helpers, and
 * the new tables come from SQL scripts sent with baza.PolBezW. Single mode is switched on first
 * and off last. The method returns false at the first step that fails, so later steps are never
 * attempted. The steps share one column definition object, one key object and two lists, whose
 * fields carry over from one step to the next unless reassigned. Order matters: keys are dropped
 * before their columns, columns are renamed before being redefined, and tables are created only
 * after the tables they reference have been adjusted.
 */
using System;
using System.Windows.Forms;
using Infra;
using Infra.Bazy;
using Infra.Formy;
using Infra.Narzedzia;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
//---------------------------------------------------------------------
        private bool Wersja1_19()
        {
          string skrypt;
          // coDodac is the column list for additions, removals and redefinitions alike. It is
          // cleared before each batch so entries meant for the previous table are not sent again.
          System.Collections.ArrayList coDodac = new System.Collections.ArrayList();
          // One definition is reused for every column entry. Any field not reassigned before an
          // Add keeps the value the last step gave it, which is why later blocks either set only
          // nazwa and typ or spell out every field.
          DefPolTabeli DefPolTabeli1 = new DefPolTabeli();
          KluczeObce KluczeObce1 = new KluczeObce();
          // zFK first holds keys to add. Later it is replaced by lists read back through
          // DajFKTabeli, which are then cleared and refilled with keys to add.
          System.Collections.ArrayList zFK = new System.Collections.ArrayList();
          splash.Napis = "Zmieniam struktury do wersji 1.19";
          // A false result here stops the upgrade before anything is touched. The matching call
          // that turns single mode off is reached only when every step below succeeds.
          if (!analBazy.DajSingleMode(true)) return false;
          //---
          // Dodanie pola SySlow i kluczy obcych do XTPKOpis i XTPKWzorce
          //---
          coDodac.Clear();
          // SySlow goes in at position 3 as a nullable varchar(3) with an empty default, the same
          // width as the SySlow columns of the tables created by the first script.
          DefPolTabeli1.pozycja = 3;
          DefPolTabeli1.nazwa = "SySlow";
          DefPolTabeli1.typ = "varchar";
          DefPolTabeli1.rozmiar = 3;
          DefPolTabeli1.nullable = true;
          DefPolTabeli1.wartoscDomyslna = "";
          coDodac.Add(DefPolTabeli1);
          // The column is added before the key in the next step, because that key is declared on
          // it.
          if (!analBazy.DodajPolaDoTabeli("XTPKOpis", coDodac))
              return false;
          zFK.Clear();
          KluczeObce1.tabela = "XNagObEw";
          KluczeObce1.pole = "SySlow";
          // Like the constraint names in the scripts below, the key name puts the other table
          // first and XTPKOpis second.
          KluczeObce1.nazwaKlucza = "XNagObEw_XTPKOpis_FK1";
          KluczeObce1.deleteRule = "NO ACTION";
          KluczeObce1.updateRule = "NO ACTION";
          zFK.Add(KluczeObce1);
          if (!analBazy.DodajFK("XTPKOpis", zFK))
              return false;
          // Existing XTPKWzorce keys are read back and any on SySlow are collected, so they are
          // dropped before the new SySlow key is added. When none are found, the drop call is
          // skipped.
          zFK = analBazy.DajFKTabeli("XTPKWzorce");
          System.Collections.ArrayList FKdoUsuniecia = new System.Collections.ArrayList();
          foreach (KluczeObce k in zFK)
          {
              if (k.pole == "SySlow")
                  FKdoUsuniecia.Add(k);
          }
          if (FKdoUsuniecia.Count > 0)
          {
              if (!analBazy.UsunFK("XTPKWzorce", FKdoUsuniecia))
                  return false;
          }
          // zFK now refers to the list DajFKTabeli returned. It is emptied here and reused for the
          // single key to add.
          zFK.Clear();
          // Mirrors the XTPKOpis key, with FKNagObEwWzorce in place of XNagObEw and XTPKWzorce as
          // the table given to DodajFK.
          KluczeObce1.tabela = "FKNagObEwWzorce";
          KluczeObce1.pole = "SySlow";
          KluczeObce1.nazwaKlucza = "FKNagObEwWzorce_XTPKWzorce_FK1";
          KluczeObce1.deleteRule = "NO ACTION";
          KluczeObce1.updateRule = "NO ACTION";
          zFK.Add(KluczeObce1);
          if (!analBazy.DodajFK("XTPKWzorce", zFK))
              return false;
          //---
          // Tworzenie nowych tabel FKKontaDU*
          //---
          skrypt = @"
if not exists 
(select * from dbo.sysobjects where id = object_id('FKKontaDU') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKKontaDU ( 
	OkresO smallint not null,
	Konto varchar(30) not null,
	SySlow varchar(3) not null,
	Poziom smallint not null,
	JakSymbole char(1) not null,
	JakKwoty char(1) not null,
	JakEwidencja char(1) not null,
	JakBilans char(1) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,  
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKKontaDU
    add constraint FKKontaDU_PK primary key clustered 
    (OkresO, Konto, SySlow)   

alter table FKKontaDU
    add constraint XTPKOpis_FKKontaDU_FK1 foreign key 
        (OkresO, Konto)
	references XTPKOpis (OkresO, Konto) on update no action on delete no action  
alter table FKKontaDU
    add constraint FKObEw_FKKontaDU_FK1 foreign key 
        (OkresO, SySlow)
	references FKObEw (OkresO, SySlow) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKKontaDUProjekty') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKKontaDUProjekty ( 
    SymbolProjektu smallint not null,
	Konto varchar(30) not null,
	SySlow varchar(3) not null,
	Poziom smallint not null,
	JakSymbole char(1) not null,
	JakKwoty char(1) not null,
	JakEwidencja char(1) not null,
	JakBilans char(1) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,  
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKKontaDUProjekty
    add constraint FKKontaDUProjekty_PK primary key clustered 
    (SymbolProjektu, Konto, SySlow)   

alter table FKKontaDUProjekty
    add constraint XTPKProjekty_FKKontaDUProjekty_FK1 foreign key 
        (SymbolProjektu, Konto)
	references XTPKProjekty 
        (SymbolProjektu, Konto) on update no action on delete no action  
alter table FKKontaDUProjekty
    add constraint XNagObEw_FKKontaDUProjekty_FK1 foreign key 
        (SySlow)
	references XNagObEw (SySlow) on update no action on delete no action  
end

if not exists 
(select * from dbo.sysobjects where id = object_id('FKKontaDUWzorce') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table FKKontaDUWzorce ( 
    SymbolWzorca smallint not null,
	Konto varchar(30) not null,
	SySlow varchar(3) not null,
	Poziom smallint not null,
	JakSymbole char(1) not null,
	JakKwoty char(1) not null,
	JakEwidencja char(1) not null,
	JakBilans char(1) not null,
	OperZaloz varchar(10) not null,
	DataCzasZaloz datetime not null,  
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table FKKontaDUWzorce
    add constraint FKKontaDUWzorce_PK primary key clustered 
    (SymbolWzorca, Konto, SySlow)   

alter table FKKontaDUWzorce
    add constraint XTPKWzorce_FKKontaDUWzorce_FK1 foreign key 
        (SymbolWzorca, Konto)
	references XTPKWzorce 
        (SymbolWzorca, Konto) on update no action on delete no action  
alter table FKKontaDUWzorce
    add constraint FKNagObEwWzorce_FKKontaDUWzorce_FK1 foreign key 
        (SySlow)
	references FKNagObEwWzorce (SySlow) on update no action on delete no action  
end

";
          // The whole script goes to the server in one call. Each create table sits inside an if
          // not exists test on sysobjects with IsUserTable, so on a later run an existing table is
          // skipped together with its constraints, which are added only inside the begin blocks.
          // The three tables share one layout keyed by owner, Konto and SySlow. FKKontaDU is owned
          // by period OkresO, the other two by a project or template symbol. Each table has one
          // key to its account table and one to its SySlow table.
          try
          {
             baza.PolBezW(skrypt);
          }
          catch (Exception ex)
          {
             // The exception text is not kept, so a failing script shows up only as the false
             // result.
             ex.ToString();
             return false;
          }
          //---
          // poprawki XFirmaCechy
          //---
          zFK = analBazy.DajFKTabeli("XFirmaCechy");
          // Keys on the three columns removed further down are dropped first, because SQL Server
          // refuses to drop a column that a constraint still references.
          FKdoUsuniecia.Clear();
          foreach (KluczeObce k in zFK)
          {
              if (k.pole == "IdKorespPoczta" || k.pole == "IdKorespMiejscowosc" || k.pole == "SyJezyka")
                  FKdoUsuniecia.Add(k);
          }
          if (FKdoUsuniecia.Count > 0)
          {
              if (!analBazy.UsunFK("XFirmaCechy", FKdoUsuniecia))
                  return false;
          }
          // Only nazwa changes for these thirteen entries passed to UsunPolaTabeli. pozycja, typ,
          // rozmiar, nullable and wartoscDomyslna still hold the SySlow settings from the start.
          coDodac.Clear();
          DefPolTabeli1.nazwa = "NaSkrFirmyUrzed";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "Poczta";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "Miejscowosc";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "IdKorespPoczta";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "KorespKodPoczt";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "KorespPoczta";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "IdKorespMiejscowosc";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "KorespMiejscowosc";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "KorespUlica";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "KorespNrDomu";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "KorespNrLokalu";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "OsobaPrawna";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "SyJezyka";
          coDodac.Add(DefPolTabeli1);
          if (!analBazy.UsunPolaTabeli("XFirmaCechy", coDodac))
              return false;
          coDodac.Clear();
          DefPolTabeli1.nazwa = "NaFirmy1";
          // For ZmienDefPol, typ carries the whole column definition with size and nullability.
          // DodajPolaDoTabeli instead uses separate typ, rozmiar and nullable fields.
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaFirmy2";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaFirmy3";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaFirmy4";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "DataRejestr";
          DefPolTabeli1.typ = "datetime null";
          coDodac.Add(DefPolTabeli1);
          if (!analBazy.ZmienDefPol("XFirmaCechy", coDodac))
              return false;
          // The rename follows the other XFirmaCechy changes. IdPocztaMiejsc is also the column
          // name used for the XSlMiast references on XSlKth and in the new tables below.
          if (!analBazy.ZmienNazweKolumny("XFirmaCechy", "IdPoczta", "IdPocztaMiejsc"))
              return false;
          //---
          // poprawki XSlKth
          //---
          zFK = analBazy.DajFKTabeli("XSlKth");
          // As for XFirmaCechy, the SyJezyka key is dropped before SyJezyka is removed along with
          // the other columns.
          FKdoUsuniecia.Clear();
          foreach (KluczeObce k in zFK)
          {
              if (k.pole == "SyJezyka")
                  FKdoUsuniecia.Add(k);
          }
          if (FKdoUsuniecia.Count > 0)
          {
              if (!analBazy.UsunFK("XSlKth", FKdoUsuniecia))
                  return false;
          }
          // Fifteen columns leave XSlKth, and again only nazwa differs between entries. The other
          // fields hold what the XFirmaCechy redefinition left, for example typ "datetime null".
          coDodac.Clear();
          DefPolTabeli1.nazwa = "Poczta";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "Miejscowosc";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "IdKorespPoczta";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NrDomuMieszk";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "KorespKodPoczt";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "KorespPoczta";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "KorespMiejscowosc";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "KorespUlica";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "KorespNrDomuMieszk";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "OsobaPrawna";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "Regon2";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "Regon3";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "SyJezyka";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "Aktywny";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "Status";
          coDodac.Add(DefPolTabeli1);
          if (!analBazy.UsunPolaTabeli("XSlKth", coDodac))
              return false;
          // Nazwa must be renamed before the next batch, because that batch redefines NaSkrKth,
          // which exists only after this rename.
          if (!analBazy.ZmienNazweKolumny("XSlKth", "Nazwa", "NaSkrKth"))
              return false;
          coDodac.Clear();
          DefPolTabeli1.nazwa = "NaKth1";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaKth2";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaKth3";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaKth4";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaSkrKth";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          // SyFormyPraw stays nullable, unlike the name columns around it, so rows need no legal
          // form value.
          DefPolTabeli1.nazwa = "SyFormyPraw";
          DefPolTabeli1.typ = "varchar(10) null";
          coDodac.Add(DefPolTabeli1);
          if (!analBazy.ZmienDefPol("XSlKth", coDodac))
              return false;
          coDodac.Clear();
          // From here every field is set for each entry, because the previous batch left typ
          // holding a full definition such as "varchar(10) null", not the split form used for
          // additions.
          DefPolTabeli1.pozycja = 11;
          DefPolTabeli1.nazwa = "IdPocztaMiejsc";
          // Types without a length, such as smallint here and datetime below, carry rozmiar 0.
          DefPolTabeli1.typ = "smallint";
          DefPolTabeli1.rozmiar = 0;
          DefPolTabeli1.nullable = false;
          DefPolTabeli1.wartoscDomyslna = "";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.pozycja = 12;
          DefPolTabeli1.nazwa = "IdMiejscowosc";
          DefPolTabeli1.typ = "smallint";
          DefPolTabeli1.rozmiar = 0;
          DefPolTabeli1.nullable = false;
          DefPolTabeli1.wartoscDomyslna = "";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.pozycja = 14;
          DefPolTabeli1.nazwa = "NrDomu";
          DefPolTabeli1.typ = "varchar";
          DefPolTabeli1.rozmiar = 10;
          DefPolTabeli1.nullable = false;
          DefPolTabeli1.wartoscDomyslna = "";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.pozycja = 15;
          DefPolTabeli1.nazwa = "NrLokalu";
          DefPolTabeli1.typ = "varchar";
          DefPolTabeli1.rozmiar = 10;
          DefPolTabeli1.nullable = false;
          DefPolTabeli1.wartoscDomyslna = "";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.pozycja = 20;
          DefPolTabeli1.nazwa = "NIPUE";
          DefPolTabeli1.typ = "varchar";
          DefPolTabeli1.rozmiar = 20;
          DefPolTabeli1.nullable = false;
          DefPolTabeli1.wartoscDomyslna = "";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.pozycja = 23;
          DefPolTabeli1.nazwa = "OperOtw";
          DefPolTabeli1.typ = "varchar";
          DefPolTabeli1.rozmiar = 10;
          DefPolTabeli1.nullable = false;
          DefPolTabeli1.wartoscDomyslna = "";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.pozycja = 24;
          DefPolTabeli1.nazwa = "DataOtw";
          DefPolTabeli1.typ = "datetime";
          DefPolTabeli1.rozmiar = 0;
          DefPolTabeli1.nullable = false;
          DefPolTabeli1.wartoscDomyslna = "";
          coDodac.Add(DefPolTabeli1);
          // The seven columns must exist before the two keys that follow are declared on
          // IdPocztaMiejsc and IdMiejscowosc.
          if (!analBazy.DodajPolaDoTabeli("XSlKth", coDodac))
              return false;
          // zFK is the list read back for XSlKth, emptied and reused. Both entries name XSlMiast
          // and differ only in column and in the FK1 or FK2 suffix.
          zFK.Clear();
          KluczeObce1.tabela = "XSlMiast";
          KluczeObce1.pole = "IdPocztaMiejsc";
          KluczeObce1.nazwaKlucza = "XSlMiast_XSlKth_FK1";
          KluczeObce1.deleteRule = "NO ACTION";
          KluczeObce1.updateRule = "NO ACTION";
          zFK.Add(KluczeObce1);
          KluczeObce1.tabela = "XSlMiast";
          KluczeObce1.pole = "IdMiejscowosc";
          KluczeObce1.nazwaKlucza = "XSlMiast_XSlKth_FK2";
          KluczeObce1.deleteRule = "NO ACTION";
          KluczeObce1.updateRule = "NO ACTION";
          zFK.Add(KluczeObce1);
          if (!analBazy.DodajFK("XSlKth", zFK))
              return false;
          //---
          // poprawki XFormyPrawne
          //---
          coDodac.Clear();
          // OsobaPrawna, removed from XFirmaCechy and XSlKth above, is added here to XFormyPrawne
          // as a non-null bit at position 4.
          DefPolTabeli1.pozycja = 4;
          DefPolTabeli1.nazwa = "OsobaPrawna";
          DefPolTabeli1.typ = "bit";
          DefPolTabeli1.rozmiar = 0;
          DefPolTabeli1.nullable = false;
          DefPolTabeli1.wartoscDomyslna = "";
          coDodac.Add(DefPolTabeli1);
          if (!analBazy.DodajPolaDoTabeli("XFormyPrawne", coDodac))
              return false;
          //---
          // poprawki ISOplNagDok
          //---
          coDodac.Clear();
          // ISOplNagDok and ISWNTNagDok get the same four NaKth definitions as XSlKth, so these
          // name columns share a width of 35 across all three tables.
          DefPolTabeli1.nazwa = "NaKth1";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaKth2";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaKth3";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaKth4";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          if (!analBazy.ZmienDefPol("ISOplNagDok", coDodac))
              return false;
          //---
          // poprawki ISWNTNagDok
          //---
          coDodac.Clear();
          DefPolTabeli1.nazwa = "NaKth1";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaKth2";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaKth3";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          DefPolTabeli1.nazwa = "NaKth4";
          DefPolTabeli1.typ = "varchar(35) not null";
          coDodac.Add(DefPolTabeli1);
          if (!analBazy.ZmienDefPol("ISWNTNagDok", coDodac))
              return false;
          //---
          // poprawki FKTPKDefinicjaKontaProjekty
          //---
          coDodac.Clear();
          // A single redefinition in the full-text typ form, like the other ZmienDefPol batches.
          DefPolTabeli1.nazwa = "RodzAktWgListy";
          DefPolTabeli1.typ = "char(1) not null";
          coDodac.Add(DefPolTabeli1);
          if (!analBazy.ZmienDefPol("FKTPKDefinicjaKontaProjekty", coDodac))
              return false;
          //---
          // Tworzenie nowych tabel
          //---
          skrypt = @"
if not exists 
(select * from dbo.sysobjects where id = object_id('XFirmaCechyKoresp') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XFirmaCechyKoresp ( 
	OkresO smallint not null,
	SySlow varchar(3) not null,
    SyPodm varchar(15) not null,
	NrKol smallint not null,
    DataObowOd datetime null,
	SyKraj varchar(2) null,
    NaSkrFirmy varchar(35) not null,
    NaFirmy1 varchar(35) not null,
    NaFirmy2 varchar(35) not null,
    NaFirmy3 varchar(35) not null,
    NaFirmy4 varchar(35) not null,
    KodPoczt varchar(15) not null,
    IdPocztaMiejsc smallint not null,
    IdMiejscowosc smallint not null,
    Ulica varchar(50) not null,
    NrDomu varchar(10) not null,
    NrLokalu varchar(10) not null,
    DataOtw datetime not null,
    Domyslny bit not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XFirmaCechyKoresp
	add constraint XFirmaCechyKoresp_PK primary key clustered (OkresO, SySlow, SyPodm)   
alter table XFirmaCechyKoresp
	add constraint XFirmaCechy_XFirmaCechyKoresp_FK1 foreign key 
        (OkresO, SySlow, SyPodm)
	references XFirmaCechy 
        (OkresO, SySlow, SyPodm) on update cascade on delete cascade
alter table XFirmaCechyKoresp
	add constraint XPanstwa_XFirmaCechyKoresp_FK1 foreign key 
        (SyKraj)
	references XPanstwa 
        (SyKraj) on update no action on delete no action
alter table XFirmaCechyKoresp
	add constraint XSlMiast_XFirmaCechyKoresp_FK1 foreign key 
        (IdPocztaMiejsc)
	references XSlMiast 
        (NrMiasta) on update no action on delete no action
alter table XFirmaCechyKoresp
	add constraint XSlMiast_XFirmaCechyKoresp_FK2 foreign key 
        (IdMiejscowosc)
	references XSlMiast 
        (NrMiasta) on update no action on delete no action
end

if not exists 
(select * from dbo.sysobjects where id = object_id('XSlKthKoresp') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XSlKthKoresp ( 
	SySlow varchar(3) not null,
    SyKth varchar(15) not null,
	NrKol smallint not null,
	SyKraj varchar(2) null,
    NaSkrKth varchar(35) not null,
    NaKth1 varchar(35) not null,
    Nakth2 varchar(35) not null,
    NaKth3 varchar(35) not null,
    NaKth4 varchar(35) not null,
    KodPoczt varchar(15) not null,
    IdPocztaMiejsc smallint not null,
    IdMiejscowosc smallint not null,
    Ulica varchar(50) not null,
    NrDomu varchar(10) not null,
    NrLokalu varchar(10) not null,
    Domyslny bit not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XSlKthKoresp
	add constraint XSlKthKoresp_PK primary key clustered (SySlow, SyKth)   
alter table XSlKthKoresp
	add constraint XSlKth_XSlKthKoresp_FK1 foreign key 
        (SySlow, SyKth)
	references XSlKth
        (SySlow, SyKth) on update cascade on delete cascade
alter table XSlKthKoresp
	add constraint XPanstwa_XSlKthKoresp_FK1 foreign key 
        (SyKraj)
	references XPanstwa 
        (SyKraj) on update no action on delete no action
alter table XSlKthKoresp
	add constraint XSlMiast_XSlKthKoresp_FK1 foreign key 
        (IdPocztaMiejsc)
	references XSlMiast 
        (NrMiasta) on update no action on delete no action
alter table XSlKthKoresp
	add constraint XSlMiast_XSlKthKoresp_FK2 foreign key 
        (IdMiejscowosc)
	references XSlMiast 
        (NrMiasta) on update no action on delete no action
end

if not exists 
(select * from dbo.sysobjects where id = object_id('XSlKthAkcje') 
and OBJECTPROPERTY(id,'IsUserTable') = 1)
begin
create table XSlKthAkcje ( 
	SySlow varchar(3) not null,
    SyKth varchar(15) not null,
    SymbolModulu varchar(10) not null,
	Akcja varchar(3) not null,
    Nazwa varchar(50) not null,
    KluczAkcji varchar(60) not null,
    Komentarz512 varchar(512) not null,
	Oper varchar(10) not null,
	DataCzas datetime not null)  

alter table XSlKthAkcje
	add constraint XSlKthAkcje_PK primary key clustered (SySlow, SyKth, SymbolModulu)   
alter table XSlKthAkcje
	add constraint XSlKth_XSlKthAkcje_FK1 foreign key 
        (SySlow, SyKth)
	references XSlKth
        (SySlow, SyKth) on update cascade on delete cascade
end

";
             // Run after the XFirmaCechy and XSlKth changes because the Koresp tables reference
             // them and XSlMiast(NrMiasta). SQL Server requires referenced columns to carry a
             // primary or unique key. In both Koresp tables the primary key equals the foreign key
             // to the parent, so each parent row has at most one such row, and on update cascade
             // and on delete cascade make it follow changes to that parent. SyKraj is nullable, so
             // a row with no country skips the XPanstwa check.
             try
             {
                // Same one-call, if not exists pattern as the first script. XSlKthAkcje allows one
                // row per XSlKth entry and SymbolModulu, and it cascades from XSlKth the same way
                // the Koresp tables do.
                baza.PolBezW(skrypt);
             }
             catch (Exception ex)
             {
                // As with the first script, the exception text is discarded. The method returns
                // false before reaching the call that turns single mode off.
                ex.ToString();
                return false;
             }

          // Reached only when every step above succeeded. A failure to leave single mode still
          // makes the whole upgrade report false.
          if (!analBazy.DajSingleMode(false)) return false;
          return true;
        } //Wersja1_19
    } //ZmianaStruktur
} //Infra.Narzedzia

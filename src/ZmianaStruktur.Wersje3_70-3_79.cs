/*
 * Each method in this part of ZmianaStruktur moves the database schema up by one version step,
 * from 3.70 through 3.79. Every step follows the same sequence: it sets the splash caption, shows
 * the splash when pokazujKomunikaty is set, asks analBazy.DajSingleMode(true) for single mode,
 * applies its changes, then hides the splash and calls DajSingleMode(false). Column and
 * foreign-key changes go through analBazy helpers that take an ArrayList of DefPolTabeli or
 * KluczeObce descriptors, while new tables are created by T-SQL scripts run through baza inside a
 * transaction. A step returns false as soon as any helper returns false or a script throws, and
 * returns true otherwise.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Windows.Forms;
using Infra;
using Infra.Bazy;
using Infra.Narzedzia;
using Infra.Formy;

namespace Infra.Narzedzia {
  /// <summary>
  /// Umozliwia zmiane struktur bazy danych.
  /// </summary>
  public partial class ZmianaStruktur {

    /// <summary>
    /// Adds four invoice-reference columns to CRMZlecNag, ties them to FAFaktNag with one composite
    /// foreign key, and adds a RejKorekt bit column to FARejFakt.
    /// </summary>
    private bool Wersja3_70() {
      splash.Napis = "Zmieniam struktury do wersji 3.70";
      // The splash is shown only when pokazujKomunikaty is true.
      if (pokazujKomunikaty)
        splash.Show();
      // Single mode is requested before any schema change, so if DajSingleMode(true) fails the
      // step returns false without touching a table.
      if (!analBazy.DajSingleMode(true))
        return false;
      // The same defs list is reused for every change group below, which is why each group starts
      // with defs.Clear().
      ArrayList defs = new ArrayList();
      ArrayList klucz = new ArrayList();

      // FAFaktNag
      defs.Clear();
      // These four descriptors pass true and no trailing value, while descriptors passing false
      // further down also pass a trailing value such as "0".
      defs.Add(new DefPolTabeli(24, "RejestrFaktur", "varchar", 8, 0, 0, "", true));
      defs.Add(new DefPolTabeli(25, "NrFaktury", "int", 0, 0, 0, "", true));
      defs.Add(new DefPolTabeli(26, "RokSprzedazy", "int", 0, 0, 0, "", true));
      defs.Add(new DefPolTabeli(25, "MiesiacSprzedazy", "int", 0, 0, 0, "", true));
      if (!analBazy.DodajPolaDoTabeli("CRMZlecNag", defs))
        return false;

      // FK odwolujące się do FAFaktNag
      defs.Clear();
      // All four KluczeObce entries carry the same name, FAFaktNag_CRMZlecNag_FK1, so they
      // describe one key over four columns, listed in the same order as the columns added above,
      // each with "cascade" and "set null" as its two trailing strings.
      defs.Add(new KluczeObce("FAFaktNag_CRMZlecNag_FK1", "FAFaktNag", "RejestrFaktur", "cascade", "set null"));
      defs.Add(new KluczeObce("FAFaktNag_CRMZlecNag_FK1", "FAFaktNag", "NrFaktury", "cascade", "set null"));
      defs.Add(new KluczeObce("FAFaktNag_CRMZlecNag_FK1", "FAFaktNag", "RokSprzedazy", "cascade", "set null"));
      defs.Add(new KluczeObce("FAFaktNag_CRMZlecNag_FK1", "FAFaktNag", "MiesiacSprzedazy", "cascade", "set null"));
      // The key is added only after DodajPolaDoTabeli has created its columns on CRMZlecNag, so
      // these two calls must stay in this order.
      if (!analBazy.DodajFK("CRMZlecNag", defs))
        return false;

      // FARejFakt
      defs.Clear();
      // RejKorekt is declared as bit with false and a trailing "0", following the same pattern as
      // the other non-null flags in later steps.
      defs.Add(new DefPolTabeli(10, "RejKorekt", "bit", 1, 0, 0, "", false, "0"));
      if (!analBazy.DodajPolaDoTabeli("FARejFakt", defs))
        return false;

      // The splash is hidden before single mode is released, so a failure in DajSingleMode(false)
      // still returns false after every change above has already been applied.
      splash.Hide();
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Adds a WyliczCene flag to CRMProdukty and creates the CRMTabelaCen price table.
    /// </summary>
    private bool Wersja3_71() {
      splash.Napis = "Zmieniam struktury do wersji 3.71";
      if (pokazujKomunikaty)
        splash.Show();
      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defs = new ArrayList();
      ArrayList klucz = new ArrayList();

      // CRMProdukty
      defs.Clear();
      defs.Add(new DefPolTabeli(8, "WyliczCene", "bit", 1, 0, 0, "0", false, "0"));
      if (!analBazy.DodajPolaDoTabeli("CRMProdukty", defs))
        return false;

      // CRMTabelaCen
      string sqlStr = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('CRMTabelaCen') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table CRMTabelaCen( 
                        Kod varchar(16) not null,
                        DataOd datetime not null, 
                        Waluta varchar(3) not null,
                        L1 decimal(12,5) not null,
                        L2 decimal(12,5) not null,
                        T varchar(32) not null,            
                        Cena decimal(14,5) not null,
                        CenaBrutto bit not null,

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)
                    alter table CRMTabelaCen
                        add constraint CRMTabelaCen_PK primary key clustered (Kod, DataOd, Waluta, L1, L2, T)
                end
            ";

      // The script checks sysobjects for a user table named CRMTabelaCen first, so a rerun of this
      // step skips the create. The primary key spans six columns (Kod, DataOd, Waluta, L1, L2, T),
      // so one row exists per code, start date, currency and the L1, L2, T combination.
      try {
        baza.OtworzTransakcje();
        baza.PolBezW(sqlStr);
        // The commit is reached only when PolBezW returns without throwing, so the table and its
        // key are stored together.
        baza.ZamknijTransakcje(true);
      } catch (Exception ex) {
        // Any exception rolls back the open transaction. The table name is prefixed to the full
        // exception text in ostatniKomunikat, where a caller can read it, and a message box
        // appears only when pokazujKomunikaty is true.
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CRMTabelaCen: " + ex.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      splash.Hide();
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    // dodanie pol dat postami i vatem naleznym
    private bool Wersja3_72() {
      // Adds two algorithm code columns to XIDokObceGrupy, and three date columns plus SyFunKwVAT
      // to XIDokDoD. XIPozDoD gets the same columns except DataKsiegowa.
      splash.Napis = "Zmieniam struktury do wersji 3.72";
      if (pokazujKomunikaty)
        splash.Show();
      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defs = new ArrayList();
      ArrayList klucz = new ArrayList();

      // XIDokObceGrupy
      defs.Clear();
      // The trailing values here are quoted SQL literals, 'D' and 'W', because the columns are
      // char(1). Numeric columns elsewhere pass bare numbers such as "0" or "6".
      defs.Add(new DefPolTabeli(21, "AlgDowodDtSporzadzenia", "char", 1, 0, 0, "", false, "'D'"));
      defs.Add(new DefPolTabeli(22, "AlgDowodDtOperacji", "char", 1, 0, 0, "", false, "'W'"));
      if (!analBazy.DodajPolaDoTabeli("XIDokObceGrupy", defs))
        return false;

      // XIDokDoD
      defs.Clear();
      defs.Add(new DefPolTabeli(71, "DataKsiegowa", "datetime", 8, 0, 0, "", true));
      defs.Add(new DefPolTabeli(72, "DataObVATNalezny", "datetime", 8, 0, 0, "", true));
      defs.Add(new DefPolTabeli(73, "DataObVATNaliczony", "datetime", 8, 0, 0, "", true));
      defs.Add(new DefPolTabeli(74, "SyFunKwVAT", "varchar", 10, 0, 0, "", false, "''"));
      if (!analBazy.DodajPolaDoTabeli("XIDokDoD", defs))
        return false;

      // XIPozDoD
      defs.Clear();
      // XIPozDoD places the same columns at positions 35 to 37, while XIDokDoD places them at 72
      // to 74, because the first number is set per table.
      defs.Add(new DefPolTabeli(35, "DataObVATNalezny", "datetime", 8, 0, 0, "", true));
      defs.Add(new DefPolTabeli(36, "DataObVATNaliczony", "datetime", 8, 0, 0, "", true));
      defs.Add(new DefPolTabeli(37, "SyFunKwVAT", "varchar", 10, 0, 0, "", false, "''"));
      if (!analBazy.DodajPolaDoTabeli("XIPozDoD", defs))
        return false;

      splash.Hide();
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// This step and Wersja3_76 change no structure: they only show the splash and then enter and
    /// leave single mode.
    /// </summary>
    private bool Wersja3_73() {
      splash.Napis = "Zmieniam struktury do wersji 3.73";
      if (pokazujKomunikaty)
        splash.Show();
      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defs = new ArrayList();
      ArrayList klucz = new ArrayList();

      splash.Hide();
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Rebuilds SyFunKwVAT on XIDokDoD in three ordered calls: rename, add, drop.
    /// </summary>
    private bool Wersja3_74() {
      splash.Napis = "Zmieniam struktury do wersji 3.74";
      if (pokazujKomunikaty)
        splash.Show();
      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defs = new ArrayList();
      ArrayList klucz = new ArrayList();

      // XIDokDoD
      if (!analBazy.ZmienNazweKolumny("XIDokDoD", "SyFunKwVAT", "SyFunKwVATOld"))
        return false;

      defs.Clear();
      // Compared with the 3.72 descriptor, "''" moves to the seventh argument, and the trailing
      // argument now names the renamed column SyFunKwVATOld rather than a literal. The old column
      // must therefore still exist when this call runs.
      defs.Add(new DefPolTabeli(74, "SyFunKwVAT", "varchar", 10, 0, 0, "''", false, "SyFunKwVATOld"));
      if (!analBazy.DodajPolaDoTabeli("XIDokDoD", defs))
        return false;

      defs.Clear();
      // Only the column name is filled in for removal; the position, type and sizes are left as 0
      // or blank.
      defs.Add(new DefPolTabeli(0, "SyFunKwVATOld", "", 0, 0, 0, "", false));
      // The drop runs last, after the new column has been added with a reference to SyFunKwVATOld;
      // running it earlier would remove the column that the add refers to.
      if (!analBazy.UsunPolaTabeli("XIDokDoD", defs))
        return false;

      splash.Hide();
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    // wydruki - minimalna i preferowana czcionka
    // tabela xpliki - umozliwi przechowywanie plikow (np. xsd dla wydrukow)
    private bool Wersja3_75() {
      splash.Napis = "Zmieniam struktury do wersji 3.75";
      if (pokazujKomunikaty)
        splash.Show();
      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defs = new ArrayList();
      ArrayList klucz = new ArrayList();

      // XWydrukiFormaty
      defs.Clear();
      // Both columns are decimal with 0 as length and 4 and 2 as the next two numbers, and
      // trailing values of 6 and 8.5. Each of these values has at most two decimal places.
      defs.Add(new DefPolTabeli(7, "CzcionkaMinimalnaPt", "decimal", 0, 4, 2, "", false, "6"));
      defs.Add(new DefPolTabeli(8, "CzcionkaPreferowanaPt", "decimal", 0, 4, 2, "", false, "8.5"));
      if (!analBazy.DodajPolaDoTabeli("XWydrukiFormaty", defs))
        return false;

      // XPliki
      string sqlStr = @"
                if not exists 
                (select * from dbo.sysobjects where id = object_id('XPliki') 
                and OBJECTPROPERTY(id,'IsUserTable') = 1)
                begin
                    create table XPliki( 
                        IdPliku int identity(1,1) not null,
                        NazwaPliku varchar(200) not null,
                        Opis varchar(512) not null,            
                        Plik image not null,
                        TypPliku varchar(40) not null,

                        Oper varchar(10) not null, 
                        DataCzas datetime not null)
                    alter table XPliki
                        add constraint XPliki_PK primary key clustered (IdPliku)
                end
            ";

      // XPliki uses an identity(1,1) key, so the server assigns IdPliku values 1, 2, 3 and so on,
      // and the file content sits in the image column Plik. As in 3.71, the script creates the
      // table only when it does not yet exist.
      try {
        baza.OtworzTransakcje();
        baza.PolBezW(sqlStr);
        baza.ZamknijTransakcje(true);
      } catch (Exception ex) {
        baza.ZamknijTransakcje(false);
        // The "XPliki: " prefix tells a reader of ostatniKomunikat which table's script failed.
        ostatniKomunikat = "XPliki: " + ex.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      splash.Hide();
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// No columns or tables change here; the step only toggles single mode around an empty body.
    /// </summary>
    private bool Wersja3_76() {
      splash.Napis = "Zmieniam struktury do wersji 3.76";
      if (pokazujKomunikaty)
        splash.Show();
      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defs = new ArrayList();
      ArrayList klucz = new ArrayList();

      splash.Hide();
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Creates HBParGlob, whose primary key is (OkresO, SyParam), so each SyParam value can appear
    /// only once per OkresO value.
    /// </summary>
    private bool Wersja3_77() {
      splash.Napis = "Zmieniam struktury do wersji 3.77";
      if (pokazujKomunikaty)
        splash.Show();
      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defs = new ArrayList();
      ArrayList klucz = new ArrayList();

      // HBParGlob
      string sqlStr = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('HBParGlob')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table HBParGlob(
                    OkresO smallint not null,
	                SyParam varchar(30) not null,
	                Typ char(1) not null,
	                NaParam varchar(80) not null,
	                SyGrupy varchar(15) not null,
	                NaGrupy varchar(50) not null,
	                TekstParam varchar(50) not null,
	                DodOpisParam varchar(512) not null,
                    TabelaListaWartosci varchar(512) not null,
	                Status varchar(3) not null,
	                Aktywna bit not null,
	                Oper varchar(10) not null,
	                DataCzas datetime not null)

                alter table HBParGlob
                    add constraint HBParGlob_PK primary key clustered(OkresO, SyParam)
                end
            ";

      // The existence check and the create run in a single transaction, so a failure while adding
      // the key also rolls back the table creation.
      try {
        baza.OtworzTransakcje();
        baza.PolBezW(sqlStr);
        baza.ZamknijTransakcje(true);
      } catch (Exception ex) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "HBParGlob: " + ex.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      splash.Hide();
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    // HB - pole: dyspozycje przelewu - informacja czy przelew zostal wygenerowany
    // MDT - momentalne odsetki
    private bool Wersja3_78() {
      splash.Napis = "Zmieniam struktury do wersji 3.78";
      if (pokazujKomunikaty)
        splash.Show();
      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defs = new ArrayList();

      // HB - pole: dyspozycje przelewu - informacja czy przelew zostal wygenerowany
      defs.Clear();
      // The Skopiowany bit column passes "0" both as its seventh argument and as its trailing
      // value.
      defs.Add(new DefPolTabeli(20, "Skopiowany", "bit", 1, 0, 0, "0", false, "0"));
      if (!analBazy.DodajPolaDoTabeli("HBDyspozycjePrzelewu", defs))
        return false;

      // MDT - momentalne odsetki
      string sqlStr = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTWplatySzczegoly')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table MDTWplatySzczegoly(
                    NrDec varchar(22) not null,
                    NrWplaty int not null,
                    NrWplatyKol int not null,
                    NrRaty int null,
                    NrUpomnienia varchar(22) null,
                    RodzWplaty char(1) not null,
                    Naleznosc decimal(8,2) not null,
                    TerminPlatnosci  datetime null,
                    RodzStawki char(1) not null,
                    Stawka decimal(6,4) not null,
                    IloscDni int not null,
                    DataOd datetime null,
                    DataDo datetime null,
                    Odsetki decimal(8,4) not null, 
	                Oper varchar(10) not null,
	                DataCzas datetime not null)

                    alter table MDTWplatySzczegoly
                        add constraint MDTWplatySzczegoly_PK primary key clustered(NrDec, NrWplaty, NrWplatyKol)

                    alter table MDTWplatySzczegoly
                        add constraint MDTWplaty_MDTWplatySzczegoly_FK1 foreign key 
                            (NrDec, NrWplaty)
                        references MDTWplaty
                            (NrDec, NrKol)
                            on update no action on delete no action

                    alter table MDTWplatySzczegoly
                        add constraint MDTUpomnienia_MDTWplatySzczegoly_FK1 foreign key 
                            (NrUpomnienia)
                        references MDTUpomnienia
                            (NrUpomnienia)
                            on update cascade on delete set null

                    alter table MDTWplatySzczegoly
                        add constraint MDTRaty_MDTWplatySzczegoly_FK1 foreign key 
                            (NrDec, NrRaty)
                        references MDTRaty
                            (NrDec, NrRaty)
                            on update no action on delete no action

                end
            ";

      // The primary key and the three foreign keys are created inside the same if block as the
      // table, so they are added only when the table itself is new. The referenced tables
      // MDTWplaty, MDTUpomnienia and MDTRaty must already exist, or the script throws and is
      // rolled back. Only the key on the nullable NrUpomnienia column cascades updates and sets
      // null on delete. The other two keys use no action.
      try {
        baza.OtworzTransakcje();
        baza.PolBezW(sqlStr);
        baza.ZamknijTransakcje(true);
      } catch (Exception ex) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "MDTWplatySzczegoly: " + ex.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // The second script runs in its own transaction. If it fails, MDTWplatySzczegoly stays
      // committed, and a later rerun skips it through its existence check.
      sqlStr = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTUpomnieniaOdsetki')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table MDTUpomnieniaOdsetki(
                    NrDec varchar(22) not null,
                    NrUpomnienia varchar(22) not null,
                    NrUpomnieniaKol int not null,
                    Naleznosc decimal(8,2) not null,
                    TerminPlatnosci  datetime not null,
                    RodzStawki char(1) not null,
                    Stawka decimal(6,4) not null,
                    IloscDni int not null,
                    DataOd datetime not null,
                    DataDo datetime not null,
                    Odsetki decimal(8,4) not null, 
	                Oper varchar(10) not null,
	                DataCzas datetime not null)

                    alter table MDTUpomnieniaOdsetki
                        add constraint MDTUpomnieniaOdsetki_PK primary key clustered(NrDec, NrUpomnienia, NrUpomnieniaKol)

                    alter table MDTUpomnieniaOdsetki
                        add constraint MDTDecyzje_MDTUpomnieniaOdsetki_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzje
                            (NrDec)
                            on update no action on delete no action

                    alter table MDTUpomnieniaOdsetki
                        add constraint MDTUpomnienia_MDTUpomnieniaOdsetki_FK1 foreign key 
                            (NrUpomnienia)
                        references MDTUpomnienia
                            (NrUpomnienia)
                            on update no action on delete no action
                end
            ";

      // Both foreign keys of MDTUpomnieniaOdsetki use no action, so deleting a decision in
      // MDTDecyzje, or a row in MDTUpomnienia, that still has interest rows here is refused by the
      // server.
      try {
        baza.OtworzTransakcje();
        baza.PolBezW(sqlStr);
        baza.ZamknijTransakcje(true);
      } catch (Exception ex) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "MDTUpomnieniaOdsetki: " + ex.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      splash.Hide();
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Creates FARejNrSyst, which holds one row per invoice register, because RejestrFaktur alone
    /// is the primary key.
    /// </summary>
    private bool Wersja3_79() {
      splash.Napis = "Zmieniam struktury do wersji 3.79";
      if (pokazujKomunikaty)
        splash.Show();
      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defs = new ArrayList();
      ArrayList klucz = new ArrayList();

      string sqlStr = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FARejNrSyst')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table FARejNrSyst(
                    RejestrFaktur varchar(8) not null,
                    NrSystemu char(1) not null,
	                Oper varchar(10) not null,
	                DataCzas datetime not null)

                    alter table FARejNrSyst
                        add constraint FARejNrSyst_PK primary key clustered(RejestrFaktur)

                    alter table FARejNrSyst
                        add constraint FARejFakt_FARejNrSyst_FK1 foreign key 
                            (RejestrFaktur)
                        references FARejFakt
                            (RejestrFaktur)
                            on update cascade on delete cascade
                end
            ";

      // The foreign key to FARejFakt cascades both update and delete, so renaming a register
      // carries over to its row here, and deleting a register removes that row.
      try {
        baza.OtworzTransakcje();
        baza.PolBezW(sqlStr);
        baza.ZamknijTransakcje(true);
      } catch (Exception ex) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "FARejNrSyst: " + ex.ToString();
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // This is the same closing sequence as in every step: the splash is hidden first, then
      // single mode is released, and a failure there is reported as false.
      splash.Hide();
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }
  }
}

/*
 * Upgrades the SQL Server schema to structure version 2.95 by running a fixed sequence of guarded
 * DDL scripts, one table per script. Wersja2_95 first asks analBazy for single-user mode. It then
 * runs each script through baza in its own transaction, committing on success; on an exception it
 * rolls back, keeps the exception text in ostatniKomunikat, optionally shows it and returns false
 * at once. Tables without foreign keys are created first so later scripts can reference them, and
 * CZSkladniki is dropped and rebuilt when it lacks the GrupaOplatDoFaktury column. After the last
 * table the method asks analBazy to leave single-user mode and returns true only if that succeeds.
 */
namespace Infra.Narzedzia {
  using System;
  using System.Collections;
  using System.Windows.Forms;
  using Infra;

  public partial class ZmianaStruktur {

    //odbywa sie w trybie single user
    private bool Wersja2_95() {
      // The splash caption is set before any database work, so it names this step while the mode
      // switch and all table scripts run.
      splash.Napis = "Zmieniam struktury do wersji 2.95";

      // Single-user mode is requested before any DDL; if DajSingleMode(true) reports failure the
      // method returns false before any script has run.
      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList sieDodaly = new ArrayList();
      ArrayList sieZmienily = new ArrayList();
      sieDodaly.Clear();

//tabele bez klucza obcego

      string zapytanie = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('CZGrupySkladnikow') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZGrupySkladnikow(
                    TypGrupy char(1) not null,
                    GrupaSkladnikow varchar(2) not null,
                    NzGrupy varchar(40) not null, 
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CZGrupySkladnikow
                    ADD CONSTRAINT CZGrupySkladnikow_PK PRIMARY KEY CLUSTERED 
                        (TypGrupy, GrupaSkladnikow)
            end

            ";

      // Each script runs in its own transaction: commit on success, close with false on exception.
      // Earlier tables are already committed, so a failure partway leaves them in place. The
      // if-not-exists guard (a sysobjects lookup limited to user tables) makes a rerun skip them
      // and go on from the table that failed. The guard checks only the table name, so an existing
      // CZGrupySkladnikow with other columns is left as it is.
      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        // The transaction is closed with false before anything is reported. ToString keeps the
        // exception type, message and stack trace in ostatniKomunikat for the caller.
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = e.ToString();
        // The message box appears only when pokazujKomunikaty is set; either way false is
        // returned, so no later table is attempted.
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // CZCennikiNazwy is keyed by NrCennika alone, a smallint, so the largest number it can hold
      // is 32767. CZSkladniki, CZCennikPodstawowy and CZCennikiBudynki later reference this key,
      // which is why it belongs to the group created before any foreign key.
      zapytanie = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('CZCennikiNazwy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZCennikiNazwy(
                    NrCennika smallint not null,
                    NazwaCennika varchar(80) not null,
                    JakLiczycVat char(1) not null, 
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CZCennikiNazwy
                    ADD CONSTRAINT CZCennikiNazwy_PK PRIMARY KEY CLUSTERED 
                        (NrCennika)
            end

            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // Rows are keyed by the pair (Typ, Kod), so one Kod may appear under several Typ values; for
      // example Kod 'A' under two different Typ values gives two distinct rows. No table created
      // in this method references CZSlowniki.
      zapytanie = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('CZSlowniki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZSlowniki(
                    Typ varchar(32) not null,
                    Kod varchar(32) not null,
                    Nazwa varchar(100) not null,
                    Liczba1 decimal(16,5) not null,
                    Liczba2 decimal(16,5) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CZSlowniki
                    ADD CONSTRAINT CZSlowniki_PK PRIMARY KEY CLUSTERED 
                        (Typ, Kod)
            end

            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // The three-column key (DataZmiany, KryteriumKorekty, IdKorekty) lets one IdKorekty hold
      // different values under different change dates. CZLokaleKorektyStawek later points at
      // exactly this triple, so its rows must name an existing date as well as the id.
      // Wspolczynnik is decimal(10,4), giving values up to 999999.9999.
      zapytanie = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('CZSlKorektyStBazowej') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZSlKorektyStBazowej(
                    DataZmiany datetime not null,
                    KryteriumKorekty char(1) not null,
                    IdKorekty varchar(2) not null,
                    NazwaKorekty varchar(40) not null,
                    Dzialanie char(1) not null,
                    Wspolczynnik decimal(10,4) not null,
                    LiteraDoRankingu char(1) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CZSlKorektyStBazowej
                    ADD CONSTRAINT CZSlKorektyStBazowej_PK PRIMARY KEY CLUSTERED 
                        (DataZmiany, KryteriumKorekty, IdKorekty)
            end

            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // CZLicznikiRodzaje is the last table without a foreign key. Its RodzajPoboru key is
      // referenced by CZSlLicznikiOplaty and CZBudynkiLicznikiGlowne, so it must exist before
      // those scripts run.
      zapytanie = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('CZLicznikiRodzaje') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZLicznikiRodzaje(
                    RodzajPoboru varchar(3) not null,
                    JMiary varchar(3) not null,
                    NazwaRodzajuPoboru varchar(40) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CZLicznikiRodzaje
                    ADD CONSTRAINT CZLicznikiRodzaje_PK PRIMARY KEY CLUSTERED 
                        (RodzajPoboru)
            end

            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // The if-not-exists guard below would keep an older CZSkladniki as it is, so the
      // GrupaOplatDoFaktury column marks the new layout. Without that column the table is dropped,
      // rows included, and the next script recreates it. SQL Server refuses the drop while another
      // table still holds a foreign key to CZSkladniki; that case reaches the catch and ends the
      // upgrade with false.
      if (!analBazy.CzyTabelaMaKolumne("CZSkladniki", "GrupaOplatDoFaktury")) {
        //data type is not OK
        zapytanie = "drop table CZSkladniki";
        try {
          baza.OtworzTransakcje();
          baza.PolBezW(zapytanie);
          baza.ZamknijTransakcje(true);
        }
        catch(Exception e) {
          baza.ZamknijTransakcje(false);
          // From here on the error text is prefixed with the table name, so ostatniKomunikat shows
          // which script failed.
          ostatniKomunikat = "CZSkladniki: " + e.ToString();
          if(pokazujKomunikaty) 
            MessageBox.Show(ostatniKomunikat);
          return false;
        }
      }

      // The primary key is added first, then the foreign key to CZCennikiNazwy, so every row needs
      // a NrCennika already present there. Both constraints sit inside the same begin/end, so they
      // are added only when the table itself is new.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZSkladniki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZSkladniki( 
                KodSkladnika varchar(3) not null, 
                TypSkladnika char(1) not null, 
                NazwaSkladnika varchar(40) not null, 
                JMiary varchar(5) not null, 
                NrCennika smallint not null, 
                RodzajRozrachunku char(1) not null,
                RodzajNaleznosci varchar(2) not null,
                DrukowacNaFakt bit not null,
                GrupaOplatDoFaktury varchar(2) not null,
                GrupaOplatDoZawiad varchar(2) not null,
                GrupaOplatDoKosztow varchar(2) not null,
                WarGlobTypLokalu varchar(80) not null,
                WarGlobKodBudynku varchar(80) not null,
                WarGlobStrefa varchar(30) not null,
                SWW varchar(10) not null,
                PKWiU varchar(10) not null,
                PozVat varchar(5) not null,
                JakLiczycVat char(1) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZSkladniki
                    ADD CONSTRAINT CZSkladniki_PK PRIMARY KEY CLUSTERED 
                    (KodSkladnika)
            alter table CZSkladniki
                add constraint CZCennikiNazwy_CZSkladniki_FK1 foreign key 
                    (NrCennika)
                references CZCennikiNazwy
                    (NrCennika)
                    on update no action on delete no action
            end

            ";

      // Errors are prefixed with CZSkladniki here as for the drop above, so a failed drop and a
      // failed create report under the same table name.
      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZSkladniki: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // The key (NrCennika, KodSkladnika, DataCeny) allows one row per list number, code and date;
      // list 1 with code 'A' on two different dates gives two rows. Both referenced tables come
      // from earlier scripts, which fixes this script's place in the order.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZCennikPodstawowy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZCennikPodstawowy(
                NrCennika smallint not null, 
                KodSkladnika varchar(3) not null, 
                DataCeny datetime not null,
                JM varchar(5) not null, 
                CenaNetto decimal(10,2) not null,
                StawkaVat varchar(6) not null,
                ProcVat decimal(5,2) not null,
                CenaBrutto decimal(10,2) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZCennikPodstawowy
                    ADD CONSTRAINT CZCennikPodstawowy_PK PRIMARY KEY CLUSTERED 
                    (NrCennika, KodSkladnika, DataCeny)
            alter table CZCennikPodstawowy
                add constraint CZCennikiNazwy_CZCennikPodstawowy_FK1 foreign key 
                    (NrCennika)
                references CZCennikiNazwy
                    (NrCennika)
                    on update no action on delete no action
            alter table CZCennikPodstawowy
                add constraint CZSkladniki_CZCennikPodstawowy_FK1 foreign key 
                    (KodSkladnika)
                references CZSkladniki
                    (KodSkladnika)
                    on update no action on delete no action
            end

            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZCennikPodstawowy: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // Same layout as CZCennikPodstawowy with KodBudynku added to the key, so rows are kept per
      // building code as well. The third foreign key targets CZBudynki, which this method does not
      // create; if it is absent the script throws, the transaction is closed with false and the
      // method returns false.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZCennikiBudynki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZCennikiBudynki(
                NrCennika smallint not null, 
                KodBudynku varchar(7) not null,
                KodSkladnika varchar(3) not null, 
                DataCeny datetime not null,
                JM varchar(5) not null, 
                CenaNetto decimal(10,2) not null,
                StawkaVat varchar(6) not null,
                ProcVat decimal(5,2) not null,
                CenaBrutto decimal(10,2) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZCennikiBudynki
                    ADD CONSTRAINT CZCennikiBudynki_PK PRIMARY KEY CLUSTERED 
                    (NrCennika, KodBudynku, KodSkladnika, DataCeny)
            alter table CZCennikiBudynki
                add constraint CZCennikiNazwy_CZCennikiBudynki_FK1 foreign key 
                    (NrCennika)
                references CZCennikiNazwy
                    (NrCennika)
                    on update no action on delete no action
            alter table CZCennikiBudynki
                add constraint CZSkladniki_CZCennikiBudynki_FK1 foreign key 
                    (KodSkladnika)
                references CZSkladniki
                    (KodSkladnika)
                    on update no action on delete no action
            alter table CZCennikiBudynki
                add constraint CZBudynki_CZCennikiBudynki_FK1 foreign key 
                    (KodBudynku)
                references CZBudynki
                    (KodBudynku)
                    on update no action on delete no action
            end

            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZCennikiBudynki: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // Each row must match CZSlKorektyStBazowej on the full (DataZmiany, KryteriumKorekty,
      // IdKorekty) triple and CZLokale on (KodBudynku, NrDomu, NrLokalu). CZLokale is not created
      // by this method and must already exist.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZLokaleKorektyStawek') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZLokaleKorektyStawek(
                KodBudynku varchar(7) not null,
                NrDomu varchar(4) not null,
                NrLokalu varchar(4) not null,
                DataZmiany datetime not null,
                KryteriumKorekty char(1) not null,
                IdKorekty varchar(2) not null,
                Dzialanie char(1) not null, 
                Wspolczynnik decimal(10,4) not null,
                WspCalkowity decimal(10,4) not null,
                LiteraDoRankingu char(1) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZLokaleKorektyStawek
                    ADD CONSTRAINT CZLokaleKorektyStawek_PK PRIMARY KEY CLUSTERED 
                    (KodBudynku, NrDomu, NrLokalu, DataZmiany, KryteriumKorekty, IdKorekty)
            alter table CZLokaleKorektyStawek
                add constraint CZSlKorektyStBazowej_CZLokaleKorektyStawek_FK1 foreign key 
                    (DataZmiany, KryteriumKorekty, IdKorekty)
                references CZSlKorektyStBazowej
                    (DataZmiany, KryteriumKorekty, IdKorekty)
                    on update no action on delete no action
            alter table CZLokaleKorektyStawek
                add constraint CZLokale_CZLokaleKorektyStawek_FK1 foreign key 
                    (KodBudynku, NrDomu, NrLokalu)
                references CZLokale
                    (KodBudynku, NrDomu, NrLokalu)
                    on update no action on delete no action
            end

            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZLokaleKorektyStawek: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // The only foreign key points at CZLicznikiRodzaje, so a RodzajPoboru must be registered
      // there first. The key covers all three data columns, so each (RodzajPoboru, TypOplaty,
      // SklOplaty) combination can be stored once.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZSlLicznikiOplaty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZSlLicznikiOplaty(
                RodzajPoboru varchar(3) not null,
                TypOplaty char(1) not null,
                SklOplaty varchar(3) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZSlLicznikiOplaty
                    ADD CONSTRAINT CZSlLicznikiOplaty_PK PRIMARY KEY CLUSTERED 
                    (RodzajPoboru, TypOplaty, SklOplaty)
            alter table CZSlLicznikiOplaty
                add constraint CZLicznikiRodzaje_CZSlLicznikiOplaty_FK1 foreign key 
                    (RodzajPoboru)
                references CZLicznikiRodzaje
                    (RodzajPoboru)
                    on update no action on delete no action
            end

            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZSlLicznikiOplaty: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // DataLegalizacji is the only nullable column, so a row may be saved without that date.
      // NrLicznika is unique only together with KodBudynku, NrDomu and RodzajPoboru, so the same
      // number may repeat under another building or RodzajPoboru. CZBudynki must already exist for
      // the second foreign key.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZBudynkiLicznikiGlowne') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZBudynkiLicznikiGlowne(
                KodBudynku varchar(7) not null,
                NrDomu varchar(4) not null,
                RodzajPoboru varchar(3) not null,
                NrLicznika varchar(15) not null,
                Kondygnacja smallint not null,
                DataLegalizacji datetime null,
                OpisLicznika varchar(255) not null,
                Status char(1) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZBudynkiLicznikiGlowne
                    ADD CONSTRAINT CZBudynkiLicznikiGlowne_PK PRIMARY KEY CLUSTERED 
                    (KodBudynku, NrDomu, RodzajPoboru, NrLicznika)
            alter table CZBudynkiLicznikiGlowne
                add constraint CZLicznikiRodzaje_CZBudynkiLicznikiGlowne_FK1 foreign key 
                    (RodzajPoboru)
                references CZLicznikiRodzaje
                    (RodzajPoboru)
                    on update no action on delete no action
            alter table CZBudynkiLicznikiGlowne
                add constraint CZBudynki_CZBudynkiLicznikiGlowne_FK1 foreign key 
                    (KodBudynku)
                references CZBudynki
                    (KodBudynku)
                    on update no action on delete no action
            end
            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZBudynkiLicznikiGlowne: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // LpZapisu in the key allows several rows for the same NrLicznika on one DataOdczytu, kept
      // apart by values such as 1 and 2. The foreign key uses all four key columns of
      // CZBudynkiLicznikiGlowne, so this script must follow that table's script.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZBudynkiLicznikiGlStany') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZBudynkiLicznikiGlStany(
                KodBudynku varchar(7) not null,
                NrDomu varchar(4) not null,
                RodzajPoboru varchar(3) not null,
                NrLicznika varchar(15) not null,
                DataOdczytu datetime not null,
                LpZapisu smallint not null,
                StanBiezacy decimal(12,4) not null,
                StanPoprzedni decimal(12,4) not null,
                DataPoprzedniego datetime null,
                SposobOdczytu char(1) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZBudynkiLicznikiGlStany
                    ADD CONSTRAINT CZBudynkiLicznikiGlStany_PK PRIMARY KEY CLUSTERED 
                    (KodBudynku, NrDomu, RodzajPoboru, NrLicznika, DataOdczytu, LpZapisu)
            alter table CZBudynkiLicznikiGlStany
                add constraint CZBudynkiLicznikiGlowne_CZBudynkiLicznikiGlStany_FK1 foreign key 
                    (KodBudynku, NrDomu, RodzajPoboru, NrLicznika)
                references CZBudynkiLicznikiGlowne
                    (KodBudynku, NrDomu, RodzajPoboru, NrLicznika)
                    on update no action on delete no action
            end
            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZBudynkiLicznikiGlStany: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // NrLicznikaGl is matched against NrLicznika of CZBudynkiLicznikiGlowne, while KodBudynku
      // and NrDomu also belong to the CZLokale key. Each row therefore points at an entry in
      // CZBudynkiLicznikiGlowne with the same building code and NrDomu. The nullable SySlow/SyKth
      // column pairs have no foreign key here.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZLokaleLiczniki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZLokaleLiczniki(
                KodBudynku varchar(7) not null,
                NrDomu varchar(4) not null,
                NrLokalu varchar(4) not null,
                RodzajPoboru varchar(3) not null,
                NrLicznikaGl varchar(15) not null,
                NrLicznikaLok varchar(15) not null,
                Nazwa varchar(30) not null,
                WlascicielSySlow varchar(3) null,
                WlascicielSyKth varchar(15) null,
                NajemcaSySlow varchar(3) null,
                NajemcaSyKth varchar(15) null,
                DataZalozenia datetime null,
                DataLegalizacji datetime null,
                StanPocz decimal(12,4) not null,
                StanKonc decimal(12,4) not null,
                DataWaznosci datetime null,
                Status char(1) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZLokaleLiczniki
                    ADD CONSTRAINT CZLokaleLiczniki_PK PRIMARY KEY CLUSTERED 
                    (KodBudynku, NrDomu, NrLokalu, RodzajPoboru, NrLicznikaGl, NrLicznikaLok)
            alter table CZLokaleLiczniki
                add constraint CZBudynkiLicznikiGlowne_CZLokaleLiczniki_FK1 foreign key 
                    (KodBudynku, NrDomu, RodzajPoboru, NrLicznikaGl)
                references CZBudynkiLicznikiGlowne
                    (KodBudynku, NrDomu, RodzajPoboru, NrLicznika)
                    on update no action on delete no action
            alter table CZLokaleLiczniki
                add constraint CZLokale_CZLokaleLiczniki_FK1 foreign key 
                    (KodBudynku, NrDomu, NrLokalu)
                references CZLokale
                    (KodBudynku, NrDomu, NrLokalu)
                    on update no action on delete no action
            end
            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZLokaleLiczniki: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // The six-column foreign key is the whole primary key of CZLokaleLiczniki, so that table's
      // script has to run first. DataOdczytu and LpZapisu extend the key so that several rows on
      // one date stay distinct, as in CZBudynkiLicznikiGlStany.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZLokaleLicznikiStany') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZLokaleLicznikiStany(
                KodBudynku varchar(7) not null,
                NrDomu varchar(4) not null,
                NrLokalu varchar(4) not null,
                RodzajPoboru varchar(3) not null,
                NrLicznikaGl varchar(15) not null,
                NrLicznikaLok varchar(15) not null,
                DataOdczytu datetime not null,
                LpZapisu smallint not null,
                StanBiez decimal(12,4) not null,
                StanPop decimal(12,4) not null,
                Zuzycie decimal(12,4) not null,
                DataPoprzedniego datetime null,
                SposobOdczytu char(1) not null,
                IloscOsob smallint not null,
                SrednieZuzycieMc decimal(13,5) not null,
                SrednieZuzycieOsoba decimal(13,5) not null,
                Oplata decimal(16,2) not null,
                Faktura varchar(15) not null,
                RokRozliczenia smallint not null,
                McRozliczenia smallint not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZLokaleLicznikiStany
                    ADD CONSTRAINT CZLokaleLicznikiStany_PK PRIMARY KEY CLUSTERED 
                    (KodBudynku, NrDomu, NrLokalu, RodzajPoboru, NrLicznikaGl, NrLicznikaLok, DataOdczytu, LpZapisu)
            alter table CZLokaleLicznikiStany
                add constraint CZLokaleLiczniki_CZLokaleLicznikiStany_FK1 foreign key 
                    (KodBudynku, NrDomu, NrLokalu, RodzajPoboru, NrLicznikaGl, NrLicznikaLok)
                references CZLokaleLiczniki
                    (KodBudynku, NrDomu, NrLokalu, RodzajPoboru, NrLicznikaGl, NrLicznikaLok)
                    on update no action on delete no action
            end
            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZLokaleLicznikiStany: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // The script adds three foreign keys: to CZLokatorzy and XSlKth, which this method does not
      // create, and to CZSkladniki. SySlowPlatnika and SyKthPlatnika are nullable. SQL Server does
      // not check a multi-column foreign key while any of its columns is null, so a row with these
      // left null is accepted. A row with both set must match (SySlow, SyKth) in XSlKth.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZWymiary') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZWymiary(
                KodBudynku varchar(7) not null,
                NrDomu varchar(4) not null,
                NrLokalu varchar(4) not null,
                LpLokatora smallint not null,
                DataZmianyWymiaru datetime not null,
                TypSkladnika char(1) not null,
                KodSkladnika varchar(3) not null,
                CzyJest bit not null,
                ProcCeny decimal(5,2) not null,
                CenaNetto decimal(9,2) not null,
                CenaBrutto decimal(9,2) not null,
                Ilosc decimal(11,5) not null,
                WartoscNetto decimal(9,2) not null,
                WartoscBrutto decimal(9,2) not null,
                DataWaznosciSkladnika datetime null,
                DataUmowyDecyzji datetime null,
                NrUmowyDecyzji varchar(20) not null,
                KwotaUmowyOgolem decimal(16,2) not null,
                IlMcySplaty smallint not null,
                OdDnia datetime null,
                DzienPlatnosci smallint not null,
                SySlowPlatnika varchar(3) null,
                SyKthPlatnika varchar(15) null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZWymiary
                    ADD CONSTRAINT CZWymiary_PK PRIMARY KEY CLUSTERED 
                    (KodBudynku, NrDomu, NrLokalu, LpLokatora, DataZmianyWymiaru, TypSkladnika, KodSkladnika)
            alter table CZWymiary
                add constraint CZLokatorzy_CZWymiary_FK1 foreign key 
                    (KodBudynku, NrDomu, NrLokalu, LpLokatora)
                references CZLokatorzy
                    (KodBudynku, NrDomu, NrLokalu, LpLokatora)
                    on update no action on delete no action
            alter table CZWymiary
                add constraint CZSkladniki_CZWymiary_FK1 foreign key 
                    (KodSkladnika)
                references CZSkladniki
                    (KodSkladnika)
                    on update no action on delete no action
            alter table CZWymiary
                add constraint XSlKth_CZWymiary_FK1 foreign key 
                    (SySlowPlatnika, SyKthPlatnika)
                references XSlKth
                    (SySlow, SyKth)
                    on update no action on delete no action
            end
            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZWymiary: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // The key starts with Rok and Mc, so there is one row per year, month and CZLokatorzy key;
      // two different Mc values for the same LpLokatora give two rows. The single foreign key
      // needs CZLokatorzy to exist already.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZIlosciMc') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZIlosciMc(
                Rok smallint not null,
                Mc smallint not null,
                KodBudynku varchar(7) not null,
                NrDomu varchar(4) not null,
                NrLokalu varchar(4) not null,
                LpLokatora smallint not null,
                DataUzytkowaniaOd datetime null,
                DataUzytkowaniaDo datetime null,
                PowOgolem decimal(9,2) not null,
                PowUzyt decimal(9,2) not null,
                PowMieszkalna decimal(9,2) not null,
                PowGarazu decimal(9,2) not null,
                PowGrzewcza decimal(9,2) not null,
                PowKomorki decimal(9,2) not null,
                PowPiwnicy decimal(9,2) not null,
                PowDodatkowa decimal(9,2) not null,
                PowReklamy decimal(9,2) not null,
                IlOsob smallint not null,
                NormaZW decimal(12,5) not null,
                NormaCW decimal(12,5) not null,
                NormaCO decimal(12,5) not null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZIlosciMc
                    ADD CONSTRAINT CZIlosciMc_PK PRIMARY KEY CLUSTERED 
                    (Rok, Mc, KodBudynku, NrDomu, NrLokalu, LpLokatora)
            alter table CZIlosciMc
                add constraint CZLokatorzy_CZIlosciMc_FK1 foreign key 
                    (KodBudynku, NrDomu, NrLokalu, LpLokatora)
                references CZLokatorzy
                    (KodBudynku, NrDomu, NrLokalu, LpLokatora)
                    on update no action on delete no action
            end
            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZIlosciMc: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // The ten-column key adds NrDowodu, KodSkladnika, RokKorygowany and McKorygowany to the
      // year, month and CZLokatorzy columns. Rows that differ only in RokKorygowany or
      // McKorygowany are therefore stored side by side. CZLokatorzy, CZSkladniki and XSlKth are
      // all referenced, and the nullable SySlowPlatnika/SyKthPlatnika pair behaves as in
      // CZWymiary.
      zapytanie = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CZNaliczeniaMc') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CZNaliczeniaMc(
                Rok smallint not null,
                Mc smallint not null,
                KodBudynku varchar(7) not null,
                NrDomu varchar(4) not null,
                NrLokalu varchar(4) not null,
                LpLokatora smallint not null,
                NrDowodu varchar(15) not null,
                KodSkladnika varchar(3) not null,
                RokKorygowany smallint not null,
                McKorygowany smallint not null,
                SySlowPlatnika varchar(3) null,
                SyKthPlatnika varchar(15) null,
                RodzajNaleznosci varchar(2) not null,
                RodzajPoboru varchar(3) not null,
                Ilosc decimal(11,5) not null,
                CenaNetto decimal(9,2) not null,
                CenaBrutto decimal(9,2) not null,
                PozVat varchar(5) not null,
                ProcVat smallint not null,
                WartoscNetto decimal(9,2) not null,
                WartoscBrutto decimal(9,2) not null,
                WartoscVat decimal(9,2) not null,
                CzyDokumentKorekty bit not null,
                RodzajDokumentu varchar(6) not null,
                CzyPozKorygowana bit not null,
                NrDowKoryg varchar(15) not null,
                OdDnia datetime null,
                DoDnia datetime null,
                SyRejestru varchar(6) not null,
                DataWystawienia datetime null,
                TerminZap datetime null,
                Oper varchar(10) not null, 
                DataCzas datetime not null)

            ALTER TABLE CZNaliczeniaMc
                    ADD CONSTRAINT CZNaliczeniaMc_PK PRIMARY KEY CLUSTERED 
                    (Rok, Mc, KodBudynku, NrDomu, NrLokalu, LpLokatora, NrDowodu, KodSkladnika, RokKorygowany, McKorygowany)
            alter table CZNaliczeniaMc
                add constraint CZLokatorzy_CZNaliczeniaMc_FK1 foreign key 
                    (KodBudynku, NrDomu, NrLokalu, LpLokatora)
                references CZLokatorzy
                    (KodBudynku, NrDomu, NrLokalu, LpLokatora)
                    on update no action on delete no action
            alter table CZNaliczeniaMc
                add constraint CZSkladniki_CZNaliczeniaMc_FK1 foreign key 
                    (KodSkladnika)
                references CZSkladniki
                    (KodSkladnika)
                    on update no action on delete no action
            alter table CZNaliczeniaMc
                add constraint XSlKth_CZNaliczeniaMc_FK1 foreign key 
                    (SySlowPlatnika, SyKthPlatnika)
                references XSlKth
                    (SySlow, SyKth)
                    on update no action on delete no action
            end
            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(zapytanie);
        baza.ZamknijTransakcje(true);
      }
      catch(Exception e) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = "CZNaliczeniaMc: " + e.ToString();
        if(pokazujKomunikaty) 
          MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // Single-user mode is left only after every script has succeeded. If DajSingleMode(false)
      // reports failure the method returns false, even though all tables are already committed.
      if (!analBazy.DajSingleMode(false))
        return false;

      // true means every script ran or was skipped by its guard, and the switch back from
      // single-user mode succeeded.
      return true;
    }
  }
}

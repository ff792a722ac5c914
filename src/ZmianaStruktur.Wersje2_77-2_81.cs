/*
 * Schema upgrades for versions 2.77 through 2.81, one private method per version. Each method sets
 * the splash text, switches the database to single mode through analBazy.DajSingleMode(true),
 * makes its changes through analBazy helpers or raw SQL batches run by baza, and then leaves
 * single mode with DajSingleMode(false). Each returns true only when every step it checks has
 * succeeded. When a checked step fails, the method returns false right away, and SQL batch
 * failures also store the exception text in ostatniKomunikat, shown in a message box when
 * pokazujKomunikaty is set. Later methods build on earlier ones: Wersja2_78 removes columns from,
 * and hangs a child table off, the CRMZalaczniki table that Wersja2_77 recreates.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Infra.Formy;
using Infra.Bazy;

namespace Infra.Narzedzia {
  public partial class ZmianaStruktur {

    /// <summary>
    /// Replaces the CRM case and order tables with a new set. It removes foreign keys, drops the
    /// old tables while ignoring any error, and then creates the new tables in four guarded SQL
    /// batches. Unlike the drops, a failure in any create batch ends the method with false.
    /// </summary>
    private bool Wersja2_77() {
      splash.Napis = "Zmieniam struktury do wersji 2.77";
      // The structure changes below run only in single mode, so if it cannot be obtained the
      // method stops before touching the schema.
      if (!analBazy.DajSingleMode(true))
        return false;
      // Neither list is read again in this method.
      ArrayList nazCol = new ArrayList();
      ArrayList polda = new ArrayList();
      nazCol.Clear();
      string sql = "";

      try {
        // The first argument names the referenced table and the second the table holding the key,
        // matching how Wersja2_81 re-adds returned keys on the second table. The keys are removed
        // before the drops, so that no table is still referenced when it is dropped. All removals
        // share one try with an empty catch, so an exception in one skips every later removal
        // without any report.
        analBazy.UsunFKMiedzyTabelami("XZaklady", "CRMSprawy");
        analBazy.UsunFKMiedzyTabelami("XSlKth", "CRMSprawy");
        analBazy.UsunFKMiedzyTabelami("XJezyki", "CRMSprawy");

        analBazy.UsunFKMiedzyTabelami("CRMZlecNag", "CRMSprawy_Zamow");
        analBazy.UsunFKMiedzyTabelami("CRMSprawy", "CRMSprawy_Zamow");

        analBazy.UsunFKMiedzyTabelami("CRMZlecNag", "CRMZalaczniki");
        analBazy.UsunFKMiedzyTabelami("CRMSprawy", "CRMZalaczniki");

        analBazy.UsunFKMiedzyTabelami("CRMGrupyProduktow", "CRMZlecNag");
        analBazy.UsunFKMiedzyTabelami("XSposobyZaplaty", "CRMZlecNag");
        analBazy.UsunFKMiedzyTabelami("CRMStatusyRealizacji", "CRMZlecNag");
        analBazy.UsunFKMiedzyTabelami("XZaklady", "CRMZlecNag");
        analBazy.UsunFKMiedzyTabelami("XSlKth", "CRMZlecNag");
        analBazy.UsunFKMiedzyTabelami("XWykazWalut", "CRMZlecNag");
        analBazy.UsunFKMiedzyTabelami("XJezyki", "CRMZlecNag");

        analBazy.UsunFKMiedzyTabelami("CRMZlecNag", "CRMZamowPoz");
        analBazy.UsunFKMiedzyTabelami("CRMProdukty", "CRMZamowPoz");
        analBazy.UsunFKMiedzyTabelami("XTabVat", "CRMZamowPoz");

        analBazy.UsunFKMiedzyTabelami("CRMZamowPoz", "CRMZamowPozWart");
        analBazy.UsunFKMiedzyTabelami("CRMProduktyPar", "CRMZamowPozWart");
      }
      catch {
      }
      // Each drop runs in its own connection and transaction. A table that is already gone, or
      // cannot be dropped, only rolls back its own statement, and the sequence goes on to the next
      // drop. A rerun of this method therefore passes through these steps quietly.
      try {
        sql = "drop table CRMSprawy";

        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception) {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();
      }
      try {
        sql = "drop table CRMZamowPozWart";

        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception) {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();
      }
      try {
        sql = "drop table CRMZamowPoz";

        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception) {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();
      }
      try {
        sql = "drop table CRMZlecNag";

        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception) {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();
      }
      try {
        sql = "drop table CRMSprawy_Zamow";

        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception) {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();
      }
      try {
        sql = "drop table CRMZalaczniki";

        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception) {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();
      }
      // The sysobjects check makes the batch idempotent: the table and its constraints are created
      // only when no user table named CRMZlecNag exists. The foreign keys need CRMGrupyProduktow,
      // XSposobyZaplaty, CRMStatusyRealizacji, XZaklady, XSlKth, XWykazWalut and XJezyki to
      // already hold the referenced key columns, or the batch fails. All of these keys use no
      // action, so parent rows stay protected while orders point at them.
      sql = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZlecNag') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZlecNag( 
                    NrZlec varchar(32) not null, 
                    KodGrupyProduktow varchar(16) not null, 
                    DataZlec datetime null, 
                    DataRealizacji datetime null, 
                    SymbolZaplaty varchar(2) null, 
                    TerminZaplaty datetime null, 
                    Realizuje varchar(50) not null,
                    StatusRealizacji varchar(3) not null,
                    OkresO smallint null,
                    ZakladRealiz varchar(3) null, 
                    PlatnikSySlow varchar(3) not null, 
                    PlatnikSyKth varchar(15) not null, 
                    PlatnikIdMedia varchar(3) null,
                    Zaplacono bit not null, 
                    Uwagi varchar(256) not null, 
                    Zrodlo varchar(256) not null,
                    SyWaluty varchar(3) not null, 
                    WartoscZlec decimal(12,2) not null,
                    SyJezyka varchar(3) not null, 
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZlecNag 
                    ADD CONSTRAINT CRMZlecNag_PK PRIMARY KEY CLUSTERED 
                        (NrZlec)
                alter table CRMZlecNag
                    add constraint CRMGrupyProduktow_CRMZlecNag_FK1 foreign key 
                        (KodGrupyProduktow)
                    references CRMGrupyProduktow
                        (Kod)
                    on update no action on delete no action
                alter table CRMZlecNag
                    add constraint XSposobyZaplaty_CRMZlecNag_FK1 foreign key 
                        (SymbolZaplaty)
                    references XSposobyZaplaty
                        (SymbolZaplaty)
                    on update no action on delete no action
                alter table CRMZlecNag
                    add constraint CRMStatusyRealizacji_CRMZlecNag_FK1 foreign key 
                        (StatusRealizacji)
                    references CRMStatusyRealizacji
                        (StatusSymbol)
                    on update no action on delete no action
                alter table CRMZlecNag
                    add constraint XZaklady_CRMZlecNag_FK1 foreign key 
                        (OkresO, ZakladRealiz)
                    references XZaklady
                        (OkresO, SyZak)
                    on update no action on delete no action
                alter table CRMZlecNag
                    add constraint XSlKth_CRMZlecNag_FK1 foreign key 
                        (PlatnikSySlow, PlatnikSyKth)
                    references XSlKth
                        (SySlow, SyKth)
                    on update no action on delete no action
                alter table CRMZlecNag
                    add constraint XWykazWalut_CRMZlecNag_FK1 foreign key 
                        (SyWaluty)
                    references XWykazWalut
                        (SyWaluty)
                    on update no action on delete no action
                alter table CRMZlecNag
                    add constraint XJezyki_CRMZlecNag_FK1 foreign key 
                        (SyJezyka)
                    references XJezyki
                        (SyJezyka)
                    on update no action on delete no action
            end
            ";
      // This batch must commit before the next one runs, because the order position and order link
      // tables declare foreign keys to CRMZlecNag.
      try {
        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception ex) {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();
        // The full exception text, including the stack, is kept for the caller even when no
        // message box is shown.
        ostatniKomunikat = ex.ToString();
        if (pokazujKomunikaty)
          System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // Positions are keyed by order number plus Lp, and their parameter values by order number,
      // Lp and KodPar. The cascade chain means that deleting or renumbering a CRMZlecNag row also
      // deletes or updates its CRMZlecPoz rows, and through them their CRMZlecPozWart rows.
      // Product and VAT references use no action, so products, parameters and VAT rates in use
      // cannot be deleted.
      sql = @"
            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZlecPoz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZlecPoz( 
                    NrZlec varchar(32) not null, 
                    Lp smallint not null,
                    KodGrupyProduktow varchar(16) not null, 
                    KodProduktu varchar(16) not null,
                    Ilosc decimal(12,3) not null,
                    Cena decimal(12,2) not null,
                    CzyCenaBrutto bit not null,
                    OkresOVat smallint not null,
                    PozVat varchar(5) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZlecPoz 
                    ADD CONSTRAINT CRMZlecPoz_PK PRIMARY KEY CLUSTERED 
                        (NrZlec, Lp)
                alter table CRMZlecPoz
                    add constraint CRMZlecNag_CRMZlecPoz_FK1 foreign key 
                        (NrZlec)
                    references CRMZlecNag
                        (NrZlec)
                    on update cascade on delete cascade
                alter table CRMZlecPoz
                    add constraint CRMProdukty_CRMZlecPoz_FK1 foreign key 
                        (KodGrupyProduktow, KodProduktu)
                    references CRMProdukty
                        (KodGrupy, KodProduktu)
                    on update no action on delete no action
                alter table CRMZlecPoz
                    add constraint XTabVat_CRMZlecPoz_FK1 foreign key 
                        (OkresoVat, PozVat)
                    references XTabVat
                        (OkresO, PozVat)
                    on update no action on delete no action
            end

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZlecPozWart') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZlecPozWart( 
                    NrZlec varchar(32) not null, 
                    Lp smallint not null,
                    KodPar varchar(16) not null,
                    KodGrupyProduktow varchar(16) not null, 
                    KodProduktu varchar(16) not null,
                    KodWgSlow varchar(16) null,
                    Wartosc varchar(100) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZlecPozWart 
                    ADD CONSTRAINT CRMZlecPozWart_PK PRIMARY KEY CLUSTERED 
                        (NrZlec, Lp, KodPar)
                alter table CRMZlecPozWart
                    add constraint CRMZlecPoz_CRMZlecPozWart_FK1 foreign key 
                        (NrZlec, Lp)
                    references CRMZlecPoz
                        (NrZlec, Lp)
                    on update cascade on delete cascade
                alter table CRMZlecPozWart
                    add constraint CRMProduktyPar_CRMZlecPozWart_FK1 foreign key 
                        (KodGrupyProduktow, KodProduktu, KodPar)
                    references CRMProduktyPar
                        (KodGrupy, KodProduktu, Kod)
                    on update no action on delete no action
            end

            ";
      // Both tables are sent as one batch inside one transaction. A failure rolls back whatever
      // the batch had done and stops the upgrade.
      try {
        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception ex) {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();
        ostatniKomunikat = ex.ToString();
        if (pokazujKomunikaty)
          System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // CRMZamow gets an identity key. CRMZamow_Zlec links it many-to-many with CRMZlecNag, with
      // cascades from both sides. CRMZalaczniki is recreated here, after its drop above, with
      // nullable IdZamow and NrZlec, so an attachment row can point at an order, a CRMZlecNag row,
      // or neither. CRMZamow must come first in the batch because the two tables after it
      // reference it.
      sql = @"
            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZamow') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZamow( 
                    IdZamow int identity(1,1) not null, 
                    NrZamowKth varchar(32) not null, 
                    SySlow varchar(3) null, 
                    SyKth varchar(15) null, 
                    KthIdMedia varchar(3) null,
                    Opis varchar(2000) not null, 
                    DataZamow datetime not null, 
                    TerminZamow datetime null, 
                    Zlecil varchar(50) not null,
                    Realizuje varchar(50) not null,
                    Zakonczona bit not null,
                    OkresO smallint null,
                    ZakladRealiz varchar(3) null, 
                    SyJezyka varchar(3) not null, 
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZamow 
                    ADD CONSTRAINT CRMZamow_PK PRIMARY KEY CLUSTERED 
                        (IdZamow)
                alter table CRMZamow
                    add constraint XZaklady_CRMZamow_FK1 foreign key 
                        (OkresO, ZakladRealiz)
                    references XZaklady
                        (OkresO, SyZak)
                    on update no action on delete no action
                alter table CRMZamow
                    add constraint XSlKth_CRMZamow_FK1 foreign key 
                        (SySlow, SyKth)
                    references XSlKth
                        (SySlow, SyKth)
                    on update no action on delete no action
                alter table CRMZamow
                    add constraint XJezyki_CRMZamow_FK1 foreign key 
                        (SyJezyka)
                    references XJezyki
                        (SyJezyka)
                    on update no action on delete no action
            end

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZamow_Zlec') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZamow_Zlec( 
                    IdZamow int not null, 
                    NrZlec varchar(32) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZamow_Zlec 
                    ADD CONSTRAINT CRMZamow_Zlec_PK PRIMARY KEY CLUSTERED 
                        (IdZamow, NrZlec)
                alter table CRMZamow_Zlec
                    add constraint CRMZlecNag_CRMZamow_Zlec_FK1 foreign key 
                        (NrZlec)
                    references CRMZlecNag
                        (NrZlec)
                    on update cascade on delete cascade
                alter table CRMZamow_Zlec
                    add constraint CRMZamow_CRMZamow_Zlec_FK1 foreign key 
                        (IdZamow)
                    references CRMZamow
                        (IdZamow)
                    on update cascade on delete cascade
            end

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZalaczniki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZalaczniki(
                    IdZalacznika int identity(1,1) not null, 
                    IdZamow int null, 
                    NrZlec varchar(32) null,
                    Opis varchar(128) not null,
                    Temat varchar(128) not null,
                    Komentarz varchar(2000) not null,
                    JestZalacznik bit not null,
                    ZalacznikNazwa varchar(128) not null,
                    Zalacznik image null,
                    OperZaloz varchar(32) not null,
                    DataCzasZaloz datetime not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZalaczniki 
                    ADD CONSTRAINT CRMZalaczniki_PK PRIMARY KEY CLUSTERED 
                        (Idzalacznika)
                alter table CRMzalaczniki
                    add constraint CRMZlecNag_CRMZalaczniki_FK1 foreign key 
                        (NrZlec)
                    references CRMZlecNag
                        (NrZlec)
                    on update cascade on delete cascade
                alter table CRMZalaczniki
                    add constraint CRMZamow_CRMZalaczniki_FK1 foreign key 
                        (IdZamow)
                    references CRMZamow
                        (IdZamow)
                    on update cascade on delete cascade
            end

            ";
      // Same handling as the previous batches: roll back, close the connection, record and
      // optionally show the error, and return false.
      try {
        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception ex) {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();
        ostatniKomunikat = ex.ToString();
        if (pokazujKomunikaty)
          System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // Link table between XNaszaPoczta and XSlKth, keyed by all three columns so a pair can
      // appear only once. Both foreign keys cascade, so removing either side removes its links.
      // XNaszaPoczta must already exist with an IdPoczty key.
      sql = @"
            if not exists
            (select * from dbo.sysobjects where id = object_id('XNaszaPoczta_XSlKth') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table XNaszaPoczta_XSlKth( 
                    IdPoczty int not null, 
                    SySlow varchar(3) not null,
                    SyKth varchar(15) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE XNaszaPoczta_XSlKth 
                    ADD CONSTRAINT XNaszaPoczta_XSlKth_PK PRIMARY KEY CLUSTERED 
                        (IdPoczty, SySlow, SyKth)
                alter table XNaszaPoczta_XSlKth
                    add constraint XSlKth_XNaszaPoczta_XSlKth_FK1 foreign key 
                        (SySlow, SyKth)
                    references XSlKth
                        (SySlow, SyKth)
                    on update cascade on delete cascade
                alter table XNaszaPoczta_XSlKth
                    add constraint XNaszaPoczta_XNaszaPoczta_XSlKth_FK1 foreign key 
                        (IdPoczty)
                    references XNaszaPoczta
                        (IdPoczty)
                    on update cascade on delete cascade
            end
            ";

      try {
        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception ex) {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();
        ostatniKomunikat = ex.ToString();
        if (pokazujKomunikaty)
          System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // Single mode is left only after all four create batches have committed.
      if (!analBazy.DajSingleMode(false))
        return false;
      return true;
    }

    /// <summary>
    /// Adds three columns to XNaszaPoczta and removes the three attachment content columns from
    /// CRMZalaczniki. It then creates CRMZalacznikiPliki, which can hold several files per
    /// attachment row numbered by Lp, and the CRMParGlob parameter table.
    /// </summary>
    private bool Wersja2_78() {
      splash.Napis = "Zmieniam struktury do wersji 2.78";
      if (!analBazy.DajSingleMode(true))
        return false;
      ArrayList nazCol = new ArrayList();
      ArrayList polda = new ArrayList();
      nazCol.Clear();
      polda.Clear();

      // The last argument is written in SQL literal form, "0" for the int columns and "''" for the
      // varchar one, rather than as a C# value.
      polda.Add(new DefPolTabeli(3, "PortSMTP", "int", 0, 16, 0 , "", false, "0"));
      polda.Add(new DefPolTabeli(4, "ServerPOP3", "varchar", 50, 0, 0, "", false, "''"));
      polda.Add(new DefPolTabeli(5, "PortPOP3", "int", 0, 16, 0, "", false, "0"));
      // A false result from the helper ends the upgrade before the column removals and table
      // creations below.
      if (!analBazy.DodajPolaDoTabeli("XNaszaPoczta", polda))
        return false;

      polda.Clear();
      // For removal only the column name is filled in; the other arguments are left zero, empty or
      // false.
      polda.Add(new DefPolTabeli(0, "ZalacznikNazwa", "", 0, 0, 0, "", false));
      polda.Add(new DefPolTabeli(0, "Zalacznik", "", 0, 0, 0, "", false));
      polda.Add(new DefPolTabeli(0, "JestZalacznik", "", 0, 0, 0, "", false));
      // These are the columns Wersja2_77 created in CRMZalaczniki; the method does not copy their
      // contents anywhere before the removal.
      if (!analBazy.UsunPolaTabeli("CRMZalaczniki", polda))
        return false;

      // The cascading key ties each file row to its CRMZalaczniki row, so deleting an attachment
      // deletes all its files. Plik is not null, so every file row must carry content.
      string sql = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZalacznikiPliki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZalacznikiPliki(
                    IdZalacznika int not null, 
                    Lp int not null,
                    PlikNazwa varchar(128) not null, 
                    Plik image not null, 
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZalacznikiPliki
                    ADD CONSTRAINT CRMZalacznikiPliki_PK PRIMARY KEY CLUSTERED 
                        (IdZalacznika, Lp)
                alter table CRMZalacznikiPliki
                    add constraint CRMZalaczniki_CRMZalacznikiPliki_FK1 foreign key 
                        (IdZalacznika)
                    references CRMZalaczniki
                        (IdZalacznika)
                    on update cascade on delete cascade
            end


            ";
      // Here only a transaction is opened and closed around the batch; unlike Wersja2_77, this
      // method makes no OtworzPolaczenie or ZamknijPolaczenie calls.
      try {
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
      }
      catch (Exception ex) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = ex.ToString();
        if (pokazujKomunikaty)
          System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
        return false;
      }

      // Key-value parameter table keyed by SyParam. The sysobjects guard makes it idempotent like
      // the other create batches.
      sql = @"            
            if not exists 
            (select * from dbo.sysobjects where id = object_id('CRMParGlob') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table CRMParGlob (
                SyParam varchar(30) not null,
                LpPrezentacji smallint not null,
                NaParam varchar(80) not null,
                WartoscParam varchar(512) not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table CRMParGlob
                add constraint CRMParGlob_PK primary key clustered 
                (SyParam)
            end
            ";

      try {
        baza.OtworzTransakcje();
        baza.PolBezW(sql);
        baza.ZamknijTransakcje(true);
      }
      catch (Exception ex) {
        baza.ZamknijTransakcje(false);
        ostatniKomunikat = ex.ToString();
        if (pokazujKomunikaty)
          System.Windows.Forms.MessageBox.Show(ostatniKomunikat);
        return false;
      }

      if (!analBazy.DajSingleMode(false))
        return false;
      return true;
    }

    /// <summary>
    /// Widens the primary key of KPWyplatyPrzelewy to include NrUmowyWyplaty.
    /// </summary>
    private bool Wersja2_79() {
      splash.Napis = "Zmieniam struktury do wersji 2.79";
      if (!analBazy.DajSingleMode(true))
        return false;
      ArrayList nazCol = new ArrayList();
      ArrayList polda = new ArrayList();
      nazCol.Clear();

      // The current key columns are read first and changed only when NrUmowyWyplaty is not among
      // them, so a second run makes no change. For a key of (A, B), the new key is (A, B,
      // NrUmowyWyplaty), with the new column appended last.
      nazCol = analBazy.DajPKTabeli("KPWyplatyPrzelewy");
      if (!nazCol.Contains("NrUmowyWyplaty")) {
        nazCol.Add("NrUmowyWyplaty");
        if (!analBazy.ZmienPKTabeli("KPWyplatyPrzelewy", nazCol))
          return false;
      }

      if (!analBazy.DajSingleMode(false))
        return false;
      return true;
    }

    /// <summary>
    /// Adds a non-clustered-style index definition on FKRDekrety and drops two database functions.
    /// The first helper call that returns false ends the method.
    /// </summary>
    private bool Wersja2_80() {
      splash.Napis = "Zmieniam struktury do wersji 2.80";
      if (!analBazy.DajSingleMode(true))
        return false;
      ArrayList nazCol = new ArrayList();
      ArrayList polda = new ArrayList();
      nazCol.Clear();

      // The sort direction is part of the column string passed to DodajIndex.
      nazCol.Add("OstatnieKonto asc");
      if (!analBazy.DodajIndex("FKRDekrety", "FKRDekrety_OstatnieKonto", nazCol, false))
        return false;

      // The functions are dropped in this order; if PoziomR fails, NrWyjatkuDlaKonta is left
      // untouched.
      if (!analBazy.UsunFunkcje("PoziomR"))
        return false;

      if (!analBazy.UsunFunkcje("NrWyjatkuDlaKonta"))
        return false;

      if (!analBazy.DajSingleMode(false))
        return false;
      return true;
    }

    /// <summary>
    /// Rebuilds the foreign keys from FKDokPismaPoz to FKDokPismaWyk so they cascade. It reuses the
    /// definitions returned by the removal.
    /// </summary>
    private bool Wersja2_81() {
      splash.Napis = "Zmieniam struktury do wersji 2.81";
      if (!analBazy.DajSingleMode(true))
        return false;
      ArrayList kolPotomFK = new ArrayList();
      ArrayList kolDoFKUsun = new ArrayList();
      kolDoFKUsun.Clear();

      // UsunFKMiedzyTabelami removes the keys and returns their definitions as KluczeObce objects.
      // That list is the only record of the removed keys, and it is what DodajFK re-adds below.
      kolPotomFK = analBazy.UsunFKMiedzyTabelami(
          "FKDokPismaWyk", "FKDokPismaPoz");
      // Each returned key keeps its columns and names, but both of its rules are set to cascade.
      // After re-adding, deleting or renumbering an FKDokPismaWyk row also deletes or updates its
      // FKDokPismaPoz rows.
      for (int j1 = 0; j1 < kolPotomFK.Count; j1++) {
        KluczeObce kluczeObce = (KluczeObce)kolPotomFK[j1];
        kluczeObce.deleteRule = "cascade";
        kluczeObce.updateRule = "cascade";
        kolDoFKUsun.Add(kluczeObce);
      }

      // If no key existed between the two tables, the list is empty and DodajFK receives no
      // definitions.
      if (!analBazy.DodajFK("FKDokPismaPoz", kolDoFKUsun))
        return false;

      if (!analBazy.DajSingleMode(false))
        return false;
      return true;
    }
  }
}

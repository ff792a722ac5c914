/*
 * Upgrades the database schema one version at a time from 2.71 to 2.76, with one private method
 * per version that returns false to stop the upgrade. Every method sets splash.Napis and calls
 * analBazy.DajSingleMode(true) before changing anything and DajSingleMode(false) after. The change
 * itself is made either through analBazy helpers that add, drop or rename columns and foreign
 * keys, or through a T-SQL batch sent with baza.PolBezW inside a transaction. Failures are kept in
 * ostatniKomunikat and shown only when pokazujKomunikaty is set. Later versions use tables made by
 * earlier ones, so the methods have to run in version order.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Infra;
using Infra.Bazy;
using Infra.Formy;

namespace Infra.Narzedzia
{
    //===================================
    public partial class ZmianaStruktur
    {
        //----------------------------------
        private bool Wersja2_71()
        {   splash.Napis = "Zmieniam struktury do wersji 2.71";
            // DajSingleMode(true) is the first database step of every version and
            // DajSingleMode(false) the last; a false result here ends the method before any
            // statement reaches the database.
            if (!analBazy.DajSingleMode(true)) return false;
            var pustaLista = new ArrayList();
            var listaPol = new ArrayList();

            // Each table is created inside an if-not-exists check on dbo.sysobjects, so running
            // the batch again skips any table that already exists. Its primary and foreign keys
            // are added only inside the same begin/end, so an existing table keeps the keys it
            // already has. Order matters: XSposobyZaplaty and CRMStatusyRealizacji come before
            // CRMZamowNag, which references them, and CRMZamowPoz and CRMZamowPozWart follow their
            // parents. CRMGrupyProduktow, XZaklady, XSlKth, XWykazWalut, XJezyki, CRMProdukty,
            // CRMProduktyPar and XTabVat are referenced but not created here, so they must already
            // exist for the batch to succeed.
            var sql = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('XSposobyZaplaty') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table XSposobyZaplaty( 
                    SymbolZaplaty varchar(2) not null, 
                    Nazwa varchar(35) not null, 
                    CzyTermin bit not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)
                ALTER TABLE XSposobyZaplaty 
                    ADD CONSTRAINT XSposobyZaplaty_PK PRIMARY KEY CLUSTERED 
                    (SymbolZaplaty)
            end

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMStatusyRealizacji') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMStatusyRealizacji( 
                    StatusSymbol varchar(3) not null, 
                    Nazwa varchar(35) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)
                ALTER TABLE CRMStatusyRealizacji 
                    ADD CONSTRAINT CRMStatusyRealizacji_PK PRIMARY KEY CLUSTERED 
                    (StatusSymbol)
            end

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZamowNag') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZamowNag( 
                    NrZamowienia varchar(32) not null, 
                    RokZamow smallint not null, 
                    MiesZamow smallint not null, 
                    KodGrupyProduktow varchar(16) not null, 
                    Id int identity(1,1) not null,
                    DataZamow datetime null, 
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
                    OdbiorcaSySlow varchar(3) null, 
                    OdbiorcaSyKth varchar(15) null, 
                    OdbiorcaIdMedia varchar(3) null,
                    Zaplacono bit not null, 
                    Uwagi varchar(256) not null, 
                    SyWaluty varchar(3) not null, 
                    KursWaluty decimal(8,5) not null, 
                    JednPrzelicz int not null, 
                    WartoscZam decimal(12,2) not null,
                    SyJezyka varchar(3) not null, 
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZamowNag 
                    ADD CONSTRAINT CRMZamowNag_PK PRIMARY KEY CLUSTERED 
                        (NrZamowienia, RokZamow, MiesZamow, KodGrupyProduktow)
                alter table CRMZamowNag
                    add constraint CRMGrupyProduktow_CRMZamowNag_FK1 foreign key 
                        (KodGrupyProduktow)
                    references CRMGrupyProduktow
                        (Kod)
                    on update no action on delete no action
                alter table CRMZamowNag
                    add constraint XSposobyZaplaty_CRMZamowNag_FK1 foreign key 
                        (SymbolZaplaty)
                    references XSposobyZaplaty
                        (SymbolZaplaty)
                    on update no action on delete no action
                alter table CRMZamowNag
                    add constraint CRMStatusyRealizacji_CRMZamowNag_FK1 foreign key 
                        (StatusRealizacji)
                    references CRMStatusyRealizacji
                        (StatusSymbol)
                    on update no action on delete no action
                alter table CRMZamowNag
                    add constraint XZaklady_CRMZamowNag_FK1 foreign key 
                        (OkresO, ZakladRealiz)
                    references XZaklady
                        (OkresO, SyZak)
                    on update no action on delete no action
                alter table CRMZamowNag
                    add constraint XSlKth_CRMZamowNag_FK1 foreign key 
                        (PlatnikSySlow, PlatnikSyKth)
                    references XSlKth
                        (SySlow, SyKth)
                    on update no action on delete no action
                alter table CRMZamowNag
                    add constraint XSlKth_CRMZamowNag_FK2 foreign key 
                        (OdbiorcaSySlow, OdbiorcaSyKth)
                    references XSlKth
                        (SySlow, SyKth)
                    on update no action on delete no action
                alter table CRMZamowNag
                    add constraint XWykazWalut_CRMZamowNag_FK1 foreign key 
                        (SyWaluty)
                    references XWykazWalut
                        (SyWaluty)
                    on update no action on delete no action
                alter table CRMZamowNag
                    add constraint XJezyki_CRMZamowNag_FK1 foreign key 
                        (SyJezyka)
                    references XJezyki
                        (SyJezyka)
                    on update no action on delete no action
            end


            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZamowPoz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZamowPoz( 
                    NrZamowienia varchar(32) not null, 
                    RokZamow smallint not null, 
                    MiesZamow smallint not null, 
                    KodGrupyProduktow varchar(16) not null, 
                    Lp smallint not null,
                    KodProduktu varchar(16) not null,
                    Ilosc decimal(12,3) not null,
                    CenaNetto decimal(12,2) not null,
                    CenaBrutto decimal(12,2) not null,
                    OkresOVat smallint not null,
                    PozVat varchar(5) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZamowPoz 
                    ADD CONSTRAINT CRMZamowPoz_PK PRIMARY KEY CLUSTERED 
                        (NrZamowienia, RokZamow, MiesZamow, KodGrupyProduktow, Lp)
                alter table CRMZamowPoz
                    add constraint CRMZamowNag_CRMZamowPoz_FK1 foreign key 
                        (NrZamowienia, RokZamow, MiesZamow, KodGrupyProduktow)
                    references CRMZamowNag
                        (NrZamowienia, RokZamow, MiesZamow, KodGrupyProduktow)
                    on update cascade on delete cascade
                alter table CRMZamowPoz
                    add constraint CRMProdukty_CRMZamowPoz_FK1 foreign key 
                        (KodGrupyProduktow, KodProduktu)
                    references CRMProdukty
                        (KodGrupy, KodProduktu)
                    on update no action on delete no action
                alter table CRMZamowPoz
                    add constraint XTabVat_CRMZamowPoz_FK1 foreign key 
                        (OkresoVat, PozVat)
                    references XTabVat
                        (OkresO, PozVat)
                    on update no action on delete no action
            end

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZamowPozWart') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZamowPozWart( 
                    NrZamowienia varchar(32) not null, 
                    RokZamow smallint not null, 
                    MiesZamow smallint not null, 
                    KodGrupyProduktow varchar(16) not null, 
                    Lp smallint not null,
                    KodProduktu varchar(16) not null,
                    KodPar varchar(16) not null,
                    Wartosc varchar(100) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZamowPozWart 
                    ADD CONSTRAINT CRMZamowPozWart_PK PRIMARY KEY CLUSTERED 
                        (NrZamowienia, RokZamow, MiesZamow, KodGrupyProduktow, Lp, KodPar)
                alter table CRMZamowPozWart
                    add constraint CRMZamowPoz_CRMZamowPozWart_FK1 foreign key 
                        (NrZamowienia, RokZamow, MiesZamow, KodGrupyProduktow, Lp)
                    references CRMZamowPoz
                        (NrZamowienia, RokZamow, MiesZamow, KodGrupyProduktow, Lp)
                    on update cascade on delete cascade
                alter table CRMZamowPozWart
                    add constraint CRMProduktyPar_CRMZamowPozWart_FK1 foreign key 
                        (KodGrupyProduktow, KodProduktu, KodPar)
                    references CRMProduktyPar
                        (KodGrupy, KodProduktu, Kod)
                    on update no action on delete no action
            end

            ";

            // The header key is (NrZamowienia, RokZamow, MiesZamow, KodGrupyProduktow), so the
            // same number may appear once per year, month and product group; for example, order A1
            // for March 2012 and A1 for April 2012 are two separate rows. Positions extend that
            // key with Lp, and parameter values extend it with Lp and KodPar. The cascading keys
            // between these three tables carry a header delete or key update through to its
            // positions and on to their values.
            try
            {   baza.OtworzTransakcje();
                // The whole text goes to PolBezW as one batch. If it throws, for instance on a
                // foreign key to a table that is not there, control goes to the catch below and
                // ZamknijTransakcje is called with false instead of true.
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {   baza.ZamknijTransakcje(false);
                // e.ToString() keeps the exception type, message and stack trace. It is stored
                // whether or not a message box is shown, so the caller can still read
                // ostatniKomunikat after a false return.
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                // This return, like every earlier false return in the method, leaves without the
                // closing DajSingleMode(false) call.
                return false;
            }
            // Reached only after ZamknijTransakcje(true), so a false result here reports a failed
            // upgrade even though the batch itself already went through.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
        //----------------------------------
        private bool Wersja2_72()
        {   splash.Napis = "Zmieniam struktury do wersji 2.72";
            // Version 2.72 has no SQL batch and no transaction of its own; the new columns are
            // added by analBazy.DodajPolaDoTabeli, and its false result is the only failure signal
            // checked.
            if (!analBazy.DajSingleMode(true)) return false;
            var listaPol = new ArrayList();
            var listaFK = new ArrayList();

            listaPol.Clear();
            // Both definitions go to XSlObiektyDekretacjiKP2 in a single DodajPolaDoTabeli call.
            // The bit column passes "0" and the varchar column passes "''" in both trailing string
            // arguments, each written as a SQL literal of the column's own type.
            listaPol.Add(new DefPolTabeli(10, "RozdzielnikKosztow", "bit", 1, 0, 0, "0", false, "0"));
            listaPol.Add(new DefPolTabeli(11, "KontoKosztowWnWzor", "varchar", 20, 0, 0, "''", false, "''"));
            // A false result stops the upgrade at this version before DajSingleMode(false) is
            // reached.
            if (!analBazy.DodajPolaDoTabeli("XSlObiektyDekretacjiKP2", listaPol)) return false;

            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
        //-----------------------------------
        private bool Wersja2_73()
        {   splash.Napis = "Zmieniam struktury do wersji 2.73";
            // Version 2.73 moves the order tables made in 2.71 to a layout keyed by the order
            // number alone. It does this by dropping the old tables and then running a create
            // batch.
            if (!analBazy.DajSingleMode(true)) return false;
            var listaPol = new ArrayList();
            var listaFK2 = new ArrayList();
            //Uwaga, z braku czasu zmiana jest mało elegancka, polega na usunięciu i stworzeniu od 
            //nowa tabel CRMZamowNag, CRMZamowPoz i CRMZamowPozWart
            try
            {   baza.OtworzTransakcje();
                // Drops run child first: values, then positions, then headers. SQL Server will not
                // drop a table that another table's foreign key still references. All three drops
                // share one transaction, so the first drop that throws skips the rest.
                baza.PolBezW("drop table CRMZamowPozWart");
                baza.PolBezW("drop table CRMZamowPoz");
                baza.PolBezW("drop table CRMZamowNag");
                // Closed with true only when all three drops ran without an exception.
                baza.ZamknijTransakcje(true);
            }
            catch
            {   baza.ZamknijTransakcje(false);
            }
            // The catch above has no message and no return, so a failed drop does not stop the
            // upgrade. If the old CRMZamowPoz or CRMZamowPozWart is still present here, its
            // if-not-exists check skips the block below, and that table keeps its 2.71 layout and
            // keys. In the new layout the header key is NrZamowienia alone, positions use
            // (NrZamowienia, Lp) and values use (NrZamowienia, Lp, KodPar). RokZamow, MiesZamow,
            // the identity Id and the Odbiorca columns are gone, and Zrodlo is new.
            var sql = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZlecNag') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZlecNag( 
                    NrZamowienia varchar(32) not null, 
                    KodGrupyProduktow varchar(16) not null, 
                    DataZamow datetime not null, 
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
                    Uwagi varchar(2000) not null, 
                    Zrodlo varchar(256) not null,
                    SyWaluty varchar(3) not null, 
                    WartoscZam decimal(12,2) not null,
                    SyJezyka varchar(3) not null, 
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZlecNag 
                    ADD CONSTRAINT CRMZlecNag_PK PRIMARY KEY CLUSTERED 
                        (NrZamowienia)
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


            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZamowPoz') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZamowPoz( 
                    NrZamowienia varchar(32) not null, 
                    Lp smallint not null,
                    KodGrupyProduktow varchar(16) not null, 
                    KodProduktu varchar(16) not null,
                    Ilosc decimal(12,3) not null,
                    CenaNetto decimal(12,2) not null,
                    CenaBrutto decimal(12,2) not null,
                    OkresOVat smallint not null,
                    PozVat varchar(5) null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZamowPoz 
                    ADD CONSTRAINT CRMZamowPoz_PK PRIMARY KEY CLUSTERED 
                        (NrZamowienia, Lp)
                alter table CRMZamowPoz
                    add constraint CRMZlecNag_CRMZamowPoz_FK1 foreign key 
                        (NrZamowienia)
                    references CRMZlecNag
                        (NrZamowienia)
                    on update cascade on delete cascade
                alter table CRMZamowPoz
                    add constraint CRMProdukty_CRMZamowPoz_FK1 foreign key 
                        (KodGrupyProduktow, KodProduktu)
                    references CRMProdukty
                        (KodGrupy, KodProduktu)
                    on update no action on delete no action
                alter table CRMZamowPoz
                    add constraint XTabVat_CRMZamowPoz_FK1 foreign key 
                        (OkresoVat, PozVat)
                    references XTabVat
                        (OkresO, PozVat)
                    on update no action on delete no action
            end

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZamowPozWart') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZamowPozWart( 
                    NrZamowienia varchar(32) not null, 
                    Lp smallint not null,
                    KodPar varchar(16) not null,
                    KodGrupyProduktow varchar(16) not null, 
                    KodProduktu varchar(16) not null,
                    Wartosc varchar(100) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMZamowPozWart 
                    ADD CONSTRAINT CRMZamowPozWart_PK PRIMARY KEY CLUSTERED 
                        (NrZamowienia, Lp, KodPar)
                alter table CRMZamowPozWart
                    add constraint CRMZamowPoz_CRMZamowPozWart_FK1 foreign key 
                        (NrZamowienia, Lp)
                    references CRMZamowPoz
                        (NrZamowienia, Lp)
                    on update cascade on delete cascade
                alter table CRMZamowPozWart
                    add constraint CRMProduktyPar_CRMZamowPozWart_FK1 foreign key 
                        (KodGrupyProduktow, KodProduktu, KodPar)
                    references CRMProduktyPar
                        (KodGrupy, KodProduktu, Kod)
                    on update no action on delete no action
            end

            ";

            // CRMZlecNag is created first because CRMZamowPoz references it, and CRMZamowPoz comes
            // before CRMZamowPozWart for the same reason. Both child links cascade on update and
            // delete. For example, deleting order A1 with positions 1 and 2 also deletes every
            // CRMZamowPozWart row keyed (A1, 1, ...) or (A1, 2, ...).
            try
            {   baza.OtworzTransakcje();
                // PozVat is now nullable. SQL Server does not check a multi-column foreign key
                // while any of its columns is null, so a position with a null PozVat passes
                // XTabVat_CRMZamowPoz_FK1 whatever OkresOVat holds.
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {   baza.ZamknijTransakcje(false);
                // The full exception text overwrites any earlier value of ostatniKomunikat; a
                // message box appears only when pokazujKomunikaty is true.
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // As in the other versions, single mode is switched off only on the path where the
            // batch closed with true.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
        //---------------------------------
        private bool Wersja2_74()
        {   splash.Napis = "Zmieniam struktury do wersji 2.74";
            // Version 2.74 makes one change: it removes the foreign key between XSlSkPl and
            // XSlObiektyDekretacjiKP2 through analBazy, with no SQL batch or transaction here.
            if (!analBazy.DajSingleMode(true)) return false;
            var listaPol = new ArrayList();
            var listaFK = new ArrayList();

            //usuwam FK niepotrzebne już
            analBazy.UsunFKMiedzyTabelami("XSlSkPl", "XSlObiektyDekretacjiKP2");

            // The result of UsunFKMiedzyTabelami is not checked, so unless that call throws, this
            // version goes on to this line whatever it returned.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
        //---------------------------------
        private bool Wersja2_75()
        {   splash.Napis = "Zmieniam struktury do wersji 2.75";
            // Version 2.75 first reshapes existing tables through analBazy helpers, and each false
            // result stops the upgrade. Only then does it run a SQL batch that adds language
            // tables, cases, the case-to-order link and attachments.
            if (!analBazy.DajSingleMode(true)) return false;
            var listaPol = new ArrayList();
            var listaFK = new ArrayList();

            //dodaję pole zmiany, dotyczące czy do danego statusu realizacji należy wysyłać maila
            listaPol.Clear();
            // Adds the CzyMailPrzyStarcie bit column to CRMStatusyRealizacji, which is created in
            // version 2.71, so this step depends on 2.71 having run.
            listaPol.Add(new DefPolTabeli(2, "CzyMailPrzyStarcie", "bit", 1, 0, 0, "", false, "0"));
            if (!analBazy.DodajPolaDoTabeli("CRMStatusyRealizacji", listaPol)) return false;

            listaPol.Clear();
            // UsunPolaTabeli receives one definition naming CenaBrutto. The list is cleared before
            // and after, so a definition from one helper call is never passed to the next.
            listaPol.Add(new DefPolTabeli(0, "CenaBrutto", "decimal", 0, 0, 0, "", false));
            if (!analBazy.UsunPolaTabeli("CRMZamowPoz", listaPol)) return false;
            // The rename runs after CenaBrutto is removed, which leaves Cena as the only price
            // column in CRMZamowPoz, alongside the CzyCenaBrutto bit added below.
            if (!analBazy.ZmienNazweKolumny("CRMZamowPoz", "CenaNetto", "Cena")) return false;
            listaPol.Clear();
            // This existence check guards only the two column additions below; the removal and
            // rename above have already run against CRMZamowPoz without it.
            if (analBazy.CzyJestTabela("CRMZAmowPoz"))
            {   listaPol.Add(new DefPolTabeli(7, "CzyCenaBrutto", "bit", 1, 0, 0, "", false, "0"));
                // Adds CzyCenaBrutto to CRMZamowPoz as recreated in 2.73; a false result stops the
                // version before CRMZamowPozWart is touched.
                if (!analBazy.DodajPolaDoTabeli("CRMZamowPoz", listaPol)) return false;
                listaPol.Clear();
                // The list is cleared first so that CzyCenaBrutto is not added to CRMZamowPozWart
                // as well. KodWgSlow is the only definition here passing true as its eighth
                // argument; the others pass false.
                listaPol.Add(new DefPolTabeli(6, "KodWgSlow", "varchar", 16, 0, 0, "", true));
                if (!analBazy.DodajPolaDoTabeli("CRMZamowPozWart", listaPol)) return false;
            }

            // Five tables are created, each behind the same if-not-exists guard.
            // CRMStatusyRealizacjiJez and CRMProduktyParJez hold one Nazwa per parent row and
            // language, keyed by the parent key plus Jezyk and cascading from the parent.
            // CRMSprawy gets the identity key IdSprawy and comes before CRMSprawy_Zamow and
            // CRMZalaczniki, which reference it. CRMSprawy_Zamow pairs IdSprawy with NrZamowienia,
            // so one case can link many orders and one order many cases. CRMZalaczniki points to a
            // case, an order, both or neither through two nullable columns.
            var sql = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMStatusyRealizacjiJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMStatusyRealizacjiJez( 
                    StatusSymbol varchar(3) not null, 
                    Jezyk varchar(3) not null, 
                    Nazwa varchar(50) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMStatusyRealizacjiJez
                    ADD CONSTRAINT CRMStatusyRealizacjiJez_PK PRIMARY KEY CLUSTERED 
                        (StatusSymbol, Jezyk)
                alter table CRMStatusyRealizacjiJez
                    add constraint CRMStatusyRealizacji_CRMStatusyReazlizacjiJez_FK1 foreign key 
                        (StatusSymbol)
                    references CRMStatusyRealizacji
                        (StatusSymbol)
                    on update cascade on delete cascade
                alter table CRMStatusyRealizacjiJez
                    add constraint XJezyki_CRMStatusyRealizacjiJez_FK1 foreign key 
                        (Jezyk)
                    references XJezyki
                        (SyJezyka)
                    on update no action on delete no action
            end


            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMProduktyParJez') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMProduktyParJez( 
                    KodGrupy varchar(16) not null, 
                    KodProduktu varchar(16) not null, 
                    Kod varchar(16) not null, 
                    Jezyk varchar(3) not null, 
                    Nazwa varchar(256) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMProduktyParJez 
                    ADD CONSTRAINT CRMProduktyParJez_PK PRIMARY KEY CLUSTERED 
                        (KodGrupy, KodProduktu, Kod, Jezyk)
                alter table CRMProduktyParJez
                    add constraint CRMProduktyPar_CRMProduktyParJez_FK1 foreign key 
                        (KodGrupy, KodProduktu, Kod)
                    references CRMProduktyPar
                        (KodGrupy, KodProduktu, Kod)
                    on update cascade on delete cascade
                alter table CRMProduktyParJez
                    add constraint XJezyki_CRMProduktyParJez_FK1 foreign key 
                        (Jezyk)
                    references XJezyki
                        (SyJezyka)
                    on update no action on delete no action
            end

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMSprawy') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMSprawy( 
                    IdSprawy int identity(1,1) not null, 
                    NrSprawyKth varchar(32) not null, 
                    SySlow varchar(3) null, 
                    SyKth varchar(15) null, 
                    KthIdMedia varchar(3) null,
                    Opis varchar(2000) not null, 
                    DataSprawy datetime not null, 
                    TerminSprawy datetime null, 
                    Zlecil varchar(50) not null,
                    Realizuje varchar(50) not null,
                    Zakonczona bit not null,
                    OkresO smallint null,
                    ZakladRealiz varchar(3) null, 
                    SyJezyka varchar(3) not null, 
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMSprawy 
                    ADD CONSTRAINT CRMSprawy_PK PRIMARY KEY CLUSTERED 
                        (IdSprawy)
                alter table CRMSprawy
                    add constraint XZaklady_CRMSprawy_FK1 foreign key 
                        (OkresO, ZakladRealiz)
                    references XZaklady
                        (OkresO, SyZak)
                    on update no action on delete no action
                alter table CRMSprawy
                    add constraint XSlKth_CRMSprawy_FK1 foreign key 
                        (SySlow, SyKth)
                    references XSlKth
                        (SySlow, SyKth)
                    on update no action on delete no action
                alter table CRMSprawy
                    add constraint XJezyki_CRMSprawy_FK1 foreign key 
                        (SyJezyka)
                    references XJezyki
                        (SyJezyka)
                    on update no action on delete no action
            end

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMSprawy_Zamow') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMSprawy_Zamow( 
                    IdSprawy int not null, 
                    NrZamowienia varchar(32) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMSprawy_Zamow 
                    ADD CONSTRAINT CRMSprawy_Zamow_PK PRIMARY KEY CLUSTERED 
                        (IdSprawy, NrZamowienia)
                alter table CRMSprawy_Zamow
                    add constraint CRMZlecNag_CRMSprawy_Zamow_FK1 foreign key 
                        (NrZamowienia)
                    references CRMZlecNag
                        (NrZamowienia)
                    on update cascade on delete cascade
                alter table CRMSprawy_Zamow
                    add constraint CRMSprawy_CRMSprawy_Zamow_FK1 foreign key 
                        (IdSprawy)
                    references CRMSprawy
                        (IdSprawy)
                    on update cascade on delete cascade
            end

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMZalaczniki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMZalaczniki(
                    IdZalacznika int identity(1,1) not null, 
                    IdSprawy int null, 
                    NrZamowienia varchar(32) null,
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
                        (NrZamowienia)
                    references CRMZlecNag
                        (NrZamowienia)
                    on update cascade on delete cascade
                alter table CRMZalaczniki
                    add constraint CRMSprawy_CRMZalaczniki_FK1 foreign key 
                        (IdSprawy)
                    references CRMSprawy
                        (IdSprawy)
                    on update cascade on delete cascade
            end

            ";

            // The batch runs in one transaction. A failure rolls it back, records the message and
            // stops the upgrade.
            try
            {   baza.OtworzTransakcje();
                // CRMZlecNag, CRMStatusyRealizacji, CRMProduktyPar and XJezyki are referenced but
                // not created in this batch, so they must already exist. Through the cascades,
                // deleting an order or a case also removes its CRMSprawy_Zamow rows and its
                // CRMZalaczniki rows.
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {   baza.ZamknijTransakcje(false);
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
        //--------------------------------------------------------------
        private bool Wersja2_76()
        {   splash.Napis = "Zmieniam struktury do wersji 2.76";
            // Version 2.76 adds XNaszaPoczta, with SMTP server, login, password, address, SSL and
            // Domyslny columns, and CRMWzoryMaile, with subject and body templates. Nothing in
            // this batch limits how many XNaszaPoczta rows have Domyslny set.
            if (!analBazy.DajSingleMode(true)) return false;
            var listaPol = new ArrayList();
            var listaFK = new ArrayList();
            listaPol.Clear();
            // XNaszaPoczta has no foreign keys. CRMWzoryMaile links to CRMStatusyRealizacji
            // through a nullable StatusSymbol with cascade: changing a status symbol updates its
            // templates, and deleting a status deletes them. A template with a null StatusSymbol
            // is tied to no status and is not checked.
            var sql = @"            
            if not exists
            (select * from dbo.sysobjects where id = object_id('XNaszaPoczta') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table XNaszaPoczta(
                    IdPoczty int identity(1,1) not null, 
                    ServerSMTP varchar(50) not null, 
                    UserLogin varchar(50) not null, 
                    UserPassword varchar(50) not null,
                    AdresMail varchar(60) not null,
                    PolaczenieSSL bit not null,
                    Domyslny bit not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE XNaszaPoczta
                    ADD CONSTRAINT XNaszaPoczta_PK PRIMARY KEY CLUSTERED 
                        (IdPoczty)
            end

            if not exists
            (select * from dbo.sysobjects where id = object_id('CRMWzoryMaile') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table CRMWzoryMaile(
                    IdWzoru int identity(1,1) not null, 
                    StatusSymbol varchar(3) null, 
                    Temat varchar(128) not null, 
                    Tresc varchar(2000) not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE CRMWzoryMaile
                    ADD CONSTRAINT CRMWzoryMaile_PK PRIMARY KEY CLUSTERED 
                        (IdWzoru)
                alter table CRMWzoryMaile
                    add constraint CRMStatusyRealizacji_CRMWzoryMaile_FK1 foreign key 
                        (StatusSymbol)
                    references CRMStatusyRealizacji
                        (StatusSymbol)
                    on update cascade on delete cascade

            end


            ";

            // The CRMWzoryMaile foreign key needs CRMStatusyRealizacji from version 2.71. If that
            // table is missing, the exception lands in the catch and the upgrade stops at 2.76.
            try
            {   baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {   baza.ZamknijTransakcje(false);
                ostatniKomunikat = e.ToString();
                if (pokazujKomunikaty) MessageBox.Show(ostatniKomunikat);
                return false;
            }
            // The method returns true only when the batch closed with true and single mode was
            // switched off without a false result.
            if (!analBazy.DajSingleMode(false)) return false;
            return true;
        }
    }
}

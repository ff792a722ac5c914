/*
 * Upgrades the database schema step by step from 3.08 to 3.16, one private method per step. Every
 * method uses the same frame: it sets the splash text, shows the splash only when
 * pokazujKomunikaty is set, and puts analBazy into single mode. It then applies its changes, hides
 * the splash and leaves single mode. Changes go either through analBazy helpers, fed with one
 * reused ArrayList of DefPolTabeli, KluczeObce or column-name entries, or as T-SQL batches run by
 * baza inside a transaction. A method returns false at the first checked step that fails. Later
 * steps rely on tables created earlier, so the methods must run in order.
 */
namespace Infra.Narzedzia
{
  using System;
  using System.Windows.Forms;
  using System.Collections;
  using Infra.Bazy;
  using Infra.Formy;
  using Infra.Narzedzia;

  public partial class ZmianaStruktur
  {
    /// <summary>
    /// Adds a target-period column to two tables and rebuilds their keys on it. It then replaces
    /// FKEtykietyFunkcjeJak with two new tables, one for account mappings and one for dictionary
    /// mappings.
    /// </summary>
    private bool Wersja3_08()
    {
      // The text is set even when the splash is never shown, so it is already in place if the
      // splash is shown later.
      splash.Napis = "Zmieniam struktury do wersji 3.08";

      if (pokazujKomunikaty)
        splash.Show();

      // If single mode cannot be obtained, the method returns false before any schema change is
      // attempted.
      if (!analBazy.DajSingleMode(true))
        return false;
      
      ArrayList defPol1;

      defPol1 =
        new ArrayList();

      // Each block starts with Clear because the same list is refilled for every helper call; on
      // this first use the list is already empty.
      defPol1.Clear();
      // The new OkresODocelowy column lets a row name a period other than its own OkresO; the keys
      // added below check it against XTPKOpis and FKObEw.
      defPol1.Add(new DefPolTabeli(6, "OkresODocelowy", "smallint", 16,
        0, 0, "", false, "OkresO"));
      if (!analBazy.DodajPolaDoTabeli("FKEtykietyFunkcjeGdzie", defPol1))
        return false;

      // Keys between XTPKOpis and FKEtykietyFunkcjeGdzie are removed before the key is rebuilt
      // under the same name; the result of the removal is not checked.
      analBazy.UsunFKMiedzyTabelami("XTPKOpis", "FKEtykietyFunkcjeGdzie");
      defPol1.Clear();
      // Both entries carry one constraint name, pairing OkresODocelowy with Konto, the same
      // (period, account) pair that the create batches below point at XTPKOpis(OkresO, Konto).
      defPol1.Add(new KluczeObce(
        "XTPKOpis_FKEtykietyFunkcjeGdzie_FK1",
        "XTPKOpis", "OkresODocelowy",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "XTPKOpis_FKEtykietyFunkcjeGdzie_FK1",
        "XTPKOpis", "Konto",
        "no action", "no action"));
      if (!analBazy.DodajFK("FKEtykietyFunkcjeGdzie", defPol1))
        return false;

      // The same removal and rebuild is done for the FKObEw key, now pairing OkresODocelowy with
      // SySlow.
      analBazy.UsunFKMiedzyTabelami("FKObEw", "FKEtykietyFunkcjeGdzie");
      defPol1.Clear();
      defPol1.Add(new KluczeObce(
        "FKObEw_FKEtykietyFunkcjeGdzie_FK1",
        "FKObEw", "OkresODocelowy",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FKObEw_FKEtykietyFunkcjeGdzie_FK1",
        "FKObEw", "SySlow",
        "no action", "no action"));
      if (!analBazy.DodajFK("FKEtykietyFunkcjeGdzie", defPol1))
        return false;

      // XTabKonwSymbole gets the same smallint column and, below, the same kind of two-column key
      // to XTPKOpis.
      defPol1.Clear();
      defPol1.Add(new DefPolTabeli(5, "OkresODocelowy", "smallint", 16,
        0, 0, "", false, "OkresO"));
      if (!analBazy.DodajPolaDoTabeli("XTabKonwSymbole", defPol1))
        return false;

      analBazy.UsunFKMiedzyTabelami("XTPKOpis", "XTabKonwSymbole");
      defPol1.Clear();
      defPol1.Add(new KluczeObce(
        "XTPKOpis_XTabKonwSymbole_FK1",
        "XTPKOpis", "OkresODocelowy",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "XTPKOpis_XTabKonwSymbole_FK1",
        "XTPKOpis", "Konto",
        "no action", "no action"));
      if (!analBazy.DodajFK("XTabKonwSymbole", defPol1))
        return false;

      // The old FKEtykietyFunkcjeJak table is dropped before its two replacements are created.
      baza.PolBezW("drop table FKEtykietyFunkcjeJak");

      string q;

      // The batch creates the table only when sysobjects has no user table of that name, so
      // running the step again leaves an existing table untouched. Both keys point at XTPKOpis:
      // KontoPodstawy is checked with the row's OkresO, and KontoDocelowe with OkresODocelowy.
      // Example: a row with OkresO 5 and OkresODocelowy 6 needs XTPKOpis rows (5, KontoPodstawy)
      // and (6, KontoDocelowe). When KontoPodstawy is null, SQL Server skips the first check,
      // because it does not check a composite foreign key that has a null column.
      q =
      @"
            if not exists
            (select * from dbo.sysobjects where id = object_id('FKEtykietyFunkcjeJakKonta') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table FKEtykietyFunkcjeJakKonta( 
                    OkresO smallint not null,
                    GrupaEtykiet varchar(30) not null,
                    KodFunkcjiEtykiet varchar(30) not null,
                    Lp smallint not null,
                    KontoPodstawy varchar(30) null, 
                    OkresODocelowy smallint not null,
                    KontoDocelowe varchar(30) not null,
                    ProcKwoty decimal(10,5) not null,
                    Opis varchar(255) null, 
                    OperZaloz varchar(32) not null, 
                    DataCzasZaloz datetime not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE FKEtykietyFunkcjeJakKonta
                    ADD CONSTRAINT FKEtykietyFunkcjeJakKonta_PK PRIMARY KEY CLUSTERED 
                        (OkresO, GrupaEtykiet, KodFunkcjiEtykiet, Lp)
                alter table FKEtykietyFunkcjeJakKonta
                    add constraint XTPKOpis_FKEtykietyFunkcjeJakKonta_FK1 foreign key 
                        (OkresO, KontoPodstawy)
                    references XTPKOpis
                        (OkresO, Konto)
                    on update no action on delete no action
                alter table FKEtykietyFunkcjeJakKonta
                    add constraint XTPKOpis_FKEtykietyFunkcjeJakKonta_FK2 foreign key 
                        (OkresODocelowy, KontoDocelowe)
                    references XTPKOpis
                        (OkresO, Konto)
                    on update no action on delete no action
            end

            ";

      // A connection and a transaction are opened for this batch alone. On success the transaction
      // is committed. On any exception it is rolled back, the connection is closed,
      // ostatniKomunikat gets the table name and the exception text, and false is returned.
      try
      {
        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(q);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception e)
      {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();

        // The table-name prefix tells which batch failed.
        ostatniKomunikat = "FKEtykietyFunkcjeJakKonta: " + e.ToString();

        // Outside interactive mode the error text is kept only in ostatniKomunikat.
        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);

        return false;
      }

      // The same guarded create builds FKEtykietyFunkcjeJakSlowniki, keyed per base dictionary
      // symbol. Both symbols are checked against FKObEw, the base one with OkresO and the target
      // one with OkresODocelowy. SyTabKonw and SyTabWsk are nullable, so a row without them passes
      // those two keys. Wersja3_14 later replaces SySlowPodstawy in the primary key with Lp.
      q =
      @"
            if not exists
            (select * from dbo.sysobjects where id = object_id('FKEtykietyFunkcjeJakSlowniki') 
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
                create table FKEtykietyFunkcjeJakSlowniki( 
                    OkresO smallint not null,
                    GrupaEtykiet varchar(30) not null,
                    KodFunkcjiEtykiet varchar(30) not null,
                    SySlowPodstawy varchar(3) not null,
                    AlgZmian varchar(10) not null, 
                    OkresODocelowy smallint not null,
                    SySlowDocelowy varchar(3) not null,
                    SyTabKonw varchar(10) null,
                    SyTabWsk varchar(30) null,
                    Analityka varchar(20) not null,
                    OperZaloz varchar(32) not null, 
                    DataCzasZaloz datetime not null,
                    Oper varchar(32) not null, 
                    DataCzas datetime not null)

                ALTER TABLE FKEtykietyFunkcjeJakSlowniki
                    ADD CONSTRAINT FKEtykietyFunkcjeJakSlowniki_PK PRIMARY KEY CLUSTERED 
                        (OkresO, GrupaEtykiet, KodFunkcjiEtykiet, SySlowPodstawy)
                alter table FKEtykietyFunkcjeJakSlowniki
                    add constraint FKObEw_FKEtykietyFunkcjeJakSlowniki_FK1 foreign key 
                        (OkresO, SySlowPodstawy)
                    references FKObEw
                        (OkresO, SySlow)
                    on update no action on delete no action
                alter table FKEtykietyFunkcjeJakSlowniki
                    add constraint FKObEw_FKEtykietyFunkcjeJakSlowniki_FK2 foreign key 
                        (OkresODocelowy, SySlowDocelowy)
                    references FKObEw
                        (OkresO, SySlow)
                    on update no action on delete no action
                alter table FKEtykietyFunkcjeJakSlowniki
                    add constraint XTabKonwWyk_FKEtykietyFunkcjeJakSlowniki_FK1 foreign key 
                        (OkresODocelowy, SyTabKonw)
                    references XTabKonwWyk
                        (OkresO, SyTabKonw)
                    on update no action on delete no action
                alter table FKEtykietyFunkcjeJakSlowniki
                    add constraint XTabWskWyk_FKEtykietyFunkcjeJakSlowniki_FK1 foreign key 
                        (OkresODocelowy, SyTabWsk)
                    references XTabWskWyk
                        (OkresO, SyTabWsk)
                    on update no action on delete no action
            end

            ";

      // The transaction handling is the same as for the account table; only the message prefix
      // differs.
      try
      {
        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(q);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception e)
      {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();

        ostatniKomunikat = "FKEtykietyFunkcjeJakSlowniki: " + e.ToString();

        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);

        return false;
      }

      // The splash is hidden and single mode released only after both tables have been created.
      splash.Hide();

      // A failure to leave single mode is returned as false even though every change above is
      // already committed.
      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Adds one varchar(3) column, KthIdMediaTel, at position 7 of CRMZamow; unlike the 3.08
    /// entries, this entry ends with true and has no trailing value.
    /// </summary>
    private bool Wersja3_09()
    {
      splash.Napis = "Zmieniam struktury do wersji 3.09";

      if (pokazujKomunikaty)
        splash.Show();

      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defPol1;

      defPol1 =
        new ArrayList();

      defPol1.Clear();
      defPol1.Add(new DefPolTabeli(7, "KthIdMediaTel", "varchar", 3,
        0, 0, "", true));
      if (!analBazy.DodajPolaDoTabeli("CRMZamow", defPol1))
        return false;

      splash.Hide();

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Adds one varchar(3) column, PlatnikIdMediaTel, at position 15 of CRMZlecNag, built the same
    /// way as in Wersja3_09.
    /// </summary>
    private bool Wersja3_10()
    {
      splash.Napis = "Zmieniam struktury do wersji 3.10";

      if (pokazujKomunikaty)
        splash.Show();

      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defPol1;

      defPol1 =
        new ArrayList();

      defPol1.Clear();
      defPol1.Add(new DefPolTabeli(15, "PlatnikIdMediaTel", "varchar", 3,
        0, 0, "", true));
      if (!analBazy.DodajPolaDoTabeli("CRMZlecNag", defPol1))
        return false;

      splash.Hide();

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Rebuilds the PK generator tables by dropping the scenario table, dropping FKGeneratorPKWykaz
    /// when it has the older layout, then creating FKGeneratorPKWykaz and FKGeneratorPKDef. It then
    /// adds ProcKwoty to FKEtykietyFunkcjeWyk and links the mapping and parameter tables to their
    /// parent tables.
    /// </summary>
    private bool Wersja3_11()
    {
      splash.Napis = "Zmieniam struktury do wersji 3.11";

      if (pokazujKomunikaty)
        splash.Show();

      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defPol1;

      defPol1 =
        new ArrayList();

      // The scenario table is dropped only if it exists, and the keys between it and the generator
      // list are removed first.
      if (analBazy.CzyJestTabela("FKGeneratorPKScenariusze"))
      {
        analBazy.UsunFKMiedzyTabelami("FKGeneratorPKScenariusze", "FKGeneratorPkWykaz");
        baza.PolBezW("drop table FKGeneratorPKScenariusze");
      }

      // The older layout is recognised by having both PKNazwa and PKOpis, and the new definition
      // below has neither. Example: a table with both columns is dropped and recreated empty by
      // the next batch. A table already in the new layout fails the test, stays, and the if not
      // exists guard skips its create.
      if (analBazy.CzyTabelaMaKolumne("FKGeneratorPKWykaz", "PKNazwa") && analBazy.CzyTabelaMaKolumne("FKGeneratorPKWykaz", "PKOpis"))
      {
        baza.PolBezW("drop table FKGeneratorPKWykaz");
      }

      string q;
      // FKGeneratorPKWykaz is keyed by (OkresO, PKSymbol). Its column Kolejność has a non-ASCII
      // name that Wersja3_16 renames to Kolejnosc. The XTPKOpis key applies only when
      // PKKontoRoznic is set, because that column is nullable. The FKEtykietyGrupy key uses
      // GrupaEtykiet alone, with no period.
      q =
      @"
            if not exists
            (select * from dbo.sysobjects where id = object_id('FKGeneratorPKWykaz')
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKGeneratorPKWykaz(
                OkresO smallint not null,
                PKSymbol varchar(15) not null,

                PKRodzaj varchar(6) not null,
                Kolejność smallint not null,
                SyAlgorytmu varchar(6) not null,
                GrupaEtykiet varchar(30) not null,
                OkresOEtykiet smallint not null,
                Nazwa varchar(60) not null,
                OpisSchematu varchar(255) not null,
                PKKontoRoznic varchar(30) null,
                PKSyRejestru varchar(6) not null,
                PKTrescDowod varchar(40) not null,
                PKOpisDowod varchar(255) not null,
                CzySumaKonto bit not null,
                CzyOkresWazn bit not null,
                JakiOkresWazn char(1) not null,
                DataWaznOd datetime null,
                DataWaznDo datetime null,

                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

            alter table FKGeneratorPKWykaz
                add constraint FKGeneratorPKWykaz_PK primary key clustered
                (OkresO, PKSymbol)
            alter table FKGeneratorPKWykaz
                add constraint XTPKOpis_FKGeneratorPKWykaz_FK1 foreign key
                    (OkresO, PKKontoRoznic)
                 references XTPKOpis
                    (OkresO, Konto)
                    on update NO ACTION on delete NO ACTION
            alter table FKGeneratorPKWykaz
                add constraint FKGeneratorPKRodzaj_FKGeneratorPKWykaz_FK1 foreign key
                    (OkresO, PKRodzaj)
                 references FKGeneratorPKRodzaj
                    (OkresO, PKRodzaj)
                    on update NO ACTION on delete NO ACTION
            alter table FKGeneratorPKWykaz
                add constraint FKGeneratorPKAlgorytmy_FKGeneratorPKWykaz_FK1 foreign key
                    (OkresO, SyAlgorytmu)
                 references FKGeneratorPKAlgorytmy
                    (OkresO, SyAlgorytmu)
                    on update NO ACTION on delete NO ACTION
            alter table FKGeneratorPKWykaz
                add constraint FKRejestry_FKGeneratorPKWykaz_FK1 foreign key
                    (OkresO, PKSyRejestru)
                 references FKRejestry
                    (OkresO, SyRejestru)
                    on update NO ACTION on delete NO ACTION
            alter table FKGeneratorPKWykaz
                add constraint FKEtykietyGrupy_FKGeneratorPKWykaz_FK1 foreign key
                    (GrupaEtykiet)
                 references FKEtykietyGrupy
                    (GrupaEtykiet)
                    on update NO ACTION on delete NO ACTION
            end

            ";

            // This batch must commit before the next one, whose FKGeneratorPKDef key references
            // FKGeneratorPKWykaz.
            try
            {
                baza.OtworzPolaczenie();
                baza.OtworzTransakcje();
                baza.PolBezW(q);
                baza.ZamknijTransakcje(true);
                baza.ZamknijPolaczenie();
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                baza.ZamknijPolaczenie();

                ostatniKomunikat = "FKGeneratorPKWykaz: " + e.ToString();

                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);

                return false;
            }

            // FKGeneratorPKDef rows are keyed by (OkresO, PKSymbol, NrPozycjiKs, NrDekretu) and
            // tied to their FKGeneratorPKWykaz row by (OkresO, PKSymbol). The label-function key
            // uses OkresOEtykiety rather than OkresO, so a row may refer to labels of another
            // period. PKSyRozrachTran is nullable, so its key is checked only when it is set.
            q =
      @"
            if not exists
            (select * from dbo.sysobjects where id = object_id('FKGeneratorPKDef')
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table FKGeneratorPKDef(
                OkresO smallint not null,
                PKSymbol varchar(15) not null,
                NrPozycjiKs smallint not null,
                NrDekretu smallint not null,

                OpisPozycji varchar(255) not null,
                Kolejnosc smallint not null,
                PKAlgTrescdekret varchar(6) not null,
                PKTrescDekret varchar(40) not null,
                PKAlgOpisDekret varchar(6) not null,
                PKOpisDekret varchar(255) not null,
                OkresOEtykiety smallint not null,
                GrupaEtykiet varchar(30) not null,
                KodFunkcjiEtykiet varchar(30) not null,
                PkPozycja varchar(10) not null,
                KwotaAlg varchar(8) not null,
                KwotaStala decimal(12,2) not null,
                ProcKwoty decimal(10,5) not null,
                DataWaznOd datetime null,
                DataWaznDo datetime null,
                CzySumaKonto bit not null,
                ZnakWN char(1) not null,
                ZnakMA char(1) not null,
                PKPodatekAlgWN varchar(8) not null,
                PKPodatekWN char(1) not null,
                PKDataZobPodWN datetime null,
                PKPodatekAlgMA varchar(8) not null,
                PKPodatekMA char(1) not null,
                PKDataZobPodMA datetime null,
                PKAlgSyRozrachTran varchar(6) not null,
                PKSyRozrachTran varchar(2) null,

                OperZaloz varchar(10) not null,
                DataCzasZaloz datetime not null,
                Oper varchar(10) not null,
                DataCzas datetime not null)  
            alter table FKGeneratorPKDef
                add constraint FKGeneratorPKDef_PK primary key clustered
                (OkresO, PKSymbol, NrPozycjiKs, NrDekretu)
            alter table FKGeneratorPKDef
                add constraint FKGeneratorPKWykaz_FkGeneratorPKDef_FK1 foreign key
                    (OkresO, PKSymbol)
                 references FKGeneratorPKWykaz
                    (OkresO, PKSymbol)
                    on update NO ACTION on delete NO ACTION
            alter table FKGeneratorPKDef
                add constraint FKRozrachTan_FKGeneratorPKDef_FK1 foreign key
                    (OkresO, PKSyRozrachTran)
                 references FKRozrachTran
                    (OkresO, SyRozrachTran)
                    on update NO ACTION on delete NO ACTION
            alter table FKGeneratorPKDef
                add constraint FKEtykietyFunkcjeWyk_FKGeneratorPKDef_FK1 foreign key
                    (OkresOEtykiety, GrupaEtykiet, KodFunkcjiEtykiet)
                 references FKEtykietyFunkcjeWyk
                    (OkresO, GrupaEtykiet, KodFunkcjiEtykiet)
                    on update NO ACTION on delete NO ACTION
            end

            ";

      // Failure handling matches the earlier batches, with FKGeneratorPKDef as the message prefix.
      try
      {
        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(q);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception e)
      {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();

        ostatniKomunikat = "FKGeneratorPKDef: " + e.ToString();

        if (pokazujKomunikaty)
          MessageBox.Show(ostatniKomunikat);

        return false;
      }

      defPol1.Clear();
      // The arguments 10 and 5 match the decimal(10,5) ProcKwoty column created for
      // FKEtykietyFunkcjeJakKonta in Wersja3_08.
      defPol1.Add(new DefPolTabeli(21, "ProcKwoty", "decimal", 0,
        10, 5, "", false, "0"));

      if (!analBazy.DodajPolaDoTabeli("FKEtykietyFunkcjeWyk", defPol1))
        return false;

      // Three entries under one name tie FKEtykietyFunkcjeJakSlowniki rows to FKEtykietyFunkcjeWyk
      // by period, label group and function code. The table from Wersja3_08 must already exist at
      // this point.
      defPol1.Clear();
      defPol1.Add(new KluczeObce(
        "FKEtykietyFunkcjeWyk_FKEtykietyFunkcjeJakSlowniki_FK",
        "FKEtykietyFunkcjeWyk", "OkresO",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FKEtykietyFunkcjeWyk_FKEtykietyFunkcjeJakSlowniki_FK",
        "FKEtykietyFunkcjeWyk", "GrupaEtykiet",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FKEtykietyFunkcjeWyk_FKEtykietyFunkcjeJakSlowniki_FK",
        "FKEtykietyFunkcjeWyk", "KodFunkcjiEtykiet",
        "no action", "no action"));

      if (!analBazy.DodajFK("FKEtykietyFunkcjeJakSlowniki", defPol1))
        return false;

      // The same three-column key is added to FKEtykietyFunkcjeJakKonta under its own constraint
      // name.
      defPol1.Clear();
      defPol1.Add(new KluczeObce(
        "FKEtykietyFunkcjeWyk_FKEtykietyFunkcjeJakKonta_FK",
        "FKEtykietyFunkcjeWyk", "OkresO",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FKEtykietyFunkcjeWyk_FKEtykietyFunkcjeJakKonta_FK",
        "FKEtykietyFunkcjeWyk", "GrupaEtykiet",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FKEtykietyFunkcjeWyk_FKEtykietyFunkcjeJakKonta_FK",
        "FKEtykietyFunkcjeWyk", "KodFunkcjiEtykiet",
        "no action", "no action"));

      if (!analBazy.DodajFK("FKEtykietyFunkcjeJakKonta", defPol1))
        return false;

      // FKEtykietyParamDef is linked to FKEtykietyWyk by GrupaEtykiet and KodEtykiety only, with
      // no period column.
      defPol1.Clear();
      defPol1.Add(new KluczeObce(
        "FKEtykietyWyk_FKEtykietyParamDef_FK",
        "FKEtykietyWyk", "GrupaEtykiet",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FKEtykietyWyk_FKEtykietyParamDef_FK",
        "FKEtykietyWyk", "KodEtykiety",
        "no action", "no action"));

      if (!analBazy.DodajFK("FKEtykietyParamDef", defPol1))
        return false;

      splash.Hide();

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Splits PKPozycja in FKGeneratorPKDef into PKPozycjaWN and PKPozycjaMA. The removal runs
    /// first, and if it fails the new columns are not added.
    /// </summary>
    private bool Wersja3_12()
    {
      splash.Napis = "Zmieniam struktury do wersji 3.12";

      if (pokazujKomunikaty)
        splash.Show();

      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defPol1;

      defPol1 =
        new ArrayList();

      defPol1.Clear();
      defPol1.Add(new DefPolTabeli(
        0, "PKPozycja", "varchar", 10, 0, 0, "", false));

      if (!analBazy.UsunPolaTabeli("FKGeneratorPKDef", defPol1))
        return false;

      defPol1.Clear();
      // Counting OkresO as 1 in the create list of Wersja3_11, PkPozycja stood at 14, so the two
      // new columns take positions 14 and 15.
      defPol1.Add(new DefPolTabeli(
        14, "PKPozycjaWN", "varchar", 10, 0, 0, "", false, "''"));
      defPol1.Add(new DefPolTabeli(
        15, "PKPozycjaMA", "varchar", 10, 0, 0, "", false, "''"));

      if (!analBazy.DodajPolaDoTabeli("FKGeneratorPKDef", defPol1))
        return false;

      splash.Hide();

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    private bool Wersja3_13()
    {
      splash.Napis = "Zmieniam struktury do wersji 3.13";

      if (pokazujKomunikaty)
        splash.Show();

      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defPol1;

      defPol1 =
        new ArrayList();

      defPol1.Clear();
      // Both columns go to MDTDecyzje in a single call. The length 8000 for Uwagi is the largest
      // varchar length SQL Server allows short of varchar(max).
      defPol1.Add(new DefPolTabeli(5, "DataWprowadzenia", "datetime",
        10, 0, 0, "", true));
      defPol1.Add(new DefPolTabeli(34, "Uwagi", "varchar",
        8000, 0, 0, "", true));

      if (!analBazy.DodajPolaDoTabeli("MDTDecyzje", defPol1))
        return false;

      splash.Hide();

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Moves the primary key of FKEtykietyFunkcjeJakSlowniki from SySlowPodstawy to a new Lp
    /// column, redefines SySlowPodstawy, and rebuilds all of the table's foreign keys under new
    /// names.
    /// </summary>
    private bool Wersja3_14()
    {
      splash.Napis = "Zmieniam struktury do wersji 3.14";

      if (pokazujKomunikaty)
        splash.Show();

      if (!analBazy.DajSingleMode(true))
        return false;

      ArrayList defPol1;

      defPol1 =
        new ArrayList();

      // All four relationships are removed first because SQL Server rejects altering a key or a
      // column that a constraint depends on, and SySlowPodstawy is in both the primary key and the
      // FKObEw key. The results of these removals are not checked.
      analBazy.UsunFKMiedzyTabelami("FKObEw", "FKEtykietyFunkcjeJakSlowniki");
      analBazy.UsunFKMiedzyTabelami("XTabKonwWyk", "FKEtykietyFunkcjeJakSlowniki");
      analBazy.UsunFKMiedzyTabelami("XTabWskWyk", "FKEtykietyFunkcjeJakSlowniki");
      analBazy.UsunFKMiedzyTabelami("FKEtykietyFunkcjeWyk", "FKEtykietyFunkcjeJakSlowniki");

      defPol1.Clear();
      // Lp is placed at position 4, right after the three columns that stay in the key, the same
      // place it holds in FKEtykietyFunkcjeJakKonta.
      defPol1.Add(new DefPolTabeli(4, "Lp", "smallint",
        0, 0, 0, "0", false, "0"));
      if (!analBazy.DodajPolaDoTabeli("FKEtykietyFunkcjeJakSlowniki", defPol1))
        return false;

      // The list now holds plain column names, which the untyped ArrayList allows. Example: two
      // rows that share OkresO, GrupaEtykiet and KodFunkcjiEtykiet and differ only in
      // SySlowPodstawy were distinct under the old key, but now need different Lp values.
      defPol1.Clear();
      defPol1.Add("OkresO");
      defPol1.Add("GrupaEtykiet");
      defPol1.Add("KodFunkcjiEtykiet");
      defPol1.Add("Lp");
      if (!analBazy.ZmienPKTabeli("FKEtykietyFunkcjeJakSlowniki", defPol1))
        return false;

      // SySlowPodstawy is redefined only after it has left the primary key, and it keeps its
      // length of 3.
      defPol1.Clear();
      defPol1.Add(new DefPolTabeli(0, "SySlowPodstawy", "varchar",
        3, 0, 0, "", true));
      if (!analBazy.ZmienDefPol("FKEtykietyFunkcjeJakSlowniki", defPol1))
        return false;

      // The eleven entries form five constraints by name: two to FKObEw (base and target symbol),
      // one each to XTabKonwWyk and XTabWskWyk, and the three-column key to FKEtykietyFunkcjeWyk.
      // The FK_ prefix keeps these names apart from those used in Wersja3_08 and Wersja3_11.
      defPol1.Clear();
      defPol1.Add(new KluczeObce(
        "FK_ObEw_FKEtykietyFunkcjeJakSlowniki_FK1",
        "FKObEw", "OkresO",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FK_ObEw_FKEtykietyFunkcjeJakSlowniki_FK1",
        "FKObEw", "SySlowPodstawy",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FK_ObEw_FKEtykietyFunkcjeJakSlowniki_FK2",
        "FKObEw", "OkresODocelowy",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FK_ObEw_FKEtykietyFunkcjeJakSlowniki_FK2",
        "FKObEw", "SySlowDocelowy",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FK_XTabKonwWyk_FKEtykietyFunkcjeJakSlowniki_FK1",
        "XTabKonwWyk", "OkresODocelowy",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FK_XTabKonwWyk_FKEtykietyFunkcjeJakSlowniki_FK1",
        "XTabKonwWyk", "SyTabKonw",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FK_XTabWskWyk_FKEtykietyFunkcjeJakSlowniki_FK1",
        "XTabWskWyk", "OkresODocelowy",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FK_XTabWskWyk_FKEtykietyFunkcjeJakSlowniki_FK1",
        "XTabWskWyk", "SyTabWsk",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FK_EtykietyFunkcjeWyk_FKEtykietyFunkcjeJakSlowniki_FK1",
        "FKEtykietyFunkcjeWyk", "OkresO",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FK_EtykietyFunkcjeWyk_FKEtykietyFunkcjeJakSlowniki_FK1",
        "FKEtykietyFunkcjeWyk", "GrupaEtykiet",
        "no action", "no action"));
      defPol1.Add(new KluczeObce(
        "FK_EtykietyFunkcjeWyk_FKEtykietyFunkcjeJakSlowniki_FK1",
        "FKEtykietyFunkcjeWyk", "KodFunkcjiEtykiet",
        "no action", "no action"));
      if (!analBazy.DodajFK("FKEtykietyFunkcjeJakSlowniki", defPol1))
        return false;

      splash.Hide();

      if (!analBazy.DajSingleMode(false))
        return false;

      return true;
    }

    /// <summary>
    /// Creates MDTTytuly, which holds one varbinary(max) document per NrDec. Because of CASCADE,
    /// updating or deleting an MDTDecyzje row updates or deletes its document row too.
    /// </summary>
    private bool Wersja3_15()
    {
      splash.Napis = "Zmieniam struktury do wersji 3.15";

      if (pokazujKomunikaty)
        splash.Show();

      if (!analBazy.DajSingleMode(true))
        return false;

      string q;

      q =
      @"

            if not exists
            (select * from dbo.sysobjects where id = object_id('MDTTytuly')
            and OBJECTPROPERTY(id,'IsUserTable') = 1)
            begin
            create table MDTTytuly(
                NrDec varchar(22) NOT NULL,
                Dokument varbinary(max) NOT NULL,
                Oper varchar(10) not null,
                DataCzas datetime not null)  

            alter table MDTTytuly
                add constraint MDTTytuly_PK primary key clustered
                (NrDec)
            alter table MDTTytuly
                add constraint MDTDecyzje_MDTTytuly_FK1 foreign key
                    (NrDec)
                 references MDTDecyzje
                    (NrDec)
                    on update CASCADE on delete CASCADE
            end

            ";

      // The transaction handling matches the other create batches, with MDTTytuly as the message
      // prefix.
      try
      {
        baza.OtworzPolaczenie();
        baza.OtworzTransakcje();
        baza.PolBezW(q);
        baza.ZamknijTransakcje(true);
        baza.ZamknijPolaczenie();
      }
      catch (Exception e)
      {
        baza.ZamknijTransakcje(false);
        baza.ZamknijPolaczenie();

        ostatniKomunikat = "MDTTytuly: " + e.ToString();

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
		/// Renames Kolejność to Kolejnosc in FKGeneratorPKWykaz, then removes PkPozycja from
		/// FKGeneratorPKDef. A failed rename returns false before the removal is attempted.
		/// </summary>
		private bool Wersja3_16()
		{
			splash.Napis = "Zmieniam struktury do wersji 3.16";

			if (pokazujKomunikaty)
				splash.Show();

			if (!analBazy.DajSingleMode(true))
				return false;

			ArrayList defPol1;

			defPol1 =
			  new ArrayList();

			if (!analBazy.ZmienNazweKolumny("FKGeneratorPKWykaz", "Kolejność", "Kolejnosc"))
				return false;

			defPol1.Clear();
			// Only the column name is filled in; the type is passed empty.
			defPol1.Add(new DefPolTabeli(0, "PkPozycja", "", 0, 0, 0, "", false));
			if (!analBazy.UsunPolaTabeli("FKGeneratorPKDef", defPol1))
				return false;

			splash.Hide();

			if (!analBazy.DajSingleMode(false))
				return false;

			return true;
		}
	}
}

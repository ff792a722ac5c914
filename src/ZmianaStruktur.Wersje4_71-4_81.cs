/*
 * Moves the database schema from one structure version to the next, one private method per step
 * from 4.71 to 4.81, in the partial class ZmianaStruktur. Every method follows the same frame: it
 * sets the splash text, shows the splash only when pokazujKomunikaty is set, switches analBazy
 * into single mode, applies its changes and then leaves single mode. The changes go either through
 * analBazy helpers (column definitions, primary keys, foreign keys) or through a T-SQL script run
 * on baza inside its own transaction. A false result from a checked step makes the method return
 * false at once, skipping the Hide and DajSingleMode(false) calls at its end. Where a column used
 * by a key must change, the foreign keys are removed first, kept in a list and re-added
 * afterwards.
 */
using System;
using System.Data.SqlClient;
using Infra.Bazy;
using Infra.Formy;
using System.Windows.Forms;
using System.Collections;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Changes SyKlasyfPoz to varchar 15 in FKKlasyfikatoryPozDok and in the four tables that
        /// reference it. The foreign keys are removed first and restored last, because SQL Server
        /// refuses to alter a column while a constraint depends on it.
        /// </summary>
        private bool Wersja4_71()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.71";

            // The splash is only shown in interactive mode, but Hide is called at the end either
            // way.
            if (pokazujKomunikaty)
                splash.Show(); 

            // Every later step runs only after single mode has been granted; if it is refused,
            // nothing is changed.
            if (!analBazy.DajSingleMode(true))
                return false; 

            ArrayList listaDef = new ArrayList();
            ArrayList listaDef2 = new ArrayList();
            ArrayList FKDokPismaPoz = new ArrayList(); 
            ArrayList FKDokPoz = new ArrayList(); 
            ArrayList FKDokPozDodatkowe = new ArrayList();
            ArrayList FKSchematyDef = new ArrayList();

            // Each call keeps the list of KluczeObce it removed from the given child table, so
            // that DodajFK can rebuild the same keys once the column types match again.
            FKDokPismaPoz = analBazy.UsunFKMiedzyTabelami("FKKlasyfikatoryPozDok", "FKDokPismaPoz");
            FKDokPoz = analBazy.UsunFKMiedzyTabelami("FKKlasyfikatoryPozDok", "FKDokPoz");
            FKDokPozDodatkowe = analBazy.UsunFKMiedzyTabelami("FKKlasyfikatoryPozDok", "FKDokPozDodatkowe");
            FKSchematyDef = analBazy.UsunFKMiedzyTabelami("FKKlasyfikatoryPozDok", "FKSchematyDef");

            listaDef.Clear();
            // The parent table gets false as the last argument, while the four referencing tables
            // below get true.
            listaDef.Add(new DefPolTabeli(0, "SyKlasyfPoz", "varchar", 15, 0, 0, "", false));
            analBazy.ZmienDefPol("FKKlasyfikatoryPozDok", listaDef);
            listaDef.Clear();
            listaDef.Add(new DefPolTabeli(0, "SyKlasyfPoz", "varchar", 15, 0, 0, "", true));
            analBazy.ZmienDefPol("FKDokPismaPoz", listaDef);
            listaDef.Clear();
            listaDef.Add(new DefPolTabeli(0, "SyKlasyfPoz", "varchar", 15, 0, 0, "", true));
            analBazy.ZmienDefPol("FKDokPoz", listaDef);
            listaDef.Clear();
            listaDef.Add(new DefPolTabeli(0, "SyKlasyfPoz", "varchar", 15, 0, 0, "", true));
            analBazy.ZmienDefPol("FKDokPozDodatkowe", listaDef);
            listaDef.Clear();
            listaDef.Add(new DefPolTabeli(0, "SyKlasyfPoz", "varchar", 15, 0, 0, "", true));
            analBazy.ZmienDefPol("FKSchematyDef", listaDef);

            // Re-adding the keys has to come after every ZmienDefPol call above; otherwise a key
            // would join a varchar 15 column to one of the old definition.
            analBazy.DodajFK("FKDokPismaPoz", FKDokPismaPoz);
            analBazy.DodajFK("FKDokPoz", FKDokPoz);
            analBazy.DodajFK("FKDokPozDodatkowe", FKDokPozDodatkowe);
            analBazy.DodajFK("FKSchematyDef", FKSchematyDef);

            // This is reached only when single mode was entered, so the splash is hidden before
            // single mode is released.
            splash.Hide(); 

            // The method still reports failure if single mode cannot be left, even though every
            // change has already been applied.
            if (!analBazy.DajSingleMode(false))
                return false; 

            return true;
        }
        /// <summary>
        /// Replaces the columns Kwota1 to Kwota4 in PPKSkladki and PPKKorekty with four named
        /// contribution columns, and adds PodstawaSkladek and two date columns. For each table the
        /// new columns are added before the old ones are dropped.
        /// </summary>
        private bool Wersja4_72()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.72";

            if (pokazujKomunikaty)
                splash.Show(); 

            if (!analBazy.DajSingleMode(true))
                return false; 

            ArrayList listaDef = new ArrayList(); 
            ArrayList listaDef2 = new ArrayList(); 

            listaDef.Clear(); 
            // The ninth argument names the old column (Kwota1 for SkladkaPodZak, and so on), so
            // this add has to run while Kwota1 to Kwota4 still exist.
            listaDef.Add(new DefPolTabeli(5, "SkladkaPodZak", "decimal", 0, 12, 2, "0", false,"Kwota1"));
            listaDef.Add(new DefPolTabeli(6, "SkladkaPodUcz", "decimal", 0, 12, 2, "0", false,"Kwota2"));
            listaDef.Add(new DefPolTabeli(7, "SkladkaDodZak", "decimal", 0, 12, 2, "0", false,"Kwota3"));
            listaDef.Add(new DefPolTabeli(8, "SkladkaDodUcz", "decimal", 0, 12, 2, "0", false,"Kwota4"));
            listaDef.Add(new DefPolTabeli(9, "PodstawaSkladek", "decimal", 0, 12, 2, "0", false));
            listaDef.Add(new DefPolTabeli(10, "DataPrzekazaniaPliku", "datetime", 10, 0, 0, "", true));
            // Both date columns carry 10 as their first argument and true as the eighth, unlike
            // the decimal columns above, which get false.
            listaDef.Add(new DefPolTabeli(10, "DataObliczeniaPodatku", "datetime", 10, 0, 0, "", true));

            // If any column cannot be added, the method stops before the drop below, so the old
            // Kwota columns stay in place.
            if (!analBazy.DodajPolaDoTabeli("PPKSkladki", listaDef))
                return false; 

            // usuń stare pola

            listaDef.Clear(); 
            // For a drop only the column name matters here; the type argument is left empty.
            listaDef.Add(new DefPolTabeli(0, "Kwota1", "", 0, 12, 2, "0", false));
            listaDef.Add(new DefPolTabeli(0, "Kwota2", "", 0, 12, 2, "0", false));
            listaDef.Add(new DefPolTabeli(0, "Kwota3", "", 0, 12, 2, "0", false));
            listaDef.Add(new DefPolTabeli(0, "Kwota4", "", 0, 12, 2, "0", false));

            // The drop follows the add on purpose; the reverse order would lose the columns named
            // in the ninth argument above.
            if (!analBazy.UsunPolaTabeli("PPKSkladki", listaDef))
                return false; 

            // utwórz nowe pola

            listaDef.Clear(); 
            // The same definitions are built again for PPKKorekty, because the list was cleared
            // for the drop.
            listaDef.Add(new DefPolTabeli(5, "SkladkaPodZak", "decimal", 0, 12, 2, "0", false, "Kwota1"));
            listaDef.Add(new DefPolTabeli(6, "SkladkaPodUcz", "decimal", 0, 12, 2, "0", false, "Kwota2"));
            listaDef.Add(new DefPolTabeli(7, "SkladkaDodZak", "decimal", 0, 12, 2, "0", false, "Kwota3"));
            listaDef.Add(new DefPolTabeli(8, "SkladkaDodUcz", "decimal", 0, 12, 2, "0", false, "Kwota4"));
            listaDef.Add(new DefPolTabeli(9, "PodstawaSkladek", "decimal", 0, 12, 2, "0", false));
            listaDef.Add(new DefPolTabeli(10, "DataPrzekazaniaPliku", "datetime", 10, 0, 0, "", true));
            listaDef.Add(new DefPolTabeli(10, "DataObliczeniaPodatku", "datetime", 10, 0, 0, "", true));

            // PPKKorekty is changed only after PPKSkladki has been changed in full.
            if (!analBazy.DodajPolaDoTabeli("PPKKorekty", listaDef))
                return false; 

            // usuń stare pole Kwota1-4 

            listaDef.Clear(); 
            listaDef.Add(new DefPolTabeli(0, "Kwota1", "", 0, 12, 2, "0", false));
            listaDef.Add(new DefPolTabeli(0, "Kwota2", "", 0, 12, 2, "0", false));
            listaDef.Add(new DefPolTabeli(0, "Kwota3", "", 0, 12, 2, "0", false));
            listaDef.Add(new DefPolTabeli(0, "Kwota4", "", 0, 12, 2, "0", false));

            // This is the last structural step; the same Kwota names are dropped from the second
            // table.
            if (!analBazy.UsunPolaTabeli("PPKKorekty", listaDef))
                return false; 

            splash.Hide(); 

            if (!analBazy.DajSingleMode(false))
                return false; 

            return true;
        }
        /// <summary>
        /// Creates the table CZAlgorytmy, adds the columns NrAlgorytmu and CzestotliwoscWyliczania
        /// to CZSkladniki, and links the two tables with a foreign key on NrAlgorytmu.
        /// </summary>
        private bool Wersja4_73()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.73";

            if (pokazujKomunikaty)
                splash.Show(); 

            if (!analBazy.DajSingleMode(true))
                return false; 

            ArrayList listaDef = new ArrayList(); 
            ArrayList listaDef2 = new ArrayList(); 

            //TABELA CZAlgorytmy - nowa tabela

            string sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('CZAlgorytmy')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table CZAlgorytmy(
                    NrAlgorytmu smallint not null,
                    OpisFunkcji varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table CZAlgorytmy
                        add constraint CZAlgorytmy_PK primary key clustered(NrAlgorytmu)

                end
            ";

            // The script is wrapped in "if not exists" on sysobjects, so a repeated run skips both
            // the create and the primary key. ZamknijTransakcje gets true after the script and
            // false when it throws.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                // The full exception text, prefixed with the table name, is kept in
                // ostatniKomunikat even when no message box is shown.
                ostatniKomunikat = "CZAlgorytmy: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            listaDef.Clear(); 
            // NrAlgorytmu gets true as the eighth argument. CzestotliwoscWyliczania gets false and
            // a ninth argument of "1", matching its default.
            listaDef.Add(new DefPolTabeli(4, "NrAlgorytmu", "smallint", 16, 0, 0, "", true));
            listaDef.Add(new DefPolTabeli(7, "CzestotliwoscWyliczania", "smallint", 16, 0, 0, "1", false, "1"));

            if (!analBazy.DodajPolaDoTabeli("CZSkladniki", listaDef))
                return false; 

            listaDef.Clear();
            // The key can only be added after CZAlgorytmy exists and CZSkladniki has the
            // NrAlgorytmu column, which is why it comes last.
            listaDef.Add(new KluczeObce("CZAlgorytmy_CZSkladniki_FK1", "CZAlgorytmy", "NrAlgorytmu", "no action", "no action"));

            if (!analBazy.DodajFK("CZSkladniki", listaDef))
                return false; 
            
            splash.Hide(); 

            if (!analBazy.DajSingleMode(false))
                return false; 

            return true;
        }
        /// <summary>
        /// Makes no structural change: the method only shows the message and enters and leaves
        /// single mode.
        /// </summary>
        private bool Wersja4_74()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.74";

            if (pokazujKomunikaty)
                splash.Show(); 

            if (!analBazy.DajSingleMode(true))
                return false; 

            ArrayList listaDef = new ArrayList(); 
            ArrayList listaDef2 = new ArrayList(); 

            splash.Hide(); 

            if (!analBazy.DajSingleMode(false))
                return false; 

            return true;
        }
        /// <summary>
        /// Replaces StandardRanking in CZLokale with a decimal column Standard, then creates
        /// CZDoplaty.
        /// </summary>
        private bool Wersja4_75()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.75";

            if (pokazujKomunikaty)
                splash.Show(); 

            if (!analBazy.DajSingleMode(true))
                return false; 

            ArrayList listaDef = new ArrayList(); 
            ArrayList listaDef2 = new ArrayList(); 


            //Standard i StandardRanking

            listaDef.Clear(); 
            // The old column is dropped before the new one is added, so nothing from
            // StandardRanking is carried into Standard.
            listaDef.Add(new DefPolTabeli(0, "StandardRanking", "varchar", 0, 0, 0, "", false));

            if (!analBazy.UsunPolaTabeli("CZLokale", listaDef))
                return false; 

            listaDef.Clear(); 
            listaDef.Add(new DefPolTabeli(27, "Standard", "decimal", 0, 5, 2, "0", false));

            if (!analBazy.DodajPolaDoTabeli("CZLokale", listaDef))
                return false; 


            // CZDoplaty is keyed by tenant and premises. It has two separate keys to XSlKth (one
            // for the tenant pair, one for the payer pair) and one key to CZLokale on building,
            // house and premises number. The referenced columns must form a primary or unique key
            // in those tables.
            string sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('CZDoplaty')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table CZDoplaty(
                    SySlowLokatora varchar(3) not null,
                    SyKthLokatora varchar(15) not null,
                    KodBudynku varchar(7) not null,
                    NrDomu varchar(4) not null,
                    NrLokalu varchar(4) not null,
                    RodzajDoplaty varchar(20) not null,
                    KwotaMc decimal(6,2) not null,
                    IloscMcy smallint not null,
                    RokMcOd datetime not null,
                    RokMcDo datetime not null,
                    SySlowPlatnika varchar(3) not null,
                    SyKthPlatnika varchar(15) not null,
                    KontoWN varchar(30) not null default '',
                    KontoMA varchar(30) not null default '',
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table CZDoplaty 
                        add constraint CZDoplaty_PK primary key clustered(SySlowLokatora, SyKthLokatora, KodBudynku, NrDomu, NrLokalu)

                    alter table CZDoplaty
                        add constraint XSlKth_CZDoplaty_FK1 foreign key 
                            (SySlowLokatora, SyKthLokatora)
                        references XSlKth
                            (SySlow, SyKth)
                            on update no action on delete no action
                    alter table CZDoplaty
                        add constraint XSlKth_CZDoplaty_FK2 foreign key 
                            (SySlowPlatnika, SyKthPlatnika)
                        references XSlKth
                            (SySlow, SyKth)
                            on update no action on delete no action
                    alter table CZDoplaty
                        add constraint CZLokale_CZDoplaty_FK1 foreign key 
                            (KodBudynku, NrDomu, NrLokalu)
                        references CZLokale
                            (KodBudynku, NrDomu, NrLokalu)
                            on update no action on delete no action

                end
            ";

            // The table and all three constraints are created in one script inside one
            // transaction. If any constraint fails, ZamknijTransakcje(false) is called and the
            // method returns false.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "CZDoplaty: " + e.ToString();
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
        /// Adds DataObowOd to the primary key of CZLokatorzy. It then gives CZIlosciMc and
        /// CZNaliczeniaMc a DataObowOd column, extends their keys, and widens the three foreign
        /// keys to CZLokatorzy by one column.
        /// </summary>
        private bool Wersja4_76()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.76";

            if (pokazujKomunikaty)
                splash.Show(); 

            if (!analBazy.DajSingleMode(true))
                return false; 

            ArrayList listaDefFKIlosci = new ArrayList(); 
            ArrayList listaDefFKNaliczenia = new ArrayList(); 
            ArrayList listaDefFKWymiary = new ArrayList(); 
            ArrayList listaPK = new ArrayList(); 
            ArrayList listaDef = new ArrayList(); 

            // The child keys must be removed before the parent key changes, because a referenced
            // primary key cannot be dropped while foreign keys point at it.
            listaDefFKIlosci = analBazy.UsunFKMiedzyTabelami("CZLokatorzy", "CZIlosciMc");
            listaDefFKNaliczenia = analBazy.UsunFKMiedzyTabelami("CZLokatorzy", "CZNaliczeniaMc");
            listaDefFKWymiary = analBazy.UsunFKMiedzyTabelami("CZLokatorzy", "CZWymiary");

            // The current key columns are read and one is appended. For example, KodBudynku,
            // NrDomu, NrLokalu, LpLokatora becomes those four plus DataObowOd.
            listaPK = analBazy.DajPKTabeli("CZLokatorzy");
            listaPK.Add("DataObowOd");
            analBazy.ZmienPKTabeli("CZLokatorzy", listaPK);

            listaDef.Clear();
            // The ninth argument "getdate()" goes with a false eighth argument, so the new column
            // has a value for rows that already exist.
            listaDef.Add(new DefPolTabeli(7, "DataObowOd", "datetime", 10, 0, 0, "", false, "getdate()"));

            if (!analBazy.DodajPolaDoTabeli("CZIlosciMc", listaDef))
                return false;

            // The child key gets DataObowOd appended as well, after the column has been added
            // above.
            listaPK = analBazy.DajPKTabeli("CZIlosciMc");
            listaPK.Add("DataObowOd");
            analBazy.ZmienPKTabeli("CZIlosciMc", listaPK);

            // The first stored entry supplies the key name, the referenced table and the rules.
            // The copy only changes the column to DataObowOd, so DodajFK rebuilds one key with one
            // column more. An empty list makes index 0 throw ArgumentOutOfRangeException.
            KluczeObce fk = (KluczeObce)listaDefFKIlosci[0];
            KluczeObce fk2 = new KluczeObce(fk.nazwaKlucza, fk.tabela, "DataObowOd", fk.updateRule, fk.deleteRule);
            listaDefFKIlosci.Add(fk2);

            // The child table must already hold DataObowOd, so this call comes after
            // DodajPolaDoTabeli and ZmienPKTabeli for the same table.
            analBazy.DodajFK("CZIlosciMc", listaDefFKIlosci);

            listaDef.Clear();
            listaDef.Add(new DefPolTabeli(7, "DataObowOd", "datetime", 10, 0, 0, "", false, "getdate()"));

            if (!analBazy.DodajPolaDoTabeli("CZNaliczeniaMc", listaDef))
                return false;

            listaPK = analBazy.DajPKTabeli("CZNaliczeniaMc");
            listaPK.Add("DataObowOd");
            analBazy.ZmienPKTabeli("CZNaliczeniaMc", listaPK);

            fk = (KluczeObce)listaDefFKNaliczenia[0];
            fk2 = new KluczeObce(fk.nazwaKlucza, fk.tabela, "DataObowOd", fk.updateRule, fk.deleteRule);
            listaDefFKNaliczenia.Add(fk2);

            analBazy.DodajFK("CZNaliczeniaMc", listaDefFKNaliczenia);

            // CZWymiary gets no new column. Its existing DataZmianyWymiaru is paired with the
            // extra parent key column instead.
            fk = (KluczeObce)listaDefFKWymiary[0];
            fk2 = new KluczeObce(fk.nazwaKlucza, fk.tabela, "DataZmianyWymiaru", fk.updateRule, fk.deleteRule);
            listaDefFKWymiary.Add(fk2);

            analBazy.DodajFK("CZWymiary", listaDefFKWymiary);


            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
        /// <summary>
        /// Returns CZLokatorzy and its child tables to a four-column lokator key. It moves
        /// DataObowOd, RodzajWpisu, IloscOsob and the three norms into the new history table
        /// CZLokatorzyZmiany, then drops those columns from CZLokatorzy.
        /// </summary>
        private bool Wersja4_77()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.77";

            if (pokazujKomunikaty)
                splash.Show(); 

            if (!analBazy.DajSingleMode(true))
                return false; 

            ArrayList listaDef = new ArrayList(); 
            ArrayList listaDefFKNaliczenia = new ArrayList(); 
            ArrayList listaDefFKIlosci = new ArrayList(); 
            ArrayList listaDefFKWymiary = new ArrayList(); 
            ArrayList listaPK = new ArrayList(); 

            // As in 4.76, the child keys are removed first so that the primary key of CZLokatorzy
            // can be replaced.
            listaDefFKNaliczenia = analBazy.UsunFKMiedzyTabelami("CZLokatorzy", "CZNaliczeniaMc");
            listaDefFKIlosci = analBazy.UsunFKMiedzyTabelami("CZLokatorzy", "CZIlosciMc");
            listaDefFKWymiary = analBazy.UsunFKMiedzyTabelami("CZLokatorzy", "CZWymiary");

            // The key is set explicitly rather than read and trimmed: KodBudynku, NrDomu,
            // NrLokalu, LpLokatora.
            listaPK.Clear();
            listaPK.Add("KodBudynku");
            listaPK.Add("NrDomu");
            listaPK.Add("NrLokalu");
            listaPK.Add("LpLokatora");
            analBazy.ZmienPKTabeli("CZLokatorzy", listaPK);

            
            //CZNaliczeniaMc-zmiana PK i usunięcie pola
            listaPK.Clear();
            listaPK.Add("Rok");
            listaPK.Add("Mc");
            listaPK.Add("KodBudynku");
            listaPK.Add("NrDomu");
            listaPK.Add("NrLokalu");
            listaPK.Add("LpLokatora");
            listaPK.Add("NrDowodu");
            listaPK.Add("KodSkladnika");
            listaPK.Add("RokKorygowany");
            listaPK.Add("McKorygowany");

            // The ten columns listed here do not include DataObowOd, so the column is no longer
            // part of the key and can be dropped below.
            analBazy.ZmienPKTabeli("CZNaliczeniaMC",listaPK);

            //Zmiana struktury tabeli CZNaliczeniaMc 
            listaDef.Clear();
            listaDef.Add(new DefPolTabeli(0, "DataObowOd", "", 0, 0, 0, "", false));
            

            if (!analBazy.UsunPolaTabeli("CZNaliczeniaMc", listaDef))
                return false;

            // The final entry of the stored key is removed, leaving a key one column shorter to
            // match the four-column parent key. With an empty list, Count - 1 is -1 and
            // RemoveRange throws.
            listaDefFKNaliczenia.RemoveRange(listaDefFKNaliczenia.Count - 1, 1);//usunięcie zbędnego FK
            analBazy.DodajFK("CZNaliczeniaMC", listaDefFKNaliczenia);


            //CZIlosciMc zmiana PK i zmiana struktury (usunięcie pola)
            listaPK.Clear();
            listaPK.Add("Rok");
            listaPK.Add("Mc");
            listaPK.Add("KodBudynku");
            listaPK.Add("NrDomu");
            listaPK.Add("NrLokalu");
            listaPK.Add("LpLokatora");

            // CZIlosciMc goes back to the six columns from Rok to LpLokatora before its DataObowOd
            // column is dropped.
            analBazy.ZmienPKTabeli("CZIlosciMC", listaPK);

            listaDef.Clear();
            listaDef.Add(new DefPolTabeli(0, "DataObowOd", "", 0, 0, 0, "", false));

            if (!analBazy.UsunPolaTabeli("CZIlosciMc", listaDef))
                return false;

            // The same trim is applied to each child key before DodajFK rebuilds it against the
            // four-column parent key.
            listaDefFKIlosci.RemoveRange(listaDefFKIlosci.Count - 1, 1); //usunięcie zbędnego FK
            analBazy.DodajFK("CZIlosciMC", listaDefFKIlosci);

            // CZWymiary has no column to drop, only its key to shorten.
            listaDefFKWymiary.RemoveRange(listaDefFKWymiary.Count - 1, 1); //usunięcie zbędnego FK
            analBazy.DodajFK("CZWymiary", listaDefFKWymiary);


            //utworzenie tabeli CZLokatorzyZmiany

            string sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('CZLokatorzyZmiany')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table CZLokatorzyZmiany(
                    KodBudynku varchar(7) not null,
                    NrDomu varchar(4) not null,
                    NrLokalu varchar(4) not null,
                    LpLokatora smallint not null,
                    DataObowOd datetime not null,
                    RodzajWpisu varchar(2) not null,
                    IloscOsob smallint not null,
                    NormaZW decimal(16,2) not null,
                    NormaCW decimal(16,2) not null,
                    NormaCO decimal(16,2) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table CZLokatorzyZmiany
                        add constraint CZLokatorzyZmiany_PK primary key clustered(KodBudynku, NrDomu, NrLokalu, LpLokatora, DataObowOd)

                    alter table CZLokatorzyZmiany
                        add constraint CZLokatorzy_CZLokatorzyZmiany_FK1 foreign key 
                            (KodBudynku, NrDomu, NRLokalu, LpLokatora)
                        references CZLokatorzy
                            (KodBudynku, NrDomu, NRLokalu, LpLokatora)
                            on update cascade on delete cascade

                    exec('insert into CZLokatorzyZmiany (KodBudynku, NrDomu, NrLokalu, LpLokatora, DataObowOd, RodzajWpisu, IloscOsob, NormaZW, NormaCW, NormaCO, Oper, DataCzas)
                        select KodBudynku, NrDomu, NrLokalu, LpLokatora, DataObowOd, RodzajWpisu, IloscOsob, NormaZW, NormaCW, NormaCO, Oper, DataCzas from CZLokatorzy')
                end
            ";

            // The create, the cascading key to CZLokatorzy and the data copy run in one
            // transaction. The copy sits inside exec so it is compiled only when that branch runs,
            // after the table exists. If CZLokatorzyZmiany already exists, the copy is skipped.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "CZLokatorzyZmiany: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            //Zmiana struktury tabeli CZLokatorzy (usunięcie pól)
            listaDef.Clear();
            // These columns are dropped only after the copy above has committed; the reverse order
            // would lose their values.
            listaDef.Add(new DefPolTabeli(0, "DataObowOd", "", 0, 0, 0, "", false));
            listaDef.Add(new DefPolTabeli(0, "RodzajWpisu", "", 0, 0, 0, "", false));
            listaDef.Add(new DefPolTabeli(0, "IloscOsob", "", 0, 0, 0, "", false));
            listaDef.Add(new DefPolTabeli(0, "NormaZW", "", 0, 0, 0, "", false));
            listaDef.Add(new DefPolTabeli(0, "NormaCW", "", 0, 0, 0, "", false));
            listaDef.Add(new DefPolTabeli(0, "NormaCO", "", 0, 0, 0, "", false));

            if (!analBazy.UsunPolaTabeli("CZLokatorzy", listaDef))
                return false;


            splash.Hide(); 

            if (!analBazy.DajSingleMode(false))
                return false; 

            return true;
        }
        /// <summary>
        /// Adds export columns to KPKOP_PPK, redefines its primary key, and creates three PPK
        /// tables: KPKOP_PPKInfo, KPSlPPK and KPKOP_PPKInneRachunki.
        /// </summary>
        private bool Wersja4_78() //PPK- modyfikacje i korekty modułu PPK
        {
            splash.Napis = "Zmieniam struktury do wersji 4.78";

            if (pokazujKomunikaty)
                splash.Show(); 

            if (!analBazy.DajSingleMode(true))
                return false; 

            ArrayList listaDef = new ArrayList();
            ArrayList listaDefPK = new ArrayList();
            ArrayList listaDefFK = new ArrayList();



            listaDef.Clear();
            // NrEksportu gets false with a ninth argument of "0"; DataEksportu gets true and no
            // ninth argument.
            listaDef.Add(new DefPolTabeli(5, "NrEksportu", "int", 32, 0, 0, "0", false, "0"));
            listaDef.Add(new DefPolTabeli(6, "DataEksportu", "datetime", 10, 0, 0, "", true));

            if (!analBazy.DodajPolaDoTabeli("KPKOP_PPK", listaDef))
                return false;


            //Zmiana PK tabelki "KPKOP_PPK"
            listaDefPK.Clear();
            // The key is set to these four columns whatever it held before.
            listaDefPK.Add("NrEwid");
            listaDefPK.Add("IdPPK");
            listaDefPK.Add("DataPrzystapieniaZmiany");
            listaDefPK.Add("Zdarzenie");

            analBazy.ZmienPKTabeli("KPKOP_PPK", listaDefPK);


            // Each table is created in its own script and transaction. If a later one fails, the
            // earlier ones stay created, and a rerun skips them through the "if not exists" test.
            string sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('KPKOP_PPKInfo')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table KPKOP_PPKInfo(
                    NrEwid int not null,
                    Nazwisko varchar(50) not null,
                    Imie varchar(15) not null,
                    Imie2 varchar(15) not null,
                    Obywatelstwo varchar(2) not null, 
                    PESEL varchar(11) not null,
                    Plec char(1) not null,
                    TypDokTozsamosciXkop varchar(7) not null,
                    NrDokTozsamosci varchar(15) not null,
                    NrKadrowy varchar(255) not null,
                    AdStalyKraj varchar(2) not null,
                    AdStalyMiejscowosc varchar(30) not null,
                    AdStalyKodPocztowy varchar(15) not null,
                    AdStalyUlica varchar(50) not null,
                    AdStalyNrDomu varchar(10)not null,
                    AdStalyNrMieszkania varchar(10) not null,
                    AdSKorespKraj varchar(2) not null,
                    AdSKorespMiejscowosc varchar(30) not null,
                    AdSKorespKodPocztowy varchar(10) not null,
                    AdKorespUlica varchar(50) not null,
                    AdKorespNrDomu varchar(10) not null,
                    AdkoresNrMieszkania varchar(10) not null,
                    InneInformacje varchar(255) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table KPKOP_PPKInfo
                        add constraint KPKOP_PPKInfo_PK primary key clustered(NrEwid)

                    alter table KPKOP_PPKInfo
                        add constraint KPKOP_KPKOP_PPKInfo_FK1 foreign key 
                            (NrEwid)
                        references KPKOP
                            (NrEwid)
                            on update cascade on delete cascade
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPKOP_PPKInfo: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The dictionary table has only a primary key on PPKId and no foreign keys.
            sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('KPSlPPK')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table KPSlPPK(
                    PPKId varchar(20) not null,
                    PPKNazwa varchar(80) not null,
                    Uwagi varchar(80) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table KPSlPPK
                        add constraint KPSlPPK_PK primary key clustered(PPKId)
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPSlPPK: " + e.ToString();
                if (pokazujKomunikaty)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The key NrEwid, DataOswiadczenia, NrRachunkuPPK allows several accounts per person
            // and per declaration date. Deleting or renumbering a KPKOP row cascades here.
            sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('KPKOP_PPKInneRachunki')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table KPKOP_PPKInneRachunki(
                    NrEwid int not null,
                    DataOswiadczenia datetime not null,
                    NrRachunkuPPK varchar(50) not null,
                    NIPPodmiotuPPK varchar(13) not null,
                    NazwaPodmiotuPPK varchar(50) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table KPKOP_PPKInneRachunki
                        add constraint KPKOP_PPKInneRachunki_PK primary key clustered(NrEwid, DataOswiadczenia, NrRachunkuPPK)

                    alter table KPKOP_PPKInneRachunki
                        add constraint KPKOP_KPKOP_PPKInneRachunki_FK1 foreign key 
                            (NrEwid)
                        references KPKOP
                            (NrEwid)
                            on update cascade on delete cascade
                end
            ";

            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception e)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "KPKOP_PPKInneRachunki: " + e.ToString();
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
        /// Makes no structural change: the method only shows the message and enters and leaves
        /// single mode.
        /// </summary>
        private bool Wersja4_79()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.79";

            if (pokazujKomunikaty)
                splash.Show(); 

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList listaDef = new ArrayList();

            splash.Hide(); 

            if (!analBazy.DajSingleMode(false))
                return false; 

            return true;
        }
        /// <summary>
        /// Replaces the datetime columns RokMcOd and RokMcDo in CZDoplaty with separate year and
        /// month integers. The start year and month are then added to the primary key.
        /// </summary>
        private bool Wersja4_80()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.80";

            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList listaDef = new ArrayList();

            //Usunięcie pól RokMc...
            listaDef.Clear();
            // The old columns are dropped before the new ones are added, so no values are carried
            // from them into RokOd and the others.
            listaDef.Add(new DefPolTabeli(0, "RokMcOd", "", 0, 0, 0, "", false));
            listaDef.Add(new DefPolTabeli(0, "RokMcDo", "", 0, 0, 0, "", false));

            if (!analBazy.UsunPolaTabeli("CZDoplaty", listaDef))
                return false;

            //Utworzenie pól RokOd RokDo
            listaDef.Clear();
            // Each new int column gets "0" as its ninth argument.
            listaDef.Add(new DefPolTabeli(6, "RokOd", "int", 0, 0, 0, "", false, "0"));
            listaDef.Add(new DefPolTabeli(7, "McOd", "int", 0, 0, 0, "", false, "0"));
            listaDef.Add(new DefPolTabeli(8, "RokDo", "int", 0, 0, 0, "", false, "0"));
            listaDef.Add(new DefPolTabeli(9, "McDo", "int", 0, 0, 0, "", false, "0"));

            if (!analBazy.DodajPolaDoTabeli("CZDoplaty", listaDef))
                return false;

            listaDef.Clear();
            // The key read here is extended, not replaced. For a table with the key from 4.75, the
            // five columns SySlowLokatora to NrLokalu become seven with RokOd and McOd.
            listaDef = analBazy.DajPKTabeli("CZDoplaty");
            listaDef.Add("RokOd");
            listaDef.Add("McOd");

            // The key change must follow DodajPolaDoTabeli, because RokOd and McOd have to exist
            // before they can join the key.
            if (!analBazy.ZmienPKTabeli("CZDoplaty", listaDef))
                return false;


            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
        /// <summary>
        /// Changes KodSkladnika to varchar 8 in CZSkladniki and in the three tables that reference
        /// it. The foreign keys are dropped before the change and restored after it, because a
        /// column used by a constraint cannot be altered.
        /// </summary>
        private bool Wersja4_81()
        {
            splash.Napis = "Zmieniam struktury do wersji 4.81";

            if (pokazujKomunikaty)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList listaDef = new ArrayList();
            ArrayList FKCZCennikiBudynki = new ArrayList();
            ArrayList FKCZNaliczeniaMc = new ArrayList();
            ArrayList FKCZWymiary = new ArrayList();


            // The removed keys are kept per child table and passed back unchanged to DodajFK
            // below.
            FKCZCennikiBudynki = analBazy.UsunFKMiedzyTabelami("CZSkladniki", "CZCennikiBudynki");
            FKCZNaliczeniaMc = analBazy.UsunFKMiedzyTabelami("CZSkladniki", "CZNaliczeniaMc");
            FKCZWymiary = analBazy.UsunFKMiedzyTabelami("CZSkladniki", "CZWymiary");

            listaDef.Clear();
            // The parent is changed first, then each child with the same definition, so every pair
            // of columns matches before the keys return.
            listaDef.Add(new DefPolTabeli(0, "KodSkladnika", "varchar", 8, 0, 0, "", false));

            if (!analBazy.ZmienDefPol("CZSkladniki", listaDef))
                return false;

            listaDef.Clear();
            listaDef.Add(new DefPolTabeli(0, "KodSkladnika", "varchar", 8, 0, 0, "", false));

            if (!analBazy.ZmienDefPol("CZCennikiBudynki", listaDef))
                return false;

            listaDef.Clear();
            listaDef.Add(new DefPolTabeli(0, "KodSkladnika", "varchar", 8, 0, 0, "", false));

            if (!analBazy.ZmienDefPol("CZNaliczeniaMc", listaDef))
                return false;

            listaDef.Clear();
            listaDef.Add(new DefPolTabeli(0, "KodSkladnika", "varchar", 8, 0, 0, "", false));

            if (!analBazy.ZmienDefPol("CZWymiary", listaDef))
                return false;


            // Each re-added key is checked; a failure returns false, and the keys after it are not
            // restored.
            if (!analBazy.DodajFK("CZCennikiBudynki", FKCZCennikiBudynki))
                return false;
            if (!analBazy.DodajFK("CZNaliczeniaMc", FKCZNaliczeniaMc))
                return false;
            if (!analBazy.DodajFK("CZWymiary", FKCZWymiary))
                return false;



            // Hide runs only after every key has been restored, just before single mode is
            // released.
            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;

            return true;
        }
    }
}

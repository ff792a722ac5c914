/*
 * Upgrades the database structure one version at a time, with each Wersja method applying one
 * version's changes: adding or redefining columns, replacing primary and foreign keys, creating a
 * table, and seeding 2020 tax form rows from earlier templates. A step sets the splash caption and
 * shows the splash when pokazujKomunikaty is set. It then calls analBazy.DajSingleMode(true),
 * makes its changes, hides the splash and calls DajSingleMode(false), returning false once a
 * checked analBazy call returns false. Structural changes go through analBazy. Data changes send
 * SQL through baza with positional parameters given as value, DbType and size triples.
 */
using System;
using System.Collections;
using System.Data;
using Infra.Bazy;
using System.Windows.Forms;
using Infra.Formy;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Re-creates foreign keys from kluczeObce, whose elements must arrive grouped by
        /// nazwaKlucza, one element per key column. nazwyTabel is read in parallel by index, so it
        /// needs at least as many entries as kluczeObce. Each run of consecutive elements with the
        /// same key name goes to analBazy.DodajFK in one call, on the table held in the run's first
        /// tabela, and each element's tabela is replaced by its nazwyTabel entry. Example: names A,
        /// A, B with tabela T1, T1, T2 and nazwyTabel X, Y, Z give DodajFK(T1, [A:X, A:Y]) and then
        /// DodajFK(T2, [B:Z]). An empty kluczeObce makes no call.
        /// </summary>
        private void PrzywrocFKDoTabel(ArrayList nazwyTabel, ArrayList kluczeObce, string wersja)
        {
            splash.Napis = "Zmieniam struktury do wersji " + wersja + " (Przywróć FK)";

            // wszystkie klucze powinny zawierać taką samą ilość ElementówFK
            // wyznaczę ElementyFK z pierwszego klucza

            string nazwaTabelaWgFK = "";    // tabela wg definicji 
            string nazwaKlucza = "";        // nazwa klucza obcego wszystkich bie. elementów
            if (kluczeObce.Count > 0)
            {
                nazwaKlucza = ((KluczeObce)kluczeObce[0]).nazwaKlucza;
                nazwaTabelaWgFK = ((KluczeObce)kluczeObce[0]).tabela;
            }

            ArrayList klucze = new ArrayList();
            // Invariant: klucze holds the elements read so far for the key named nazwaKlucza, and
            // nazwaTabelaWgFK is the tabela its first element had before being overwritten.
            for (int nrRekordu = 0; nrRekordu < kluczeObce.Count; nrRekordu++)
            {
                KluczeObce ko = ((KluczeObce)kluczeObce[nrRekordu]);

                // czy to jest kolenty element    
                if (ko.nazwaKlucza != nazwaKlucza)
                // zapisz wszystkie elementy obecnego klucza
                {
                    // A group is sent only when its first element had a non-empty tabela and at
                    // least one element was collected; otherwise it is dropped without a call.
                    if (!string.IsNullOrEmpty(nazwaTabelaWgFK) && klucze.Count > 0)
                    {
                        analBazy.DodajFK(nazwaTabelaWgFK, klucze);
                    }

                    // to jest nowy element - ustaw wzorzec
                    nazwaKlucza = ko.nazwaKlucza;
                    nazwaTabelaWgFK = ko.tabela;
                    klucze.Clear();
                }
                // The overwrite happens after nazwaTabelaWgFK was captured, so the group keeps the
                // first element's table while each element carries its own entry from nazwyTabel.
                ko.tabela = nazwyTabel[nrRekordu].ToString();
                klucze.Add(ko);
            }

            // zapisz ostatni element z odczytanych
            if (!string.IsNullOrEmpty(nazwaTabelaWgFK) && klucze.Count > 0)
            {
                analBazy.DodajFK(nazwaTabelaWgFK, klucze);
            }
        }


        /// <summary>
        /// Links CZWymiary to CZLokatorzyZmiany with a five-column cascading foreign key. First it
        /// adds the CZLokatorzyZmiany rows that existing CZWymiary rows need. For each CZWymiary
        /// row without a CZLokatorzyZmiany row that matches KodBudynku, NrDomu, NrLokalu and
        /// LpLokatora and has DataObowOd equal to its DataZmianyWymiaru, it inserts one, copying
        /// IloscOsob and the norms from the latest row dated on or before that date. The key
        /// between CZLokatorzy and CZWymiary is then removed and the new key added.
        /// </summary>
        private bool Wersja4_89()
        {

            splash.Napis = "Zmieniam struktury do wersji 4.89";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }
            #region Wykonanie

            // If single mode cannot be set, the step returns false before any change.
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList tb = new ArrayList();
            tb = analBazy.DajFKTabeli("CZWymiary");

            bool istnieje = false;
            // ToUpper makes the table name comparison case-insensitive; any one matching key in
            // the list sets istnieje.
            foreach (KluczeObce fk in tb)
            {
                istnieje = istnieje || (fk.tabela.ToUpper() == "CZLOKATORZYZMIANY");
            }

            // The target key is already present, so the step reports success without inserting
            // rows or changing keys.
            if (istnieje) return true;


            DataTable wym = new DataTable();
            wym = baza.PolDajDT_DA("select * from CZWymiary");
            foreach(DataRow dr in wym.Rows)
            {
                // Exact-date match on the four key columns plus DataObowOd; a count above zero
                // means the row the new key needs already exists. LpLokatora is parsed to int and
                // sent as Int16.
                bool istniala = baza.PolDajInt("select count(*) from CZLokatorzyZmiany " +
                    " where KodBudynku=@0 and NrDomu=@1 and NrLokalu=@2 and LpLokatora=@3 and DataObowOd=@4",
                    dr["KodBudynku"].ToString(), DbType.String, dr["KodBudynku"].ToString().Length,
                    dr["NrDomu"].ToString(), DbType.String, dr["NrDomu"].ToString().Length,
                    dr["NrLokalu"].ToString(), DbType.String, dr["NrLokalu"].ToString().Length,
                    int.Parse(dr["LpLokatora"].ToString()), DbType.Int16, 16,
                    DateTime.Parse(dr["DataZmianyWymiaru"].ToString()), DbType.DateTime, 10)>0;

                DataTable lok = new DataTable();
                // Latest row effective on or before the change date: with rows dated t1 < t2 <=
                // DataZmianyWymiaru, Top(1) with order by DataObowOd desc picks t2. It is read for
                // every row but used only when no exact match exists.
                lok = baza.PolDajDT_DA("select Top(1) * from CZLokatorzyZmiany " +
                    " where KodBudynku=@0 and NrDomu=@1 and NrLokalu=@2 and LpLokatora=@3 and DataObowOd<=@4 order by DataObowOd desc",
                    dr["KodBudynku"].ToString(), DbType.String, dr["KodBudynku"].ToString().Length,
                    dr["NrDomu"].ToString(), DbType.String, dr["NrDomu"].ToString().Length,
                    dr["NrLokalu"].ToString(), DbType.String, dr["NrLokalu"].ToString().Length,
                    int.Parse(dr["LpLokatora"].ToString()), DbType.Int16, 16,
                    DateTime.Parse(dr["DataZmianyWymiaru"].ToString()), DbType.DateTime, 10);

                // These zeros are inserted as they stand when no earlier CZLokatorzyZmiany row
                // exists for these key values.
                decimal normaZW = 0m;
                decimal normaZW2 = 0m;
                decimal normaCO = 0m;
                int ilosc = 0;
                if (!istniala)
                {
                    if (lok.Rows.Count > 0)
                    {
                        normaZW = decimal.Parse(lok.Rows[0]["NormaZW"].ToString());
                        // The NormaCW value is carried in normaZW2 and written back to the NormaCW
                        // column.
                        normaZW2 = decimal.Parse(lok.Rows[0]["NormaCW"].ToString());
                        normaCO = decimal.Parse(lok.Rows[0]["NormaCO"].ToString());
                        ilosc = int.Parse(lok.Rows[0]["IloscOsob"].ToString());
                    }
                        
                    // The new row takes DataZmianyWymiaru as DataObowOd, fixed RodzajWpisu '11'
                    // and Oper 'GenerSQL', and DataCzas from getdate(); parameters @0 to @8 follow
                    // the order of the triples below.
                    baza.PolBezW("insert into CZLokatorzyZmiany (KodBudynku, NrDomu, NrLokalu, " +
                        " LpLokatora, DataObowOd,RodzajWpisu,  " +
                        " IloscOsob, NormaZW, NormaCW, NormaCO, Oper, DataCzas) values" +
                        " (@0, @1, @2, @3, @4, '11', @5, @6, @7, @8, 'GenerSQL', getdate())",
                    dr["KodBudynku"].ToString(), DbType.String, dr["KodBudynku"].ToString().Length,
                    dr["NrDomu"].ToString(), DbType.String, dr["NrDomu"].ToString().Length,
                    dr["NrLokalu"].ToString(), DbType.String, dr["NrLokalu"].ToString().Length,
                    int.Parse(dr["LpLokatora"].ToString()), DbType.Int16, 16,
                    DateTime.Parse(dr["DataZmianyWymiaru"].ToString()), DbType.DateTime, 10,
                    ilosc, DbType.Int16, 16,
                    new Paczka(normaZW, (byte)16, (byte)2), DbType.Decimal, 16,
                    new Paczka(normaZW2, (byte)16, (byte)2), DbType.Decimal, 16,
                    new Paczka(normaCO, (byte)16, (byte)2), DbType.Decimal, 16
                    );
                }
            }

            // Any exception from removing the old key is swallowed, so the new key is still added.
            try
            {
                analBazy.UsunFKMiedzyTabelami("CZLokatorzy", "CZWymiary");
            }
            catch { }

            // tb is reused for the new key definition: five entries sharing one key name, one per
            // column, each with cascade for update and delete.
            tb.Clear();
            tb.Add(new KluczeObce("CZWymiary_CZLokatorzyZmiany_FK1", "CZLokatorzyZmiany", "KodBudynku", "cascade", "cascade"));
            tb.Add(new KluczeObce("CZWymiary_CZLokatorzyZmiany_FK1", "CZLokatorzyZmiany", "NrDomu", "cascade", "cascade"));
            tb.Add(new KluczeObce("CZWymiary_CZLokatorzyZmiany_FK1", "CZLokatorzyZmiany", "NrLokalu", "cascade", "cascade"));
            tb.Add(new KluczeObce("CZWymiary_CZLokatorzyZmiany_FK1", "CZLokatorzyZmiany", "LpLokatora", "cascade", "cascade"));
            tb.Add(new KluczeObce("CZWymiary_CZLokatorzyZmiany_FK1", "CZLokatorzyZmiany", "DataZmianyWymiaru", "cascade", "cascade"));

            // The key is added after the inserts, so each existing CZWymiary row already has its
            // matching CZLokatorzyZmiany row when the key is created.
            if (!analBazy.DodajFK("CZWymiary", tb))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Adds column KodObliczen, char of length 1 with default 'S', to CZNaliczeniaMc.
        /// </summary>
        private bool Wersja4_90()
        {

            splash.Napis = "Zmieniam struktury do wersji 4.90";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            // Default values are passed as SQL text, so text defaults carry their own quotes, as
            // in "'S'", while numeric ones such as "0" do not.
            ArrayList pola = new ArrayList();
            pola.Clear();
            pola.Add(new DefPolTabeli(25, "KodObliczen", "char", 1, 0, 0, "'S'", false));
            if (!analBazy.DodajPolaDoTabeli("CZNaliczeniaMc", pola))
                return false;

            splash.Hide();
        if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Redefines SySlowPlatnika as varchar of 3 and SyKthPlatnika as varchar of 15 in CZDoplaty
        /// through ZmienDefPol, both with the final flag true.
        /// </summary>
        private bool Wersja4_91()
        {

            splash.Napis = "Zmieniam struktury do wersji 4.91";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();
            pola.Clear();

            // ZmienDefPol calls in these steps pass 0 as the first DefPolTabeli argument, while
            // DodajPolaDoTabeli calls pass a number.
            pola.Add(new DefPolTabeli(0, "SySlowPlatnika", "varchar", 3, 0, 0, "", true));
            pola.Add(new DefPolTabeli(0, "SyKthPlatnika", "varchar", 15, 0, 0, "", true));

            if (!analBazy.ZmienDefPol("CZDoplaty", pola))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Adds five columns to KPStaleSkladniki. Then it handles three forms for 2020: PIT-11
        /// template 26, PIT-4R template 10 and PIT-8AR template 9. For each, it registers the form
        /// in XSlFormularzePodatkowe and copies the KPTPrzychPIT rows of the 2019 template (25, 9
        /// and 8) under the new year and template. A form is handled only when KPTPrzychPIT has no
        /// row for it yet, so a rerun does not duplicate rows.
        /// </summary>
        private bool Wersja4_92()
        {

            splash.Napis = "Zmieniam struktury do wersji 4.92";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();
            pola.Clear();
            pola.Add(new DefPolTabeli(13, "IloscMiesiecy", "smallint", 1, 0, 0, "0", false));
            pola.Add(new DefPolTabeli(14, "RokMcOstOper", "datetime", 10, 0, 0, "", true));
            pola.Add(new DefPolTabeli(15, "NrListyOstOper", "smallint", 1, 0, 0, "0", false));
            pola.Add(new DefPolTabeli(16, "WartoscPoOperacji", "decimal", 0, 10, 2, "0", false));
            pola.Add(new DefPolTabeli(17, "Komentarz", "varchar", 40, 0, 0, "''", false));
            if (!analBazy.DodajPolaDoTabeli("KPStaleSkladniki", pola))
                return false;

            DataTable dt = new DataTable();
            dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2020 and SymbPit='PIT-11' and NumerWzoru=26");

            // The guard looks at KPTPrzychPIT, not XSlFormularzePodatkowe, so the if not exists
            // inside the SQL keeps a form already registered by an earlier run that stopped from
            // being inserted twice.
            if (dt.Rows.Count <= 0)
            {
                //najpierw aktualizuj model formularza
                string sql = @"if not exists 
                (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-11' and Rok = 2020 and NumerWzoru = 26)
                insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, 
                    McOd, Opis, ProgramObslugi, Oper, DataCzas) 
                values
                ('PIT-11', 2020, 26, 12, 'Deklaracja roczna o pobranych zaliczkach na podatek dochodowy', 'ePodatnik', 'Instalacja', getdate())";
                baza.PolBezW(sql);

                // When the 2019 template has no rows, only the form is registered.
                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2019 and SymbPit='PIT-11' and NumerWzoru=25");

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string kodprzychodu = dt.Rows[i]["KodPrzych"].ToString();
                    // A NULL NrPolaPrzych is read as -1 here and written back as NULL.
                    int nrpolaprzych = dt.Rows[i]["NrPolaPrzych"] == DBNull.Value ? -1 : int.Parse(dt.Rows[i]["NrPolaPrzych"].ToString());

                    // The size for @1 is 1 when NULL is sent and 2 otherwise; each copied row
                    // keeps KodPrzych and NrPolaPrzych and gets Oper 'INSTALACJA'.
                    baza.PolBezW(@"insert into KPTPrzychPIT(Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                                    values (2020, @0, 'PIT-11', 26, @1," +
                                                      " 'INSTALACJA', GetDate())",
                        kodprzychodu, DbType.AnsiString, kodprzychodu.Length,
                        (nrpolaprzych < 0 ? DBNull.Value : (object)nrpolaprzych), DbType.Int16, (nrpolaprzych<0?1:2));
                }
            }

            dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2020 and SymbPit='PIT-4R' and NumerWzoru=10");

            if (dt.Rows.Count <= 0)
            {
                //najpierw aktualizuj model formularza
                string sql = @"if not exists 
                (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-4R' and Rok = 2020 and NumerWzoru = 10)
                insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, 
                    McOd, Opis, ProgramObslugi, Oper, DataCzas) 
                values
                ('PIT-4R', 2020, 10, 12, 'Deklaracja roczna o zaliczkach na podatek dochodowy', 'ePodatnik', 'Instalacja', getdate())";
                baza.PolBezW(sql);

                // The descending order only sets the order in which rows are inserted.
                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2019 and SymbPit='PIT-4R' and NumerWzoru=9 order by NrPolaPrzych desc");

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string kodprzychodu = dt.Rows[i]["KodPrzych"].ToString();
                    int nrpolaprzych = dt.Rows[i]["NrPolaPrzych"] == DBNull.Value ? -1 : int.Parse(dt.Rows[i]["NrPolaPrzych"].ToString());

                    baza.PolBezW(@"insert into KPTPrzychPIT(Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                                    values (2020, @0, 'PIT-4R', 10, @1," +
                                                    " 'INSTALACJA', GetDate())",
                        kodprzychodu, DbType.AnsiString, kodprzychodu.Length,
                        (nrpolaprzych < 0 ? DBNull.Value : (object)nrpolaprzych), DbType.Int16, (nrpolaprzych < 0 ? 1 : 2));
                }
            }

            dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2020 and SymbPit='PIT-8AR' and NumerWzoru=9");

            if (dt.Rows.Count <= 0)
            {
                //najpierw aktualizuj model formularza
                string sql = @"if not exists 
                (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-8AR' and Rok = 2020 and NumerWzoru = 9)
                insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, 
                    McOd, Opis, ProgramObslugi, Oper, DataCzas) 
                values
                ('PIT-8AR', 2020, 9, 12, 'Deklaracja roczna o zryczałtowanym podatku dochodowym', 'ePodatnik', 'Instalacja', getdate())";
                baza.PolBezW(sql);

                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2019 and SymbPit='PIT-8AR' and NumerWzoru=8 order by NrPolaPrzych desc");

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string kodprzychodu = dt.Rows[i]["KodPrzych"].ToString();
                    int nrpolaprzych = dt.Rows[i]["NrPolaPrzych"] == DBNull.Value ? -1 : int.Parse(dt.Rows[i]["NrPolaPrzych"].ToString());

                    baza.PolBezW(@"insert into KPTPrzychPIT(Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                                    values (2020, @0, 'PIT-8AR', 9, @1," +
                                                    " 'INSTALACJA', GetDate())",
                        kodprzychodu, DbType.AnsiString, kodprzychodu.Length,
                        (nrpolaprzych < 0 ? DBNull.Value : (object)nrpolaprzych), DbType.Int16, (nrpolaprzych < 0 ? 1 : 2));
                }
            }


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Adds sixteen columns to CRMZlecPoz in one DodajPolaDoTabeli call: varchar columns
        /// default to '' and int or bit columns to 0, all with the flag false.
        /// </summary>
        private bool Wersja4_93()
        {

            splash.Napis = "Zmieniam struktury do wersji 4.93";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();
            pola.Clear();

            pola.Add(new DefPolTabeli(11, "Nazwa1", "varchar", 100, 0, 0, "''", false));
            pola.Add(new DefPolTabeli(12, "Nazwa2", "varchar", 100, 0, 0, "''", false));
            pola.Add(new DefPolTabeli(13, "Nazwa3", "varchar", 100, 0, 0, "''", false));
            pola.Add(new DefPolTabeli(14, "Nazwa4", "varchar", 100, 0, 0, "''", false));
            pola.Add(new DefPolTabeli(15, "Nazwa5", "varchar", 100, 0, 0, "''", false));
            pola.Add(new DefPolTabeli(16, "JednostkaMiary", "varchar", 10, 0, 0, "''", false));
            pola.Add(new DefPolTabeli(17, "SyZak", "int", 1, 0, 0, "0", false));
            pola.Add(new DefPolTabeli(18, "SyMag", "int", 1, 0, 0, "0", false));
            pola.Add(new DefPolTabeli(19, "SyMat", "varchar", 20, 0, 0, "''", false));

            pola.Add(new DefPolTabeli(18, "WyrCen", "int", 1, 0, 0, "0", false));

            pola.Add(new DefPolTabeli(17, "SyDok", "varchar", 3, 0, 0, "''", false));
            pola.Add(new DefPolTabeli(18, "NrDok", "int", 1, 0, 0, "0", false));
            pola.Add(new DefPolTabeli(19, "LpDow", "int", 1, 0, 0, "0", false));
            pola.Add(new DefPolTabeli(20, "RokEMAT", "int", 1, 0, 0, "0", false));
            pola.Add(new DefPolTabeli(21, "MiesEMAT", "int", 1, 0, 0, "0", false));

            pola.Add(new DefPolTabeli(22, "Usluga", "bit", 1, 0, 0, "0", false));

            if (!analBazy.DodajPolaDoTabeli("CRMZlecPoz", pola))
                return false;

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Creates XSlKthExtId when absent, holding four varchar(128) ExtId columns per SySlow and
        /// SyKth pair. That pair is both the clustered primary key and a foreign key to XSlKth that
        /// cascades updates and deletes, so each XSlKth row has at most one row here.
        /// </summary>
        private bool Wersja4_94()
        {

            splash.Napis = "Zmieniam struktury do wersji 4.94";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }
            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();

            // The dbo.sysobjects check for a user table of that name makes a rerun skip the whole
            // begin...end block, constraints included.
            string sql = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('XSlKthExtId')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table XSlKthExtId(
                    SySlow varchar(3) not null,
                    SyKth varchar(15) not null,
                    ExtId1 varchar(128) not null,
                    ExtId2 varchar(128) not null,
                    ExtId3 varchar(128) not null,
                    ExtId4 varchar(128) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table XSlKthExtId
                        add constraint XSlKthExtId_PK primary key clustered(SySlow, SyKth)

                    alter table XSlKthExtId
                        add constraint XSlKth_XSlKthExtId_FK1 foreign key 
                            (SySlow, SyKth)
                        references XSlKth
                            (SySlow, SyKth)
                            on update cascade on delete cascade
                end
            ";

            try
            {
                // The batch runs in a transaction. On any exception it is rolled back with
                // ZamknijTransakcje(false), the exception text is kept in the static
                // ostatniKomunikat with the "XSlKthExt: " prefix and shown in a message box when
                // pokazujKomunikaty is set, and the step returns false.
                baza.OtworzTransakcje();
                baza.PolBezW(sql);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ee)
            {
                baza.ZamknijTransakcje(false);

                ZmianaStruktur.ostatniKomunikat = "XSlKthExt: " + ee.ToString();
                if (pokazujKomunikaty)
                {
                    MessageBox.Show(ZmianaStruktur.ostatniKomunikat);
                }

                return false;
            }


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Adds three decimal columns to FKDokNagWaluta, then makes OdDnia part of the KpSlMWyp
        /// primary key. NULL OdDnia values are set to the earliest DataOd in XOkresy, in
        /// KpSlMWyp_log as well when that table exists. OdDnia is then redefined with the flag
        /// false, and the key becomes NrMWyp plus OdDnia.
        /// </summary>
        private bool Wersja4_95()
        {

            splash.Napis = "Zmieniam struktury do wersji 4.95";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();
            pola.Clear();

            pola.Add(new DefPolTabeli(20, "DokKwotaTranPln", "decimal", 0, 12, 2, "0", false));
            pola.Add(new DefPolTabeli(21, "DokKwotaRozlPln", "decimal", 0, 12, 2, "0", false));
            pola.Add(new DefPolTabeli(22, "DokKwotaTranVatWal", "decimal", 0, 12, 2, "0", false));

            if (!analBazy.DodajPolaDoTabeli("FKDokNagWaluta", pola))
                return false;

            // Filling comes before the redefinition and the key change because a primary key
            // column cannot hold NULL; if XOkresy is empty, the subquery yields NULL and those
            // rows stay NULL.
            baza.PolBezW("update KpSlMWyp set OdDnia=(select top(1) DataOd from XOkresy order by DataOd) where OdDnia is null");
            if (analBazy.CzyJestTabela("KpSlMWyp_log"))
            {
                baza.PolBezW("update KpSlMWyp_log set OdDnia=(select top(1) DataOd from XOkresy order by DataOd) where OdDnia is null");
            }

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "OdDnia", "datetime", 10, 0, 0, "", false));

            if (!analBazy.ZmienDefPol("KPSlMWyp", pola))
                return false;

            pola.Clear();
            // ZmienPKTabeli takes plain column name strings, in key order, rather than
            // DefPolTabeli objects.
            pola.Add("NrMWyp");
            pola.Add("OdDnia");

            if (!analBazy.ZmienPKTabeli("KpSlMWyp", pola))
                return false;


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Repeats the changes of Wersja4_95 without the KpSlMWyp_log update, passing the same
        /// three FKDokNagWaluta columns to DodajPolaDoTabeli again.
        /// </summary>
        private bool Wersja4_96()
        {

            splash.Napis = "Zmieniam struktury do wersji 4.96";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();
            pola.Clear();
         
            pola.Add(new DefPolTabeli(20, "DokKwotaTranPln", "decimal", 0, 12, 2, "0", false));
            pola.Add(new DefPolTabeli(21, "DokKwotaRozlPln", "decimal", 0, 12, 2, "0", false));
            pola.Add(new DefPolTabeli(22, "DokKwotaTranVatWal", "decimal", 0, 12, 2, "0", false));

            if (!analBazy.DodajPolaDoTabeli("FKDokNagWaluta", pola))
                return false;
            
            baza.PolBezW("update KpSlMWyp set OdDnia=(select top(1) DataOd from XOkresy order by DataOd) where OdDnia is null");

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "OdDnia", "datetime", 10, 0, 0, "", false)); 

            if (!analBazy.ZmienDefPol("KPSlMWyp", pola))
                return false;

            pola.Clear();
            pola.Add("NrMWyp");
            pola.Add("OdDnia");

            if (!analBazy.ZmienPKTabeli("KpSlMWyp", pola))
                return false;


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Adds PIT-4R template 11 and PIT-8AR template 10 for 2020, copying rows from the 2020
        /// templates 10 and 9 that Wersja4_92 seeds; with no source rows, only the form is
        /// registered.
        /// </summary>
        private bool Wersja4_97()
        {

            splash.Napis = "Zmieniam struktury do wersji 4.97";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();

            DataTable dt = new DataTable();
            dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2020 and SymbPit='PIT-4R' and NumerWzoru=11");

            if (dt.Rows.Count <= 0)
            {
                //najpierw aktualizuj model formularza
                string sql = @"if not exists 
                (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-4R' and Rok = 2020 and NumerWzoru = 11)
                insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, 
                    McOd, Opis, ProgramObslugi, Oper, DataCzas) 
                values
                ('PIT-4R', 2020, 11, 12, 'Deklaracja roczna o zaliczkach na podatek dochodowy', 'ePodatnik', 'Instalacja', getdate())";
                baza.PolBezW(sql);

                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2020 and SymbPit='PIT-4R' and NumerWzoru=10 order by NrPolaPrzych desc");

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string kodprzychodu = dt.Rows[i]["KodPrzych"].ToString();
                    int nrpolaprzych = dt.Rows[i]["NrPolaPrzych"] == DBNull.Value ? -1 : int.Parse(dt.Rows[i]["NrPolaPrzych"].ToString());

                    baza.PolBezW(@"insert into KPTPrzychPIT(Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                                    values (2020, @0, 'PIT-4R', 11, @1," +
                                                      " 'INSTALACJA', GetDate())",
                        kodprzychodu, DbType.AnsiString, kodprzychodu.Length,
                        (nrpolaprzych < 0 ? DBNull.Value : (object)nrpolaprzych), DbType.Int16, (nrpolaprzych < 0 ? 1 : 2));
                }
            }

            dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2020 and SymbPit='PIT-8AR' and NumerWzoru=10");

            if (dt.Rows.Count <= 0)
            {
                //najpierw aktualizuj model formularza
                string sql = @"if not exists 
                (select * from XSlFormularzePodatkowe where SymbDeklaracji = 'PIT-8AR' and Rok = 2020 and NumerWzoru = 10)
                insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, 
                    McOd, Opis, ProgramObslugi, Oper, DataCzas) 
                values
                ('PIT-8AR', 2020, 10, 12, 'Deklaracja roczna o zryczałtowanym podatku dochodowym', 'ePodatnik', 'Instalacja', getdate())";
                baza.PolBezW(sql);

                dt = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2020 and SymbPit='PIT-8AR' and NumerWzoru=9 order by NrPolaPrzych desc");

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string kodprzychodu = dt.Rows[i]["KodPrzych"].ToString();
                    int nrpolaprzych = dt.Rows[i]["NrPolaPrzych"] == DBNull.Value ? -1 : int.Parse(dt.Rows[i]["NrPolaPrzych"].ToString());

                    baza.PolBezW(@"insert into KPTPrzychPIT(Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) 
                                                    values (2020, @0, 'PIT-8AR', 10, @1," +
                                                    " 'INSTALACJA', GetDate())",
                        kodprzychodu, DbType.AnsiString, kodprzychodu.Length,
                        (nrpolaprzych < 0 ? DBNull.Value : (object)nrpolaprzych), DbType.Int16, (nrpolaprzych < 0 ? 1 : 2));
                }
            }


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }



       /// <summary>
       /// Sets the KPSlMWyp key back to NrMWyp alone before redefining OdDnia with the flag true,
       /// since a column cannot allow NULL while it is in a primary key. It then adds NzMiejsceWypl
       /// to KPWyplatyOsoby and fills it.
       /// </summary>
       private bool Wersja4_98()
        {

            splash.Napis = "Zmieniam struktury do wersji 4.98";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();
            pola.Clear();

            pola.Add("NrMWyp");

            if (!analBazy.ZmienPKTabeli("KPSlMWyp", pola))
                return false;

           pola.Clear();
            pola.Add(new DefPolTabeli(0, "OdDnia", "datetime", 10, 0, 0, "", true));

            if (!analBazy.ZmienDefPol("KPSlMWyp", pola))
                return false;

            pola.Clear();
            pola.Add(new DefPolTabeli(16, "NzMiejsceWypl", "varchar", 30, 0, 0, "''", false));

            if (!analBazy.DodajPolaDoTabeli("KPWyplatyOsoby", pola))
                return false;

            // For each KPWyplatyOsoby row with an empty NzMiejsceWypl, takes the latest KPKHP row
            // with the same NrEwid and TypUmowy, NrUmowy equal to NrUmowyWyplaty, and TypZmiany U
            // or A, dated before the date dbo.DataZRokMcDz returns for RokObrach, McObrach and 1.
            // OUTER APPLY keeps rows without a match, and COALESCE writes '' for them; rows
            // already filled are not touched.
            baza.PolBezW(@"UPDATE WO
SET    WO.NzMiejsceWypl = COALESCE(HP.NzMiejsceWypl, '')
FROM	KPWyplatyOsoby WO
OUTER APPLY
(
	SELECT	TOP(1) * --KHP.NzMiejsceWypl
	FROM	KPKHP KHP
	WHERE	KHP.NrEwid = WO.NrEwid
		AND	KHP.TypUmowy = WO.TypUmowy
		AND	KHP.NrUmowy = WO.NrUmowyWyplaty
		AND KHP.TypZmiany IN ('U', 'A')
		AND KHP.DataZmiany < dbo.DataZRokMcDz(WO.RokObrach, WO.McObrach, 1)
	ORDER BY KHP.DataZmiany DESC
) HP
WHERE WO.NzMiejsceWypl = ''");


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Runs WpiszDLLdoSQL between the two single mode calls; the step makes no other change.
        /// </summary>
        private bool Wersja4_99()
        {

            splash.Napis = "Zmieniam struktury do wersji 4.99";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();

            WpiszDLLdoSQL();


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Only sets the caption, switches single mode on and off and hides the splash; no
        /// structure is changed.
        /// </summary>
        private bool Wersja5_01()
        {

            splash.Napis = "Zmieniam struktury do wersji 5.01";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();

            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Re-creates the foreign key elements found between XTPKOpis and FKEtykietyFunkcjeGdzie.
        /// The elements that UsunFKMiedzyTabelami returns get cascade update and delete rules and
        /// are added again on FKEtykietyFunkcjeGdzie.
        /// </summary>
        private bool Wersja5_02()
        {

            splash.Napis = "Zmieniam struktury do wersji 5.02";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList tb = new ArrayList();
            ArrayList ttb = new ArrayList();

            tb.Clear(); ttb.Clear();
            // najpiew usuń klucze obce w miejscach które wychodzą ze zmienianej tabeli
            tb = analBazy.UsunFKMiedzyTabelami("XTPKOpis", "FKEtykietyFunkcjeGdzie");

            for (int i = 0; i < tb.Count; i++)
            {
                KluczeObce ko = (KluczeObce)tb[i];
                ko.updateRule = "cascade";
                ko.deleteRule = "cascade";
                ttb.Add(ko);
            }

            if (!analBazy.DodajFK("FKEtykietyFunkcjeGdzie", ttb))
                return false;


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Adds Lokalizacja, varchar of 1000 with the flag true, and Magazyn, varchar of 5 with
        /// default 'DB', to XPliki, then redefines Plik as image with the flag true.
        /// </summary>
        private bool Wersja5_03()
        {

            splash.Napis = "Zmieniam struktury do wersji 5.03";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();
            pola.Clear();
            pola.Add(new DefPolTabeli(5, "Lokalizacja", "varchar", 1000, 0, 0, "", true));
            pola.Add(new DefPolTabeli(7, "Magazyn", "varchar", 5, 0, 0, "'DB'", false));

            if (!analBazy.DodajPolaDoTabeli("XPliki", pola))
                return false;

            pola.Clear();
            pola.Add(new DefPolTabeli(0, "Plik", "image", 0, 0, 0, "", true));

            if (!analBazy.ZmienDefPol("XPliki", pola))
                return false;



            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Only sets the caption, switches single mode on and off and hides the splash; no
        /// structure is changed.
        /// </summary>
        private bool Wersja5_04()
        {

            splash.Napis = "Zmieniam struktury do wersji 5.04";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

        /// <summary>
        /// Same shape as Wersja5_04: caption, single mode on and off, no structural change.
        /// </summary>
        private bool Wersja5_05()
        {

            splash.Napis = "Zmieniam struktury do wersji 5.05";

            if (pokazujKomunikaty)
            {
                splash.Show();
            }

            #region Wykonanie

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList pola = new ArrayList();


            splash.Hide();
            if (!analBazy.DajSingleMode(false))
                return false;

#endregion
            return true;
        }

    }
}

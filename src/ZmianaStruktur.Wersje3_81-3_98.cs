/*
 * Brings the database schema and some seed data up through a chain of versioned steps, each a
 * private bool method of the ZmianaStruktur partial class whose false result stops the upgrade.
 * Every step uses the same frame: it sets the splash text, shows the splash only when
 * pokazujKomunikaty is true, enters single mode through analBazy.DajSingleMode(true), applies its
 * changes, hides the splash and leaves single mode. Column and foreign-key changes go through
 * analBazy helpers fed with DefPolTabeli or KluczeObce lists. Table creation and data copying run
 * as raw SQL through baza.PolBezW, usually wrapped in OtworzTransakcje and ZamknijTransakcje. When
 * a transaction was opened, a caught error rolls it back, stores the exception text in
 * ostatniKomunikat and returns false. Later steps rely on tables made by earlier ones (3.96
 * extends the MDTKaucje table created in 3.87, for example), so the steps must run in version
 * order.
 */
using System;
using Infra.Formy;
using Infra.Narzedzia;
using Infra.Bazy;
using System.Windows.Forms;
using System.Collections;
using System.Data;

namespace Infra.Narzedzia
{
    public partial class ZmianaStruktur
    {
        /// <summary>
        /// Recreates the AMStanKosz table with a clustered key over Rok, SyZak and SyStan, and with
        /// defaults for Oper and DataCzas.
        /// </summary>
        private bool Wersja3_81()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.81";
            // The splash text is set in every case, but the window is shown only when messages are
            // enabled.
            if (pokazujKomunikaty == true)
                splash.Show();

            // Single mode is taken before any change, so a failure to get it ends the step with
            // false before the table is touched.
            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            // The drop runs first and its error is swallowed, so a missing table is not a failure.
            // Because the table is dropped here, the if-not-exists guard below always finds it
            // absent, and any rows it held are discarded each time this step runs.
            try { baza.PolBezW("drop table AMStanKosz"); }
            catch { }

            string q;
            q = @"
if not exists
    (select * from dbo.sysobjects where id = object_id('AMStanKosz')
    and OBJECTPROPERTY(id, 'IsUserTable') = 1)
    begin
CREATE TABLE [dbo].[AMStanKosz](
       [Rok] [int] NOT NULL,
       [SyZak] [int] NOT NULL,
       [SyStan] [int] NOT NULL,
       [NaStan] [varchar](30) NOT NULL,
       [AdStan] [varchar](30) NOT NULL,
       [Zlecenia] [bit] NOT NULL,
       [Opis1] [varchar](70) NOT NULL,
       [Opis2] [varchar](70) NOT NULL,
       [Opis3] [varchar](70) NOT NULL,
       [LpDzWyp] [int] NOT NULL,
       [KontoWyp] [varchar](30) NOT NULL,
       [KontoUmorz] [varchar](30) NOT NULL,
       [Oper] [varchar](10) NOT NULL default 'AMOR',
       [DataCzas] [datetime] NOT NULL default getdate())

        alter table AMStanKosz
            add constraint AMStanKosz_PK primary key clustered(
       [Rok] ASC,
       [SyZak] ASC,
       [SyStan] ASC
)
    end
";
            // The create and the key are sent as one batch in one transaction. On error the
            // transaction is rolled back, the exception text prefixed with the table name is kept
            // in ostatniKomunikat for the caller, and the step returns false.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(q);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "AMStanKosz: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();

            // Single mode is released only after the work is done, and a failure to release it
            // also makes the step report false.
            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds the UwagiFakt text column to CRMZlecNag. A false result from DodajPolaDoTabeli
        /// stops the upgrade at this step.
        /// </summary>
        private bool Wersja3_82()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.82";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            polaDoZmiany.Clear();
            polaDoZmiany.Add(new DefPolTabeli(18, "UwagiFakt", "varchar", 2000, 0, 0, "''", false, "''"));

            if (!analBazy.DodajPolaDoTabeli("CRMZlecNag", polaDoZmiany))
                return false;

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds the WskOdsetki bit column to MDTDecyzje through the same DodajPolaDoTabeli path.
        /// </summary>
        private bool Wersja3_83()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.83";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            polaDoZmiany.Clear();
            polaDoZmiany.Add(new DefPolTabeli(35, "WskOdsetki", "bit", 1, 0, 0, "0", false, "0"));

            if (!analBazy.DodajPolaDoTabeli("MDTDecyzje", polaDoZmiany))
                return false;

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds the Elastyczny bit column to KPKalenNorRok, then seeds a new PIT-4R form version by
        /// copying the header and the field mapping of the previous version.
        /// </summary>
        private bool Wersja3_84()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.84";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            polaDoZmiany.Clear();
            polaDoZmiany.Add(new DefPolTabeli(14, "Elastyczny", "bit", 1, 0, 0, "0", false, "0"));

            if (!analBazy.DodajPolaDoTabeli("KPKalenNorRok", polaDoZmiany))
                return false;

            string s = "";
            // All inserts below share one transaction, so a failure on any field row also removes
            // the header row inserted before it.
            try
            {
                baza.OtworzTransakcje();
                DataTable ddtPit = baza.PolDajDT_DA("select * from XSlFormularzePodatkowe where rok=2017 and SymbDeklaracji='PIT-4R' and NumerWzoru=6");
                // Nothing is copied unless the source form (PIT-4R, version 6) exists. The header
                // insert runs only while the target (version 7) is still missing, so running the
                // step again adds no duplicates.
                if (ddtPit.Rows.Count > 0)
                {
                    DataTable ddt = baza.PolDajDT_DA("select * from XSlFormularzePodatkowe where rok=2018 and SymbDeklaracji='PIT-4R' and NumerWzoru=7");
                    if (ddt.Rows.Count <= 0)
                    {
                        s = "insert into XSlFormularzePodatkowe (SymbDeklaracji, Rok, NumerWzoru, McOd, Opis, ProgramObslugi, Oper, DataCzas)";
                        // Opis and ProgramObslugi come from the source row, with single quotes
                        // doubled so the literals stay valid inside the SQL text.
                        s = s + " values ('PIT-4R', 2018, 7, 1, '" + ddtPit.Rows[0]["Opis"].ToString().Replace("'", "''") + "', '" + ddtPit.Rows[0]["ProgramObslugi"].ToString().Replace("'", "''") + "', 'Instalacja', getdate())";
                        baza.PolBezW(s);

                        DataTable ddtPolaPit = baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2018 and SymbPit='PIT-4R' and NumerWzoru=7");
                        // Field mappings are copied only when the target version has none yet, and
                        // existing target rows are left untouched.
                        if (ddtPolaPit.Rows.Count <= 0)
                        {
                            foreach (DataRow dr in baza.PolDajDT_DA("select * from KPTPrzychPIT where rok=2017 and SymbPit='PIT-4R' and NumerWzoru=6").Rows)
                            {
                                int nr = 0;
                                // A value that does not parse as an integer becomes -1, which
                                // falls outside both ranges below, so the row is skipped.
                                try { nr = int.Parse(dr["NrPolaPrzych"].ToString()); }
                                catch { nr = -1; }

                                // Field numbers 0 to 80 keep their number and 81 to 96 are not
                                // copied. Numbers 97 to 998 move down by 16, so 97 becomes 81 and
                                // 120 becomes 104, and the target numbering has no gap. Numbers of
                                // 999 and above are not copied.
                                if (nr >= 0 && nr < 81)
                                {
                                    s = "insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) ";
                                    s = s + "values (2018, '" + dr["KodPrzych"].ToString().Replace("'", "''") + "', 'PIT-4R',7," + nr.ToString() + ", 'Instalacja', getdate())";
                                    baza.PolBezW(s);
                                }
                                else if (nr > 96 && nr < 999)
                                {
                                    s = "insert into KPTPrzychPIT (Rok, KodPrzych, SymbPit, NumerWzoru, NrPolaPrzych, Oper, DataCzas) ";
                                    s = s + "values (2018, '" + dr["KodPrzych"].ToString().Replace("'", "''") + "', 'PIT-4R',7," + (nr - 16).ToString() + ", 'Instalacja', getdate())";
                                    baza.PolBezW(s);
                                }
                            }
                        }
                    }
                }
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                // The rollback undoes the header and any mapping rows already copied, and the
                // message names the form table.
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "XSlFormularzePodatkowe: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Makes no schema change. It only shows the progress text and enters and leaves single
        /// mode.
        /// </summary>
        private bool Wersja3_85()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.85";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds two decimal amount columns, OplataKomornicza and ProwizjaBankowa, to MDTWplaty in a
        /// single DodajPolaDoTabeli call.
        /// </summary>
        private bool Wersja3_86()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.86";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            polaDoZmiany.Clear();
            polaDoZmiany.Add(new DefPolTabeli(5, "OplataKomornicza", "decimal", 0, 10, 2, "0", false, "0"));
            polaDoZmiany.Add(new DefPolTabeli(6, "ProwizjaBankowa", "decimal", 0, 10, 2, "0", false, "0"));

            if (!analBazy.DodajPolaDoTabeli("MDTWplaty", polaDoZmiany))
                return false;

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Creates MDTKaucje, keyed by NumerProtokolu, with Decyzja linked to MDTDecyzje.NrDec.
        /// </summary>
        private bool Wersja3_87()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.87";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();

            // The whole batch sits inside if-not-exists, so on a later run an existing MDTKaucje
            // is kept as it is, even if its columns differ. Decyzja is nullable, so a row may
            // carry no decision. With no action on delete, a decision that still has rows here
            // cannot be deleted.
            string q = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTKaucje')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                CREATE TABLE [dbo].[MDTKaucje](
                    [Decyzja] [varchar](22) NULL,
                    [DataWplaty] [datetime] NULL,
                    [DokumentWplaty] [varchar](128) not NULL,
                    [WB] [varchar](128) not NULL,
                    [NumerProtokolu] [varchar](128) NOT NULL,
                    [Kwota] [decimal](10, 2) not NULL,
                    [DataPrzeksiegowania] [datetime] NULL,
             	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table MDTKaucje
                        add constraint MDTKaucje_PK primary key clustered(NumerProtokolu)

                    alter table MDTKaucje
                        add constraint MDTDecyzje_MDTKaucje_FK1 foreign key 
                            (Decyzja)
                        references MDTDecyzje
                            (NrDec)
                            on update no action on delete no action
                end
            ";
            // Table, key and foreign key commit together or not at all, so a failing constraint
            // leaves no half-built table.
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(q);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTKaucje: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds the RodzWplaty column to MDTWplaty, the same table that 3.86 extended.
        /// </summary>
        private bool Wersja3_88()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.88";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            polaDoZmiany.Add(new DefPolTabeli(7, "RodzWplaty", "varchar", 1, 0, 0, "0", false, "0"));

            if (!analBazy.DodajPolaDoTabeli("MDTWplaty", polaDoZmiany))
                return false;

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Alters the four name columns of MDTDluznicy, then adds the NrDomu and NrLokalu columns
        /// to the same table.
        /// </summary>
        private bool Wersja3_89()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.89";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();

            polaDoZmiany.Clear();
            // These entries use the shorter DefPolTabeli form with a leading 0, and they are
            // passed to ZmienDefPol rather than to DodajPolaDoTabeli.
            polaDoZmiany.Add(new DefPolTabeli(0, "NzSkr", "varchar", 50, 0, 0, "", false));
            polaDoZmiany.Add(new DefPolTabeli(0, "Nz1", "varchar", 50, 0, 0, "", false));
            polaDoZmiany.Add(new DefPolTabeli(0, "Nz2", "varchar", 50, 0, 0, "", false));
            polaDoZmiany.Add(new DefPolTabeli(0, "Nz3", "varchar", 50, 0, 0, "", false));
            if (!analBazy.ZmienDefPol("MDTDluznicy", polaDoZmiany))
                return false;

            // The list is cleared before it is reused, so DodajPolaDoTabeli gets only the two new
            // columns and not the four altered above.
            polaDoZmiany.Clear();
            polaDoZmiany.Add(new DefPolTabeli(11, "NrDomu", "varchar", 10, 0, 0, "''", false, "''"));
            polaDoZmiany.Add(new DefPolTabeli(12, "NrLokalu", "varchar", 10, 0, 0, "''", false, "''"));
            if (!analBazy.DodajPolaDoTabeli("MDTDluznicy", polaDoZmiany))
                return false;

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Makes no schema change. It only shows the progress text and enters and leaves single
        /// mode.
        /// </summary>
        private bool Wersja3_90()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.90";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Deletes the KPLimityV2 rows that match table number 21, period code 'R' and one fixed
        /// change date.
        /// </summary>
        private bool Wersja3_91()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.91";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            string s = "delete from KPLimityV2 where NrTablicyKP =21 and OkresLimitu ='R' and DataZmiany =@0";
            try
            {
                // The date is bound to @0 as a DbType.DateTime parameter instead of being spliced
                // into the text. The delete runs outside any transaction, so on error there is
                // nothing to roll back and the step just returns false.
                baza.PolBezW(s, new DateTime(2018, 1, 1), DbType.DateTime, 10);
            }
            catch (Exception ex)
            {
                ostatniKomunikat = "KPLimityV2: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }
            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds PozEwVat to XIDokObceKwoty and then links it to FKPozEwidencjiVat.
        /// </summary>
        private bool Wersja3_92()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.92";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            polaDoZmiany.Clear();
            polaDoZmiany.Add(new DefPolTabeli(10, "PozEwVat", "varchar", 15, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("XIDokObceKwoty", polaDoZmiany))
                return false;

            // This runs after DodajPolaDoTabeli because the foreign key needs its column to exist.
            // Both entries carry the same constraint name and the same target table, one entry for
            // OkresO and one for PozEwVat, so they describe one two-column link.
            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("FKPozEwidencjiVat_XIDokObceKwoty_FK1", "FKPozEwidencjiVat", "OkresO", "no action", "no action"));
            kluczeObce.Add(new KluczeObce("FKPozEwidencjiVat_XIDokObceKwoty_FK1", "FKPozEwidencjiVat", "PozEwVat", "no action", "no action"));
            if (!analBazy.DodajFK("XIDokObceKwoty", kluczeObce))
                return false;

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Makes no schema change. It only shows the progress text and enters and leaves single
        /// mode.
        /// </summary>
        private bool Wersja3_93()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.93";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Drops the log triggers on KPSlTytUZUSDef and KPSlTytUZUS, then fills in ZUS premium and
        /// base definitions for several code groups from template code 011000.
        /// </summary>
        private bool Wersja3_94()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.94";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();

            //usuwanie triggerów
            DajStringSQL gSql = new DajStringSQL(analBazy);
            // Each trigger drop has its own try with the error ignored, so a trigger that is
            // already gone stops neither the step nor the second drop. With the triggers removed,
            // the inserts made below do not fire them.
            string s = gSql.UsunLogTrigger("KPSlTytUZUSDef");
            try
            {
                baza.PolBezW(s);
            }
            catch { }
            try
            {
                s = gSql.UsunLogTrigger("KPSlTytUZUS");
                baza.PolBezW(s);
            }
            catch { }
            
            //dodawanie danych
            Wersja3_94KopiujSkladki("011001", "011000");
            Wersja3_94KopiujSkladki("011002", "011000");
            Wersja3_94KopiujSkladki("011003", "011000");
            Wersja3_94KopiujSkladki("01101", "011000");
            Wersja3_94KopiujSkladki("01102", "011000");


            
            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        //pKodZUSWynik - prefiks kodów ZUS, do których kopiowane są składki i definicje z kodu pKodZUSWzor
        private void Wersja3_94KopiujSkladki(string pKodZUSWynik, string pKodZUSWzor)
        {
            // For each code that matches the prefix, the template's KPSlSklZUS rows and its
            // KPSlTytUZUSDef rows are copied separately, each only when the code has none of its
            // own. A code that has premiums but no definitions therefore still gets definitions.
            // The prefix match uses Left with the prefix length, so a code equal to the prefix,
            // such as 011001, matches too.
            DataTable ddtOdbiorcyZUS = new DataTable();
            //wyszukiwanie wszystkich kodów ZUS zaczynających się od pKodZUSWynik, poza kodem wzorcowym
            ddtOdbiorcyZUS = baza.PolDajDT_DA("select * from KPSlTytUZUS "
                + "where Left(KodUbZUS,len('" + pKodZUSWynik.Replace("'", "''") + "'))='" + pKodZUSWynik.Replace("'", "''") + "' and KodUbZUS<>'" + pKodZUSWzor.Replace("'", "''") + "'");

            string sKodUbZUS = "";

            foreach (DataRow dr in ddtOdbiorcyZUS.Rows)
            {
                sKodUbZUS = dr["KodUbZUS"].ToString();

                // If the code already has any premium row, nothing is copied for it, so partly
                // filled codes stay as they are.
                DataTable ddtSkladki = baza.PolDajDT_DA("select * from KPSlSklZUS where KodUbZUS='" + sKodUbZUS.Replace("'", "''") + "'");
                if (ddtSkladki.Rows.Count <= 0)
                {
                    ddtSkladki = baza.PolDajDT_DA("select * from KPSlSklZUS where KodUbZUS='" + pKodZUSWzor.Replace("'", "''") + "'");
                    foreach (DataRow dr2 in ddtSkladki.Rows)
                    {
                        // Taking [0] assumes that ObowPlatnik, ObowUbezp and StatusUb each hold at
                        // least one character. An empty value throws IndexOutOfRangeException,
                        // which is not caught here and leaves the whole step.
                        char cObowPlat = dr2["ObowPlatnik"].ToString()[0];
                        char cObowUbez = dr2["ObowUbezp"].ToString()[0];
                        // The fifth character of the prefix decides the override. For 01101 it is
                        // '1', so O1 and O2 rows get 'N' for both obligation flags. For 011001 it
                        // is '0', and the template flags are kept. The prefix needs at least five
                        // characters, or Substring throws.
                        if (pKodZUSWynik.Substring(4,1)=="1")
                        {
                            if (dr2["TypSkladki"].ToString() == "O1" || dr2["TypSkladki"].ToString() == "O2")
                            {
                                cObowPlat = 'N';
                                cObowUbez = 'N';
                            }
                        }

                        // DataZmiany passes through ToString and DateTime.Parse, so the copy
                        // relies on both using the same culture.
                        DaneInstalacyjne.KPSlSklZUS(sKodUbZUS, dr2["StatusUb"].ToString()[0], dr2["TypSkladki"].ToString(),
                            DateTime.Parse(dr2["DataZmiany"].ToString()),
                            cObowPlat, cObowUbez);
                    }
                }

                ddtSkladki.Clear();
                // Definitions are checked and copied independently of the premium rows handled
                // above.
                ddtSkladki = baza.PolDajDT_DA("select * from KPSlTytUZUSDef where KodUbZUS='" + sKodUbZUS.Replace("'", "''") + "'");
                if (ddtSkladki.Rows.Count <= 0)
                {
                    ddtSkladki = baza.PolDajDT_DA("select * from KPSlTytUZUSDef where KodUbZUS='" + pKodZUSWzor.Replace("'", "''") + "'");
                    foreach (DataRow dr2 in ddtSkladki.Rows)
                    {
                        //wpisanie definicji podstaw
                        string sSQLKodUbZUSDef = @"if not exists (select * from KPSlTytUZUSDef where KodUbZUS=@0 and TypSkladki=@1)
                        insert into KPSlTytUZUSDef (KodUbZUS, TypSkladki, OdDnia, KodProcSklPlatnik, KodProcSklUbezp,KluczPodstawy, KodSklPlatnik, KodSklUbezp, KodDniUbezp, Oper, DataCzas) 
                        values (@0, @1, @2, @3, @4, @5, @6, @7, @8, 'Instalacja', getdate())";
                        // The nine (value, DbType, size) triples bind in order to @0 through @8.
                        // The if-not-exists guard on code and type turns the insert into a no-op
                        // for a pair that is already present.
                        try
                        {
                            // The last parameter is "S" followed by the target code, so 011001
                            // gives S011001 with size 7, one more than the code length.
                            baza.PolBezW(sSQLKodUbZUSDef, 
                                sKodUbZUS, DbType.String, sKodUbZUS.Length,
                                dr2["TypSkladki"].ToString(), DbType.String, dr2["TypSkladki"].ToString().Length,
                                DateTime.Parse(dr2["OdDnia"].ToString()), DbType.DateTime, 10,
                                dr2["KodProcSklPlatnik"].ToString(), DbType.String, dr2["KodProcSklPlatnik"].ToString().Length,
                                dr2["KodProcSklUbezp"].ToString(), DbType.String, dr2["KodProcSklUbezp"].ToString().Length,
                                dr2["KluczPodstawy"].ToString(), DbType.String, dr2["KluczPodstawy"].ToString().Length,
                                dr2["KodSklPlatnik"].ToString(), DbType.String, dr2["KodSklPlatnik"].ToString().Length,
                                dr2["KodSklUbezp"].ToString(), DbType.String, dr2["KodSklUbezp"].ToString().Length,
                                "S" + sKodUbZUS, DbType.String, sKodUbZUS.Length+1);
                        }
                        catch(Exception ex)
                        {
                            // A failed insert is shown but not rethrown, so the loop goes on with
                            // the remaining template rows and codes.
                            if(pokazujKomunikaty)
                                MessageBox.Show(ex.Message, "Błąd KPSlTytUZUSDef", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Creates MDTUpomnieniaAnulowane, keyed by NrUpomnienia and tied to MDTDecyzje by NrDec.
        /// </summary>
        private bool Wersja3_95()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.95";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();

            // Cascade on update and on delete means that changing or deleting a decision carries
            // through to its rows here, unlike the no-action link from MDTKaucje.
            string q = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('MDTUpomnieniaAnulowane')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                    CREATE TABLE [dbo].[MDTUpomnieniaAnulowane](
                           [NrUpomnienia] [varchar](22) NOT NULL,
                           [DataWyst] [datetime] NOT NULL,
                           [DataOtrz] [datetime] NULL,
                           [DataPlat] [datetime] NULL,
                           [NrDec] [varchar](22) NOT NULL,
                           [Koszt] [decimal](10, 2) NOT NULL,
                           [Aktywne] [bit] NOT NULL,
                           [DataAnulowania] [datetime] NOT NULL,
                           [Oper] [varchar](10) NOT NULL,
                           [DataCzas] [datetime] NOT NULL)

                    alter table MDTUpomnieniaAnulowane
                        add constraint MDTUpomnieniaAnulowane_PK primary key clustered(NrUpomnienia)

                    alter table MDTUpomnieniaAnulowane
                        add constraint MDTDecyzje_MDTUpomnieniaAnulowane_FK1 foreign key 
                            (NrDec)
                        references MDTDecyzje
                            (NrDec)
                            on update cascade on delete cascade
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(q);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "MDTUpomnieniaAnulowane: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Adds a Dluznik int column to MDTKaucje and links it to MDTDluznicy, so this step depends
        /// on 3.87 having created MDTKaucje.
        /// </summary>
        private bool Wersja3_96()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.96";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();
            polaDoZmiany.Clear();
            polaDoZmiany.Add(new DefPolTabeli(8, "Dluznik", "int", 32, 0, 0, "", true));
            if (!analBazy.DodajPolaDoTabeli("MDTKaucje", polaDoZmiany))
                return false;

            // The foreign key is added only after the column exists. Swapping these two calls
            // would make the key refer to a column that is not there yet.
            kluczeObce.Clear();
            kluczeObce.Add(new KluczeObce("MDTDluznicy_MDTKaucje_FK1", "MDTDluznicy", "Dluznik", "no action", "no action"));
            if (!analBazy.DodajFK("MDTKaucje", kluczeObce))
                return false;

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Creates FAZaplaty and then FAFaktury_Zaplaty, each in its own transaction and in that
        /// order, because the second table refers to the first.
        /// </summary>
        private bool Wersja3_97()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.97";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();

            // IdZaplaty is an identity column and the clustered key. Payer rows follow XSlKth by
            // cascade on update and delete, while the link to XWykazWalut blocks deleting a
            // currency still in use.
            string q = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FAZaplaty')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table FAZaplaty(
                    IdZaplaty int identity(1,1) not null,
                    PlatnikSySlow varchar(3) not null,
                    PlatnikSyKth varchar(15) not null,
                    DataZaplaty datetime not null,
                    KwotaWplaty decimal(15,2) not null,
                    SyWal varchar(3) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table FAZaplaty
                        add constraint FAZaplaty_PK primary key clustered(IdZaplaty)

                    alter table FAZaplaty
                        add constraint XSlKth_FAZaplaty_FK1 foreign key 
                            (PlatnikSySlow, PlatnikSyKth)
                        references XSlKth
                            (SySlow, SyKth)
                            on update cascade on delete cascade
                    alter table FAZaplaty
                        add constraint XWykazWalut_FAZaplaty_FK1 foreign key 
                            (SyWal)
                         references XWykazWalut
                            (SyWaluty)
                            on update no action on delete no action
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(q);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FAZaplaty: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            // The five-column key lets one payment cover many invoices, but each payment and
            // invoice pair appears only once. Deleting a payment or an invoice removes its links
            // by cascade. If this second batch fails, FAZaplaty stays in place, since its
            // transaction has already been committed.
            q = @"
            if not exists
                (select * from dbo.sysobjects where id = object_id('FAFaktury_Zaplaty')
                and OBJECTPROPERTY(id, 'IsUserTable') = 1)
                begin
                create table FAFaktury_Zaplaty(
                    IdZaplaty int not null,
                    RejestrFaktur varchar(8) not null,
                    NrFaktury int not null,
                    RokSprzedazy int not null,
                    MiesiacSprzedazy int not null,
                    Kwota decimal(15,2) not null,
            	    Oper varchar(10) not null,
            	    DataCzas datetime not null)

                    alter table FAFaktury_Zaplaty
                        add constraint FAFaktury_Zaplaty_PK primary key clustered(IdZaplaty, RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy)

                    alter table FAFaktury_Zaplaty
                        add constraint FAZaplaty_FAFakturyZaplaty_FK1 foreign key 
                            (IdZaplaty)
                        references FAZaplaty
                            (IdZaplaty)
                            on update cascade on delete cascade

                    alter table FAFaktury_Zaplaty
                        add constraint FAFaktNag_FAFakturyZaplaty_FK1 foreign key 
                            (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy)
                        references FAFaktNag
                            (RejestrFaktur, NrFaktury, RokSprzedazy, MiesiacSprzedazy)
                            on update cascade on delete cascade
                end
            ";
            try
            {
                baza.OtworzTransakcje();
                baza.PolBezW(q);
                baza.ZamknijTransakcje(true);
            }
            catch (Exception ex)
            {
                baza.ZamknijTransakcje(false);
                ostatniKomunikat = "FAFaktury_Zaplaty: " + ex.ToString();
                if (pokazujKomunikaty == true)
                    MessageBox.Show(ostatniKomunikat);
                return false;
            }

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }

        /// <summary>
        /// Makes no schema change. It only shows the progress text and enters and leaves single
        /// mode.
        /// </summary>
        private bool Wersja3_98()
        {
            splash.Napis = "Zmieniam struktury do wersji 3.98";
            if (pokazujKomunikaty == true)
                splash.Show();

            if (!analBazy.DajSingleMode(true))
                return false;

            ArrayList polaDoZmiany = new ArrayList();
            ArrayList kluczeObce = new ArrayList();

            splash.Hide();

            if (!analBazy.DajSingleMode(false))
                return false;
            return true;
        }
    }
}

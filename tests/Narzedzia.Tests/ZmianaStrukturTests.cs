/*
 * Tests how AnalizaBazySql.DajWersjeBazy brings an older database up to the program's version
 * against a SerwerTestowy that returns canned rows for SQL fragments and records every statement
 * sent. Each test picks a starting version with BazaWWersji, optionally adds replies or errors for
 * given fragments, then runs DajWersjeBazy. It then checks the order, presence or count of the
 * recorded statements. Static message flags and the working directory are shared across tests, so
 * the constructor resets them and Dispose restores the directory.
 */
using System;
using System.IO;
using System.Linq;
using Infra.Narzedzia;
using Xunit;

namespace Narzedzia.Tests
{
    // Zmiana struktur bazy przez AnalizaBazySql.DajWersjeBazy, jak na starcie programu.
    public class ZmianaStrukturTests : IDisposable
    {
        /// <summary>
        /// Column layout of XWersjaDB replies; each reply row lists values separated by " | " in
        /// this order.
        /// </summary>
        private const string KolumnyWersji = "ModulDll varchar, Numer1 smallint, Numer2 smallint, Oper varchar, DataAktual datetime";
        private readonly SerwerTestowy s = new SerwerTestowy();
        /// <summary>
        /// Captured before the constructor changes it so Dispose can put the process-wide working
        /// directory back.
        /// </summary>
        private readonly string katalog = Environment.CurrentDirectory;

        public ZmianaStrukturTests()
        {
            // These are static, so every test silences messages and clears the last message;
            // otherwise a failure text from one test would leak into the next.
            AnalizaBazySql.pokazujKomunikaty = false;
            ZmianaStruktur.pokazujKomunikaty = false;
            AnalizaBazySql.ostatniKomunikat = "";
            // The copied SQL2.XML is read from here in the procedures test, which shows the
            // program resolves such files against the working directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = katalog;
            s.Dispose();
        }

        /// <summary>Baza w wersji nr1.nr2, z rejestrem procedur PROC na numerze nrProc.</summary>
        private void BazaWWersji(int nr2, int nrProc, int nr1 = 6)
        {
            s.XWersjaDbZModulDll();
            // For example, BazaWWersji(4, 0) gives the main row " | 6 | 4 |  | 2024-01-01",
            // meaning version 6.4, and a PROC row at number 0.
            string wersja = " | " + nr1 + " | " + nr2 + " |  | 2024-01-01", proc = "PROC | " + nrProc + " | 0 |  | 2024-01-01";
            // Replies are matched by query fragment, so reading the main module, the PROC row and
            // the whole table all see the same version.
            s.Serwer.DodajOdpowiedz("where ModulDll=''", KolumnyWersji, wersja);
            s.Serwer.DodajOdpowiedz("where ModulDll='PROC'", KolumnyWersji, proc);
            s.Serwer.DodajOdpowiedz("SELECT * FROM XWersjaDB", KolumnyWersji, wersja, proc);
        }

        /// <summary>Program na starcie: odczyt wersji bazy i zmiana struktur starszej bazy.</summary>
        private int[] DajWersjeBazy()
        {
            int l1 = 0, l2 = 0;
            DateTime data;
            // The date output is discarded; only the version pair reached after any structure
            // changes is returned.
            new AnalizaBazySql(s.Baza).DajWersjeBazy(ref l1, ref l2, out data);
            return new[] { l1, l2 };
        }

        private int Pozycja(string fragment)
        {
            // Index of the first recorded statement containing the fragment, or -1 when none was
            // sent.
            return s.Zapisy.FindIndex(z => z.Tekst.Contains(fragment));
        }

        [Fact]
        public void StarszaBaza_KrokiPoKolei_WersjaZapisanaPoKazdym()
        {
            // Starting at 6.4 means steps 6.5 and 6.6 must run, and step 6.4 must not.
            BazaWWersji(4, 0);
            DajWersjeBazy();

            Assert.Equal("", AnalizaBazySql.ostatniKomunikat);
            Assert.Equal(-1, Pozycja("alter table EMDokOper alter column DowodKth"));
            int krok605 = Pozycja("alter table EMPozR add IdEmSlJeMiWydania");
            int wersja605 = Pozycja("update XWersjaDb set Numer1=6, Numer2=5");
            int krok606 = Pozycja("alter table EMParGlob add TypParam");
            int wersja606 = Pozycja("update XWersjaDb set Numer1=6, Numer2=6");
            // Each step's version update must come after its own change and before the next step,
            // so a failure leaves the last finished step recorded.
            Assert.True(0 < krok605 && krok605 < wersja605 && wersja605 < krok606 && krok606 < wersja606);
            Assert.Contains("where ModulDll=''", s.Zapisy[wersja606].Tekst);
            // The count of 2 matches the two steps run.
            Assert.Equal(2, s.Zawierajace("update XWersjaDb set Numer1=0, DataAktual=getdate(), ModulDll='PROC'").Count);
            Assert.Equal(2, s.Zawierajace("UPDATE XWersjaDB SET Numer1=0 WHERE ModulDll='PROC'").Count);
        }

        [Fact]
        public void NieudanyKrok_KonczyZmianeZKomunikatem()
        {
            BazaWWersji(4, 0);
            // Making the first change of step 6.5 fail must stop everything: no version update and
            // no 6.6 change.
            s.Serwer.DodajBlad("alter table EMPozR", "Invalid column");
            DajWersjeBazy();

            Assert.Equal("Nie powiodła się zmiana struktur tabel do wersji 6.5", AnalizaBazySql.ostatniKomunikat);
            Assert.Empty(s.Zawierajace("update XWersjaDb set Numer1=6"));
            Assert.Empty(s.Zawierajace("EMParGlob"));
        }

        [Fact]
        public void BazaWWersjiProgramu_ZadenKrok()
        {
            BazaWWersji(6, 0);
            int[] wersja = DajWersjeBazy();

            Assert.Equal(new[] { 6, 6 }, wersja);
            // When the database is already at 6.6, only reads are sent.
            Assert.All(s.Zapisy, z => Assert.StartsWith("select", z.Tekst.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void Krok3_17_KluczeObceTylkoZNowaTabela()
        {
            BazaWWersji(16, 0, 3);
            DajWersjeBazy();

            string skrypt = s.Zawierajace("create table XSlSkPlPowiazania(").Single().Tekst;
            // The foreign key must appear before the script's last "end", inside the block that
            // creates the table.
            Assert.True(skrypt.IndexOf("XSlSkPlPowiazaniaOpisy_XSlSkPlPowiazania_FK1") < skrypt.LastIndexOf("end"));
            Assert.NotEmpty(s.Zawierajace("update XWersjaDb set Numer1=3, Numer2=17"));
        }

        [Fact]
        public void Krok3_45_PusteSchematyWypelniaPustymNapisem()
        {
            BazaWWersji(44, 0, 3);
            DajWersjeBazy();

            Assert.Contains("update HBWBKontrahentSchemat set Schemat = '' where Schemat is null", s.Zawierajace("HBWBKontrahentSchemat set Schemat").Single().Tekst);
        }

        [Fact]
        public void Krok3_68_PonownieGdyTabeliUmowJuzNie_UsuwaTylkoNaglowki()
        {
            BazaWWersji(67, 0, 3);
            // The header table is reported as present, while dropping KPImportZLAUmowy fails as
            // not existing.
            s.Serwer.DodajOdpowiedz("TABLE_NAME='KPImportZLA' ", "TABLE_NAME varchar", "KPImportZLA");
            s.Serwer.DodajBlad("drop table KPImportZLAUmowy", "Cannot drop the table 'KPImportZLAUmowy', because it does not exist");
            DajWersjeBazy();

            // The fragment also matches the KPImportZLAUmowy drop, and failed statements are still
            // recorded, as the 3.99 test relies on. So Single shows just one drop was issued, and
            // the step still completes.
            Assert.Single(s.Zawierajace("drop table KPImportZLA"));
            Assert.NotEmpty(s.Zawierajace("update XWersjaDb set Numer1=3, Numer2=68"));
        }

        [Fact]
        public void Krok3_99_NieudanePoszerzenie_OddajeZdjeteKluczeObce()
        {
            BazaWWersji(98, 0, 3);
            // The reply describes NrDec as varchar(20), so the step attempts to widen it.
            s.Serwer.DodajOdpowiedz("INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'MDTDecyzje'", SerwerTestowy.KolumnyDefinicjiPol, "1 | NrDec | varchar | 20 | NULL | NULL | NULL | NO | 0");
            s.Serwer.DodajBlad("alter table MDTDecyzje alter column NrDec", "Cannot alter column");
            DajWersjeBazy();

            int odmowa = Pozycja("alter table MDTDecyzje alter column NrDec");
            Assert.True(odmowa > 0);
            // A foreign-key query for MDTWplatySzczegoly after the refused alter shows the removed
            // keys are put back before giving up.
            Assert.True(s.Zapisy.FindLastIndex(z => z.Tekst.Contains("TABLE_NAME='MDTWplatySzczegoly'  and CONSTRAINT_TYPE='FOREIGN KEY'")) > odmowa);
            Assert.Empty(s.Zawierajace("update XWersjaDb set Numer1=3, Numer2=99"));
        }

        [Fact]
        public void Krok4_92_NumerPolaNULL_KopiowanyJakoNULL()
        {
            BazaWWersji(91, 0, 4);
            // The NULL in the reply row must reach the 2020 insert as a null parameter, not as
            // text.
            s.Serwer.DodajOdpowiedz("rok=2019 and SymbPit='PIT-11' and NumerWzoru=25", "KodPrzych varchar, NrPolaPrzych smallint", "P1 | NULL");
            DajWersjeBazy();

            Assert.Equal(new object[] { "P1", null }, s.Zawierajace("values (2020, @0, 'PIT-11', 26, @1,").Single().Wartosci());
            Assert.NotEmpty(s.Zawierajace("update XWersjaDb set Numer1=4, Numer2=92"));
        }

        [Fact]
        public void Procedury_PowyzejZapisanegoNumeruDoNumeruKroku()
        {
            string tmp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tmp);
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQL2.XML"));
            string wiersze = "";
            // Procedures 1, 2, 3 and 221 are appended to a copy of SQL2.XML. With the PROC
            // register at 1, only 2 and 3 are expected, in order; 1 is already applied and 221
            // lies past the step.
            foreach (int nr in new[] { 1, 2, 3, 221 })
                wiersze += "<Procedura><NrLog>6</NrLog><NrTab>6</NrTab><NrProc>" + nr + "</NrProc><NzProc>P" + nr +
                           "</NzProc><TextProc>create procedure P" + nr + " as select " + nr + "</TextProc><ProcFun>PROCEDURE</ProcFun></Procedura>";
            File.WriteAllText(Path.Combine(tmp, "SQL2.XML"), xml.Replace("</Procedury>", wiersze + "</Procedury>"));
            // Dispose restores the directory; the temporary folder is left in place.
            Environment.CurrentDirectory = tmp;
            BazaWWersji(5, 1);
            DajWersjeBazy();

            Assert.Equal(new[] { "create procedure P2 as select 2", "create procedure P3 as select 3" },
                s.Zawierajace("create procedure").Select(z => z.Tekst).ToArray());
            // Each procedure is dropped first if it already exists, so recreating it cannot fail
            // on a duplicate.
            Assert.Contains("DROP PROCEDURE P2", s.Zawierajace("IF OBJECT_ID('P2')")[0].Tekst);
            // The register update must run in a committed transaction.
            Assert.Equal("zatwierdzona", s.Zawierajace("UPDATE XWersjaDB SET Numer1=3 WHERE ModulDll='PROC'")[0].Transakcja);
        }
    }
}

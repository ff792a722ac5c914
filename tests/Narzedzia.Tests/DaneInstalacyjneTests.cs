/*
 * Tests DaneInstalacyjne's installation routines against the SqlServerStandIn server, which
 * records statements and returns only registered rows, so the tests check the SQL text and
 * parameter values that reach the server. xUnit builds a new instance per test, so each test gets
 * its own SerwerTestowy, disposed in Dispose. The static message settings are reset in the
 * constructor because static state outlives instances.
 */
using System;
using System.Linq;
using Infra.Narzedzia;
using SqlServerStandIn;
using Xunit;

namespace Narzedzia.Tests
{
    // Dane instalacyjne NFK jednego okresu.
    public class DaneInstalacyjneTests : IDisposable
    {
        private readonly SerwerTestowy s = new SerwerTestowy();

        public DaneInstalacyjneTests()
        {
            DaneInstalacyjne.pokazujKomunikaty = false;
            DaneInstalacyjne.ostatniKomunikat = "";
        }

        public void Dispose()
        {
            s.Dispose();
        }

        /// <summary>
        /// Registers period 24 as module NFK with year 2024 dates. The XOkresyModuly answer must
        /// come first: "from XOkresy" is also a substring of "from XOkresyModuly", and the server
        /// replies with the first matching fragment.
        /// </summary>
        private void Okres24()
        {
            s.Serwer.DodajOdpowiedz("from XOkresyModuly", "OkresO smallint, SymbolModulu varchar", "24 | NFK");
            s.Serwer.DodajOdpowiedz("from XOkresy", "OkresO smallint, DataOd datetime, DataDo datetime", "24 | 2024-01-01 | 2024-12-31");
        }

        [Fact]
        public void DefFKDane_ParametryISymboleVatOkresuDocierajaZWartosciami()
        {
            Okres24();

            Assert.True(DaneInstalacyjne.DefFKDane(24, s.Baza, "JAN"));

            Assert.Equal(new object[] { (short)24, "Korekta+", "Korekta dodatnia obrót krajowy - DZ.U.Z. 30. 30.11.2012 poz.1342", true, "JAN" },
                s.Zawierajace("insert into FKVatSymbOperacji")[0].Wartosci());
            Zapis znak = s.Zawierajace("insert into FKParGlob").Single(z => (string)z.Wartosci()[1] == "10ZnakR");
            Assert.Equal(new object[] { (short)24, "10ZnakR", "C", "Znak rozdz. analityki konta", "100TPK", "Plan kont", "-",
                "Znak rozdzielający analityki konta np. 100/10/A502 lub 200-10-A502.", "", true, "INSTALACJA" }, znak.Wartosci().Take(11).ToArray());
            // Unlike the others, parameter 010FEPAOdbiorcy is expected with period 0 rather than
            // 24.
            Assert.Equal((short)0, s.Zawierajace("insert into FKParGlob").Single(z => (string)z.Wartosci()[1] == "010FEPAOdbiorcy").Wartosci()[0]);
            Zapis kodCN = s.Zawierajace("insert into PPParGlob").First();
            Assert.Contains("DodOpisParam, TabelaListaWartosci,", kodCN.Tekst);
            Assert.Equal(new object[] { (short)24, "KodCN", "C", "Kod CN towaru" }, kodCN.Wartosci().Take(4).ToArray());
            Assert.Equal(12, s.Zawierajace("insert into PPParGlob").Count);
            Assert.Equal(2, s.Zawierajace("insert into FKVatSymbOperacji").Count);
            Assert.Equal("", DaneInstalacyjne.ostatniKomunikat);
        }

        [Fact]
        public void DefFKDane_OkresuBrakWXOkresy_FalseZKomunikatem_BezZapisow()
        {
            // With no rows registered, the XOkresy lookup finds nothing and the routine stops
            // there, so that lookup is the only statement recorded.
            Assert.False(DaneInstalacyjne.DefFKDane(24, s.Baza, "JAN"));

            Assert.Equal("NFK Dane: Brak okresu w XOkresy", DaneInstalacyjne.ostatniKomunikat);
            Assert.Single(s.Zapisy);
        }

        [Fact]
        public void DefFKOkresySprawozdawcze_RokZamkniecieIMiesiace()
        {
            Okres24();

            Assert.True(DaneInstalacyjne.DefFKOkresySprawozdawcze(24, s.Baza, "JAN"));

            string[] wstawienia = s.Zawierajace("insert into FKOkresySprawozdawcze").Select(z => z.Tekst).ToArray();
            // One insert for period 0, one covering 90 and 91 (both checked in wstawienia[1]) and
            // one for month 1 at index 2, then eleven for months 2 to 12, the last at index 13.
            Assert.Equal(1 + 1 + 1 + 11, wstawienia.Length);
            Assert.Contains("values (24,2024, 0, 'NFK', 'O'", wstawienia[0]);
            Assert.Contains("values (24,2024, 90, 'NFK', 'N'", wstawienia[1]);
            Assert.Contains("values (24,2024, 91, 'NFK', 'N'", wstawienia[1]);
            // Removing \r makes the check hold whatever line endings the SQL literal was written
            // with.
            Assert.Contains("values (24,2024, 1, 'NFK', 'O', 0, \n       0, 'JAN'", wstawienia[2].Replace("\r", ""));
            Assert.Contains("values (24,2024, 12, 'NFK', 'N'", wstawienia[13]);
        }

        [Fact]
        public void Zapisy_DopisujaBrakujaceOdswiezajaOpisy_BladNieZatrzymujeInstalacji()
        {
            Okres24();
            // Every FKParGlob insert fails with this error, yet the routine still returns true and
            // PPParGlob still gets all 12 inserts. The error text, ending with the table name,
            // lands in ostatniKomunikat.
            s.Serwer.DodajBlad("insert into FKParGlob", "Violation of PRIMARY KEY");

            Assert.True(DaneInstalacyjne.DefFKDane(24, s.Baza, "JAN"));

            Assert.StartsWith("Violation of PRIMARY KEY", DaneInstalacyjne.ostatniKomunikat);
            Assert.EndsWith(" FKParGlob", DaneInstalacyjne.ostatniKomunikat);
            Assert.Equal(12, s.Zawierajace("insert into PPParGlob").Count);
            string sql = s.Zawierajace("insert into FKParGlob")[0].Tekst;
            // The insert is guarded by if not exists, and its update part refreshes descriptions
            // but never sets TekstParam, so an existing value of that column stays.
            Assert.Contains("if not exists\n               (select * from FKParGlob where OkresO=@0 and SyParam=@1)", sql.Replace("\r", ""));
            Assert.Contains("update FKParGlob set Typ=@2, NaParam=@3, SyGrupy=@4, NaGrupy=@5, DodOpisParam=@7, Oper=@10, DataCzas=@11", sql);
            Assert.DoesNotContain("TekstParam=", sql);
        }
    }
}

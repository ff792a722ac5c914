/*
 * Checks three settings stores: the program's .config appSettings through ObslugaConfigFile, a
 * settings.txt file in a per-program folder through ObslugaSettingsFile, and the registry branch
 * under HKCU through ObslugaRejestru. Each test uses a key or program name built from a fresh
 * GUID, so repeated runs never see data left by earlier ones. The registry test removes its branch
 * in a finally block even when an assertion fails.
 */
using System;
using System.Configuration;
using System.IO;
using Infra.Narzedzia;
using Microsoft.Win32;
using Xunit;

namespace Narzedzia.Tests
{
    // Klucze w .config programu, w settings.txt i w rejestrze (Software\INFRA\<program>).
    public class UstawieniaTests
    {
        [Fact]
        public void KluczWConfigu_ZapisanyIOdczytany_DrugiZapisZastepuje()
        {
            string klucz = "Test" + Guid.NewGuid().ToString("N");
            ObslugaConfigFile.ZapiszKlucz(klucz, "pierwsza");
            ObslugaConfigFile.ZapiszKlucz(klucz, "druga");

            // Mono nie odczytuje appSettings ponownie po RefreshSection, więc zapisany plik jest
            // czytany od nowa.
            Assert.Equal("druga", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[klucz].Value);
            // Expects the test program's config to already hold KluczStartowy with the value z
            // pliku.
            Assert.Equal("z pliku", ObslugaConfigFile.OdczytajKlucz("KluczStartowy"));
        }

        [Fact]
        public void KluczWSettings_ZapisanyIOdczytany_DrugiZapisZastepuje_BrakDajePusty()
        {
            string program = "Test" + Guid.NewGuid().ToString("N");
            ObslugaSettingsFile.ZapiszKlucz("INFRA", program, "Serwer", "pierwszy");
            ObslugaSettingsFile.ZapiszKlucz("INFRA", program, "Baza", "Infra");
            ObslugaSettingsFile.ZapiszKlucz("INFRA", program, "Serwer", "drugi");

            Assert.Equal("drugi", ObslugaSettingsFile.OdczytajKlucz("INFRA", program, "Serwer"));
            Assert.Equal("Infra", ObslugaSettingsFile.OdczytajKlucz("INFRA", program, "Baza"));
            // A key that was never written reads as an empty string, not null.
            Assert.Equal("", ObslugaSettingsFile.OdczytajKlucz("INFRA", program, "Brak"));
            // Exactly two lines must remain: the second write of Serwer replaces its line instead
            // of adding a new one.
            Assert.Equal(2, File.ReadAllLines(Path.Combine(ObslugaSettingsFile.DajPathSettings("INFRA", program), "settings.txt")).Length);
        }

        [Fact]
        public void KluczWSettings_WartoscZRownasiem_ZostajeCalaPoZapisieInnegoKlucza()
        {
            string program = "Test" + Guid.NewGuid().ToString("N");
            // The value itself contains '=' characters, so each line must be split at its first
            // '=' only.
            ObslugaSettingsFile.ZapiszKlucz("INFRA", program, "Polaczenie", "Data Source=serwer;Initial Catalog=Infra");
            ObslugaSettingsFile.ZapiszKlucz("INFRA", program, "Serwer", "drugi");

            Assert.Equal("Data Source=serwer;Initial Catalog=Infra", ObslugaSettingsFile.OdczytajKlucz("INFRA", program, "Polaczenie"));
        }

        [Fact]
        public void WartoscWRejestrze_GalazTworzonaPrzyOdczycie_ZapisOdczytIUsuwanieWgWzorca()
        {
            string program = "Test" + Guid.NewGuid().ToString("N");
            try
            {
                // Reading a missing value creates the branch as a side effect, which is why the
                // next check expects it to exist.
                Assert.False(ObslugaRejestru.CzyJestGalaz(program));
                Assert.Equal("", ObslugaRejestru.DajWartoscKlucza(program, "Okno1"));
                Assert.True(ObslugaRejestru.CzyJestGalaz(program));
                Assert.Equal("", ObslugaRejestru.DajWartoscKlucza(program, "Okno2"));

                ObslugaRejestru.ZapiszWartoscKlucza(program, "Okno1", "10");
                ObslugaRejestru.ZapiszWartoscKlucza(program, "Okno1", "20");
                ObslugaRejestru.ZapiszWartoscKlucza(program, "Kolor", "czerwony");
                Assert.Equal("20", ObslugaRejestru.DajWartoscKlucza(program, "Okno1"));

                // Every value whose name matches Okno is removed, while Kolor is left alone.
                ObslugaRejestru.UsunKluczeWgWzorca(program, "Okno");

                using (RegistryKey galaz = Registry.CurrentUser.OpenSubKey("Software\\INFRA\\" + program))
                {
                    Assert.Equal(new[] { "Kolor" }, galaz.GetValueNames());
                }
                Assert.Equal("czerwony", ObslugaRejestru.DajWartoscKlucza(program, "Kolor"));
            }
            finally
            {
                // Passing false means no exception is thrown if the branch does not exist.
                Registry.CurrentUser.DeleteSubKeyTree("Software\\INFRA\\" + program, false);
            }
        }
    }
}

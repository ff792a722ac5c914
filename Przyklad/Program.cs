using System;
using Infra.Bazy;
using Infra.Narzedzia;

namespace Przyklad
{
    /// <summary>
    /// Część programu-gospodarza: połączenie z bazy z pliku .config, a potem to, co program robi
    /// na starcie: odczyt wersji bazy i zmiana struktur starszej bazy do wersji programu.
    /// Komunikaty idą na konsolę.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            AnalizaBazySql.pokazujKomunikaty = false;
            ZmianaStruktur.pokazujKomunikaty = false;
            DaneInstalacyjne.pokazujKomunikaty = false;

            DostepBd baza = FabrykaDostepu.DajDostepBd(ObslugaConfigFile.OdczytajKlucz("PolaczenieInfra"));
            int liczba1 = 0, liczba2 = 0;
            DateTime dataModyf;
            new AnalizaBazySql(baza).DajWersjeBazy(ref liczba1, ref liczba2, out dataModyf);

            Console.WriteLine("Wersja programu: " + AnalizaBazySql.WERSJAL1 + "." + AnalizaBazySql.WERSJAL2);
            Console.WriteLine("Wersja bazy: " + liczba1 + "." + liczba2 + " z " + dataModyf.ToString("yyyy-MM-dd"));
            Console.WriteLine("Ostatni komunikat: " + AnalizaBazySql.ostatniKomunikat);
        }
    }
}

namespace Infra.Narzedzia
{
	using System;
    using System.Collections.Generic;
    using System.IO;

	// Służy do odczytu i zapisu informacji parametrycznych o programie
	// W pliku settings.txt (klucz = wartosc)

	public static class ObslugaSettingsFile
    {
		// <LocalApplicationData>\Company\ProgramName\
		// zwraca path do programu (bedzie tam plik settings.txt)
		// Jeżeli katalog nie istnieje, to go utworzy
		public static string DajPathSettings(string company, string programName)
		{
			// The folder is created on every call, so reading a key also leaves an empty directory
			// behind.
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), company + "\\" + programName);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
			return path;
		}

		// pobiera wartosc
		// format pliku
		// nazwa_klucza = wartosc
		// Jeżeli nie znajdzie, zwraca ""
		public static string OdczytajKlucz(string company, string programNamme, string klucz)
		{
			string fileNameSettings = Path.Combine(ObslugaSettingsFile.DajPathSettings(company, programNamme), "settings.txt");
			if (File.Exists(fileNameSettings))
			{
                string[] liniki = File.ReadAllLines(fileNameSettings);
                foreach (string wiersz in liniki)
                {
                    // Lines are split on the first '=' only, so a value may itself contain '=';
                    // spaces around '=' stay part of the key and value.
                    string[] para = wiersz.Split(new char[] { '=' }, 2);
                    // The first matching line wins; lines without '=' are skipped.
                    if (para.Length > 1 && para[0] == klucz)  return para[1];
                }
			}
			return "";
		}


        // Zapisuje klucz/settings do pliku. Jak istnieje to zastąpi wartość, jak nie istnieje to doda
        public static void ZapiszKlucz(string company, string programName, string nazwaKlucza, string wartoscKlucza)
        {
            string fileNameSettings = Path.Combine(ObslugaSettingsFile.DajPathSettings(company, programName), "settings.txt");
            // czytanie
            Dictionary<string, string> lista = new Dictionary<string, string>(); 
            if (File.Exists(fileNameSettings))
            {
                string[] liniki = File.ReadAllLines(fileNameSettings);
                foreach (string wiersz in liniki)
                {
                    string[] para = wiersz.Split(new char[] { '=' }, 2);
                    // Lines without '=' are dropped here, so they vanish from the file
                    // on the next save.
                    if (para.Length == 2) lista[para[0]] = para[1];
                }
            }
            // dodawanie
            lista[nazwaKlucza] = wartoscKlucza;

            // zapisywanie
            using (StreamWriter sw = new StreamWriter(fileNameSettings))
            {
                // The whole file is rewritten from the dictionary; key order follows the
                // dictionary, not the original file.
                foreach (KeyValuePair<string, string> pair in lista)
                {
                    sw.WriteLine(pair.Key + "=" + pair.Value);
                }
            }
        }
	}
}

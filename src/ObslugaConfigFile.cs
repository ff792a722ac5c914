namespace Infra.Narzedzia
{
    using System.Configuration;

    // Służy do obsługi pliku config
    // - w formacie configfile - np. Infra_AplikacjaWWW.exe.Config, ale też web.config
    // - w formacie appSetting

    public class ObslugaConfigFile
    {
        // Dodaje wartość do konfiguracji. Jeżeli klucz jest już zdefiniowany to jego wartość zostanie zastąpiona
        public static void ZapiszKlucz(string nazwaKlucza, string wartoscKlucza)
        {
            // Opens the configuration of the running executable, so values land in its own
            // .exe.config file, not a per-user copy.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            KeyValueConfigurationCollection settings = config.AppSettings.Settings;

            if (settings[nazwaKlucza] == null)
            {
                settings.Add(nazwaKlucza, wartoscKlucza);
            }
            else
            {
                settings[nazwaKlucza].Value = wartoscKlucza;
            }
            // Modified mode writes only changed settings; without saving, the added or changed
            // value would exist only in memory.
            config.Save(ConfigurationSaveMode.Modified);
            // Refreshing the section makes the next ConfigurationManager.AppSettings read see the
            // saved value instead of the cached one.
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
        }

        // pobiera wartoćś klucza zdefiniowanego w konfiguracji
        public static string OdczytajKlucz(string nazwaKlucza)
        {
            string wartoscKlucza = "";
            try
            {
                wartoscKlucza = ConfigurationManager.AppSettings[nazwaKlucza];
            }
            catch
            {
            }
            return wartoscKlucza;
        }

    }
}

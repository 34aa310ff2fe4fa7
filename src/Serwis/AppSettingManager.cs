namespace serwis
{
    using System.Configuration;

    /// <summary>
    /// Reads the program's own settings (appSettings of Serwis.exe.config, beside the program),
    /// also when the dialogs are opened by another program. The file is read again on every call,
    /// so a changed value counts at once.
    /// </summary>
    public static class AppSettingManager
    {
        private static string plikProgramu;

        public static void InitAppSettingManager()
        {
            plikProgramu = typeof(AppSettingManager).Assembly.Location;
        }

        /// <summary>
        /// Returns null when the setting is not in the file.
        /// </summary>
        public static string GetApplicationSettingActual(string nazwa)
        {
            if (plikProgramu == null)
            {
                InitAppSettingManager();
            }
            KeyValueConfigurationElement ustawienie = ConfigurationManager.OpenExeConfiguration(plikProgramu).AppSettings.Settings[nazwa];
            return ustawienie == null ? null : ustawienie.Value;
        }
    }
}

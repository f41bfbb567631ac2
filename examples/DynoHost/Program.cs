using System;
using System.Configuration;
using System.Windows.Forms;
using Settings.Properties;

namespace DynoHost
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            RecoverUserSettings();

            // Mono loses the values that DynoHost.exe.config gives user-scoped settings (its
            // user-level configuration inherits the section without them), so they are applied
            // here to the settings that are still empty.
            ClientSettingsSection defaults = (ClientSettingsSection)ConfigurationManager.GetSection("userSettings/Settings.Properties.Settings");
            foreach (SettingElement element in defaults.Settings)
            {
                if ((string)global::Settings.Properties.Settings.Default[element.Name] == "")
                {
                    global::Settings.Properties.Settings.Default[element.Name] = element.Value.ValueXml.InnerText;
                }
            }

            Application.EnableVisualStyles();
            Application.Run(new HostForm());
        }

        /// <summary>
        /// A user settings file that cannot be read is restored from its backup, or deleted.
        /// </summary>
        public static void RecoverUserSettings()
        {
            try
            {
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException e)
            {
                RecoverUserSettings(e.Filename);
            }

            // Under Mono, Settings.Default reads a file of its own, which the first read of a
            // setting names when it cannot be read.
            try
            {
                _ = global::Settings.Properties.Settings.Default.dynoPort1;
            }
            catch (ConfigurationErrorsException e)
            {
                RecoverUserSettings(e.Filename);
                global::Settings.Properties.Settings.Default.Reload();
            }
        }

        private static void RecoverUserSettings(string file)
        {
            if (!SettingsFileRecovery.RestoreUserSettings(file))
            {
                SettingsFileRecovery.DeleteUserSettings(file);
            }
        }
    }
}

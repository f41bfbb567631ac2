/*
 * Backs up, restores and deletes the per-user settings file that ConfigurationManager resolves for
 * the running executable, keeping the backup beside it with ".bak" appended. BackupUserSettings
 * writes the backup from the live configuration, while RestoreUserSettings and DeleteUserSettings
 * take a settings path, such as the one from GetUserSettingsFile, and derive the backup path
 * through GetBackupFile.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace Settings.Properties {
    public static class SettingsFileRecovery {
        public static string GetUserSettingsFile() {
            // PerUserRoamingAndLocal resolves the local per-user user.config rather than the
            // executable's own config file.
            return System.Configuration.ConfigurationManager.OpenExeConfiguration(
                    ConfigurationUserLevel.PerUserRoamingAndLocal
                ).FilePath;
        }

        public static string GetBackupFile(string file) {
            // For example, "user.config" becomes "user.config.bak".
            return file + ".bak";
        }

        public static void BackupUserSettings() {
            try {
                Configuration config = ConfigurationManager.OpenExeConfiguration(
                    ConfigurationUserLevel.PerUserRoamingAndLocal
                );
                // SaveAs writes the current configuration to the backup path, forced so that an
                // unchanged configuration is written too; any failure is swallowed, so callers
                // cannot tell whether a backup exists.
                config.SaveAs(GetBackupFile(config.FilePath), ConfigurationSaveMode.Modified, true);
            } catch (Exception) {
            }
        }

        public static bool RestoreUserSettings(string file) {
            string backupFile = GetBackupFile(file);
            if (File.Exists(backupFile)) {
                // Overwrites the settings file but keeps the backup, so a later restore still
                // works; copy errors are not caught here.
                File.Copy(backupFile, file, true);
                return true;
            } else {
                return false;
            }
        }

        public static void DeleteUserSettings(string file) {
            try {
                if (File.Exists(file)) {
                    File.Delete(file);
                }
            } catch {
                // Failure is only shown to the user, not thrown, so the caller carries on either
                // way.
                MessageBox.Show("Unable to delete options file: " + file, "Error deleting options file");
            }
        }
    }
}

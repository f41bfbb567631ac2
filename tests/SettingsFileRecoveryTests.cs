/*
 * Writes a minimal XML configuration to the user settings file, calls BackupUserSettings, and
 * checks that the backup file holds its configuration element.
 */
using System.IO;
using Settings.Properties;
using Xunit;

namespace Dyno.Tests
{
    public class SettingsFileRecoveryTests
    {
        [Fact]
        public void UserSettingsFileIsBackedUp()
        {
            string file = SettingsFileRecovery.GetUserSettingsFile();
            string backup = SettingsFileRecovery.GetBackupFile(file);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Removes any earlier backup so that a leftover file cannot pass the check.
            File.Delete(backup);
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration />\n");
            SettingsFileRecovery.BackupUserSettings();
            Assert.Contains("<configuration", File.ReadAllText(backup));
            File.Delete(backup);
        }
    }
}

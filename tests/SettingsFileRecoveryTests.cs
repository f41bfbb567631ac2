using System.IO;
using Settings.Properties;
using Xunit;

namespace Dyno.Tests
{
    public class SettingsFileRecoveryTests
    {
        [Fact]
        public void UserSettingsFileIsBackedUpRestoredAndDeleted()
        {
            string file = SettingsFileRecovery.GetUserSettingsFile();
            string backup = SettingsFileRecovery.GetBackupFile(file);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration />\n");
            SettingsFileRecovery.BackupUserSettings();
            Assert.Contains("<configuration", File.ReadAllText(backup));

            File.WriteAllText(file, "damaged");
            Assert.True(SettingsFileRecovery.RestoreUserSettings(file));
            Assert.Equal(File.ReadAllText(backup), File.ReadAllText(file));

            SettingsFileRecovery.DeleteUserSettings(file);
            File.Delete(backup);
            Assert.False(File.Exists(file));
            Assert.False(SettingsFileRecovery.RestoreUserSettings(file));
        }
    }
}

using System.IO;
using System.Linq;
using System.Windows.Forms;
using DynoHost;
using Settings.Properties;
using Xunit;

namespace Dyno.Tests
{
    /// <summary>
    /// The host of examples/DynoHost, composing the plug-ins that lie beside the tests.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void HostListsThePluginsChannelsWithLiveValues()
        {
            using (StandIn box = new StandIn("dynobox", StandIn.Data("box-steady.txt"), "20"))
            {
                global::Settings.Properties.Settings.Default.dynoPort1 = box.Link;
                HostForm host = new HostForm();
                try
                {
                    Assert.Contains(host.plugins, x => x.name == "Internal data logging");
                    Assert.Equal("Plugins", host.MainMenuStrip.Items[0].Text);
                    Assert.True(StandIn.Until(() => host.channels.Any(x => x.name == "LoadCell2 Torque" && x.y == 20)));
                    Assert.Equal(host.plugins.SelectMany(x => x.pluginDataConnections ?? new System.Collections.Generic.List<PluginContracts.OnePlugInDataConnection>()), host.channels);
                    Assert.True(host.dynoDataConnection.dynoConnectionEstablished);
                }
                finally
                {
                    host.dynoDataConnection.CloseDynoDataConnection();
                    host.Dispose();
                    global::Settings.Properties.Settings.Default.Reload();
                }
            }
        }

        [Fact]
        public void UnreadableUserSettingsAreRestoredOrDeletedAtStart()
        {
            string file = SettingsFileRecovery.GetUserSettingsFile();
            string backup = SettingsFileRecovery.GetBackupFile(file);
            string saved = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration />\n";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(backup, saved);
            File.WriteAllText(file, "damaged");
            Program.RecoverUserSettings();
            Assert.Equal(saved, File.ReadAllText(file));

            File.Delete(backup);
            File.WriteAllText(file, "damaged");
            Program.RecoverUserSettings();
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void ClosingTheHostSavesAndBacksUpTheSettings()
        {
            string file = SettingsFileRecovery.GetUserSettingsFile();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration />\n");
            File.Delete(SettingsFileRecovery.GetBackupFile(file));
            HostForm host = new HostForm();
            host.Show();
            global::Settings.Properties.Settings.Default.obdPort = "saved on close";
            host.Close();

            global::Settings.Properties.Settings.Default.Reload();
            Assert.Equal("saved on close", global::Settings.Properties.Settings.Default.obdPort);
            Assert.True(File.Exists(SettingsFileRecovery.GetBackupFile(file)));
            global::Settings.Properties.Settings.Default.Reset();
            File.Delete(file);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DynoHost;
using Settings.Properties;
using Xunit;

namespace Dyno.Tests
{
    using VM167Settings = global::VM167Plugin.Properties.Settings;

    /// <summary>
    /// The host of examples/DynoHost, composing the plug-ins that lie beside the tests.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void HostListsThePluginsChannelsWithLiveValues()
        {
            string workingFolder = Environment.CurrentDirectory;
            string inputs = Path.GetTempFileName();
            // Eight space-separated analog inputs for the VM167 plug-in; the math channel
            // assertion below needs the first of them, Boost, to read 1, since twice Boost must be
            // 2.
            File.WriteAllText(inputs, "512 0 0 0 0 0 0 0");
            Environment.SetEnvironmentVariable("VM167_ANALOG_FILE", inputs);
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Eight channel definitions, each ended by '*': Boost first, then In1 to In7, which
            // makes Boost the plug-in's first channel.
            VM167Settings.Default.setupString = "Boost,bar,0,5,0,2*" + string.Concat(Enumerable.Range(1, 7).Select(i => "In" + i + ",V,0,5,0,5*"));
            // Saved so that the plug-in the host creates reads this setup.
            VM167Settings.Default.Save();
            using (StandIn box = new StandIn("dynobox", StandIn.Data("box-steady.txt"), "20"))
            {
                // These two settings are not saved, and Reload in finally discards them. The
                // equations setting holds name;equation;unit; triples.
                global::Settings.Properties.Settings.Default.dynoPort1 = box.Link;
                global::Settings.Properties.Settings.Default.mathChannelEquations = "Twice boost;\"Boost\" * 2;bar;";
                HostForm host = new HostForm();
                try
                {
                    Assert.Contains(host.plugins, x => x.name == "Internal data logging");
                    Assert.Equal("Plugins", host.MainMenuStrip.Items[0].Text);
                    Assert.True(StandIn.Until(() => host.channels.Any(x => x.name == "LoadCell2 Torque" && x.y == 20)));
                    // The math channel's input is the VM167 plug-in's, listed after it by name.
                    Assert.True(StandIn.Pump(() => host.channels.Any(x => x.name == "Twice boost" && x.y == 2)));
                    Assert.True(host.dynoDataConnection.dynoConnectionEstablished);
                }
                finally
                {
                    host.dynoDataConnection.CloseDynoDataConnection();
                    host.Dispose();
                    Environment.SetEnvironmentVariable("VM167_ANALOG_FILE", null);
                    Environment.CurrentDirectory = workingFolder;
                    File.Delete(inputs);
                    // Reset returns the saved VM167 setup to its defaults, and Reload drops the
                    // unsaved port and equation changes.
                    VM167Settings.Default.Reset();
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
            // First case: a backup exists, so recovery copies it over the damaged file byte for
            // byte.
            File.WriteAllText(backup, saved);
            File.WriteAllText(file, "damaged");
            Program.RecoverUserSettings();
            Assert.Equal(saved, File.ReadAllText(file));

            // Second case: without a backup, the damaged file is deleted.
            File.Delete(backup);
            File.WriteAllText(file, "damaged");
            Program.RecoverUserSettings();
            Assert.False(File.Exists(file));

            // Mono's own file of Settings.Default, the user.config that its Save writes.
            global::Settings.Properties.Settings.Default.obdPort = "lost";
            global::Settings.Properties.Settings.Default.Save();
            // The newest user.config under local application data is the one the Save just wrote.
            string settingsFile = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "user.config", SearchOption.AllDirectories)
                .OrderBy(File.GetLastWriteTimeUtc).Last();
            File.WriteAllText(settingsFile, "damaged");
            global::Settings.Properties.Settings.Default.Reload();
            Program.RecoverUserSettings();
            // After recovery the saved "lost" is gone and obdPort reads empty.
            Assert.Equal("", global::Settings.Properties.Settings.Default.obdPort);
        }

        [Fact]
        public void ClosingTheHostSavesAndBacksUpTheSettings()
        {
            string file = SettingsFileRecovery.GetUserSettingsFile();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // An empty configuration element is a readable settings file. The backup is deleted so
            // that finding it afterwards proves Close wrote it.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration />\n");
            File.Delete(SettingsFileRecovery.GetBackupFile(file));
            HostForm host = new HostForm();
            host.Show();
            // Changed after Show and not saved, so only closing the host can persist it.
            global::Settings.Properties.Settings.Default.obdPort = "saved on close";
            host.Close();

            global::Settings.Properties.Settings.Default.Reload();
            Assert.Equal("saved on close", global::Settings.Properties.Settings.Default.obdPort);
            // auxSetup was not in the file and must come back at its default.
            Assert.Equal(global::Settings.Properties.Settings.Default.Properties["auxSetup"].DefaultValue, global::Settings.Properties.Settings.Default.auxSetup);
            Assert.True(File.Exists(SettingsFileRecovery.GetBackupFile(file)));
            // Reset and deleting the file keep these values out of later tests.
            global::Settings.Properties.Settings.Default.Reset();
            File.Delete(file);
        }
    }
}

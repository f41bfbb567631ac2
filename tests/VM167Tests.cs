using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataConnection;
using PluginContracts;
using Xunit;

namespace Dyno.Tests
{
    using VM167Settings = global::VM167Plugin.Properties.Settings;

    /// <summary>
    /// The VM167 plug-in on the card's stand-in library, joined to the data connection as the host
    /// joins it. Its timers tick on the test's own message loop.
    /// </summary>
    public class VM167Tests : IDisposable
    {
        private readonly string inputs = Path.GetTempFileName();
        private readonly string outputs = Path.GetTempFileName();
        private readonly List<OnePlugInDataConnection> channels = new List<OnePlugInDataConnection>();
        private StandIn box;
        private DynoDataConnection dyno;

        public VM167Tests()
        {
            // Deleted so that the trigger test can wait on File.Exists to learn that the plug-in
            // has written its outputs.
            File.Delete(outputs);
            Environment.SetEnvironmentVariable("VM167_ANALOG_FILE", inputs);
            Environment.SetEnvironmentVariable("VM167_DIGITAL_FILE", outputs);
            // The plug-in reloads its settings when it starts, so they are saved.
            VM167Settings.Default.setupString = "Boost,bar,0,5,0,2*" + string.Concat(Enumerable.Range(1, 7).Select(i => "In" + i + ",V,0,5,0,5*"));
            // Fields are name, unit, min volt, max volt, min unit and max unit, so Boost maps 0–5
            // V to 0–2 bar and In1 to In7 map 0–5 V to 0–5 V.
            VM167Settings.Default.Save();
        }

        public void Dispose()
        {
            dyno?.CloseDynoDataConnection();
            box?.Dispose();
            Environment.SetEnvironmentVariable("VM167_ANALOG_FILE", null);
            File.Delete(inputs);
            File.Delete(outputs);
            VM167Settings.Default.Reset();
            global::Settings.Properties.Settings.Default.Reload();
        }

        private VM167Plugin.VM167Plugin Plugin()
        {
            VM167Plugin.VM167Plugin plugin = new VM167Plugin.VM167Plugin();
            if (dyno == null)
            {
                box = new StandIn("dynobox", StandIn.Data("box-steady.txt"), "20");
                // Set before the connection is constructed on the next lines.
                global::Settings.Properties.Settings.Default.dynoPort1 = box.Link;
                OBDDataConnection obd = new OBDDataConnection();
                dyno = new DynoDataConnection(ref obd);
            }
            // Replaced rather than appended, so that indexes 0 and 1 refer to the newest plug-in's
            // first two channels.
            channels.Clear();
            channels.AddRange(plugin.pluginDataConnections);
            plugin.initDynoDataConnection(dyno, channels);
            return plugin;
        }

        /// <summary>
        /// Runs the action on the plug-in's dialog once the menu entry has opened it.
        /// </summary>
        private static void OnDialog(VM167Plugin.VM167Plugin plugin, Action<Form> action)
        {
            // The timer is started before the menu click and ticks while the click is still
            // running. This lets it find the visible ConfigVM167 dialog and act on it, and it
            // stops itself so that the action runs once.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.OfType<VM167Plugin.ConfigVM167>().FirstOrDefault(x => x.Visible);
                if (dialog != null)
                {
                    timer.Stop();
                    action(dialog);
                }
            };
            timer.Start();
            plugin.pluginMenuEntry.PerformClick();
            timer.Dispose();
        }

        [Fact]
        public void AnalogChannelsFollowTheCardsCounts()
        {
            File.WriteAllText(inputs, "512 1023 0 0 0 0 0 0");
            Plugin();
            Assert.Equal(new[] { "Boost", "In1" }, channels.Take(2).Select(x => x.name));
            Assert.Equal("bar", channels[0].unit);
            // 512 counts is 512/1024 × 5 = 2.5 V, which the 0–2 bar Boost scale turns into 1 bar;
            // In1 at 1023 counts reads just under 5 V.
            Assert.True(StandIn.Pump(() => channels[0].y == 1 && Math.Abs(channels[1].y - 1023 / 1024f * 5) < 1e-4));
            File.WriteAllText(inputs, "256 0 0 0 0 0 0 0");
            Assert.True(StandIn.Pump(() => channels[0].y == 0.5f));
        }

        [Fact]
        public void DialogRenamesAndRescalesAnInputOnOkOnly()
        {
            File.WriteAllText(inputs, "512 0 0 0 0 0 0 0");
            VM167Plugin.VM167Plugin plugin = Plugin();
            bool changed = false;
            plugin.OnConfigurationChange += (s, e) => changed = true;
            // Focus is moved off each control after it is edited, as a user would do, before OK or
            // Cancel is pressed.
            Action<Form, string> edit = (dialog, name) =>
            {
                Control nameBox = dialog.Controls.Find("sensorTypeComboBox", true)[0];
                NumericUpDown maxUnit = (NumericUpDown)dialog.Controls.Find("maxSensorUpDown", true)[0];
                nameBox.Focus();
                nameBox.Text = name;
                maxUnit.Focus();
                maxUnit.Value = 4;
                dialog.Controls.Find("inputComboBox", true)[0].Focus();
            };

            OnDialog(plugin, dialog => { edit(dialog, "Oil, front"); ((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick(); });
            Assert.True(changed);
            // The comma, which separates fields in the setup string, is stored as a full stop;
            // with the maximum at 4, 2.5 V reads 2.
            Assert.Equal("Oil. front", channels[0].name);
            Assert.True(StandIn.Pump(() => channels[0].y == 2));

            OnDialog(plugin, dialog => { edit(dialog, "Fuel"); ((Button)dialog.Controls.Find("cancelButton", true)[0]).PerformClick(); });
            Assert.Equal("Oil. front", channels[0].name);

            // Reloading and building a new plug-in shows that the edit confirmed with OK was
            // saved, not only applied in memory.
            VM167Settings.Default.Reload();
            Plugin();
            Assert.Equal("Oil. front", channels[0].name);
            Assert.True(StandIn.Pump(() => channels[0].y == 2));
        }

        [Fact]
        public void TriggersSwitchTheDigitalOutputs()
        {
            File.WriteAllText(inputs, "512 0 0 0 0 0 0 0");
            global::Settings.Properties.Settings.Default.gearRatio = 3;
            // Each output has a threshold, a source and a flag. The first assert shows output 1 on
            // and, with True, output 3 on while Boost is below 1.5, which gives 1 + 4 = 5.
            VM167Settings.Default.outputSetupString = "3000,EngineRPM,False*0,Not used,False*1.5,Boost,True*3300,EngineRPM,False*";
            VM167Settings.Default.Save();
            Plugin();
            // Engine RPM 3300 is over 3000 but not over 3300; Boost 1 bar is under 1.5.
            Assert.True(StandIn.Pump(() => File.Exists(outputs) && File.ReadAllText(outputs) == "5\n"));

            // At 1023 counts Boost is about 2 bar, which is over 1.5, so output 3 drops and the
            // value falls from 5 to 1.
            File.WriteAllText(inputs, "1023 0 0 0 0 0 0 0");
            Assert.True(StandIn.Pump(() => File.ReadAllText(outputs) == "1\n"));
        }

        [Fact]
        public void WithoutACardTheChannelsStay()
        {
            // Without a card the eight channels are still offered, but none gets a reading within
            // a second.
            Environment.SetEnvironmentVariable("VM167_ANALOG_FILE", null);
            File.WriteAllText(inputs, "512 0 0 0 0 0 0 0");
            Plugin();
            Assert.Equal(8, channels.Count);
            Assert.False(StandIn.Pump(() => channels[0].y != 0, 1000));
        }

        [Theory]
        // volts and units at the two ends, then gain and zero
        [InlineData(0.5f, 4.5f, 0f, 100f, 25f, -12.5f)]
        [InlineData(2f, 2f, 3f, 9f, 0f, 3f)]
        public void GainAndZeroComeFromTheTwoPoints(float minVolt, float maxVolt, float minUnit, float maxUnit, float gain, float zero)
        {
            VM167Settings.Default.setupString = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "Pressure (abs),bar,{0},{1},{2},{3}*", minVolt, maxVolt, minUnit, maxUnit) + string.Concat(Enumerable.Repeat("*", 7));
            // In the first row the gain is 100/(4.5 − 0.5) = 25 and the zero is 0 − 25 × 0.5 =
            // −12.5; in the second, with both volts at 2, the gain is 0 and the zero is minUnit,
            // 3.
            VM167Plugin.AnalogInputChannelConfig config = new VM167Plugin.AnalogInputChannelConfig();
            Assert.Equal(gain, config.gain[0]);
            Assert.Equal(zero, config.zero[0]);

            config.saveSetup();
            // Saving writes the parentheses in the name as square brackets and each of the seven
            // empty entries as ,,0,0,0,0*.
            Assert.StartsWith(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "Pressure [abs],bar,{0},{1},{2},{3}*,,0,0,0,0*", minVolt, maxVolt, minUnit, maxUnit), VM167Settings.Default.setupString);
        }
    }
}

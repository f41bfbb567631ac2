using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DataConnection;
using PluginContracts;
using Xunit;

namespace Dyno.Tests
{
    using KMTronicSettings = global::KMTronic.Properties.Settings;

    /// <summary>
    /// The KMTronic plug-in driving the relay board's stand-in, joined to the data connection as the
    /// host joins it. Its timer ticks on the test's own message loop.
    /// </summary>
    public class KMTronicTests : IDisposable
    {
        private readonly StandIn board = new StandIn("kmtronic");
        /// <summary>
        /// Plug-in channels handed to the plug-in; a test adds entries here to use them as relay
        /// triggers.
        /// </summary>
        private readonly List<OnePlugInDataConnection> channels = new List<OnePlugInDataConnection>();
        private StandIn box;
        private DynoDataConnection dyno;

        public void Dispose()
        {
            // Copied with ToList, since disposing a form changes Application.OpenForms while it is
            // being enumerated.
            foreach (Form form in Application.OpenForms.OfType<global::KMTronic.ConfigVMTronic>().ToList())
            {
                form.Dispose();
            }
            // box and dyno stay null when Plugin was never called.
            dyno?.CloseDynoDataConnection();
            box?.Dispose();
            board.Dispose();
            KMTronicSettings.Default.Reset();
            global::Settings.Properties.Settings.Default.Reload();
        }

        /// <summary>
        /// A plug-in as the program creates it, from settings saved before.
        /// </summary>
        private global::KMTronic.KMTronic Plugin(string outputSetupString, bool connectAutomatically, string port = null)
        {
            KMTronicSettings.Default.serialPortName = port ?? board.Link;
            KMTronicSettings.Default.connectAutomatically = connectAutomatically;
            KMTronicSettings.Default.outputSetupString = outputSetupString;
            KMTronicSettings.Default.Save();
            global::KMTronic.KMTronic plugin = new global::KMTronic.KMTronic();
            // The connection is made once per test and reused by any later plug-in.
            if (dyno == null)
            {
                box = new StandIn("dynobox", StandIn.Data("box-steady.txt"), "20");
                global::Settings.Properties.Settings.Default.dynoPort1 = box.Link;
                OBDDataConnection obd = new OBDDataConnection();
                dyno = new DynoDataConnection(ref obd);
            }
            plugin.initDynoDataConnection(dyno, channels);
            return plugin;
        }

        private static global::KMTronic.ConfigVMTronic Open(global::KMTronic.KMTronic plugin)
        {
            // DoEvents lets the window opened by the click become visible before it is looked up;
            // Single fails if none or several are visible.
            plugin.pluginMenuEntry.PerformClick();
            Application.DoEvents();
            return Application.OpenForms.OfType<global::KMTronic.ConfigVMTronic>().Single(x => x.Visible);
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested containers too; an unknown name throws instead of returning null.
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void WindowConnectsAndKeepsItsSetup()
        {
            global::KMTronic.KMTronic plugin = Plugin("", false);
            global::KMTronic.ConfigVMTronic window = Open(plugin);
            Assert.False(window.VMTronicConnected);
            Assert.Equal(board.Link, Find<ComboBox>(window, "portComboBox").Text);
            // The window shows the saved port in its combo box, and connecting through it must
            // succeed.
            Find<Button>(window, "connectButton").PerformClick();
            Assert.True(window.VMTronicConnected);

            // Four relay values give three commands: relay 3's 255 sends nothing, as the expected
            // Output shows.
            window.setOutputs(new[] { 1, 0, 255, 1 });
            Assert.True(StandIn.Until(() => board.Output.Count == 3));
            Assert.Equal(new[] { "relay 1 on", "relay 2 off", "relay 4 on" }, board.Output);

            Find<ComboBox>(window, "signalComboBox2").SelectedItem = "EngineRPM";
            Find<ComboBox>(window, "comparisonComboBox2").SelectedIndex = 0;
            Find<NumericUpDown>(window, "thresholdUpDown2").Value = 3000;
            Find<CheckBox>(window, "connectAutomaticallyCheckBox").Checked = true;
            // Closing only hides the window, so opening again must return the same instance.
            window.Close();
            Assert.False(window.Visible);
            Assert.Same(window, Open(plugin));
            window.Close();

            KMTronicSettings.Default.Reload();
            global::KMTronic.ConfigVMTronic restarted = Open(new global::KMTronic.KMTronic());
            Assert.NotSame(window, restarted);
            Assert.True(restarted.VMTronicConnected);
            Assert.Equal("EngineRPM", Find<ComboBox>(restarted, "signalComboBox2").SelectedItem);
            Assert.Equal(0, Find<ComboBox>(restarted, "comparisonComboBox2").SelectedIndex);
            Assert.Equal(3000, Find<NumericUpDown>(restarted, "thresholdUpDown2").Value);
            Assert.Equal("<none>", Find<ComboBox>(restarted, "signalComboBox1").SelectedItem);
        }

        [Fact]
        public void PortThatCannotBeOpenedIsReported()
        {
            string reported = null;
            // A Windows Forms timer ticks on this thread's message loop, which the message box
            // shown during connecting keeps pumping. Each tick closes the first visible form that
            // is not the configuration window and keeps its caption.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form message = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && !(x is global::KMTronic.ConfigVMTronic));
                if (message != null)
                {
                    timer.Stop();
                    reported = message.Text;
                    message.Close();
                }
            };
            timer.Start();
            // Constructing blocks until the timer has closed the message box.
            global::KMTronic.KMTronic plugin = Plugin("", true, "/dev/no-such-relay-board");
            timer.Dispose();

            Assert.Equal("KMTronic USB relay", reported);
            Assert.False(Open(plugin).VMTronicConnected);
        }

        [Fact]
        public void RelaysFollowTheirTriggers()
        {
            OnePlugInDataConnection boost = new OnePlugInDataConnection { name = "Boost", y = 1 };
            channels.Add(boost);
            global::Settings.Properties.Settings.Default.gearRatio = 3;
            // Four relay triggers, each threshold, signal and flag, ended by '*'. With gear ratio
            // 3 the engine RPM is 3300, above 3000, so relay 1 goes on; Boost at 1 is below 1.5
            // with flag True, so relay 3 goes on.
            Plugin("3000,EngineRPM,False*0,<none>,False*1.5,Boost,True*0,<none>,False*", true);

            // Engine RPM is 1100 times the gear ratio.
            Assert.True(StandIn.Pump(() => board.Output.Count == 2));
            // Sorted because the two commands may arrive in either order.
            Assert.Equal(new[] { "relay 1 on", "relay 3 on" }, board.Output.OrderBy(x => x));
            boost.y = 2;
            // RPM is now 2200 and Boost 2, so both leave their trigger condition and both relays
            // switch off; Skip(2) keeps only the new commands.
            global::Settings.Properties.Settings.Default.gearRatio = 2;
            Assert.True(StandIn.Pump(() => board.Output.Count == 4));
            Assert.Equal(new[] { "relay 1 off", "relay 3 off" }, board.Output.Skip(2).OrderBy(x => x));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DataConnection;
using MathChannels;
using PluginContracts;
using Xunit;

namespace Dyno.Tests
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// Math channels compiled with Roslyn from the working folder, on the data connection as the
    /// host joins them. Message boxes are answered by the test's own message loop.
    /// </summary>
    public class MathChannelsTests : IDisposable
    {
        private readonly string workingFolder = Environment.CurrentDirectory;
        private readonly List<string> messages = new List<string>();
        /// <summary>
        /// Ticks only while this thread pumps messages, as it does inside a modal message box.
        /// </summary>
        private readonly Timer answerer = new Timer { Interval = 100 };
        /// <summary>
        /// Boost sits at index 0, which expansion turns into p[0].
        /// </summary>
        private readonly List<OnePlugInDataConnection> channels = new List<OnePlugInDataConnection>
        {
            new OnePlugInDataConnection { name = "Boost", y = 4 },
        };
        private StandIn box;
        private DynoDataConnection dyno;

        public MathChannelsTests()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            answerer.Tick += (s, e) =>
            {
                // Boxes are matched by type name; ToList is needed because Close changes OpenForms
                // during the loop.
                foreach (Form message in Application.OpenForms.Cast<Form>().Where(x => x.Visible && x.GetType().Name.Contains("MessageBox")).ToList())
                {
                    messages.Add(message.Text);
                    message.Close();
                }
            };
            answerer.Start();
        }

        public void Dispose()
        {
            answerer.Dispose();
            dyno?.CloseDynoDataConnection();
            box?.Dispose();
            Environment.CurrentDirectory = workingFolder;
            Settings.Default.Reload();
        }

        private DynoDataConnection Dyno()
        {
            box = new StandIn("dynobox", StandIn.Data("box-steady.txt"), "20");
            Settings.Default.dynoPort1 = box.Link;
            OBDDataConnection obd = new OBDDataConnection();
            dyno = new DynoDataConnection(ref obd);
            // Calculation reads polledDataSet, so the data set must exist first.
            Assert.True(StandIn.Until(() => dyno.polledDataSet != null));
            return dyno;
        }

        [Fact]
        public void FormulasOverFixedAndPluginChannelsCompileAndFollowTheirInputs()
        {
            Dyno();
            MathChannel fixedChannel = new MathChannel();
            MathChannel pluginChannel = new MathChannel();
            // Aux1 and Engine RPM are fixed dyno channels; Boost comes from the plug-in list.
            Assert.True(fixedChannel.parseAndCheckChannel("\"Aux1\" * 2 + \"Engine RPM\"", channels));
            Assert.True(pluginChannel.parseAndCheckChannel("\"Boost\" / 2", channels));
            Assert.Empty(messages);

            fixedChannel.calculateChannel(dyno, channels);
            pluginChannel.calculateChannel(dyno, channels);
            Assert.Equal(1.5f * 2 + 1100, fixedChannel.math1.y);
            Assert.Equal(2, pluginChannel.math1.y);
            // A changed list value is picked up on the next calculation without parsing again: 5 /
            // 2 = 2.5.
            channels[0].y = 5;
            pluginChannel.calculateChannel(dyno, channels);
            Assert.Equal(2.5f, pluginChannel.math1.y);
            // No PleaseWait window may be left visible once the channels are compiled.
            Assert.True(StandIn.Pump(() => !Application.OpenForms.OfType<PleaseWait>().Any(x => x.Visible)));
        }

        [Fact]
        public void UnknownChannelsAndCodeThatDoesNotCompileAreReported()
        {
            MathChannel channel = new MathChannel();
            // The unknown name is reported as "Math channel parse error" and the malformed
            // expression as "Syntax error", once each and in that order.
            Assert.False(channel.parseAndCheckChannel("\"No such channel\" + 1", channels));
            Assert.False(channel.parseAndCheckChannel("\"Aux1\" +* 2", channels));
            Assert.Equal(new[] { "Math channel parse error", "Syntax error" }, messages);
            Assert.False(channel.validated);
            // An unvalidated channel with no connection calculates to 0 instead of throwing.
            channel.calculateChannel(null, channels);
            Assert.Equal(0, channel.math1.y);
        }

        [Fact]
        public void SavedChannelsComeBackCompiledAndDeletingOneRemovesIt()
        {
            // Three name;equation;unit; triples; Broken names a channel that does not exist.
            Settings.Default.mathChannelEquations = "Twice;\"Aux1\"*2;V;Broken;\"Nope\";x;Half;\"Boost\"/2;bar;";
            MathChannels.MathChannels plugin = new MathChannels.MathChannels();
            plugin.initDynoDataConnection(Dyno(), channels);
            // Broken is dropped both from the channels and from the saved equations.
            Assert.Equal(new[] { "Twice", "Half" }, plugin.pluginDataConnections.Select(x => x.name));
            Assert.Equal("bar", plugin.pluginDataConnections[1].unit);
            Assert.All(plugin.pluginDataConnections, x => Assert.Equal("Math channels plugin", x.pluginName));
            Assert.Equal("Twice;\"Aux1\"*2;V;Half;\"Boost\"/2;bar;", Settings.Default.mathChannelEquations);
            // Once data flows, Twice is Aux1 1.5 × 2 = 3 and Half is Boost 4 / 2 = 2.
            Assert.True(StandIn.Until(() => plugin.pluginDataConnections[0].y == 3 && plugin.pluginDataConnections[1].y == 2));

            bool changed = false;
            plugin.OnConfigurationChange += (s, e) => changed = true;
            // The table opened by the menu click is answered by this timer: it presses delete,
            // which removes Twice (the first row here), then OK.
            Timer table = new Timer { Interval = 200 };
            table.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.OfType<MathChannelTable>().FirstOrDefault(x => x.Visible);
                if (form != null)
                {
                    table.Stop();
                    ((Button)form.Controls.Find("deleteButton", true)[0]).PerformClick();
                    ((Button)form.Controls.Find("okButton", true)[0]).PerformClick();
                }
            };
            table.Start();
            plugin.pluginMenuEntry.PerformClick();
            table.Dispose();

            // OK raises OnConfigurationChange and rewrites the saved equations without the deleted
            // channel.
            Assert.True(changed);
            Assert.Equal(new[] { "Half" }, plugin.pluginDataConnections.Select(x => x.name));
            Assert.Equal("Half;\"Boost\"/2;bar;", Settings.Default.mathChannelEquations);
        }

        [Theory]
        [InlineData("\"Engine RPM\"/\"Wheel Torque\"", "d.polledDataSet.engineRPM/d.polledDataSet.wheelTorque.value")]
        [InlineData("Math.Sqrt(\"Time stamp\") + \"EGT\"", "Math.Sqrt(d.polledDataSet.timeStamp) + d.polledDataSet.EGT")]
        [InlineData("\"Wheel Power\"*\"Aux2\"-\"Aux3\"", "d.polledDataSet.wheelHP.value*d.polledDataSet.aux2-d.polledDataSet.aux3")]
        [InlineData("1+\"Oil\"*\"Boost\"", "1+p[1].y*p[0].y")]
        [InlineData("42", "42")]
        public void EquationsExpandToDataAccess(string equation, string expanded)
        {
            // Oil goes to index 1, after Boost, so it expands to p[1].y. Text that names no
            // channel, such as Math.Sqrt or 42, stays as it is.
            channels.Add(new OnePlugInDataConnection { name = "Oil" });
            Assert.Equal(expanded, new MathChannel().expandEquationString(equation, channels));
        }
    }
}

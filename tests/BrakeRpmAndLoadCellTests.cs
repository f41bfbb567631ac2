/*
 * Tests the internal data logging plug-in, BrakeRpmAndLoadCell, joined to a DynoDataConnection
 * that reads from a StandIn box replaying a data file, and checks the names, order, values and
 * units of the channels the plug-in publishes through OnConfigurationChange. Each test sets the
 * settings it needs before Connect or LoadChannelSetup. Dispose then undoes them for the next
 * test: it closes the connection, frees the box, reloads the settings and rebuilds
 * SensorAndBrakeConfig's static channel setup from the reloaded values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataConnection;
using PluginContracts;
using Xunit;

namespace Dyno.Tests
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// The internal logging plug-in on the dyno data connection, as the host joins them.
    /// </summary>
    public class BrakeRpmAndLoadCellTests : IDisposable
    {
        private StandIn box;
        private DynoDataConnection dyno;
        private readonly List<OneProcessedSample> samples = new List<OneProcessedSample>();

        /// <summary>
        /// Points dynoPort1 at the box's link before the connection is built, so the new
        /// DynoDataConnection is joined to this box and not to a port left from another test.
        /// </summary>
        private void Connect(string lines)
        {
            box = new StandIn("dynobox", StandIn.Data(lines), "20");
            Settings.Default.dynoPort1 = box.Link;
            OBDDataConnection obd = new OBDDataConnection();
            dyno = new DynoDataConnection(ref obd);
            // The handler locks the list because the test body reads the same list under the same
            // lock.
            dyno.OnDynoDataReceived += (s, e) => { lock (samples) samples.Add(e.processedDynoSample); };
        }

        /// <summary>
        /// Reload comes before LoadChannelSetup so that the static channel setup is rebuilt from
        /// the stored settings and not from values a test assigned.
        /// </summary>
        public void Dispose()
        {
            dyno?.CloseDynoDataConnection();
            box?.Dispose();
            Settings.Default.Reload();
            SensorAndBrakeConfig.LoadChannelSetup();
        }

        /// <summary>
        /// Single throws when no channel, or more than one, has the name, so a missing or
        /// duplicated channel fails the test here.
        /// </summary>
        private static float Value(List<OnePlugInDataConnection> channels, string name)
        {
            return channels.Single(x => x.name == name).y;
        }

        [Fact]
        public void ChannelsFollowTheBoxAndTheAuxSetup()
        {
            Settings.Default.gearRatio = 2;
            // Entries end with '*' and hold name, unit and type. Only the AUTO entries, Boost,
            // Aux2 and Oil, become channels, as the name list below shows.
            Settings.Default.auxSetup = "Boost,bar,AUTO*Aux2,V,AUTO*Aux3,V,UNUSED*Aux4,V,UNUSED*Aux5,V,UNUSED*Aux6,V,UNUSED*Aux7,V,UNUSED*Oil,bar,AUTO*";
            SensorAndBrakeConfig.LoadChannelSetup();
            Connect("box-steady.txt");
            BrakeRpmAndLoadCell.BrakeRpmAndLoadCell plugin = new BrakeRpmAndLoadCell.BrakeRpmAndLoadCell();
            List<OnePlugInDataConnection> channels = new List<OnePlugInDataConnection>();
            // Like the host, the handler refills the caller's list in place with each set of
            // channels the plug-in publishes.
            plugin.OnConfigurationChange += (s, e) => { channels.Clear(); channels.AddRange(e.pluginDataConnections); };
            plugin.initDynoDataConnection(dyno, channels);
            // This waits until humidity reads 40, so the channels carry values from the box file
            // before any of them is checked.
            Assert.True(StandIn.Until(() => Value(channels, "Ambient Humidity") == 40));

            Assert.All(channels, x => Assert.Equal("Internal data logging", x.pluginName));
            // The enabled aux channels come first, in setup order; the fixed channels follow and
            // the ambient readings come last.
            Assert.Equal(new[] { "Boost", "Aux2", "Oil", "EGT1", "RPM1", "RPM2", "Gear Ratio", "Brake1", "Brake2", "Raw PID", "RPM Error",
                "Target RPM", "Kp factor", "Ki factor", "Kd factor", "LoadCell1 Torque", "LoadCell2 Torque", "Angular Acceleration 1",
                "Angular Acceleration 2", "Dyno internal Power loss", "Dyno internal Torque loss", "Measured Power", "Measured Torque",
                "Ambient Pressure", "Ambient Temperature", "Ambient Humidity" }, channels.Select(x => x.name));
            // Values pair with the names by position. Gear Ratio 2 comes from the setting above,
            // and RPM1 and RPM2 are the box file's roller speeds, 1000 and 1200.
            Assert.Equal(new float[] { 1.5f, 2.5f, 8, 300, 1000, 1200, 2, 10, 20, 0, 1013, 21.5f },
                new[] { "Boost", "Aux2", "Oil", "EGT1", "RPM1", "RPM2", "Gear Ratio", "LoadCell1 Torque", "LoadCell2 Torque",
                    "Dyno internal Power loss", "Ambient Pressure", "Ambient Temperature" }.Select(x => Value(channels, x)));
            Assert.Equal((float)dyno.polledDataSet.wheelHP.value, Value(channels, "Measured Power"), 4);
            // Boost is the first channel, and its unit comes from its aux setup entry.
            Assert.Equal("bar", channels[0].unit);

            dyno.ProgramBrake(30);
            Assert.True(StandIn.Until(() => Value(channels, "Brake2") == 30));

            // UpdateAuxSetup and a fresh initDynoDataConnection are both needed before the changed
            // setting shows in the channels; then Aux2 is dropped and Oil stays.
            Settings.Default.auxSetup = Settings.Default.auxSetup.Replace("Aux2,V,AUTO", "Aux2,V,UNUSED");
            dyno.UpdateAuxSetup();
            plugin.initDynoDataConnection(dyno, channels);
            Assert.DoesNotContain(channels, x => x.name == "Aux2");
            Assert.Contains(channels, x => x.name == "Oil");

            // Oil is also renamed here; once it is set UNUSED it is gone under either name, and
            // Boost is still listed.
            Settings.Default.auxSetup = Settings.Default.auxSetup.Replace("Oil,bar,AUTO", "Oil pressure,bar,UNUSED");
            dyno.UpdateAuxSetup();
            plugin.initDynoDataConnection(dyno, channels);
            Assert.DoesNotContain(channels, x => x.name == "Oil");
            Assert.Contains(channels, x => x.name == "Boost");
        }

        [Fact]
        public void ChannelSetupReadsNameUnitAndType()
        {
            Settings.Default.rpmSetup = "Front,rpm,AUTO*Rear,rpm,FREQUENCY*RPM3,rpm,UNUSED*RPM4,Hz,FREQUENCY*";
            SensorAndBrakeConfig.LoadChannelSetup();

            // The keys stay RPM1 to RPM4 whatever names the entries give, and UNUSED entries still
            // get a key.
            Assert.Equal(new[] { "RPM1", "RPM2", "RPM3", "RPM4" }, SensorAndBrakeConfig.rpmSetup.Keys);
            SensorAndBrakeConfig.OneChannelSetup rear = SensorAndBrakeConfig.rpmSetup["RPM2"];
            // Rear is the second entry, so its channelIndex is 1; indexes count from zero.
            Assert.Equal(new object[] { "Rear", "rpm", 1, SensorAndBrakeConfig.ChannelType.FREQUENCY },
                new object[] { rear.name, rear.unitType, rear.channelIndex, rear.channelType });
            // auxSetup keeps its stored value in this test, and the eight entries get indexes 0 to
            // 7, all UNUSED.
            Assert.Equal(Enumerable.Range(0, 8), SensorAndBrakeConfig.auxSetup.Select(x => x.channelIndex));
            Assert.All(SensorAndBrakeConfig.auxSetup, x => Assert.Equal(SensorAndBrakeConfig.ChannelType.UNUSED, x.channelType));
        }

        [Fact]
        public void DragIsTheInertiaPartOfTheWheelFigures()
        {
            Settings.Default.dynoType = "InertiaDyno";
            Settings.Default.drumInertia = 2;
            Connect("box-ramp.txt");
            // The samples are read only after more than ten have arrived; the first six are
            // skipped below.
            Assert.True(StandIn.Until(() => { lock (samples) return samples.Count > 10; }));

            lock (samples)
            {
                foreach (OneProcessedSample s in samples.Skip(6))
                {
                    Assert.True(s.dynoDragPower.value > 0);
                }
                // Roller 2 stands still in speed, so only roller 1's drum adds drag.
                OneProcessedSample last = samples.Last();
                // Drag power is acceleration times drum inertia times speed, scaled as the wheel
                // figures are. For example, acceleration 10 at 1000 rpm gives 10 × 2 × 1000 /
                // 7120.90898 × 0.74569987 ≈ 2.094.
                Assert.Equal(last.angularAcceleration1 * 2 * last.roller1RPM / 7120.90898 * 0.74569987, last.dynoDragPower.value, 1);
            }
        }
    }
}

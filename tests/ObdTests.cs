using System.Collections.Generic;
using System.Threading;
using DataConnection;
using Xunit;

namespace Dyno.Tests
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// OBDDataConnection against the ELM327 stand-in.
    /// </summary>
    public class ObdTests : System.IDisposable
    {
        private readonly StandIn adapter = new StandIn("elm327", "1726", "60", "50");
        private OBDDataConnection obd;

        public void Dispose()
        {
            obd?.Close();
            adapter.Dispose();
            Settings.Default.Reload();
        }

        private OBDDataConnection Connected()
        {
            Settings.Default.obdPort = adapter.Link;
            obd = new OBDDataConnection();
            List<int> progress = new List<int>();
            Assert.True(obd.startOBD(progress.Add));
            // startOBD reports its progress in eight steps of 12.
            Assert.Equal(new[] { 12, 24, 36, 48, 60, 72, 84, 96 }, progress);
            return obd;
        }

        [Fact]
        public void ConnectsByItselfWhenEnabled()
        {
            // With OBD enabled, the constructor connects on its own, without startOBD.
            Settings.Default.obdEnabled = true;
            Settings.Default.obdPort = adapter.Link;
            obd = new OBDDataConnection();
            Assert.True(StandIn.Until(() => obd.connectionEstablised));
            Assert.Equal("ELM327 v1.5", obd.adapterName);
            Assert.Equal(adapter.Link, obd.serialPortName());
        }

        [Fact]
        public void StartFailsWhereNoAdapterAnswers()
        {
            using (StandIn box = new StandIn("dynobox", StandIn.Data("box-still.txt"), "100"))
            {
                Settings.Default.obdPort = box.Link;
                obd = new OBDDataConnection();
                Assert.False(obd.startOBD(x => { }));
                Assert.Equal("Not connected", obd.adapterName);
                Assert.False(obd.connectionEstablised);
            }
        }

        [Fact]
        public void LoopReportsTheEngineRpmAndFollowsIt()
        {
            Connected();
            uint rpm = 0;
            obd.onOBDDataReceived += (s, e) => rpm = e.RPM;
            obd.StartOBDLoop();
            Assert.True(StandIn.Until(() => rpm == 1726));
            // New values for RPM, speed and temperature, which the running loop must pass on.
            adapter.Input("3000 60 50");
            Assert.True(StandIn.Until(() => rpm == 3000));

            // Once stopOBDLoop is set, the later value 4000 must never reach the handler.
            obd.stopOBDLoop = true;
            Thread.Sleep(500);
            adapter.Input("4000 60 50");
            Thread.Sleep(500);
            Assert.Equal(3000u, rpm);

            // On a closed port the loop still waits between queries.
            obd.Close();
            int events = 0;
            obd.onOBDDataReceived += (s, e) => events++;
            obd.StartOBDLoop();
            Thread.Sleep(1000);
            obd.stopOBDLoop = true;
            // Without an open port the loop still raises events but is paced: one second yields at
            // least 1 and at most 20.
            Assert.InRange(events, 1, 20);
        }

        [Fact]
        public void SpeedAndTemperatureAreRead()
        {
            Connected();
            Assert.Equal(60u, obd.Speed());
            Assert.Equal(50, obd.EngineTemperature());
            Assert.Equal(1726u, obd.RPM());
        }

        [Fact]
        public void ReplyOfAnotherRequestCountsAsNoValue()
        {
            Connected();
            // RPMString is static and shared, so it is restored in finally. Set to another
            // request, it gets a reply that does not match, and RPM reads 0.
            string rpmRequest = OBDDataConnection.RPMString;
            OBDDataConnection.RPMString = "0111";
            try
            {
                Assert.Equal(0u, obd.RPM());
            }
            finally
            {
                OBDDataConnection.RPMString = rpmRequest;
            }
        }
    }
}

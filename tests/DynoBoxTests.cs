/*
 * Tests DynoDataConnection against one or two StandIn boxes that replay recorded lines and record
 * in Output what the connection sends back. Connect points the port settings at the boxes, builds
 * the connection, subscribes to its connection and sample events, and waits until it is connected
 * and has delivered eight samples. Each test sets its settings before Connect, and Dispose closes
 * the connection, frees the boxes and reloads the settings. The sample list is written by event
 * handlers and read by the test, so every access to it takes its lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DataConnection;
using Xunit;
namespace Dyno.Tests
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// The dyno data connection as the dyno program joins it, against the box stand-in.
    /// </summary>
    public class DynoBoxTests : IDisposable
    {
        private readonly List<StandIn> boxes = new List<StandIn>();
        private readonly List<OneProcessedSample> samples = new List<OneProcessedSample>();
        /// <summary>
        /// Holds the dynoConnected value of each OnDataConnectionChange, in the order they came.
        /// </summary>
        private readonly List<bool> connectionChanges = new List<bool>();
        private DynoDataConnection dyno;

        private DynoDataConnection Connect(string box1File, string box2File = null)
        {
            boxes.Add(new StandIn("dynobox", StandIn.Data(box1File), "20"));
            Settings.Default.dynoPort1 = boxes[0].Link;
            if (box2File != null)
            {
                boxes.Add(new StandIn("dynobox", StandIn.Data(box2File), "20"));
                Settings.Default.dynoPort2 = boxes[1].Link;
            }

            OBDDataConnection obd = new OBDDataConnection();
            dyno = new DynoDataConnection(ref obd);
            dyno.OnDataConnectionChange += (s, e) => { lock (connectionChanges) connectionChanges.Add(e.dynoConnected); };
            dyno.OnDynoDataReceived += (s, e) => { lock (samples) samples.Add(e.processedDynoSample); };
            // Eight samples is more than the five-line window that roller speeds are averaged
            // over, so LastSample comes from a full window.
            Assert.True(StandIn.Until(() => dyno.dynoConnectionEstablished && SampleCount() >= 8));
            return dyno;
        }

        private int SampleCount()
        {
            lock (samples) return samples.Count;
        }

        private OneProcessedSample LastSample()
        {
            lock (samples) return samples.Last();
        }

        public void Dispose()
        {
            // The connection is closed before the boxes it reads from are disposed.
            dyno?.CloseDynoDataConnection();
            boxes.ForEach(b => b.Dispose());
            Settings.Default.Reload();
        }

        [Fact]
        public void SamplesFollowTheBoxLines()
        {
            Settings.Default.gearRatio = 2;
            Connect("box-steady.txt");

            OneProcessedSample s = LastSample();
            // Exactly one connection change is seen, and it is a connect.
            Assert.Equal(new[] { true }, connectionChanges);
            Assert.Equal(1000, s.roller1RPM, 6);
            Assert.Equal(1200, s.instantRoller2RPM, 6);
            // Engine RPM is the mean roller speed times the gear ratio: (1000 + 1200) / 2 × 2 =
            // 2200.
            Assert.Equal((1000 + 1200) / 2 * 2, s.engineRPM, 6);
            Assert.Equal(10, s.loadCell1Torque.value, 6);
            Assert.Equal(20, s.loadCell2Torque.value, 6);
            // Wheel power is the sum of torque times roller speed, over 7120.90898 for HP.
            double sum = 10 * 1000 + 20 * 1200;
            Assert.Equal(sum / 7120.90898 * 0.74569987, s.wheelHP.value, 6);
            // Wheel torque is the power sum over engine RPM: 34000 / 2200 ≈ 15.45.
            Assert.Equal(sum / 2200, s.wheelTorque.value, 6);
            Assert.Equal(300, s.EGT, 6);
            Assert.Equal(new[] { 1.5, 2.5, 3.5 }, new[] { s.aux1, s.aux2, s.aux3 });
            Assert.Equal(new[] { 21.5, 1013, 40 }, new[] { dyno.ambientTemperature, dyno.ambientPressure, dyno.ambientHumidity });
            Assert.True(dyno.bme280Attached);
            Assert.Equal(10, dyno.dataSetUpdateFrequency1, 6);
            Assert.Equal(10, dyno.averageLoadCellReading1, 6);

            // After the close, the 100 ms wait lets samples already under way arrive; the count
            // must then stay put for 300 ms.
            dyno.CloseDynoDataConnection();
            Assert.False(dyno.dynoConnectionEstablished);
            Thread.Sleep(100);
            int closed = SampleCount();
            Thread.Sleep(300);
            Assert.Equal(closed, SampleCount());
        }

        [Fact]
        public void APauseParsesNothingAndAResumeStartsFromNewLines()
        {
            // 40 lines at 1000 rpm, then 60 at 2000, one every 20 ms.
            Connect("box-step.txt");
            // The first eight samples still fall in the 1000 rpm part of the file.
            Assert.Equal(1000, LastSample().roller1RPM, 6);
            dyno.StopParsingSerialPort();
            int paused = SampleCount();
            Thread.Sleep(1000);
            Assert.Equal(paused, SampleCount());
            dyno.ResumeParsingSerialPort();
            Assert.True(StandIn.Until(() => SampleCount() > paused));
            // After the one-second pause the box has passed its 1000 rpm lines, so a first resumed
            // sample of 2000 shows that lines sent during the pause are not parsed later.
            lock (samples) Assert.Equal(2000, samples[paused].roller1RPM, 6);

            Random random = new Random();
            // There are 500 quick pauses and resumes, each 0 to 2 ms apart. No sample may arrive
            // while paused, and parsing must still run afterwards.
            for (int i = 0; i < 500; i++)
            {
                dyno.StopParsingSerialPort();
                paused = SampleCount();
                Thread.Sleep(random.Next(3));
                Assert.Equal(paused, SampleCount());
                dyno.ResumeParsingSerialPort();
                Thread.Sleep(random.Next(3));
            }
            paused = SampleCount();
            Assert.True(StandIn.Until(() => SampleCount() > paused + 3));
        }

        [Fact]
        public void FourBrakesJoinTheSecondBox()
        {
            Settings.Default.fourBrakes = true;
            Connect("box-steady.txt", "box2-steady.txt");

            OneProcessedSample s = LastSample();
            // With four brakes the engine RPM is the mean of all four rollers: 5200 / 4 = 1300.
            // The gear ratio is left at its stored value here.
            Assert.Equal((1000 + 1200 + 1400 + 1600) / 4, s.engineRPM, 6);
            Assert.Equal(1600, s.instantRoller4RPM, 6);
            Assert.Equal(40, s.loadCell4Torque.value, 6);
            Assert.Equal(30, dyno.averageLoadCellReading3, 6);
            double sum = 10 * 1000 + 20 * 1200 + 30 * 1400 + 40 * 1600;
            Assert.Equal(sum / 7120.90898 * 0.74569987, s.wheelHP.value, 6);

            dyno.ProgramBrake(10, 20, 30, 40);
            // Brakes 1 and 2 go to the first box and brakes 3 and 4 to the second. Each brake
            // value is sent multiplied by 200, so 30 and 40 become 6000 and 8000.
            Assert.True(StandIn.Until(() => boxes[1].Output.Contains("PWM;6000;8000") && boxes[0].Output.Contains("PWM;2000;4000")));
        }

        [Theory]
        // The box's lines, rpm1/rpm2 function index, linked brakes, advanced gear ratio on wheel 2,
        // then engine RPM, the sum of torque times speed, and wheel torque.
        [InlineData("box-steady.txt", 1, 3, false, false, 1000, 10 * 1000 + 20 * 1000, 30)]
        [InlineData("box-steady.txt", 0, 3, true, false, 1000, 10 * 1000 + 20 * 1000, 30)]
        [InlineData("box-steady.txt", 0, 0, false, true, 1200, 10 * 1000 + 20 * 1200, 34000.0 / 1200)]
        [InlineData("box-still.txt", 0, 0, false, false, 0, 0, 10 + 20)]
        public void SensorsAndBrakesCombineAsSet(string lines, int rpm1Function, int rpm2Function, bool linked, bool advanced,
            double engineRPM, double powerSum, double wheelTorque)
        {
            Settings.Default.rpm1FunctionIndex = rpm1Function;
            Settings.Default.rpm2FunctionIndex = rpm2Function;
            Settings.Default.physicallyLinkedBrakes = linked;
            Settings.Default.advancedGearRatioEnabled = advanced;
            Settings.Default.primaryDrivenWheelsIndex = 1;
            Connect(lines);

            OneProcessedSample s = LastSample();
            Assert.Equal(engineRPM, s.engineRPM, 6);
            Assert.Equal(powerSum / 7120.90898 * 0.74569987, s.wheelHP.value, 6);
            Assert.Equal(wheelTorque, s.wheelTorque.value, 6);
        }

        [Fact]
        public void RollerSpeedsAreMeansOfTheLastFiveLines()
        {
            List<OneBoxProcessedSample> box = new List<OneBoxProcessedSample>();
            boxes.Add(new StandIn("dynobox", StandIn.Data("box-ramp.txt"), "20"));
            Settings.Default.dynoPort1 = boxes[0].Link;
            OBDDataConnection obd = new OBDDataConnection();
            dyno = new DynoDataConnection(ref obd);
            // Subscribing to the box-level connection shows each OneBoxProcessedSample before any
            // combining across boxes.
            dyno.dynoConnection1.OnDynoBoxDataReceived += (s, e) => { lock (box) box.Add(e.processedDynoSample); };
            Assert.True(StandIn.Until(() => { lock (box) return box.Count >= 8; }));

            lock (box)
            {
                for (int i = 1; i < box.Count; i++)
                {
                    // Each speed is the mean of up to the last five instant speeds. At i = 2 that
                    // is samples 0 to 2; at i = 6 it is samples 2 to 6.
                    double mean = box.Skip(Math.Max(0, i - 4)).Take(Math.Min(i + 1, 5)).Average(x => x.instantRoller1RPM);
                    Assert.Equal(mean, box[i].roller1RPM, 6);
                    // The change between consecutive mean speeds is turned into rad/s by 2π/60 and
                    // divided by 0.1. For example, a 10 rpm rise gives about 10.47.
                    double acceleration = (box[i].roller1RPM - box[i - 1].roller1RPM) * 2 * Math.PI / 60 / 0.1;
                    Assert.Equal(acceleration, box[i].angularAcceleration1, 6);
                    // Roller 2's speed does not change in this file, so its acceleration stays 0.
                    Assert.Equal(0, box[i].angularAcceleration2, 6);
                }
            }
        }

        [Fact]
        public void BrakeAndActuatorCommandsReachTheBox()
        {
            Connect("box-steady.txt");
            dyno.ProgramBrake(50);
            dyno.ProgramBrake(10, 20, 30, 40);
            dyno.SetPWMDutyCycle(300);
            dyno.SetPWMPeriod(1234);
            dyno.SetAnalogVoltageOut(77);
            dyno.RunStepperDelta(-5);
            dyno.RunStepperToAbsPos(7);
            dyno.ProgramMaxStepperSpeed(8);
            dyno.ProgramMaxStepperAccl(9);
            dyno.ProgramStepperAbsPos(10);
            dyno.ProgramStepperDirInvert(true);
            dyno.ProgramStepperCCWEn(false);
            dyno.ProgramSensorAndBrakeConfig();
            // The brake type changes how ProgramBrake(50) is sent: type 2 gives DAC;108;108 and
            // type 1 gives STEPABS;500.
            SensorAndBrakeConfig.SetBrakeType(2);
            dyno.ProgramBrake(50);
            SensorAndBrakeConfig.SetBrakeType(1);
            dyno.ProgramBrake(50);
            // SetBrakeType is static state, so it is put back to 0 for the tests that follow.
            SensorAndBrakeConfig.SetBrakeType(0);

            string[] expected = { "PWM;10000;10000", "PWM;2000;4000", "PWM;300;300", "PWMPERIOD;1234", "DAC;77;77",
                "STEPDELTA;-5", "STEPABS;7", "STEPSPEED;8", "STEPACCL;9", "STEPSETPOS;10", "STEPDIRINV;1", "STEPCCWEN;0",
                "CONFIG;1921", "DAC;108;108", "STEPABS;500" };
            Assert.True(StandIn.Until(() => boxes[0].Output.Count >= expected.Length));
            // Output must hold exactly these lines, in the order the calls were made.
            Assert.Equal(expected, boxes[0].Output);
            // The last brake value, 50, counts as under a threshold of 50 but not under 49.
            Assert.True(dyno.allBrakesUnderFixedBrakeThreshold(50));
            Assert.False(dyno.allBrakesUnderFixedBrakeThreshold(49));
        }

        public static IEnumerable<object[]> BrakeModes()
        {
            // Each row pairs a mode with a function that works out the expected brake value. The
            // function builds a fresh controller of that kind, initialises it at the roller speed
            // and runs one CalcBrakeVal.
            yield return new object[] { DynoDataConnection.BrakeSetting.manual, (Func<double, double, double, double>)((rpm, target, dt) =>
                { BrakeRegPID pid = new BrakeRegPID(); pid.Init(rpm); return pid.CalcBrakeVal(rpm, target, dt, true, true, false); }) };
            yield return new object[] { DynoDataConnection.BrakeSetting.load, (Func<double, double, double, double>)((rpm, target, dt) =>
                { BrakeRegLoadControl load = new BrakeRegLoadControl(); load.Init(rpm); return load.CalcBrakeVal(rpm, target, dt, true, true, false); }) };
            yield return new object[] { DynoDataConnection.BrakeSetting.brakeSweep, (Func<double, double, double, double>)((rpm, target, dt) =>
                { BrakeSweep sweep = new BrakeSweep(); sweep.Init(rpm); return sweep.CalcBrakeVal(rpm, target, dt, true, true, false); }) };
        }

        [Theory]
        [MemberData(nameof(BrakeModes))]
        public void BrakeControllerSendsBrakeValuesFromTheRollerSpeeds(DynoDataConnection.BrakeSetting mode, Func<double, double, double, double> controller)
        {
            Settings.Default.loadControlStartRPM = 500;
            Connect("box-steady.txt");
            dyno.InitBrakeController(mode);
            // A time step of 0.05 sends nothing. The next call, with 0.15, sends one PWM line for
            // both brakes.
            dyno.RunBrakeController(900, 0.05, true, true, false, 0);
            Assert.Empty(boxes[0].Output);
            dyno.RunBrakeController(900, 0.15, true, true, false, 0);

            // The expected values use a time step of 0.2, the sum of the two steps passed, and the
            // two roller speeds, 1000 and 1200.
            double brake1 = controller(1000, 900, 0.2), brake2 = controller(1200, 900, 0.2);
            Assert.True(brake1 > 0 && brake2 > 0);
            string expected = "PWM;" + PWM.GetDutyCycle(brake1) + ";" + PWM.GetDutyCycle(brake2);
            Assert.True(StandIn.Until(() => boxes[0].Output.Count > 0));
            // Single also checks that the controller sent exactly one line.
            Assert.Equal(expected, boxes[0].Output.Single());
        }

        [Fact]
        public void LoggingWritesTheSamplesToCsv()
        {
            Connect("box-steady.txt");
            // The log file name is made from the box number and the run name given to
            // StartLogging.
            string file = System.IO.Path.Combine(Environment.CurrentDirectory, "DynoBox1_run1.csv");
            dyno.StartLogging("run1");
            int start = SampleCount();
            Assert.True(StandIn.Until(() => SampleCount() > start + 3));
            dyno.StopLogging();

            string[] lines = System.IO.File.ReadAllLines(file);
            // The file is deleted before the asserts, so a failing check leaves no file behind.
            System.IO.File.Delete(file);
            Assert.StartsWith("timeStamp,", lines[0]);
            Assert.True(lines.Length > 3);
            // The third line is a logged sample: the roller speeds 1000 and 1200, load cells 10
            // and 20, EGT 300 and the aux values come from the box file.
            Assert.EndsWith(",1000,1200,1000,1200,0,0,10,20,300,1.5,2.5,3.5", lines[2]);
        }
    }
}

/*
 * Checks the rules the dyno data connection computes with, starting from the project's default
 * settings. These cover the sensor and brake configuration words, RPM sensor and load cell
 * decisions, the PID, load control and sweep brake regulators, PWM, analog and stepper output
 * scaling, curve parsing and interpolation, and unit conversions. Tests change Settings.Default
 * and SensorAndBrakeConfig's static words directly. Dispose reloads the settings and copies the
 * saved words back into those statics, which would otherwise carry one test's changes into the
 * next.
 */
using System;
using System.Linq;
using DataConnection;
using Xunit;

namespace Dyno.Tests
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// The rules the dyno data connection rests on, each against the project's defaults.
    /// </summary>
    public class RuleTests : IDisposable
    {
        public void Dispose()
        {
            Settings.Default.Reload();
            // The statics are short, so the saved values are cast down.
            SensorAndBrakeConfig.sensorAndBrakeConfigWord = (short)Settings.Default.sensorAndBrakeConfig;
            SensorAndBrakeConfig.sensorAndBrakeConfigWord2 = (short)Settings.Default.sensorAndBrakeConfig2;
        }

        [Fact]
        public void ConfigurationWordCountsBrakesAndTypes()
        {
            // Defaults: two brakes, both PWM.
            Assert.Equal(2, SensorAndBrakeConfig.NumberOfBrakes());
            Assert.Equal(SensorAndBrakeConfig.PWM_BRAKE_TYPE, SensorAndBrakeConfig.BrakeTypeAttached());
            Assert.Equal(2u, SensorAndBrakeConfig.NumberOfPWMBrakes());

            // The brake type lives in word 2 under mask 6144: type 2 leaves 4096 there and zeroes
            // the PWM count, and type 1 moves both brakes to the stepper count.
            SensorAndBrakeConfig.SetBrakeType(2);
            Assert.Equal(SensorAndBrakeConfig.ANALOG_BRAKE_TYPE, SensorAndBrakeConfig.BrakeTypeAttached());
            Assert.Equal(0u, SensorAndBrakeConfig.NumberOfPWMBrakes());
            Assert.Equal(4096, SensorAndBrakeConfig.sensorAndBrakeConfigWord2 & 6144);
            SensorAndBrakeConfig.SetBrakeType(1);
            Assert.Equal(SensorAndBrakeConfig.STEPPER_BRAKE_TYPE, SensorAndBrakeConfig.BrakeTypeAttached());
            Assert.Equal(2u, SensorAndBrakeConfig.NumberOfStepperBrakes());
            Assert.Equal(0u, SensorAndBrakeConfig.NumberOfAnalogBrakes());

            // Setting the brake count writes the word through to the settings.
            SensorAndBrakeConfig.SetNumberOfBrakes(1);
            Assert.Equal(1, SensorAndBrakeConfig.NumberOfBrakes());
            Assert.Equal(1u, SensorAndBrakeConfig.NumberOfStepperBrakes());
            Assert.Equal(SensorAndBrakeConfig.sensorAndBrakeConfigWord, Settings.Default.sensorAndBrakeConfig);
            // A count of 3 reads back as 0, while the fourBrakes setting overrides the word and
            // reports 4.
            SensorAndBrakeConfig.SetNumberOfBrakes(3);
            Assert.Equal(0, SensorAndBrakeConfig.NumberOfBrakes());
            Settings.Default.fourBrakes = true;
            Assert.Equal(4, SensorAndBrakeConfig.NumberOfBrakes());
        }

        [Fact]
        public void ConfigurationWordKeepsSensorBits()
        {
            Assert.Equal(2u, SensorAndBrakeConfig.NumberOfLoadCells());
            SensorAndBrakeConfig.SetNumberOfLoadCells(1);
            Assert.Equal(1u, SensorAndBrakeConfig.NumberOfLoadCells());

            SensorAndBrakeConfig.SetAuxAttached(true, 2);
            Assert.True(SensorAndBrakeConfig.AuxAttached(2));
            Assert.False(SensorAndBrakeConfig.AuxAttached(3));
            // Aux 7 is reported through AuxAttached(3), as the assert shows.
            SensorAndBrakeConfig.SetAuxAttached(true, 7);
            Assert.True(SensorAndBrakeConfig.AuxAttached(3));
            SensorAndBrakeConfig.SetAuxAttached(false, 2);
            Assert.False(SensorAndBrakeConfig.AuxAttached(2));

            // The BME280 flag is bit 16 of the saved sensorAndBrakeConfig, written through to the
            // settings.
            SensorAndBrakeConfig.SetBme280Attached(true);
            Assert.Equal(16, Settings.Default.sensorAndBrakeConfig & 16);
        }

        [Theory]
        // rpm1..rpm4 function index, linked brakes, four brakes, RPM sensors, load cell 2 active, load cell 3 active
        [InlineData(0, 0, 0, 0, false, false, 2u, true, false)]
        [InlineData(0, 1, 0, 2, false, true, 2u, true, true)]
        [InlineData(0, 3, 3, 3, false, false, 1u, false, false)]
        [InlineData(3, 3, 3, 3, true, false, 0u, true, false)]
        public void SensorFunctionsDecideSensorsAndLoadCells(int rpm1, int rpm2, int rpm3, int rpm4, bool linked, bool fourBrakes,
            uint sensors, bool loadCell2, bool loadCell3)
        {
            // All functions at index 0 give two RPM sensors with load cell 2 active. With rpm2 to
            // rpm4 at index 3 there is one sensor and no load cell 2. With all four at 3 and
            // linked brakes there are no sensors, but load cell 2 is on. Four brakes with rpm4 at
            // index 2 bring in load cell 3.
            Settings.Default.rpm1FunctionIndex = rpm1;
            Settings.Default.rpm2FunctionIndex = rpm2;
            Settings.Default.rpm3FunctionIndex = rpm3;
            Settings.Default.rpm4FunctionIndex = rpm4;
            Settings.Default.physicallyLinkedBrakes = linked;
            Settings.Default.fourBrakes = fourBrakes;
            Assert.Equal(sensors, SensorAndBrakeConfig.NumberOfRPMSensors());
            Assert.Equal(loadCell2, SensorAndBrakeConfig.LoadCellActive(2));
            Assert.Equal(loadCell3, SensorAndBrakeConfig.LoadCellActive(3));
        }

        [Fact]
        public void PidRegulatesTowardsTheTargetWithinTheBrakeRange()
        {
            BrakeRegPID pid = new BrakeRegPID();
            pid.Init(1000);
            // 100 RPM of error in rad/s, about 10.472.
            double error = 100 * 2 * Math.PI / 60;
            // The first two arguments differ by 100 RPM. The expected value uses gains of 5 and
            // 10, with the integral as error × time step: 5 × 10.472 + 10 × 10.472 × 0.1 ≈ 62.83.
            Assert.Equal(5 * error + 10 * error * 0.1, pid.CalcBrakeVal(1000, 900, 0.1, false, false, false), 9);
            // A larger gap clamps at 100 and a reversed one at 0; a zero time step or a zero
            // second argument also gives 0.
            Assert.Equal(100, pid.CalcBrakeVal(2000, 900, 0.1, false, false, false));
            Assert.Equal(0, pid.CalcBrakeVal(500, 900, 0.1, false, false, false));
            Assert.Equal(0, pid.CalcBrakeVal(1000, 900, 0, false, false, false));
            Assert.Equal(0, pid.CalcBrakeVal(1000, 0, 0.1, false, false, false));
            // After those calls the integral term is 0.
            Assert.Equal(0, pid.KiTimesIntegratedError);

            Settings.Default.brakeForceAfterRun = 20;
            // With the last flag set, the brake holds brakeForceAfterRun, 20, until the first
            // argument is 0.
            Assert.Equal(20, pid.CalcBrakeVal(1000, 900, 0.1, false, false, true));
            Assert.Equal(0, pid.CalcBrakeVal(0, 900, 0.1, false, false, true));
        }

        [Fact]
        public void PidScalingFollowsTheCurve()
        {
            Settings.Default.enablePIDScaling = true;
            // A flat curve of factor 2 over 0 to 10000 doubles the PID output: 2 × (5 × 1.047 + 10
            // × 1.047 × 0.1) ≈ 12.57.
            Settings.Default.PIDScalingCurve = "0;2;10000;2";
            BrakeRegPID pid = new BrakeRegPID();
            pid.Init(1000);
            double error = 10 * 2 * Math.PI / 60;
            Assert.Equal(2 * (5 * error + 10 * error * 0.1), pid.CalcBrakeVal(1000, 990, 0.1, false, false, false), 9);
        }

        [Fact]
        public void LoadControlStartsAtTheBrakeBeforeTestAndSweepsUp()
        {
            Settings.Default.brakeValBeforeTest = 30;
            Settings.Default.loadControlStartRPM = 2000;
            BrakeRegLoadControl load = new BrakeRegLoadControl();
            load.Init(2000);
            // With the first flag set, the brake starts at brakeValBeforeTest, 30.
            Assert.Equal(30, load.CalcBrakeVal(2000, 0, 0.1, true, false, false), 9);

            // After the logging delay the offset holds the brake, and sweeping raises the set speed.
            Assert.Equal(30, load.CalcBrakeVal(2000, 0, 0.1, false, false, false), 9);
            // Sweeping for 0.1 s moves the result to 30 − 0.5 = 29.5. Far above the start speed
            // the brake clamps at 100, far below it at 0.
            Assert.Equal(30 - 100 * 0.1 * 50 / 1000, load.CalcBrakeVal(2000, 0, 0.1, false, true, false), 9);
            Assert.Equal(100, load.CalcBrakeVal(9000, 0, 0.1, false, false, false));
            Assert.Equal(0, load.CalcBrakeVal(100, 0, 0.1, false, false, false));

            // A gain curve does not move the start brake.
            Settings.Default.enableLoadControlScaling = true;
            Settings.Default.gainScalingCurve = "0;2;10000;2";
            load.Init(2000);
            // Re-initialised with a gain curve of factor 2, the start brake is still 30.
            Assert.Equal(30, load.CalcBrakeVal(2000, 0, 0.1, true, false, false), 9);
        }

        [Fact]
        public void BrakeSweepRampsFromTheStartBrake()
        {
            BrakeSweep sweep = new BrakeSweep();
            sweep.Init(2000);
            // Starts at 50 and rises 5 per second while sweeping: 0.5 s gives 52.5, which holds
            // once sweeping stops.
            Assert.Equal(50, sweep.CalcBrakeVal(2000, 0, 0.1, true, false, false));
            Assert.Equal(50 + 5 * 0.5, sweep.CalcBrakeVal(2000, 0, 0.5, false, true, false), 9);
            Assert.Equal(52.5, sweep.CalcBrakeVal(2000, 0, 0.5, false, false, false), 9);

            // In RPM mode the brake falls from the start value to 0 over the RPM span, and holds
            // while the engine already rises faster than the sweep rate.
            Settings.Default.brakeSweepRpmMode = true;
            sweep.CalcBrakeVal(2000, 0, 0.1, true, false, false);
            // 10 RPM above the start in 1 s gives 50 − 50 × 100 / 4000 = 48.75. At 2510 the engine
            // rose 500 in that second and the brake holds 48.75; a 100 s step brings it to 0.
            Assert.Equal(50 - 50 * 100.0 / 4000, sweep.CalcBrakeVal(2010, 0, 1, false, true, false), 9);
            Assert.Equal(50 - 50 * 100.0 / 4000, sweep.CalcBrakeVal(2510, 0, 1, false, true, false), 9);
            Assert.Equal(0, sweep.CalcBrakeVal(2510, 0, 100, false, true, false));
        }

        [Fact]
        public void PwmMapsPercentOntoTheDutyRange()
        {
            Settings.Default.minDuty = 10;
            Settings.Default.maxDuty = 90;
            // The percentage maps linearly onto the duty range: 10 + 25% × 80 = 30, and inverted,
            // 90 − 20 = 70.
            Assert.Equal(30, PWM.SetDutyCycle(25), 9);
            Assert.Equal(6000u, PWM.GetDutyCycle(25));
            Settings.Default.invertPWM = true;
            Assert.Equal(70, PWM.SetDutyCycle(25), 9);

            // The 12 V supply fixes period, range and polarity and corrects the percentage.
            Settings.Default.ydPowerSupply = true;
            Assert.Equal(20000u, PWM.GetRawPeriod());
            Assert.Equal(20000u, PWM.periodUs);
            Assert.Equal(46 + 11.7 * 17 / 25.5, PWM.PWMAdjusted(50), 9);
            Assert.Equal(PWM.PWMAdjusted(50 * 12 / 192.0) * 0.92, PWM.SetDutyCycle(50), 9);
            // A negative percentage gives 0.
            Assert.Equal(0, PWM.PWMAdjusted(-1));
            Assert.Equal(3, PWM.linear(5, 1, 1, 2, 4));
        }

        [Fact]
        public void AnalogAndStepperScaleThePercentage()
        {
            Assert.Equal(108, AnalogOut.GetDACVal(50));
            Settings.Default.analogMinVoltage = 1;
            Assert.Equal(3, AnalogOut.GetAnalogVoltage(50));

            Settings.Default.totalSteps = 2000;
            // 37.5% of 2000 steps is 750; 749 steps is 37.45%, cut to 37.
            Assert.Equal(750u, Stepper.getAbsolutePos(37.5));
            Assert.Equal(37, Stepper.getRelativePos(749));
            Assert.Equal(100u, Stepper.getStepperPeriod());
            Settings.Default.maxStepperFreq = 0;
            // A zero maximum frequency yields a period of 0, and zero total steps a relative
            // position of 0.
            Assert.Equal(0u, Stepper.getStepperPeriod());
            Settings.Default.totalSteps = 0;
            Assert.Equal(0, Stepper.getRelativePos(749));
        }

        [Fact]
        public void CurvesParseAndInterpolate()
        {
            // The string holds x;y pairs. The comma in 1,0 is read as a decimal point, as the 1.1
            // midpoint below shows, and the unpaired 3000 is dropped, leaving two points.
            ZedGraph.PointPairList curve = DynoUtils.StringToCurve("1000;1,0;2000;1.2;3000");
            Assert.Equal(2, curve.Count);
            Assert.Equal(1.2, curve[1].Y);
            Assert.Empty(DynoUtils.StringToCurve(""));

            Assert.Equal(1.1, DynoUtils.ScaleCurve(1500, curve), 9);
            // Below the first point the first Y is used; an empty curve scales by 1.0.
            Assert.Equal(1.0, DynoUtils.ScaleCurve(500, curve));
            Assert.Equal(1.2, DynoUtils.ScaleCurve(2000, curve));
            Assert.Equal(1.0, DynoUtils.ScaleCurve(1500, new ZedGraph.PointPairList()));
        }

        [Fact]
        public void UnitsFollowTheSelection()
        {
            Power power = new Power { kW = 100 };
            Torque torque = new Torque { torqueInNm = 100 };
            Temperature temperature = new Temperature { tInC = 100 };
            Length length = new Length { metric = 100 };
            Weight weight = new Weight { metric = 70 };
            Inertia inertia = new Inertia { metric = 2 };
            Assert.Equal(100, power.value);
            // Metric is the default, so the values read back as set; otherValue gives torque in
            // the other system, 73.756 lbft.
            Assert.Equal(new[] { 100.0, 100, 100, 100, 70, 2 }, new[] { power.value, torque.value, temperature.value, length.value, weight.value, inertia.value });
            Assert.Equal(73.756, torque.otherValue, 3);

            Settings.Default.UnitSelection = "Imperial";
            Settings.Default.powerSelection = "PS";
            // 100 kW is 135.96 PS.
            Assert.Equal(135.96, power.value, 2);
            Assert.Equal(new[] { 73.756, 212, 39.370, 154.323, 47.4 }, new[] { torque.value, temperature.value, length.value, weight.value, inertia.value }.Select(x => Math.Round(x, 3)));
            Assert.Equal(new[] { "lbft", "Nm" }, new[] { torque.unitString(), torque.otherUnitString() });
            // Writing value in the chosen unit stores the metric value: 73.756 lbft becomes 100
            // Nm, and 136 PS becomes 100.03 kW. Under HP the same power reads about 134.1.
            torque.value = 73.756;
            Assert.Equal(100, torque.torqueInNm, 3);
            power.value = 136;
            Assert.Equal(100.03, power.kW, 2);
            Settings.Default.powerSelection = "HP";
            Assert.Equal(134.1, power.value, 0);
        }
    }
}

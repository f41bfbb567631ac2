/*
 * Combines one or two dyno measurement boxes into a single data source, turns each box-1 sample
 * into averaged wheel power, torque and engine-RPM figures, and drives up to four brakes. Box 1's
 * data event is the main path: DynoDataReceived1 mixes in the last readings that DynoDataReceived2
 * stored from box 2, derives power and drag, keeps a sliding window of samples, and raises
 * OnDynoDataReceived with the averaged result. Brake control is two-step: InitBrakeController
 * binds one family of controllers (PID, load control or brake sweep) to delegates and seeds them,
 * and RunBrakeController then feeds them averaged RPM at the configured update rate. Most other
 * public methods forward to box 1, and to box 2 only when the four-brake setting is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace DataConnection
{
    public class DynoDataConnection : System.ComponentModel.Component
    {
        public OneDataConnection dynoConnection1 = new OneDataConnection(1);
        public OneDataConnection dynoConnection2 = new OneDataConnection(2);

        /// <summary>
        /// Readings 1 and 2 come from box 1's two load-cell averages and readings 3 and 4 from box
        /// 2's, so slot numbering follows brake numbering across both boxes.
        /// </summary>
        public double averageLoadCellReading1 { get { return dynoConnection1.averageLoadCellReading; } }
        public double averageLoadCellReading2 { get { return dynoConnection1.averageLoadCellReading2; } }
        public double averageLoadCellReading3 { get { return dynoConnection2.averageLoadCellReading; } }
        public double averageLoadCellReading4 { get { return dynoConnection2.averageLoadCellReading2; } }

        /// <summary>
        /// Only box 1's serial port is exposed here; box 2's port stays reachable through
        /// dynoConnection2.
        /// </summary>
        public System.IO.Ports.SerialPort serialPort1 { get { return dynoConnection1.serialPort1; } }

        /// <summary>
        /// Ambient readings and the BME280 flag come only from box 1.
        /// </summary>
        public double ambientTemperature { get { return dynoConnection1.ambientTemperature; } }
        public double ambientPressure { get { return dynoConnection1.ambientPressure; } }
        public double ambientHumidity { get { return dynoConnection1.ambientHumidity; } }
        public bool bme280Attached { get { return dynoConnection1.bme280Attached; } }
        

        /// <summary>
        /// Each box reports its own data-set update rate, so the two values can differ.
        /// </summary>
        public double dataSetUpdateFrequency1 { get { return dynoConnection1.dataSetUpdateFrequency; } }
        public double dataSetUpdateFrequency2 { get { return dynoConnection2.dataSetUpdateFrequency; } }

        /// <summary>
        /// RPM samples gathered on each RunBrakeController call since the last brake update; they
        /// are averaged and cleared each time the brake levels are recomputed, so a controller sees
        /// the mean RPM over one update period.
        /// </summary>
        private List<double> RpmAverageBrake1 = new List<double>();
        private List<double> RpmAverageBrake2 = new List<double>();
        private List<double> RpmAverageBrake3 = new List<double>();
        private List<double> RpmAverageBrake4 = new List<double>();
        /// <summary>
        /// Seconds accumulated from the deltaT arguments since the last brake update; it is also
        /// the elapsed time passed to the controllers.
        /// </summary>
        private double deltaTSum = 0.0;

        /// <summary>
        /// Sliding window of the newest processed samples from box 1; DynoDataReceived1 trims it to
        /// smoothingFactor entries and averages over it.
        /// </summary>
        private List<OneProcessedSample> averageDataSet = new List<OneProcessedSample>();
        /// <summary>
        /// Latest averaged sample, set just before OnDynoDataReceived is raised.
        /// </summary>
        public OneProcessedSample polledDataSet;
        

        /// <summary>
        /// PID controllers, bound by InitBrakeController for manual, curve and sweep modes.
        /// </summary>
        BrakeRegPID brakeRegPID1 = new BrakeRegPID();
        BrakeRegPID brakeRegPID2 = new BrakeRegPID();
        BrakeRegPID brakeRegPID3 = new BrakeRegPID();
        BrakeRegPID brakeRegPID4 = new BrakeRegPID();
        /// <summary>
        /// Brake update period in seconds, 1 / brakeUpdateFreq; it stays 0 until
        /// InitBrakeController runs, so before then any positive deltaT total passes the update
        /// test.
        /// </summary>
        private double brakeUpdatePeriod = 0;

        /// <summary>
        /// Load-control controllers, bound for BrakeSetting.load.
        /// </summary>
        BrakeRegLoadControl brakeRegLoadControl1 = new BrakeRegLoadControl();
        BrakeRegLoadControl brakeRegLoadControl2 = new BrakeRegLoadControl();
        BrakeRegLoadControl brakeRegLoadControl3 = new BrakeRegLoadControl();
        BrakeRegLoadControl brakeRegLoadControl4 = new BrakeRegLoadControl();

        /// <summary>
        /// Brake-sweep controllers, bound for BrakeSetting.brakeSweep.
        /// </summary>
        BrakeSweep brakeSweep1 = new BrakeSweep();
        BrakeSweep brakeSweep2 = new BrakeSweep();
        BrakeSweep brakeSweep3 = new BrakeSweep();
        BrakeSweep brakeSweep4 = new BrakeSweep();

        /// <summary>
        /// Last brake levels this class sent; when a pair's sensor is not set to control its brake,
        /// RunBrakeController leaves its value as it was and sends it again.
        /// </summary>
        public double brakeVal1 = 0.0;
        public double brakeVal2 = 0.0;
        public double brakeVal3 = 0.0;
        public double brakeVal4 = 0.0;

        /// <summary>
        /// Diagnostic copies of brakeRegPID1's internal terms, refreshed after each brake update in
        /// PID modes only.
        /// </summary>
        public float rawPID;
        public float RPMError;
        public float TargetRPM;
        public float KpTimesError;
        public float KiTimesIntegratedError;
        public float KdTimesDErrorDt;

        public bool isLogging;

        /// <summary>
        /// Mode chosen by the last InitBrakeController call; RunBrakeController uses it to decide
        /// whether to copy PID diagnostics.
        /// </summary>
        private BrakeSetting currentBrakeSetting = BrakeSetting.none;

        /// <summary>
        /// Controller step functions; arguments are averaged RPM, target RPM, elapsed seconds,
        /// loggingDelay, sweepOn and fixedBrakeOn, and the result is the new brake level.
        /// </summary>
        Func<double, double, double, bool, bool, bool, double> CalcBrakeVal1;
        Func<double, double, double, bool, bool, bool, double> CalcBrakeVal2;
        Func<double, double, double, bool, bool, bool, double> CalcBrakeVal3;
        Func<double, double, double, bool, bool, bool, double> CalcBrakeVal4;

        /// <summary>
        /// Controller reset functions, called once per brake with that brake's starting RPM scaled
        /// by the gear ratio.
        /// </summary>
        Action<double> InitBrakeController1;
        Action<double> InitBrakeController2;
        Action<double> InitBrakeController3;
        Action<double> InitBrakeController4;

        /// <summary>
        /// Box 2 readings written by DynoDataReceived2 and read by DynoDataReceived1 as rollers 3
        /// and 4, so slots 3 and 4 always carry the last box-2 sample received, narrowed to float.
        /// </summary>
        private float roller3RPM = 0;
        private float roller4RPM = 0;

        private float instantRoller3RPM = 0;
        private float instantRoller4RPM = 0;

        private float loadCellTorque3 = 0;
        private float loadCellTorque4 = 0;

        private float angularAcceleration3 = 0;
        private float angularAcceleration4 = 0;

        /// <summary>
        /// InitBrakeController maps manual, curve and sweep to PID control, load to load control
        /// and brakeSweep to brake sweep; none and sequencer bind no controller.
        /// </summary>
        public enum BrakeSetting : int
        {
            none = 0,
            sweep = 1,
            curve = 2,
            load = 3,
            manual = 4,
            brakeSweep = 5,
            sequencer = 6
        };

        /// <summary>
        /// Raised from DynoDataReceived1 with the averaged sample.
        /// </summary>
        public event DynoDataReceivedEventHandler OnDynoDataReceived;

        /// <summary>
        /// Raised whenever either box reports a connection change, carrying the combined state.
        /// </summary>
        public event DynoConnectionChangedEventHandler OnDataConnectionChange;
        /// <summary>
        /// Last connection state reported by each box, combined by the two handlers below.
        /// </summary>
        private bool box1Connected = false;
        private bool box2Connected = false;
        
        /// <summary>
        /// In two-brake setups box 1 alone decides the reported state; with four brakes both boxes
        /// must be connected. The stored flag is updated even when no one is subscribed.
        /// </summary>
        private void DynoConnectionChanged1(object sender, OnDynoConnectionChangeEventArgs e)
        {
            OnDynoConnectionChangeEventArgs args = new OnDynoConnectionChangeEventArgs();
            box1Connected = e.dynoConnected;
            if (OnDataConnectionChange != null)
            {
                if (!Settings.Properties.Settings.Default.fourBrakes)
                    args.dynoConnected = box1Connected;
                else
                    args.dynoConnected = box1Connected && box2Connected;
                OnDataConnectionChange(this, args);
            }
        }

        /// <summary>
        /// Box 2 changes always report the AND of both boxes, whatever the four-brake setting.
        /// </summary>
        private void DynoConnectionChanged2(object sender, OnDynoConnectionChangeEventArgs e)
        {
            OnDynoConnectionChangeEventArgs args = new OnDynoConnectionChangeEventArgs();
            box2Connected = e.dynoConnected;
            if (OnDataConnectionChange != null)
            {
                args.dynoConnected = box1Connected && box2Connected;
                OnDataConnectionChange(this, args);
            }
        }

        /// <summary>
        /// Clearing the window means averaging restarts from fresh samples after
        /// ResumeParsingSerialPort instead of mixing in readings from before the pause.
        /// </summary>
        public void StopParsingSerialPort()
        {
            dynoConnection1.StopParsingSerialPort();
            dynoConnection2.StopParsingSerialPort();
            averageDataSet.Clear();
        }

        public void ResumeParsingSerialPort()
        {
            dynoConnection1.ResumeParsingSerialPort();
            dynoConnection2.ResumeParsingSerialPort();
        }

        /// <summary>
        /// Read straight from settings on every access, so changes there apply at once.
        /// </summary>
        public double loadControlStartRPM { get { return Settings.Properties.Settings.Default.loadControlStartRPM; } }

        OBDDataConnection OBD2ConnLocal;

        /// <summary>
        /// Window length for averaging: with 5, after 7 samples the window holds samples 3 to 7 and
        /// each output field is their mean.
        /// </summary>
        private static uint smoothingFactor = 5;

        /// <summary>
        /// The passed OBD connection is only stored; the handlers wired here make box 1 the sample
        /// source and box 2 a provider of slot 3 and 4 readings.
        /// </summary>
        public DynoDataConnection(ref OBDDataConnection OBD2Conn)
        {
            OBD2ConnLocal = OBD2Conn;
            dynoConnection1.OnDynoBoxDataReceived += new DynoBoxDataReceivedEventHandler(DynoDataReceived1);
            dynoConnection2.OnDynoBoxDataReceived += new DynoBoxDataReceivedEventHandler(DynoDataReceived2);
            dynoConnection1.OnDataConnectionChange += new DynoConnectionChangedEventHandler(DynoConnectionChanged1);
            dynoConnection2.OnDataConnectionChange += new DynoConnectionChangedEventHandler(DynoConnectionChanged2);
        }

        /// <summary>
        /// Without four brakes only box 1 must be up; with four brakes both must be.
        /// </summary>
        public bool dynoConnectionEstablished
        {
            get
            {
                if (!Settings.Properties.Settings.Default.fourBrakes)
                    return dynoConnection1.dynoConnectionEstablished;
                else
                    return dynoConnection1.dynoConnectionEstablished && dynoConnection2.dynoConnectionEstablished;
            }
        }

        #region function_wrappers
        /// <summary>
        /// Close our dyno data connection box(es).
        /// </summary>
        public void CloseDynoDataConnection()
        {
            // Both boxes are closed whatever the four-brake setting.
            dynoConnection1.CloseDynoDataConnection();
            dynoConnection2.CloseDynoDataConnection();
        }

        /// <summary>
        /// Start sensor data logging.
        /// </summary>
        /// <param name="fileNameAppend">text appended to the log file name</param>
        public void StartLogging(string fileNameAppend)
        {
            // Each box logs only if its own connection is established, so a missing box 2 does not
            // stop box 1 logging.
            if (dynoConnection1.dynoConnectionEstablished)
                dynoConnection1.StartLogging(fileNameAppend);

            if (dynoConnection2.dynoConnectionEstablished)
                dynoConnection2.StartLogging(fileNameAppend);
        }

        /// <summary>
        /// Stop sensor data logging
        /// </summary>
        public void StopLogging()
        {
            // Same connection check as StartLogging, per box.
            if (dynoConnection1.dynoConnectionEstablished)
                dynoConnection1.StopLogging();

            if (dynoConnection2.dynoConnectionEstablished)
                dynoConnection2.StopLogging();
        }

        /// <summary>
        /// Init brake controller
        /// </summary>
        /// <param name="currentBrakeSetting"></param>
        public void InitBrakeController(BrakeSetting currentBrakeSetting)
        {
            // Resets the update timer and RPM buffers so the first update averages only samples
            // gathered after this call.
            deltaTSum = 0;

            this.currentBrakeSetting = currentBrakeSetting;

            RpmAverageBrake1.Clear();
            RpmAverageBrake2.Clear();
            RpmAverageBrake3.Clear();
            RpmAverageBrake4.Clear();

            // For example a brakeUpdateFreq of 10 gives a 0.1 s period.
            brakeUpdatePeriod = 1.0 / Settings.Properties.Settings.Default.brakeUpdateFreq;

            // The three PID modes share the same controller instances, so switching among them
            // keeps those objects but re-runs Init.
            if (currentBrakeSetting == BrakeSetting.manual ||
                currentBrakeSetting == BrakeSetting.curve  ||
                currentBrakeSetting == BrakeSetting.sweep)
            {
                InitBrakeController1 = brakeRegPID1.Init;
                InitBrakeController2 = brakeRegPID2.Init;
                InitBrakeController3 = brakeRegPID3.Init;
                InitBrakeController4 = brakeRegPID4.Init;

                CalcBrakeVal1 = brakeRegPID1.CalcBrakeVal;
                CalcBrakeVal2 = brakeRegPID2.CalcBrakeVal;
                CalcBrakeVal3 = brakeRegPID3.CalcBrakeVal;
                CalcBrakeVal4 = brakeRegPID4.CalcBrakeVal;

            }
            else if (currentBrakeSetting == BrakeSetting.load)
            {
                InitBrakeController1 = brakeRegLoadControl1.Init;
                InitBrakeController2 = brakeRegLoadControl2.Init;
                InitBrakeController3 = brakeRegLoadControl3.Init;
                InitBrakeController4 = brakeRegLoadControl4.Init;

                CalcBrakeVal1 = brakeRegLoadControl1.CalcBrakeVal;
                CalcBrakeVal2 = brakeRegLoadControl2.CalcBrakeVal;
                CalcBrakeVal3 = brakeRegLoadControl3.CalcBrakeVal;
                CalcBrakeVal4 = brakeRegLoadControl4.CalcBrakeVal;
            }
            else if (currentBrakeSetting == BrakeSetting.brakeSweep)
            {
                InitBrakeController1 = brakeSweep1.Init;
                InitBrakeController2 = brakeSweep2.Init;
                InitBrakeController3 = brakeSweep3.Init;
                InitBrakeController4 = brakeSweep4.Init;

                CalcBrakeVal1 = brakeSweep1.CalcBrakeVal;
                CalcBrakeVal2 = brakeSweep2.CalcBrakeVal;
                CalcBrakeVal3 = brakeSweep3.CalcBrakeVal;
                CalcBrakeVal4 = brakeSweep4.CalcBrakeVal;
            }
            else
            {
                
                // For none, sequencer or any other value the delegates keep whatever an earlier
                // call bound, and no controller is re-initialised.
                return;
            }

            double initRPM;
            // Each controller starts from its roller's current RPM times the gear ratio: a roller
            // at 500 RPM with a gear ratio of 6 gives 3000. Brakes 3 and 4 are seeded from box 2
            // whether or not four brakes are in use.
            initRPM = dynoConnection1.polledDataSet.instantRoller1RPM * Settings.Properties.Settings.Default.gearRatio;
            InitBrakeController1(initRPM);

            initRPM = dynoConnection1.polledDataSet.roller2RPM * Settings.Properties.Settings.Default.gearRatio;
            InitBrakeController2(initRPM);

            initRPM = dynoConnection2.polledDataSet.instantRoller1RPM * Settings.Properties.Settings.Default.gearRatio;
            InitBrakeController3(initRPM);

            initRPM = dynoConnection2.polledDataSet.roller2RPM * Settings.Properties.Settings.Default.gearRatio;
            InitBrakeController4(initRPM);
        }

        /// <summary>
        /// Run brake controller.
        /// Uses the calculated RPM in the data polled.
        /// </summary>
        public void RunBrakeController(double targetRPM, double deltaT, bool loggingDelay, bool sweepOn, bool fixedBrakeOn, double brakeSweepUp)
        {
            // Called once per polled sample; InitBrakeController must have run first so the
            // CalcBrakeVal delegates are bound.
            deltaTSum = deltaTSum + deltaT;
            // Brakes 1 and 2 are always sampled from box 1; brakes 3 and 4 only when the sensor
            // configuration reports four brakes, which is also the condition for computing them
            // below.
            RpmAverageBrake1.Add(dynoConnection1.polledDataSet.instantRoller1RPM * Settings.Properties.Settings.Default.gearRatio);
            RpmAverageBrake2.Add(dynoConnection1.polledDataSet.instantRoller2RPM * Settings.Properties.Settings.Default.gearRatio);

            if (SensorAndBrakeConfig.NumberOfBrakes() == 4)
            {
                RpmAverageBrake3.Add(dynoConnection2.polledDataSet.instantRoller1RPM * Settings.Properties.Settings.Default.gearRatio);
                RpmAverageBrake4.Add(dynoConnection2.polledDataSet.instantRoller2RPM * Settings.Properties.Settings.Default.gearRatio);
            }

            // Only recompute brake levels at the brake update frequency.
            if (deltaTSum > brakeUpdatePeriod)
            {
                // If the corresponding sensor is set to not control its brake, leave the
                // brake alone. (Expert only)
                if (Settings.Properties.Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex ||
                    Settings.Properties.Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex) // controls pair 1
                {
                    // A nonzero brakeSweepUp overrides the controller for every controlled brake;
                    // zero means use the controller.
                    if (brakeSweepUp != 0)
                    {
                        brakeVal1 = brakeSweepUp;
                    }
                    else
                    {
                        // The list is never empty here because a sample is added before the period
                        // test. With deltaT of 0.03 s and a 0.1 s period, the fourth call reaches
                        // 0.12 s and the controller gets the mean of those four RPM samples.
                        brakeVal1 = CalcBrakeVal1(RpmAverageBrake1.Average(), targetRPM, deltaTSum, loggingDelay, sweepOn, fixedBrakeOn);
                    }
                    // In both-load-cells mode brake 2 copies brake 1; because pair 2 is handled
                    // next, if both pairs are set that way brake 1 ends up equal to brake 2's
                    // result.
                    if (Settings.Properties.Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
                    {
                        brakeVal2 = brakeVal1;
                    }
                }

                if (Settings.Properties.Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex ||
                    Settings.Properties.Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex) // controls pair 2
                {
                    if (brakeSweepUp != 0)
                    {
                        brakeVal2 = brakeSweepUp;
                    }
                    else
                    {
                        brakeVal2 = CalcBrakeVal2(RpmAverageBrake2.Average(), targetRPM, deltaTSum, loggingDelay, sweepOn, fixedBrakeOn);
                    }
                    if (Settings.Properties.Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
                    {
                        brakeVal1 = brakeVal2;
                    }
                }

                // Box 1 is programmed on every update even when neither pair's value changed.
                dynoConnection1.ProgramBrake(brakeVal1, brakeVal2);

                // This path uses the sensor configuration's brake count, while the manual
                // ProgramBrake overloads use the fourBrakes setting.
                if (SensorAndBrakeConfig.NumberOfBrakes() == 4)
                {
                    if (Settings.Properties.Settings.Default.rpm3FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex ||
                        Settings.Properties.Settings.Default.rpm3FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex) // controls pair 3
                    {
                        if (brakeSweepUp != 0)
                        {
                            brakeVal3 = brakeSweepUp;
                        }
                        else
                        {
                            brakeVal3 = CalcBrakeVal3(RpmAverageBrake3.Average(), targetRPM, deltaTSum, loggingDelay, sweepOn, fixedBrakeOn);
                        }
                        if (Settings.Properties.Settings.Default.rpm3FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
                        {
                            brakeVal4 = brakeVal3;
                        }
                    }

                    if (Settings.Properties.Settings.Default.rpm4FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex ||
                        Settings.Properties.Settings.Default.rpm4FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex) // controls pair 4
                    {
                        if (brakeSweepUp != 0)
                        {
                            brakeVal4 = brakeSweepUp;
                        }
                        else
                        {
                            brakeVal4 = CalcBrakeVal4(RpmAverageBrake4.Average(), targetRPM, deltaTSum, loggingDelay, sweepOn, fixedBrakeOn);
                        }
                        if (Settings.Properties.Settings.Default.rpm4FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
                        {
                            brakeVal3 = brakeVal4;
                        }
                    }

                    dynoConnection2.ProgramBrake(brakeVal3, brakeVal4);
                }

                // Timer and buffers reset only after an update, so calls between updates just
                // accumulate.
                deltaTSum = 0;
                RpmAverageBrake1.Clear();
                RpmAverageBrake2.Clear();
                RpmAverageBrake3.Clear();
                RpmAverageBrake4.Clear();

                // DAQ DEBUG
                if (currentBrakeSetting == BrakeSetting.manual ||
                    currentBrakeSetting == BrakeSetting.curve  ||
                    currentBrakeSetting == BrakeSetting.sweep)
                {
                    // Only brake 1's PID terms are exposed, and only in the PID modes; in other
                    // modes these fields keep their last values.
                    rawPID =                (float)brakeRegPID1.rawPID;
                    TargetRPM =             (float)brakeRegPID1.TargetRPM;
                    RPMError =              (float)brakeRegPID1.RPMError;
                    KpTimesError =          (float)brakeRegPID1.KpTimesError;
                    KiTimesIntegratedError = (float)brakeRegPID1.KiTimesIntegratedError;
                    KdTimesDErrorDt =        (float)brakeRegPID1.KdTimesDErrorDt;
                }
            }
        }

        /// <summary>
        /// Compares the brake values the box connections hold, not this class's brakeVal fields;
        /// the comparison is inclusive, so a brake exactly at the threshold counts as under it.
        /// </summary>
        public bool allBrakesUnderFixedBrakeThreshold(uint threshold)
        {
            if (!Settings.Properties.Settings.Default.fourBrakes)
                return (dynoConnection1.brakeVal1 <= threshold &&
                        dynoConnection1.brakeVal2 <= threshold);
            else
                return (dynoConnection1.brakeVal1 <= threshold &&
                        dynoConnection1.brakeVal2 <= threshold &&
                        dynoConnection2.brakeVal1 <= threshold &&
                        dynoConnection2.brakeVal2 <= threshold);
        }

        /// <summary>
        /// Poke the brake in manual mode
        /// </summary>
        /// <param name="brakeVal">uint power level of the brake</param>
        public void ProgramBrake(uint brakeVal)
        {
            // One level for every brake; box 2 is programmed only with the fourBrakes setting,
            // though brakeVal3 and brakeVal4 are then left unchanged when it is off.
            brakeVal1 = brakeVal;
            brakeVal2 = brakeVal;
            dynoConnection1.ProgramBrake(brakeVal1, brakeVal2);

            if (Settings.Properties.Settings.Default.fourBrakes)
            {
                brakeVal3 = brakeVal;
                brakeVal4 = brakeVal;
                dynoConnection2.ProgramBrake(brakeVal3, brakeVal4);
            }
        }

        /// <summary>
        /// All four fields are stored even when box 2 is not programmed, so brakeVal3 and brakeVal4
        /// may hold levels never sent.
        /// </summary>
        public void ProgramBrake(uint brake1, uint brake2, uint brake3, uint brake4)
        {
            brakeVal1 = brake1;
            brakeVal2 = brake2;
            brakeVal3 = brake3;
            brakeVal4 = brake4;
            dynoConnection1.ProgramBrake(brakeVal1, brakeVal2);

            if (Settings.Properties.Settings.Default.fourBrakes)
            {
                dynoConnection2.ProgramBrake(brakeVal3, brakeVal4);
            }
        }

        public void UpdateAuxSetup()
        {
            dynoConnection1.UpdateAuxSetup();
            if (Settings.Properties.Settings.Default.fourBrakes)
                dynoConnection2.UpdateAuxSetup();
        }

        /// <summary>
        /// The same duty cycle goes to both outputs of each box.
        /// </summary>
        public void SetPWMDutyCycle(uint PWMDutyCycle)
        {
            dynoConnection1.SetPWMDutyCycle(PWMDutyCycle, PWMDutyCycle);
            if (Settings.Properties.Settings.Default.fourBrakes)
                dynoConnection2.SetPWMDutyCycle(PWMDutyCycle, PWMDutyCycle);
        }

        public void SetPWMPeriod(uint PWMPeriod)
        {
            dynoConnection1.SetPWMPeriod(PWMPeriod);
            if (Settings.Properties.Settings.Default.fourBrakes)
                dynoConnection2.SetPWMPeriod(PWMPeriod);
        }

        /// <summary>
        /// The same DAC value goes to both analogue outputs of each box.
        /// </summary>
        public void SetAnalogVoltageOut(ushort DACVal)
        {
            dynoConnection1.SetAnalogVoltageOut(DACVal, DACVal);
            if (Settings.Properties.Settings.Default.fourBrakes)
                dynoConnection2.SetAnalogVoltageOut(DACVal, DACVal);
        }

        /// <summary>
        /// Stepper commands go only to box 1, even with four brakes.
        /// </summary>
        public void RunStepperDelta(int steps)
        {
            dynoConnection1.RunStepperDelta(steps);
        }

        public void RunStepperToAbsPos(uint pos)
        {
            dynoConnection1.RunStepperToAbsPos(pos);
        }

        public void ProgramMaxStepperSpeed(uint speed)
        {
            dynoConnection1.ProgramMaxStepperSpeed(speed);
        }

        public void ProgramMaxStepperAccl(uint maxAccl)
        {
            dynoConnection1.ProgramMaxStepperAccl(maxAccl);
        }

        public void ProgramStepperAbsPos(uint absPos)
        {
            dynoConnection1.ProgramStepperAbsPos(absPos);
        }

        public void ProgramStepperDirInvert(bool invertDir)
        {
            dynoConnection1.ProgramStepperDirInvert(invertDir);
        }

        public void  ProgramStepperCCWEn (bool CCWEn)
        {
            dynoConnection1.ProgramStepperCCWEn(CCWEn);
        }

        public void ProgramSensorAndBrakeConfig()
        {
            // Each box gets its own configuration word.
            dynoConnection1.ProgramSensorAndBrakeConfig(SensorAndBrakeConfig.sensorAndBrakeConfigWord);
            if (Settings.Properties.Settings.Default.fourBrakes)
                dynoConnection2.ProgramSensorAndBrakeConfig(SensorAndBrakeConfig.sensorAndBrakeConfigWord2);
        }
        #endregion

        #region delegates_and_handlers

        //Delegate Function Called from Polling Thread used in Control (Graph) Thread
        private void DynoDataReceived1(object sender, OnBoxDataReceivedEventArgs e)
        {
            // Builds a fresh sample from box 1 so the window keeps independent copies rather than
            // the box's own object.
            OneProcessedSample thisSample = new OneProcessedSample();

            // Raw load-cell torques kept for the wheel-torque fallback used when engine RPM is
            // zero.
            double loadCell1Torque = 0;
            double loadCell2Torque = 0;
            double loadCell3Torque = 0;
            double loadCell4Torque = 0;

            thisSample.roller1RPM = e.processedDynoSample.roller1RPM;
            thisSample.roller2RPM = e.processedDynoSample.roller2RPM;
            thisSample.instantRoller1RPM = e.processedDynoSample.instantRoller1RPM;
            thisSample.instantRoller2RPM = e.processedDynoSample.instantRoller2RPM;
            thisSample.loadCell1Torque = e.processedDynoSample.loadCell1Torque;
            thisSample.loadCell2Torque = e.processedDynoSample.loadCell2Torque;
            thisSample.angularAcceleration1 = e.processedDynoSample.angularAcceleration1;
            thisSample.angularAcceleration2 = e.processedDynoSample.angularAcceleration2;
            thisSample.timeStamp =  e.processedDynoSample.timeStamp;
            thisSample.aux1 = e.processedDynoSample.aux1;
            thisSample.aux2 = e.processedDynoSample.aux2;
            thisSample.aux3 = e.processedDynoSample.aux3;
            thisSample.aux = e.processedDynoSample.aux;
            thisSample.EGT = e.processedDynoSample.EGT;
            thisSample.gearRatio = Settings.Properties.Settings.Default.gearRatio;


            // Moments of Inertia - set to 0 to not compensate.
            double drumInertia1 = 0, drumInertia2 = 0, drumInertia3 = 0, drumInertia4 = 0;

            // Inertia is added only for an inertia dyno or when brake MOI compensation is on;
            // otherwise the inertias stay 0, each power term reduces to torque times roller RPM
            // and all drag terms are 0.
            if (Settings.Properties.Settings.Default.dynoType == "InertiaDyno" ||
                Settings.Properties.Settings.Default.compensateForBrakeMOI)
            {
                drumInertia1 = Settings.Properties.Settings.Default.drumInertia +
                                Settings.Properties.Settings.Default.driveTrain1MOI;
                drumInertia2 = Settings.Properties.Settings.Default.drumInertia2 +
                                Settings.Properties.Settings.Default.driveTrain2MOI;
                drumInertia3 = Settings.Properties.Settings.Default.drumInertia3 +
                                Settings.Properties.Settings.Default.driveTrain3MOI;
                drumInertia4 = Settings.Properties.Settings.Default.drumInertia4 +
                                Settings.Properties.Settings.Default.driveTrain4MOI;
            }

            /// Calculate the instantaneous wheel power
            /// and wheel torque at this instantaneous engine-specific
            /// RPM. We already account for the gear ratio - 
            /// so DON'T use OBD-II for overall gear ratio since this will
            /// correct for it twice!
            double loadCellHP = 0, loadCellHP2 = 0, loadCellHP3 = 0, loadCellHP4 = 0;
            // The inertia part of each term above: the power that turns the dyno's own drums.
            double dragHP1 = 0, dragHP2 = 0, dragHP3 = 0, dragHP4 = 0;
            // Rollers whose sensor is not set to a load-cell function stay 0 here, yet still count
            // in the averages that divide by 2 or 4 below.
            double roller1 = 0, roller2 = 0, roller3 = 0, roller4 = 0;

            double instantRoller1RPM = 0, instantRoller2RPM = 0, instantRoller3RPM = 0, instantRoller4RPM = 0;

            // Power term is (angular acceleration × inertia + load-cell torque) × roller RPM; with
            // no inertia, 300 Nm at 1000 RPM gives 300000.
            if (Settings.Properties.Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex)
            {
                roller1 = thisSample.roller1RPM;
                loadCellHP = (e.processedDynoSample.angularAcceleration1 * drumInertia1 +
                    thisSample.loadCell1Torque.torqueInNm) * roller1;
                dragHP1 = e.processedDynoSample.angularAcceleration1 * drumInertia1 * roller1;
                instantRoller1RPM = thisSample.instantRoller1RPM;
                loadCell1Torque = thisSample.loadCell1Torque.torqueInNm;

                // With physically linked brakes and pair 2 not load-cell controlled, load cell 2
                // is credited at roller 1's speed and acceleration, because the two share one
                // shaft.
                if (Settings.Properties.Settings.Default.physicallyLinkedBrakes &&
                    Settings.Properties.Settings.Default.rpm2FunctionIndex != SourceIndex.rpmInputFunctionLoadCellIndex)
                {
                    loadCellHP2 = (e.processedDynoSample.angularAcceleration1 * drumInertia2 +
                        thisSample.loadCell2Torque.torqueInNm) * roller1;
                    dragHP2 = e.processedDynoSample.angularAcceleration1 * drumInertia2 * roller1;
                    loadCell2Torque = thisSample.loadCell2Torque.torqueInNm;
                }
            }
            else if (Settings.Properties.Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
            {
                // Both load cells run off roller 1, so roller 1's speed, acceleration and
                // instantaneous RPM are used for both slots.
                roller1 = thisSample.roller1RPM;
                loadCellHP = (e.processedDynoSample.angularAcceleration1 * drumInertia1 +
                    thisSample.loadCell1Torque.torqueInNm) * roller1;
                dragHP1 = e.processedDynoSample.angularAcceleration1 * drumInertia1 * roller1;

                roller2 = thisSample.roller1RPM;
                loadCellHP2 = (e.processedDynoSample.angularAcceleration1 * drumInertia2 +
                    thisSample.loadCell2Torque.torqueInNm) * roller2;
                dragHP2 = e.processedDynoSample.angularAcceleration1 * drumInertia2 * roller2;

                instantRoller1RPM = thisSample.instantRoller1RPM;
                instantRoller2RPM = thisSample.instantRoller1RPM;
                loadCell1Torque = thisSample.loadCell1Torque.torqueInNm;
                loadCell2Torque = thisSample.loadCell2Torque.torqueInNm;
            }

            // Runs after the pair 1 block, so when pair 2 is load-cell controlled its values
            // overwrite any slot 2 figures pair 1 set.
            if (Settings.Properties.Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex)
            {
                roller2 = thisSample.roller2RPM;
                loadCellHP2 = (e.processedDynoSample.angularAcceleration2 * drumInertia2 +
                    thisSample.loadCell2Torque.torqueInNm) * roller2;
                dragHP2 = e.processedDynoSample.angularAcceleration2 * drumInertia2 * roller2;
                instantRoller2RPM = thisSample.instantRoller2RPM;
                loadCell2Torque = thisSample.loadCell2Torque.torqueInNm;

                // Mirror of the pair 1 linked case: load cell 1 is credited at roller 2's speed
                // when pair 1 is not load-cell controlled.
                if (Settings.Properties.Settings.Default.physicallyLinkedBrakes &&
                    Settings.Properties.Settings.Default.rpm1FunctionIndex != SourceIndex.rpmInputFunctionLoadCellIndex)
                {
                    loadCellHP = (e.processedDynoSample.angularAcceleration2 * drumInertia1 +
                        thisSample.loadCell1Torque.torqueInNm) * roller2;
                    dragHP1 = e.processedDynoSample.angularAcceleration2 * drumInertia1 * roller2;
                    loadCell1Torque = thisSample.loadCell1Torque.torqueInNm;
                }
            }
            else if (Settings.Properties.Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
            {
                // Roller 2 drives both slots, overwriting anything the pair 1 block set for slot
                // 1.
                roller1 = thisSample.roller2RPM;
                loadCellHP = (e.processedDynoSample.angularAcceleration2 * drumInertia1 +
                    thisSample.loadCell1Torque.torqueInNm) * roller1;
                dragHP1 = e.processedDynoSample.angularAcceleration2 * drumInertia1 * roller1;

                roller2 = thisSample.roller2RPM;
                loadCellHP2 = (e.processedDynoSample.angularAcceleration2 * drumInertia2 +
                    thisSample.loadCell2Torque.torqueInNm) * roller2;
                dragHP2 = e.processedDynoSample.angularAcceleration2 * drumInertia2 * roller2;

                instantRoller1RPM = thisSample.instantRoller2RPM;
                instantRoller2RPM = thisSample.instantRoller2RPM;
                loadCell1Torque = thisSample.loadCell1Torque.torqueInNm;
                loadCell2Torque = thisSample.loadCell2Torque.torqueInNm;
            }

            // Do the 4 brake table dyno's calculations.
            if (Settings.Properties.Settings.Default.fourBrakes)
            {
                // Box 2 values come from the fields DynoDataReceived2 last stored, so they may be
                // one box-2 sample behind box 1.
                thisSample.angularAcceleration3 = angularAcceleration3;
                thisSample.angularAcceleration4 = angularAcceleration4;
                thisSample.loadCell3Torque.torqueInNm = loadCellTorque3;
                thisSample.loadCell4Torque.torqueInNm = loadCellTorque4;
                thisSample.roller3RPM = roller3RPM;
                thisSample.roller4RPM = roller4RPM;
                thisSample.instantRoller3RPM = this.instantRoller3RPM;
                thisSample.instantRoller4RPM = this.instantRoller4RPM;

                // Pairs 3 and 4 repeat the pair 1 and 2 rules, without the linked-brakes case.
                if (Settings.Properties.Settings.Default.rpm3FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex)
                {
                    roller3 = thisSample.roller3RPM;
                    loadCellHP3 = (angularAcceleration3 * drumInertia3 +
                        thisSample.loadCell3Torque.torqueInNm) * roller3;
                    dragHP3 = angularAcceleration3 * drumInertia3 * roller3;
                    instantRoller3RPM = thisSample.instantRoller3RPM;
                    loadCell3Torque = thisSample.loadCell3Torque.torqueInNm;
                }
                else if (Settings.Properties.Settings.Default.rpm3FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
                {
                    roller3 = thisSample.roller3RPM;
                    loadCellHP3 = (angularAcceleration3 * drumInertia3 +
                        thisSample.loadCell3Torque.torqueInNm) * roller3;
                    dragHP3 = angularAcceleration3 * drumInertia3 * roller3;
                    roller4 = thisSample.roller3RPM;
                    loadCellHP4 = (angularAcceleration3 * drumInertia4 +
                        thisSample.loadCell4Torque.torqueInNm) * roller4;
                    dragHP4 = angularAcceleration3 * drumInertia4 * roller4;

                    instantRoller3RPM = thisSample.instantRoller3RPM;
                    instantRoller4RPM = thisSample.instantRoller3RPM;
                    loadCell3Torque = thisSample.loadCell3Torque.torqueInNm;
                    loadCell4Torque = thisSample.loadCell4Torque.torqueInNm;
                }

                // As with pair 2, this block runs last and overwrites slot 3 and 4 values set
                // above.
                if (Settings.Properties.Settings.Default.rpm4FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex) 
                {
                    roller4 = thisSample.roller4RPM;
                    loadCellHP4 = (angularAcceleration4 * drumInertia4 +
                        thisSample.loadCell4Torque.torqueInNm) * roller4;
                    dragHP4 = angularAcceleration4 * drumInertia4 * roller4;
                    instantRoller4RPM = thisSample.instantRoller4RPM;
                    loadCell4Torque = thisSample.loadCell4Torque.torqueInNm;
                } 
                else if (Settings.Properties.Settings.Default.rpm4FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
                {
                    roller3 = thisSample.roller4RPM;
                    loadCellHP3 = (angularAcceleration4 * drumInertia3 +
                        thisSample.loadCell3Torque.torqueInNm) * roller3;
                    dragHP3 = angularAcceleration4 * drumInertia3 * roller3;
                    roller4 = thisSample.roller4RPM;
                    loadCellHP4 = (angularAcceleration4 * drumInertia4 +
                        thisSample.loadCell4Torque.torqueInNm) * roller4;
                    dragHP4 = angularAcceleration4 * drumInertia4 * roller4;

                    instantRoller3RPM = thisSample.instantRoller4RPM;
                    instantRoller4RPM = thisSample.instantRoller4RPM;
                    loadCell3Torque = thisSample.loadCell3Torque.torqueInNm;
                    loadCell4Torque = thisSample.loadCell4Torque.torqueInNm;
                }

                // Mean of all four roller slots times the gear ratio; rollers of 1000, 1000, 0 and
                // 0 RPM with a ratio of 3 give (2000 / 4) × 3 = 1500.
                thisSample.engineRPM = ((roller1 + roller2 + roller3 + roller4) / 4) * thisSample.gearRatio;
                thisSample.instantEngineRPM = ((instantRoller1RPM + instantRoller2RPM + instantRoller3RPM + instantRoller4RPM) / 4) * thisSample.gearRatio;
            }
            else if (SensorAndBrakeConfig.NumberOfRPMSensors() == 2)
            {
                // With two RPM sensors, the advanced gear ratio option takes engine RPM from one
                // roller only: index 0 selects roller 1, any other index roller 2.
                if (Settings.Properties.Settings.Default.advancedGearRatioEnabled)
                {
                    if (Settings.Properties.Settings.Default.primaryDrivenWheelsIndex == 0)
                    {
                        thisSample.engineRPM = roller1 * thisSample.gearRatio;
                        thisSample.instantEngineRPM = instantRoller1RPM * thisSample.gearRatio;
                    }
                    else
                    {
                        thisSample.engineRPM = roller2 * thisSample.gearRatio;
                        thisSample.instantEngineRPM = instantRoller2RPM * thisSample.gearRatio;
                    }
                }
                else
                {
                    // Otherwise the two rollers are averaged, e.g. 900 and 1100 RPM with a ratio
                    // of 2 give 2000.
                    thisSample.engineRPM = ((roller1 + roller2) / 2) * thisSample.gearRatio;
                    thisSample.instantEngineRPM = ((instantRoller1RPM + instantRoller2RPM) / 2) * thisSample.gearRatio;
                }
            }
            else if (Settings.Properties.Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex ||
                     Settings.Properties.Settings.Default.rpm1FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
            {
                // Single-sensor setups take engine RPM from whichever pair is load-cell
                // controlled, pair 1 first.
                thisSample.engineRPM = roller1 * thisSample.gearRatio;
                thisSample.instantEngineRPM = instantRoller1RPM * thisSample.gearRatio;
            }
            else if (Settings.Properties.Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionLoadCellIndex ||
                     Settings.Properties.Settings.Default.rpm2FunctionIndex == SourceIndex.rpmInputFunctionBothLoadCellsIndex)
            {
                thisSample.engineRPM = roller2 * thisSample.gearRatio;
                thisSample.instantEngineRPM = instantRoller2RPM * thisSample.gearRatio;
            }
            else
            {
                // No load-cell controlled sensor means no engine RPM, which sends wheel torque
                // down the fallback below.
                thisSample.engineRPM = 0;
                thisSample.instantEngineRPM = 0;
            }

            // Wheel power is the summed power terms divided by a fixed constant.
            thisSample.wheelHP.HP = (loadCellHP + loadCellHP2 + loadCellHP3 + loadCellHP4) / 7120.90898;
            // Dividing the summed torque × roller RPM terms by engine RPM refers torque to the
            // engine side: 300 Nm at 1000 roller RPM with a ratio of 3 gives 300000 / 3000 = 100.
            if (thisSample.engineRPM != 0)
                thisSample.wheelTorque.torqueInNm = (loadCellHP + loadCellHP2 + loadCellHP3 + loadCellHP4) / thisSample.engineRPM;
            else
            {
                // At zero engine RPM the power terms are 0, so torque is taken from the raw load
                // cells divided by the gear ratio, giving the same 100 for 300 Nm and a ratio of
                // 3.
                thisSample.wheelTorque.torqueInNm = (loadCell1Torque + loadCell2Torque + loadCell3Torque + loadCell4Torque) / thisSample.gearRatio;
            }

            // When set, wheel torque and power are scaled by the environment correction factor;
            // this happens before the drag split, so measured figures inherit the scaling while
            // the drag figures do not.
            if (Settings.Properties.Settings.Default.applyEnvCorrToBothEngineAndWheelNumbers)
            {
                thisSample.wheelTorque.value = thisSample.wheelTorque.value * Settings.Properties.Settings.Default.envCorrectionFactor;
                thisSample.wheelHP.value = thisSample.wheelHP.value * Settings.Properties.Settings.Default.envCorrectionFactor;
            }

            // The drag is the inertia part of the wheel figures; what the load cells measured is
            // the rest.
            double dragHP = dragHP1 + dragHP2 + dragHP3 + dragHP4;
            // Drag uses the same constant and engine-RPM division as wheel power and torque, and
            // drag torque is 0 when engine RPM is 0.
            thisSample.dynoDragPower.HP = dragHP / 7120.90898;
            thisSample.dynoDragTq.torqueInNm = thisSample.engineRPM != 0 ? dragHP / thisSample.engineRPM : 0;
            // Measured figures are the wheel figures minus the drag figures.
            thisSample.measuredPower.value = thisSample.wheelHP.value - thisSample.dynoDragPower.value;
            thisSample.measuredTq.value = thisSample.wheelTorque.value - thisSample.dynoDragTq.value;
            // The new sample enters the window and the oldest ones are dropped until at most
            // smoothingFactor remain.
            averageDataSet.Add(thisSample);

            while (averageDataSet.Count > smoothingFactor)
                averageDataSet.RemoveAt(0);

            OnDataReceivedEventArgs args = new OnDataReceivedEventArgs();
            args.processedDynoSample = new OneProcessedSample();

            // Every averaged field is a plain mean over the window, so a step change takes the
            // full window length to show completely.
            args.processedDynoSample.wheelHP.value      = averageDataSet.Average(x => x.wheelHP.value);
            args.processedDynoSample.wheelTorque.value  = averageDataSet.Average(x => x.wheelTorque.value);
            args.processedDynoSample.EGT                = averageDataSet.Average(x => x.EGT);

            args.processedDynoSample.engineRPM          = averageDataSet.Average(x => x.engineRPM);
            args.processedDynoSample.timeStamp          = averageDataSet.Average(x => x.timeStamp);
            args.processedDynoSample.aux1               = averageDataSet.Average(x => x.aux1);
            args.processedDynoSample.aux2               = averageDataSet.Average(x => x.aux2);
            args.processedDynoSample.aux3               = averageDataSet.Average(x => x.aux3);
            // Each of the 8 aux channels is averaged separately, so every stored sample's aux
            // array needs at least 8 entries.
            args.processedDynoSample.aux                = Enumerable.Range(0, 8).Select(i => averageDataSet.Average(x => x.aux[i])).ToArray();
            args.processedDynoSample.dynoDragPower.value = averageDataSet.Average(x => x.dynoDragPower.value);
            args.processedDynoSample.dynoDragTq.value   = averageDataSet.Average(x => x.dynoDragTq.value);
            args.processedDynoSample.measuredPower.value = averageDataSet.Average(x => x.measuredPower.value);
            args.processedDynoSample.measuredTq.value   = averageDataSet.Average(x => x.measuredTq.value);

            // Averaged signals
            args.processedDynoSample.loadCell1Torque.value      = averageDataSet.Average(x => x.loadCell1Torque.value);
            args.processedDynoSample.loadCell2Torque.value      = averageDataSet.Average(x => x.loadCell2Torque.value);
            args.processedDynoSample.loadCell3Torque.value      = averageDataSet.Average(x => x.loadCell3Torque.value);
            args.processedDynoSample.loadCell4Torque.value      = averageDataSet.Average(x => x.loadCell4Torque.value);

            args.processedDynoSample.angularAcceleration1       = averageDataSet.Average(x => x.angularAcceleration1);
            args.processedDynoSample.angularAcceleration2       = averageDataSet.Average(x => x.angularAcceleration2);
            args.processedDynoSample.angularAcceleration3       = averageDataSet.Average(x => x.angularAcceleration3);
            args.processedDynoSample.angularAcceleration4       = averageDataSet.Average(x => x.angularAcceleration4);

            args.processedDynoSample.roller1RPM                 = averageDataSet.Average(x => x.roller1RPM);
            args.processedDynoSample.roller2RPM                 = averageDataSet.Average(x => x.roller2RPM);
            args.processedDynoSample.roller3RPM                 = averageDataSet.Average(x => x.roller3RPM);
            args.processedDynoSample.roller4RPM                 = averageDataSet.Average(x => x.roller4RPM);
            // The RPM channels carry the averaged roller RPMs, keyed RPM1 to RPM4.
            args.processedDynoSample.rpmFreqChannels["RPM1"]    = args.processedDynoSample.roller1RPM;
            args.processedDynoSample.rpmFreqChannels["RPM2"]    = args.processedDynoSample.roller2RPM;
            args.processedDynoSample.rpmFreqChannels["RPM3"]    = args.processedDynoSample.roller3RPM;
            args.processedDynoSample.rpmFreqChannels["RPM4"]    = args.processedDynoSample.roller4RPM;

            // NON Averaged signals
            args.processedDynoSample.instantRoller1RPM          = thisSample.instantRoller1RPM;
            // Instantaneous RPMs and the gear ratio come from the newest sample only, so they
            // react without the window's delay.
            args.processedDynoSample.instantRoller2RPM          = thisSample.instantRoller2RPM;
            args.processedDynoSample.instantRoller3RPM          = thisSample.instantRoller3RPM;
            args.processedDynoSample.instantRoller4RPM          = thisSample.instantRoller4RPM;
            args.processedDynoSample.instantEngineRPM           = thisSample.instantEngineRPM;
            args.processedDynoSample.gearRatio                  = thisSample.gearRatio;

            // Stored before the event fires so handlers reading polledDataSet see the same sample
            // as args.
            polledDataSet = args.processedDynoSample;

            //Signal to UI thread that a OnDynoBoxDataReceivedCallback is available
            if (OnDynoDataReceived != null)
            {
                // Raised on the thread that delivered box 1's data.
                OnDynoDataReceived(this, args);
            }
        }

        private void DynoDataReceived2(object sender, OnBoxDataReceivedEventArgs e)
        {
            // Box 2's rollers, load cells and accelerations become slots 3 and 4; nothing is
            // raised here, and the values are used only when the next box-1 sample arrives.
            roller3RPM =     (float)e.processedDynoSample.roller1RPM;
            roller4RPM =     (float)e.processedDynoSample.roller2RPM;

            instantRoller3RPM = (float)e.processedDynoSample.instantRoller1RPM;
            instantRoller4RPM = (float)e.processedDynoSample.instantRoller2RPM;

            loadCellTorque3 = (float)e.processedDynoSample.loadCell1Torque.torqueInNm;
            loadCellTorque4 = (float)e.processedDynoSample.loadCell2Torque.torqueInNm;

            angularAcceleration3 =  (float)e.processedDynoSample.angularAcceleration1;
            angularAcceleration4 =  (float)e.processedDynoSample.angularAcceleration2;
        }

        #endregion
    }
}

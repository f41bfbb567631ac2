using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace DataConnection
{
    using Settings = global::Settings.Properties.Settings;

    /// <summary>
    /// The connection to one dyno box over a serial port: 115200 baud, 8N1, ASCII lines ending in
    /// "\n", fields separated by ';' with '.' as the decimal point. The box sends one line a sample,
    /// "S;ms;rpm1;rpm2;loadcell1 Nm;loadcell2 Nm;EGT C;a1;...;a8", followed by
    /// ";ambient C;ambient mbar;ambient %RH" when it has its ambient sensor. The PC sends one line a
    /// call (PWM, PWMPERIOD, DAC, STEP..., CONFIG).
    /// The port, from the setting dynoPort1 or dynoPort2, is opened on a background thread that
    /// tries again once a second while it is closed; an empty port name means the box is not used.
    /// </summary>
    public class OneDataConnection
    {
        public SerialPort serialPort1 = new SerialPort();

        /// <summary>
        /// The last sample. Events are raised on the reading thread.
        /// </summary>
        public OneBoxProcessedSample polledDataSet = new OneBoxProcessedSample();
        public bool dynoConnectionEstablished;

        public double averageLoadCellReading;
        public double averageLoadCellReading2;
        public double dataSetUpdateFrequency;

        public double ambientTemperature;
        public double ambientPressure;
        public double ambientHumidity;
        public bool bme280Attached;

        public double brakeVal1;
        public double brakeVal2;

        public event DynoBoxDataReceivedEventHandler OnDynoBoxDataReceived;
        public event DynoConnectionChangedEventHandler OnDataConnectionChange;

        /// <summary>
        /// Roller speeds and load cell readings are averaged over this many samples.
        /// </summary>
        private const int averagingWindow = 5;
        private List<double> roller1Window = new List<double>();
        private List<double> roller2Window = new List<double>();
        private List<double> loadCell1Window = new List<double>();
        private List<double> loadCell2Window = new List<double>();

        private readonly int boxNumber;
        private readonly Thread readThread;
        private readonly ManualResetEvent closed = new ManualResetEvent(false);
        private volatile bool parsing = true;
        /// <summary>
        /// Held while a line is parsed and its sample raised, and by StopParsingSerialPort.
        /// </summary>
        private readonly object parseLock = new object();
        private StreamWriter logFile;

        public OneDataConnection(int boxNumber)
        {
            this.boxNumber = boxNumber;
            readThread = new Thread(ReadSerialPort);
            readThread.IsBackground = true;
            readThread.Start();
        }

        private void ReadSerialPort()
        {
            while (!closed.WaitOne(0))
            {
                if (!serialPort1.IsOpen && !OpenSerialPort())
                {
                    closed.WaitOne(1000);
                    continue;
                }

                string line;
                try
                {
                    line = serialPort1.ReadLine();
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    // The box is gone: drop the connection and look for it again.
                    try { serialPort1.Close(); } catch { }
                    SetConnectionEstablished(false);
                    continue;
                }

                lock (parseLock)
                {
                    if (parsing && !closed.WaitOne(0))
                    {
                        ParseLine(line);
                    }
                }
            }

            try { serialPort1.Close(); } catch { }
        }

        private bool OpenSerialPort()
        {
            string portName = boxNumber == 1 ? Settings.Default.dynoPort1 : Settings.Default.dynoPort2;
            if (portName == "")
            {
                return false;
            }

            try
            {
                serialPort1.PortName = portName;
                serialPort1.BaudRate = 115200;
                serialPort1.Parity = Parity.None;
                serialPort1.DataBits = 8;
                serialPort1.StopBits = StopBits.One;
                serialPort1.NewLine = "\n";
                serialPort1.ReadTimeout = 1000;
                serialPort1.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void SetConnectionEstablished(bool established)
        {
            if (dynoConnectionEstablished == established)
            {
                return;
            }

            dynoConnectionEstablished = established;
            OnDataConnectionChange?.Invoke(this, new OnDynoConnectionChangeEventArgs { dynoConnected = established });
        }

        private static double Average(List<double> window, double value)
        {
            window.Add(value);
            if (window.Count > averagingWindow)
            {
                window.RemoveAt(0);
            }

            return window.Average();
        }

        /// <summary>
        /// Turns one sample line into polledDataSet and raises OnDynoBoxDataReceived. Lines that are
        /// not samples, such as a partial first line, are dropped.
        /// </summary>
        private void ParseLine(string line)
        {
            string[] fields = line.Trim().Split(';');
            double[] values;
            if (fields.Length < 15 || fields[0] != "S")
            {
                return;
            }

            try
            {
                values = fields.Skip(1).Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            }
            catch (FormatException)
            {
                return;
            }

            OneBoxProcessedSample previous = polledDataSet;
            OneBoxProcessedSample sample = new OneBoxProcessedSample();
            sample.timeStamp = values[0] / 1000.0;
            sample.instantRoller1RPM = values[1];
            sample.instantRoller2RPM = values[2];
            sample.roller1RPM = Average(roller1Window, values[1]);
            sample.roller2RPM = Average(roller2Window, values[2]);
            sample.loadCell1Torque.torqueInNm = values[3];
            sample.loadCell2Torque.torqueInNm = values[4];
            averageLoadCellReading = Average(loadCell1Window, values[3]);
            averageLoadCellReading2 = Average(loadCell2Window, values[4]);
            sample.EGT = values[5];
            sample.aux1 = values[6];
            sample.aux2 = values[7];
            sample.aux3 = values[8];
            sample.aux = values.Skip(6).Take(8).ToArray();

            // The change of the averaged roller speed, in rad/s, over the time since the last line.
            double deltaT = sample.timeStamp - previous.timeStamp;
            if (dynoConnectionEstablished && deltaT > 0)
            {
                sample.angularAcceleration1 = (sample.roller1RPM - previous.roller1RPM) * 2 * Math.PI / 60 / deltaT;
                sample.angularAcceleration2 = (sample.roller2RPM - previous.roller2RPM) * 2 * Math.PI / 60 / deltaT;
                dataSetUpdateFrequency = 1 / deltaT;
            }

            bme280Attached = values.Length >= 17;
            if (bme280Attached)
            {
                ambientTemperature = values[14];
                ambientPressure = values[15];
                ambientHumidity = values[16];
            }

            lock (this)
            {
                logFile?.WriteLine(string.Join(",", new[] { sample.timeStamp, sample.instantRoller1RPM, sample.instantRoller2RPM,
                    sample.roller1RPM, sample.roller2RPM, sample.angularAcceleration1, sample.angularAcceleration2,
                    values[3], values[4], sample.EGT, sample.aux1, sample.aux2, sample.aux3 }
                    .Select(x => x.ToString(CultureInfo.InvariantCulture))));
            }

            polledDataSet = sample;
            SetConnectionEstablished(true);
            OnDynoBoxDataReceived?.Invoke(this, new OnBoxDataReceivedEventArgs { processedDynoSample = sample });
        }

        private void Send(string command)
        {
            try
            {
                serialPort1.Write(command + "\n");
            }
            catch (Exception)
            {
                // No box on the line: the command is lost, as it would be on the wire.
            }
        }

        /// <summary>
        /// Stops the reading thread, which closes the port; called from another thread, it waits
        /// until the thread has ended.
        /// </summary>
        public void CloseDynoDataConnection()
        {
            closed.Set();
            if (Thread.CurrentThread != readThread)
            {
                readThread.Join();
            }
            StopLogging();
            dynoConnectionEstablished = false;
        }

        /// <summary>
        /// Once it returns, no line is parsed until ResumeParsingSerialPort, and the averaging
        /// windows are empty, so the samples after a resume are made of new lines only.
        /// </summary>
        public void StopParsingSerialPort()
        {
            lock (parseLock)
            {
                parsing = false;
                roller1Window.Clear();
                roller2Window.Clear();
                loadCell1Window.Clear();
                loadCell2Window.Clear();
            }
        }

        public void ResumeParsingSerialPort()
        {
            parsing = true;
        }

        /// <summary>
        /// Writes every sample as a row of DynoBox&lt;box number&gt;_&lt;fileNameAppend&gt;.csv in the
        /// working folder.
        /// </summary>
        public void StartLogging(string fileNameAppend)
        {
            lock (this)
            {
                logFile?.Close();
                logFile = new StreamWriter(Path.Combine(Environment.CurrentDirectory, "DynoBox" + boxNumber + "_" + fileNameAppend + ".csv"));
                logFile.WriteLine("timeStamp,instantRoller1RPM,instantRoller2RPM,roller1RPM,roller2RPM,angularAcceleration1,angularAcceleration2,loadCell1Torque,loadCell2Torque,EGT,aux1,aux2,aux3");
            }
        }

        public void StopLogging()
        {
            lock (this)
            {
                logFile?.Close();
                logFile = null;
            }
        }

        public void UpdateAuxSetup()
        {
            SensorAndBrakeConfig.LoadChannelSetup();
        }

        /// <summary>
        /// Sets both brakes in percent, sent by the brake type attached.
        /// </summary>
        public void ProgramBrake(double brake1, double brake2)
        {
            brakeVal1 = brake1;
            brakeVal2 = brake2;
            switch (SensorAndBrakeConfig.BrakeTypeAttached())
            {
                case SensorAndBrakeConfig.STEPPER_BRAKE_TYPE:
                    RunStepperToAbsPos(Stepper.getAbsolutePos(brake1));
                    break;
                case SensorAndBrakeConfig.ANALOG_BRAKE_TYPE:
                    SetAnalogVoltageOut(AnalogOut.GetDACVal(brake1), AnalogOut.GetDACVal(brake2));
                    break;
                default:
                    SetPWMDutyCycle(PWM.GetDutyCycle(brake1), PWM.GetDutyCycle(brake2));
                    break;
            }
        }

        public void SetPWMDutyCycle(uint dutyCycle1, uint dutyCycle2)
        {
            Send("PWM;" + dutyCycle1 + ";" + dutyCycle2);
        }

        public void SetPWMPeriod(uint period)
        {
            Send("PWMPERIOD;" + period);
        }

        public void SetAnalogVoltageOut(ushort DACVal1, ushort DACVal2)
        {
            Send("DAC;" + DACVal1 + ";" + DACVal2);
        }

        public void RunStepperDelta(int steps)
        {
            Send("STEPDELTA;" + steps);
        }

        public void RunStepperToAbsPos(uint pos)
        {
            Send("STEPABS;" + pos);
        }

        public void ProgramMaxStepperSpeed(uint speed)
        {
            Send("STEPSPEED;" + speed);
        }

        public void ProgramMaxStepperAccl(uint maxAccl)
        {
            Send("STEPACCL;" + maxAccl);
        }

        public void ProgramStepperAbsPos(uint absPos)
        {
            Send("STEPSETPOS;" + absPos);
        }

        public void ProgramStepperDirInvert(bool invertDir)
        {
            Send("STEPDIRINV;" + (invertDir ? 1 : 0));
        }

        public void ProgramStepperCCWEn(bool CCWEn)
        {
            Send("STEPCCWEN;" + (CCWEn ? 1 : 0));
        }

        public void ProgramSensorAndBrakeConfig(short sensorAndBrakeConfigWord)
        {
            Send("CONFIG;" + sensorAndBrakeConfigWord);
        }
    }
}

/*
 * Holds the sample and event-argument types for dyno and box data, a curve parser with linear
 * interpolation, selection-index constants, and an ELM327-style OBD serial connection.
 * StringToCurve turns a ';'-separated text into points that ScaleCurve then looks up by RPM.
 * OBDDataConnection opens the port and runs the adapter setup through Connect, then re-arms a WMI
 * device-change watcher that calls the connect path again on device removal or arrival.
 * StartOBDLoop runs a background loop that polls RPM and raises onOBDDataReceived. The connect
 * path and the polling loop both lock on the serial port, so their adapter commands never
 * interleave.
 */
using System;
using System.Collections.Generic;
using ZedGraph;
using System.IO.Ports;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Threading;
using Settings;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Settings.Properties;
using System.Management;

namespace DataConnection
{
    [DataContract]
    public class OnDynoConnectionChangeEventArgs : EventArgs
    {
        public bool dynoConnected { get; set; }
    }

    [DataContract]
    public class OnDataReceivedEventArgs : EventArgs
    {
        [IgnoreDataMemberAttribute]
        public OneProcessedSample processedDynoSample { get; set; }
    }

    [DataContract]
    public class OnBoxDataReceivedEventArgs : EventArgs
    {
        [IgnoreDataMemberAttribute]
        public OneBoxProcessedSample processedDynoSample { get; set; }
    }

    /// <summary>
    /// One processed dyno reading, filled and passed as a single object through
    /// OnDataReceivedEventArgs; the Power and Torque members are created up front, so readers can
    /// use them without null checks.
    /// </summary>
    public class OneProcessedSample
    {
        public double engineRPM;
        public double timeStamp;
        public double aux1;
        public double EGT;
        public double aux2;
        public double aux3;
        public double[] aux = new double[8]; // the eight analog inputs
        public Dictionary<string, double> rpmFreqChannels = new Dictionary<string, double>(); // "RPM1".."RPM4"
        public double instantEngineRPM;
        public double roller1RPM; // processed and averaged
        public double roller2RPM;

        public double instantRoller1RPM; // not processed
        public double instantRoller2RPM;

        public double roller3RPM; // processed and averaged
        public double roller4RPM;

        public double instantRoller3RPM; // not processed
        public double instantRoller4RPM;

        public float gearRatio;
        public double angularAcceleration1; // Average for this sample.
        public double angularAcceleration2;
        public double angularAcceleration3;
        public double angularAcceleration4;

        public Power engineHP = new Power();
        public Torque engineTorque = new Torque();
        public Power wheelHP = new Power();
        public Torque wheelTorque = new Torque();
        public Torque loadCell1Torque = new Torque();
        public Torque loadCell2Torque = new Torque();
        public Torque loadCell3Torque = new Torque();
        public Torque loadCell4Torque = new Torque();
        public Power dynoDragPower = new Power(); // the inertia part of wheelHP
        public Torque dynoDragTq = new Torque();
        public Power measuredPower = new Power(); // the load cell part of wheelHP
        public Torque measuredTq = new Torque();
    }

    /// <summary>
    /// A reduced sample with two rollers and two load cells, carried by OnBoxDataReceivedEventArgs.
    /// </summary>
    public class OneBoxProcessedSample
    {
        public double timeStamp;
        public double aux1;
        public double EGT;
        public double aux2;
        public double aux3;
        public double[] aux = new double[8]; // the eight analog inputs
        public double roller1RPM; // processed and averaged
        public double roller2RPM;

        public double instantRoller1RPM; // not processed
        public double instantRoller2RPM;

        public double angularAcceleration1; // Average for this sample.
        public double angularAcceleration2;

        public Torque loadCell1Torque = new Torque();
        public Torque loadCell2Torque = new Torque();
    }

    public class DynoUtils
    {
        /// <summary>
        /// Parses text of alternating X and Y values separated by ';', such as "1000;10;2000,5;20",
        /// into points. Commas are first turned into dots, so "2000,5" is read as 2000.5, and a
        /// comma can never act as a pair separator. An empty string gives an empty list.
        /// </summary>
        public static PointPairList StringToCurve(string s)
        {
            PointPairList retList = new PointPairList();
            double y;
            NumberFormatInfo currentInfo = new NumberFormatInfo();
            currentInfo.NumberDecimalSeparator = ".";

            if (s != "")
            {
                string[] curvetab = s.Split(';');

                // Normalising every entry before parsing lets both decimal styles work with the
                // fixed '.' separator set above, whatever the machine culture is.
                for (int v = 0; v < curvetab.Count(); v++)
                {
                    if (curvetab[v].Contains(","))
                    {
                        curvetab[v] = curvetab[v].Replace(',', '.');
                    }
                }

                for (int idx = 0; idx < curvetab.Count(); idx += 2)
                {
                    // A pair that fails to parse is skipped on its own. With an odd count, the
                    // last X has no partner, so the index past the end throws and that value is
                    // dropped.
                    try
                    {
                        double x = double.Parse(curvetab[idx], currentInfo);
                        y = double.Parse(curvetab[idx + 1], currentInfo);

                        PointPair newPoint = new PointPair(x, y);
                        retList.Add(newPoint);
                    }
                    catch
                    {
                    }
                }
            }

            return retList;
        }


        /// <summary>
        /// Linearly interpolates Y at RPM on a curve whose X values must be ascending. Below the
        /// first point it returns the first Y, and at or above the last X it returns the last Y.
        /// For example, with (1000,10),(2000,20) and RPM 1500, the loop stops at index 1 and the
        /// result is 10 + (20-10)/(2000-1000)*(1500-1000) = 15.
        /// </summary>
        public static double ScaleCurve(double RPM, PointPairList curve)
        {
            int index = 1;

            try
            {
                if (RPM < curve[0].X)
                {
                    return curve[0].Y;
                }

                // Moves to the first point whose X is strictly greater than RPM, so xi1 <= RPM <
                // xi2 and the divisor below is never zero on a sorted curve.
                while ((index < curve.Count()) && (curve[index].X <= RPM))
                {
                    index++;
                }

                if (index == curve.Count())
                {
                    return curve[index - 1].Y;
                }

                double yi1, yi2, xi1, xi2;

                yi1 = curve[index - 1].Y;
                yi2 = curve[index].Y;
                xi1 = curve[index - 1].X;
                xi2 = curve[index].X;

                return yi1 + (yi2 - yi1) / (xi2 - xi1) * (RPM - xi1);
            }
            catch
            {
                return 1.0;
            }
        }
    }

    /// <summary>
    /// Two independent groups of choice indices: engine RPM sources 0 to 6 and RPM-input functions
    /// 0 to 3. Their values overlap, so compare a value only against constants of its own group.
    /// </summary>
    public class SourceIndex
    {
        public const int engineSourceRPM1Index = 0;
        public const int engineSourceRPM2Index = 1;
        public const int engineSourceTachoIndex = 2;
        public const int engineSourceManualIndex = 3;
        public const int engineSourceRPM3Index = 4;
        public const int engineSourceRPM4Index = 5;
        public const int engineSourcePlugin = 6;

        public const int rpmInputFunctionLoadCellIndex = 0;
        public const int rpmInputFunctionBothLoadCellsIndex = 1;
        public const int rpmInputFunctionEngineRPMIndex = 2;
        public const int rpmInputFunctionNotUsedIndex = 3;
    }


    public class OBDDataConnection
    {
        /// <summary>
        /// Last RPM read by the polling loop, already divided by 4; it is 0 whenever a query fails.
        /// </summary>
        public uint engineRPM;
        /// <summary>
        /// Volatile so the polling thread sees a stop request set from another thread; the loop
        /// checks it once per iteration.
        /// </summary>
        public volatile bool stopOBDLoop;
        private Task obdTask;
        private SerialPort Port;
        /// <summary>
        /// Set by isConnected and cleared by Close or failures; startOBD uses it to pick between
        /// connecting and checking an existing link.
        /// </summary>
        public bool connectionEstablised;
        private ManagementEventWatcher serialPortWatcher;
        private WqlEventQuery serialPortQuery;
        private Task task = null;

        public event OBDDataReceivedEventHandler onOBDDataReceived;

        // Actual OBD adapter name
        public string adapterName = "Not connected";

        private string usbPortName = "";

        public static string RPMString = "010C";
        public static string speedString = "010D";
        public static string engineTemperatureString = "0105";
        public static string throttlePositionString = "0111";
        public static string engineLoadString = "0104";
        public static string FuelPressureString = "010A";

        /// <summary>
        /// When OBD is enabled and a port is configured, connecting starts on a background task at
        /// once. The watcher is only started inside startOBD, which applies whatever query is
        /// current at that time.
        /// </summary>
        public OBDDataConnection()
        {
            this.Port = new SerialPort();

            this.serialPortWatcher = new ManagementEventWatcher();
            this.serialPortWatcher.EventArrived += this.watcher_EventArrived;

            if (Settings.Properties.Settings.Default.obdEnabled && Settings.Properties.Settings.Default.obdPort != "")
            {
                this.task = new Task(this.startOBDNoStatus);
                this.task.Start();
            }

            // WMI device-change EventType 3 is device removal. This query is used while connected
            // so the watcher can detect the adapter being unplugged.
            this.serialPortQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
        }

        /// <summary>
        /// Entry point for the constructor task and for watcher events. The progress callback only
        /// stores the value, so callers here get no status.
        /// </summary>
        private void startOBDNoStatus()
        {
            int progress = 0;
            // The start task and the device changes connect while the polling loop waits for the
            // port.
            lock (this.Port)
            {
                this.startOBD(value => { progress = value; });
            }
        }

        /// <summary>
        /// Returns true only when a new connection succeeds in this call; an already working link
        /// returns false too. Each call ends by restarting the watcher with the current query:
        /// removal events while connected, arrival events otherwise.
        /// </summary>
        public bool startOBD(Action<int> setProgress)
        {
            bool success = false;

            if (!connectionEstablised)
            {
                if (this.Connect(Settings.Properties.Settings.Default.obdPort, setProgress))
                {
                    success = true;
                    this.serialPortQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");
                }
                else
                {
                    // The watcher now waits for a device arrival and tries again then.
                    this.serialPortQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
                    try
                    {
                        this.Port.Close();
                    }
                    catch
                    {
                    }
                }
            }
            else if (!this.Port.IsOpen)
            {
                success = false;
                this.connectionEstablised = false;
                this.serialPortQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");

                this.Close();
            }

            // The watcher is restarted with whatever query is current.
            this.serialPortWatcher.Stop();
            this.serialPortWatcher.Query = this.serialPortQuery;
            this.serialPortWatcher.Start();

            return success;
        }

        private void watcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            this.startOBDNoStatus();
        }

        /// <summary>
        /// Starts the polling task only if none exists or the previous one ran to completion. A
        /// loop that is still running, or one that ended by exception, is not replaced.
        /// </summary>
        public void StartOBDLoop()
        {
            if (this.obdTask == null || this.obdTask?.Status == TaskStatus.RanToCompletion)
            {
                stopOBDLoop = false;
                this.obdTask = new Task(this.OBD2Loop);
                this.obdTask.Start();
            }
        }

        /// <summary>
        /// Polls continuously with no extra delay. Each Query sleeps 100 ms and then waits for the
        /// adapter prompt, which sets the pace. The same event-args instance is reused, so handlers
        /// should copy RPM rather than keep the object.
        /// </summary>
        private void OBD2Loop()
        {
            OnOBDDataReceivedEventArgs dataReceivedEventArgs = new OnOBDDataReceivedEventArgs();
            while (!stopOBDLoop)
            {
                lock (this.Port)
                {
                    engineRPM = RPM();
                }

                dataReceivedEventArgs.RPM = engineRPM;

                if (this.onOBDDataReceived != null)
                {
                    this.onOBDDataReceived(this, dataReceivedEventArgs);
                }
            }
        }

        /// <summary>
        /// Returns an empty string while the port is closed.
        /// </summary>
        public string serialPortName()
        {
            if (this.Port.IsOpen)
            {
                return Port.PortName;
            }

            return "";
        }

        /// <summary>
        /// Verify if there's an ELM327-compatible device attached
        /// </summary>
        /// <returns></returns>
        private bool isConnected()
        {
            if (!this.Port.IsOpen)
            {
                return false;
            }

            try
            {
                this.Port.Write("ATI\n\r");
            }
            catch
            {
                connectionEstablised = false;
                return false;
            }

            var version_match = System.Text.RegularExpressions.Regex.Match(this.ReadResponse(), @"ELM327([0-9a-zA-Z. ]+)");
            if (version_match.Length > 0)
            {
                connectionEstablised = true;
                adapterName = version_match.ToString();
                return true;
            }
            else
            {
                connectionEstablised = false;
                this.adapterName = "Not connected";
                return false;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~OBDDataConnection()
        {
            this.Close();
        }

        /// <summary>
        /// Open the connections
        /// </summary>
        /// <param name="portName"></param>
        /// <returns></returns>
        private bool Connect(string portName, Action<int> setProgress)
        {
            try
            {
                // Port settings
                this.Port.PortName = portName;
                usbPortName = portName;
                // 38400 baud with a 1 s write timeout. Reads are not bounded here but by the 3 s
                // limit in ReadResponse.
                this.Port.BaudRate = 38400;
                this.Port.WriteTimeout = 1000;

                connectionEstablised = false;

                this.adapterName = "Searching...";

                setProgress(12);
                Thread.Sleep(100);

                if (!this.Port.IsOpen)
                    this.Port.Open();

                this.Port.Write("ATZ\n\r");
                string response = this.ReadResponse();
                if (response == "Error")
                {
                    return false;
                }

                // Progress
                setProgress(24);

                if (response == "Error")
                {
                    return false;
                }

                // Automatic protocol
                this.Port.Write("ATSP0\n\r");
                // With protocol 0, the adapter picks the vehicle protocol on its own.
                response = this.ReadResponse();
                if (response == "Error")
                {
                    return false;
                }

                // Progress
                setProgress(36);

                // Try a random command
                this.Port.Write("010C\n\r");
                response = this.ReadResponse();
                if (response == "Error")
                {
                    return false;
                }

                // Progress
                setProgress(48);

                // Headers off
                this.Port.Write("ATH0\n\r");
                response = this.ReadResponse();
                if (response == "Error")
                {
                    return false;
                }

                // Progress
                setProgress(60);

                // Linefeeds off
                this.Port.Write("ATL0\n\r");
                response = this.ReadResponse();
                if (response == "Error")
                {
                    return false;
                }

                // Progress
                setProgress(72);

                // Spaces off
                this.Port.Write("ATS0\n\r");
                response = this.ReadResponse();
                if (response == "Error")
                {
                    return false;
                }

                // Progress
                setProgress(84);

                // Echo off
                this.Port.Write("ATE0\n\r");
                response = this.ReadResponse();
                if (response == "Error")
                {
                    return false;
                }

                // Progress
                setProgress(96);
            }
            catch
            {
                return false;
            }

            return isConnected();
        }

        /// <summary>
        /// Close the connection
        /// </summary>
        /// <returns></returns>
        public void Close()
        {
            if (this.Port.IsOpen)
            {
                try
                {
                    connectionEstablised = false;
                    this.Port.Close();
                }
                catch
                {
                }
            }

            this.adapterName = "Not connected";

            connectionEstablised = false;
        }

        /// <summary>
        /// Internal: reads a response from the adapter device
        /// </summary>
        /// <returns></returns>
        private string ReadResponse()
        {
            string response_str = "";
            System.Diagnostics.Stopwatch timeout_timer = new Stopwatch();
            timeout_timer.Start();

            while (!response_str.EndsWith(">"))
            {
                response_str = response_str + this.Port.ReadExisting();
                // Timeout and fail if none found in 3 seconds
                if (timeout_timer.ElapsedMilliseconds > 3000)
                {
                    this.adapterName = "Not connected";
                    return "Error";
                }
            }
            return response_str;
        }

        /// <summary>
        /// Get the current value of an OBD parameter
        /// </summary>
        /// <param name="commandString"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool Query(string commandString, ref uint result)
        {
            string response;

            try
            {
                this.Port.Write(commandString + "\n\r");
                Thread.Sleep(100);
                response = this.ReadResponse();
            }
            catch
            {
                // A port that fails at once still paces the polling loop.
                Thread.Sleep(100);
                return false;
            }

            response = response.TrimStart(new char[] { '\n', '\r' });
            string resultString;
            // A positive reply repeats the mode plus 0x40 followed by the PID, so "010C" expects
            // "410C" ("4" plus characters 1 to 3 of the command).
            string hex = "4" + commandString.Substring(1, 3);
            if (response.StartsWith(hex))
            {
                string[] lines = response.Split(new char[] { '\r' });
                // Skips the four header characters; for "410C1AF8" the payload is "1AF8", which is
                // 6904.
                resultString = lines[0].Substring(4, lines[0].Length - 4);
            }
            else
            {
                return false;
            }

            try
            {
                result = Convert.ToUInt32(resultString, 16);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get the vehicle's speed OBD
        /// </summary>
        /// <returns></returns>
        public uint Speed()
        {
            uint result = 0;

            if (!this.Query(speedString, ref result))
            {
                return 0;
            }

            return result;
        }

        /// <summary>
        /// Get the engine's temperature OBD
        /// </summary>
        /// <returns></returns>
        public int EngineTemperature()
        {
            uint result = 0;

            if (!this.Query(engineTemperatureString, ref result))
            {
                return 0;
            }

            return (int)result - 40;
        }

        /// <summary>
        /// Get the engine's RPM OBD
        /// </summary>
        /// <returns></returns>
        public uint RPM()
        {
            uint result = 0;

            if (!this.Query(RPMString, ref result))
            {
                return 0;
            }

            return result / 4;
        }
    }

    [DataContract]
    public class OnOBDDataReceivedEventArgs : EventArgs
    {
        [DataMember]
        public uint RPM { get; set; }
    }
}

/*
 * Exposes a VM167 board to the host as a data I/O provider: its analog inputs become eight plugin
 * data connections, and four digital outputs are switched by threshold rules. The constructor
 * opens the board, sets the port direction, builds the channels and starts two timers. The fast
 * timer copies raw analog readings into a shared buffer, which the dyno data event turns into
 * scaled channel values. The slow timer compares configured trigger signals with thresholds and
 * writes the resulting bitmask to the outputs. It does nothing until initDynoDataConnection has
 * supplied a dyno connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DataConnection;
using PluginContracts;

#pragma warning disable IDE1006 // Naming Styles

namespace VM167Plugin
{
    /// <summary>
    /// The Export attribute lets the host discover this class through MEF as an IDataIOProvider.
    /// </summary>
    [Export(typeof(IDataIOProvider))]
    public class VM167Plugin : IDataIOProvider
    {
        /// <summary>
        /// Returned by pluginMenuEntry; clicking it opens the configuration dialog.
        /// </summary>
        private ToolStripMenuItem menuEntry = new ToolStripMenuItem();
        /// <summary>
        /// Every channel from all plugins, supplied by initDynoDataConnection. It is null until
        /// then, so the trigger list holds only the built-in names and lookups of other channels
        /// fail.
        /// </summary>
        List<OnePlugInDataConnection> allPluginChannels;
        /// <summary>
        /// The eight analog channels this plugin publishes; index i matches Buffer[i] and index i
        /// of the configuration arrays.
        /// </summary>
        private List<OnePlugInDataConnection> analogInputChannels = new List<OnePlugInDataConnection>();
        DynoDataConnection dynoDataConnection;
        /// <summary>
        /// Timer1 polls the analog inputs every 10 ms and Timer2 evaluates the output triggers
        /// every 100 ms. Both are Windows Forms timers, so their ticks run on the UI thread's
        /// message loop.
        /// </summary>
        private System.Windows.Forms.Timer Timer1 = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer Timer2 = new System.Windows.Forms.Timer();
        /// <summary>
        /// -1 means no board was found, and both timers then skip all hardware calls.
        /// </summary>
        private int cardAddress;
        /// <summary>
        /// Filled in place by ReadAllAnalog with one raw value per channel.
        /// DynoDataReceivedEventHandler reads it later, so published values are the latest poll
        /// before each dyno data event.
        /// </summary>
        private int[] Buffer = new int[8];     // read buffer

        /// <summary>
        /// Choices offered in the dialog, rebuilt by makeTriggerSignalString; the built-in entries
        /// must match the switch cases in Timer2_Tick.
        /// </summary>
        private List<string> triggerSignals = new List<string>();

        //config
        ConfigVM167 configVM167;

        /// <summary>
        /// Set when the constructor's hardware setup throws; both timers then leave the board
        /// alone.
        /// </summary>
        bool disableVM167;

        [DllImport("vm167.dll", EntryPoint = "OpenDevices")]
        public static extern int OpenDevices();//扫描连接的设备，查找卡号 

        [DllImport("vm167.dll", EntryPoint = "CloseDevices")]
        public static extern void CloseDevices();//关闭设备，回收资源 

        [DllImport("vm167.dll", EntryPoint = "ReadAnalogChannel")]
        public static extern int ReadAnalogChannel(int CardAddress, int Channel);//采集通道

        [DllImport("vm167.dll", EntryPoint = "ReadAllAnalog")]
        public static extern void ReadAllAnalog(int CardAddress, int[] Buffer);//全采集 

        [DllImport("vm167.dll", EntryPoint = "SetPWM")]
        public static extern void SetPWM(int CardAddress, int Channel, int Data, int Freq);//设置PWM输出

        [DllImport("vm167.dll", EntryPoint = "OutputAllPWM")]
        public static extern void OutputAllPWM(int CardAddress, int Data1, int Data2);//输出所有PWM 

        [DllImport("vm167.dll", EntryPoint = "OutputAllDigital")]
        public static extern void OutputAllDigital(int CardAddress, int Data);//输出所有数字量 

        [DllImport("vm167.dll", EntryPoint = "ClearDigitalChannel")]
        public static extern void ClearDigitalChannel(int CardAddress, int Channel);//清除掉数字通道 

        [DllImport("vm167.dll", EntryPoint = "ClearAllDigital")]
        public static extern void ClearAllDigital(int CardAddress);//清除所有数字量

        [DllImport("vm167.dll", EntryPoint = "SetDigitalChannel")]
        public static extern void SetDigitalChannel(int CardAddress, int Channel);//输出数字通道 

        [DllImport("vm167.dll", EntryPoint = "SetAllDigital")]
        public static extern void SetAllDigital(int CardAddress);//输出所有数字通道

        [DllImport("vm167.dll", EntryPoint = "ReadDigitalChannel")]
        public static extern bool ReadDigitalChannel(int CardAddress, int Channel);//读取数字通道 

        [DllImport("vm167.dll", EntryPoint = "ReadAllDigital")]
        public static extern int ReadAllDigital(int CardAddress);//读取全部数字量 

        [DllImport("vm167.dll", EntryPoint = "InOutMode")]
        public static extern void InOutMode(int CardAddress, int HighNibble, int LowNibble);//入出口模式选择 

        [DllImport("vm167.dll", EntryPoint = "ReadCounter")]
        public static extern uint ReadCounter(int CardAddress);//读取计数器值

        [DllImport("vm167.dll", EntryPoint = "ResetCounter")]
        public static extern void ResetCounter(int CardAddress);//复位计数器 

        [DllImport("vm167.dll", EntryPoint = "Connected")]
        public static extern int Connected();//返回设备的实时状态，1:在线，0:不在线

        [DllImport("vm167.dll", EntryPoint = "VersionFirmware")]
        public static extern int VersionFirmware(int CardAddress);//读取选中设备的固件版本号 

        [DllImport("vm167.dll", EntryPoint = "VersionDLL")]
        public static extern int VersionDLL();//返回dll的版本号

        [DllImport("vm167.dll", EntryPoint = "ReadBackPWMOut")]
        public static extern void ReadBackPWMOut(int CardAddress, int[] Buffer);// 读取PWM输出的数值

        [DllImport("vm167.dll", EntryPoint = "ReadBackInOutMode")]
        public static extern int ReadBackInOutMode(int CardAddress);// 读取入出口方向设置

        /// <summary>
        /// Stores the host's dyno connection and the shared channel list, and subscribes so that
        /// each received dyno data set refreshes the analog channel values.
        /// </summary>
        public void initDynoDataConnection(DynoDataConnection d, List<OnePlugInDataConnection> p)
        {
            dynoDataConnection = d;
            dynoDataConnection.OnDynoDataReceived += DynoDataReceivedEventHandler;
            allPluginChannels = p;
        }

        public VM167Plugin()
        {

            // Upgrade copies user settings from an earlier install; the flag defaults to True and
            // is cleared so this runs only when it is still set.
            if (Properties.Settings.Default.upgradeRequired)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.upgradeRequired = false;
            }

            configVM167 = new ConfigVM167();

            menuEntry.Name = "menuEntry";
            menuEntry.Text = "VM167 configuration";
            menuEntry.Click += new System.EventHandler(this.menuItem_Click);

            try
            {
                // Device count to address: 0 gives -1 (no board), 1 gives 0, 2 gives 1, and 3
                // gives 1 after warning the user.
                int num_dev = OpenDevices();
                if (num_dev == 0)
                {
                    cardAddress = -1;
                }
                if (num_dev == 1)
                {
                    cardAddress = 0;
                }
                if (num_dev == 2)
                {
                    cardAddress = 1;
                }
                if (num_dev == 3)
                {
                    cardAddress = 1;
                    MessageBox.Show("Two VM167 cards connected. Only 1 is supported.", "Remove 1 VM167 board");

                }

                // Skipped when no board was found, so no call is made with address -1.
                if (cardAddress != -1)
                    InOutMode(cardAddress, 1, 0); // first 4 channels: output 

                // make analog input data connections
                for (int i = 0; i < 8; i++)
                {
                    // Name and unit come from the saved configuration by index, so those arrays
                    // need at least eight entries.
                    OnePlugInDataConnection c = new OnePlugInDataConnection();
                    c.pluginName = name;
                    c.name = configVM167.analogInputChannelConfig.names[i];
                    c.unit = configVM167.analogInputChannelConfig.units[i];
                    c.graphPane = 3;
                    c.isY2Axis = true;
                    c.showGaugeInRunWindow = true;
                    c.applyNoiseFiltering = true;

                    analogInputChannels.Add(c);
                }


                // Built here so a trigger list exists before the menu is first opened.
                makeTriggerSignalString();

                Timer1.Interval = 10;
                Timer1.Tick += new System.EventHandler(this.Timer1_Tick);
                // The timers start only if every earlier step in the try succeeded; an exception
                // leaves them stopped and the board disabled.
                Timer1.Enabled = true;

                Timer2.Interval = 100;
                Timer2.Tick += new System.EventHandler(this.Timer2_Tick);
                Timer2.Enabled = true;


            }
            catch
            {
                // Any exception lands here, for example when vm167.dll cannot be loaded. The
                // plugin still loads without hardware access, and the analog channel list may be
                // incomplete.
                disableVM167 = true;
            }
        }

        /// <summary>
        /// Raised after the configuration dialog closes so the host can pick up renamed channels
        /// and changed units.
        /// </summary>
        public event ConfigChangeEventHandler OnConfigurationChange;

        #region IDataIOProvider Members

        public string name
        {
            get { return "VM167 Plugin"; }
        }

        public string pluginDescription
        {
            get { return "This plugin provides Support for the VM167 board."; }
        }

        public string version
        {
            get { return "1.7"; }
        }

        public ToolStripMenuItem pluginMenuEntry
        {
            get { return menuEntry; }
        }

        public List<OnePlugInDataConnection> pluginDataConnections
        {
            get { return analogInputChannels; }
        }


        /// <summary>
        /// Refreshes the trigger choices so that channels from other plugins appear, then shows the
        /// dialog modally. Afterwards it copies the edited names and units into the published
        /// channels and notifies the host with the same list object.
        /// </summary>
        private void menuItem_Click(object sender, System.EventArgs e)
        {
            makeTriggerSignalString();
            configVM167.UpdateTriggerSignals(triggerSignals);
            configVM167.ShowDialog();

            // update names and units
            for (int i = 0; i < analogInputChannels.Count; i++)
            {
                analogInputChannels[i].name = configVM167.analogInputChannelConfig.names[i];
                analogInputChannels[i].unit = configVM167.analogInputChannelConfig.units[i];

            }
            if (OnConfigurationChange != null)
            {
                ConnectionChangeEventArgs args = new ConnectionChangeEventArgs();
                args.pluginDataConnections = pluginDataConnections;
                OnConfigurationChange(this, args);
            }
        }

        #endregion

        /// <summary>
        /// Scales each raw reading: 512 becomes 512 / 1024 * 5 = 2.5, which is then multiplied by
        /// gain and offset by zero, so gain 2 and zero 1 give 6.
        /// </summary>
        public void DynoDataReceivedEventHandler(object sender, OnDataReceivedEventArgs e)
        {
            // called when DynoDataConnection receives new data
            for (int i = 0; i < analogInputChannels.Count; i++)
            {
                analogInputChannels[i].y = (Buffer[i] / 1024.0f * 5.0f * configVM167.analogInputChannelConfig.gain[i]) + configVM167.analogInputChannelConfig.zero[i];
            }
        }

        /// <summary>
        /// Nothing is published here; new readings reach the channels only on the next dyno data
        /// event.
        /// </summary>
        private void Timer1_Tick(object sender, System.EventArgs e)
        {
            // read analog data
            if ((cardAddress != -1) && (!disableVM167))
            {
                ReadAllAnalog(cardAddress, Buffer);
            }
        }

        /// <summary>
        /// Clears the list before refilling it, so repeated calls never duplicate entries; channels
        /// with a null name are left out.
        /// </summary>
        public void makeTriggerSignalString()
        {
            triggerSignals.Clear();
            triggerSignals.Add("Not used");
            triggerSignals.Add("EngineRPM");
            triggerSignals.Add("Aux1");
            triggerSignals.Add("Aux2");
            triggerSignals.Add("Aux3");
            triggerSignals.Add("ThermoC");

            if (allPluginChannels != null)
            {
                foreach (OnePlugInDataConnection conn in allPluginChannels)
                {

                    if (conn.name != null)
                    {
                        triggerSignals.Add(conn.name);
                    }
                }
            }
        }

        /// <summary>
        /// Works through output channels 0 to 3. For each one it reads the configured signal,
        /// compares it with the threshold and sets bit n when the condition holds. For example,
        /// conditions true on outputs 0 and 2 give the mask 1 | 4 = 5, which is written with a
        /// single call.
        /// </summary>
        private void Timer2_Tick(object sender, System.EventArgs e)
        {
            if ((cardAddress != -1) && (dynoDataConnection != null) && (!disableVM167))
            {
                float triggerSignal = 0;
                int outputBitmask = 0;

                for (int outputChannel = 0; outputChannel <= 3; outputChannel++)
                {
                    // Reset on each pass so a signal that cannot be read counts as 0, not as the
                    // previous channel's value.
                    triggerSignal = 0;

                    switch (configVM167.triggerSetups[outputChannel].triggerChannel)
                    {
                        case "EngineRPM":

                            // When no polled data set exists yet, the signal stays 0 and is still
                            // compared with the threshold.
                            if (dynoDataConnection?.polledDataSet != null)
                                triggerSignal = (float)(dynoDataConnection?.polledDataSet.instantEngineRPM);

                            break;

                        case "Aux1":

                            if (dynoDataConnection?.polledDataSet != null)
                                triggerSignal = (float)(dynoDataConnection?.polledDataSet.aux1);

                            break;

                        case "Aux2":

                            if (dynoDataConnection?.polledDataSet != null)
                                triggerSignal = (float)(dynoDataConnection?.polledDataSet.aux2);

                            break;

                        case "Aux3":

                            if (dynoDataConnection?.polledDataSet != null)
                                triggerSignal = (float)(dynoDataConnection?.polledDataSet.aux3);

                            break;

                        case "ThermoC":


                            if (dynoDataConnection?.polledDataSet != null)
                                triggerSignal = (float)(dynoDataConnection?.polledDataSet.EGT);

                            break;

                        case "Not used":

                            break;

                        default:
                            // config channels 
                            try
                            {
                                // Uses the current y of another plugin's channel, matched by name;
                                // the first match wins when names repeat.
                                triggerSignal = allPluginChannels.First(x => (x.name == configVM167.triggerSetups[outputChannel].triggerChannel)).y;
                            }
                            catch
                            {
                                // First throws when no channel has that name or the list is not
                                // set yet. The setup is then switched to "Not used" in the
                                // configuration, so its bit stays clear until the user picks
                                // another channel.
                                configVM167.triggerSetups[outputChannel].triggerChannel = "Not used";

                            }
                            break;
                    }

                    // Comparisons are strict: with compareTo 3000 and a reading of exactly 3000,
                    // neither "less than" nor "greater than" sets the bit.
                    if (configVM167.triggerSetups[outputChannel].triggerChannel != "Not used")
                    {
                        if (configVM167.triggerSetups[outputChannel].operatationIsLessThan)
                        {
                            if (triggerSignal < configVM167.triggerSetups[outputChannel].compareTo)
                            {
                                outputBitmask |= (1 << outputChannel);
                            }
                        }
                        else
                        {
                            if (triggerSignal > configVM167.triggerSetups[outputChannel].compareTo)
                            {
                                outputBitmask |= (1 << outputChannel);
                            }

                        }
                    }
                }
                // Only bits 0 to 3 can be set, so the higher outputs are always written as 0.
                OutputAllDigital(cardAddress, outputBitmask);
            }
        }
    }
}

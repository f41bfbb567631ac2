/*
 * Exposes a plugin, exported through MEF as an IDataIOProvider, that switches four relay outputs
 * by threshold rules on live signals. The constructor migrates saved settings, creates the
 * configuration window, its menu entry and the list of selectable signal names, then starts a 100
 * ms timer. initDynoDataConnection later supplies the dyno connection and the other plugins'
 * channel list, and until then each tick does nothing. On every tick, each relay's chosen signal
 * is read, compared with its threshold and written into a four-entry mask that the configuration
 * window applies through setOutputs.
 */
using PluginContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DataConnection;
using System.ComponentModel.Composition;
using KMTronic;
using System.Threading;

namespace KMTronic
{
    [Export(typeof(PluginContracts.IDataIOProvider))]
    public class KMTronic : IDataIOProvider
    {
        public event ConfigChangeEventHandler OnConfigurationChange;

        public KMTronic()
        {
            // Upgrade carries user settings over from the previous application version; the flag
            // defaults to True in each new version's store, so this runs once and is then cleared.
            if (Properties.Settings.Default.upgradeRequired)
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.upgradeRequired = false;
            }

            configVMTronic = new ConfigVMTronic();

            menuEntry.Name = "menuEntry";
            menuEntry.Text = "KMTronic USB relay control";
            menuEntry.Click += new EventHandler(menuItem_Click);

            // allPluginChannels is still null here, so only the fixed dyno signal names are
            // listed; plugin channels join when the menu entry rebuilds the list.
            makeTriggerSignalString();

            // A Windows Forms timer raises Tick on the UI thread, so ticks never overlap the menu
            // click handler or the configuration window's own event handlers.
            Timer1.Interval = 100;
            Timer1.Tick += new EventHandler(Timer1_Tick);
            Timer1.Enabled = true;
        }

        public string name
        {
            get { return "KMTronic plugin"; }
        }

        public string pluginDescription
        {
            get { return "This plugin provides Support for the 4 channel KMTronic USB relay, see https://www.kmtronic.com/usb-relays.html?product_id=93."; }
        }

        public string version
        {
            get { return "1.3"; }
        }

        public ToolStripMenuItem pluginMenuEntry
        {
            get { return menuEntry; }
        }
        /// <summary>
        /// Returns null: the plugin publishes no data channels of its own and only reads others'.
        /// </summary>
        public List<OnePlugInDataConnection> pluginDataConnections
        {
            get { return null; }
        }

        private ToolStripMenuItem menuEntry = new ToolStripMenuItem();
        private void menuItem_Click(
            object sender,
            EventArgs e
        )
        {
            // Rebuilding here picks up plugin channels that arrived after construction before the
            // window shows the list.
            makeTriggerSignalString();
            configVMTronic.UpdateTriggerSignals(triggerSignals);
            configVMTronic.Show();
        }

        private System.Windows.Forms.Timer Timer1 = new System.Windows.Forms.Timer();
        private List<String> triggerSignals= new List<String>(); // Shared list with String dropdown menus

        public void DynoDataReceivedEventHandler(
           object sender,
           OnDataReceivedEventArgs e
       )
        {
            // Incoming data is ignored here; Timer1_Tick reads the connection's polledDataSet
            // instead.
            return;
        }

        public void initDynoDataConnection(
            DynoDataConnection d,
            List<OnePlugInDataConnection> p
        )
        {
            dynoDataConnection = d;
            dynoDataConnection.OnDynoDataReceived += new DynoDataReceivedEventHandler(DynoDataReceivedEventHandler);
            // Both fields stay null until this runs, which keeps Timer1_Tick idle and limits
            // makeTriggerSignalString to the fixed names.
            allPluginChannels = p;
        }
       
        public void makeTriggerSignalString()
        {
            triggerSignals.Clear();

            // These fixed names must match the case labels in Timer1_Tick; a plugin channel
            // sharing one of them is read from the dyno instead.
            triggerSignals.Add("<none>");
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

        private List<OnePlugInDataConnection> allPluginChannels;
        private DynoDataConnection dynoDataConnection;
        private ConfigVMTronic configVMTronic;

        private void Timer1_Tick(object sender, EventArgs e)
        {
            int outputChannel;
            // One entry per relay: 1 means the condition holds, 0 means it does not, 255 means no
            // signal is assigned.
            int[] setOkMask = new int[4];

            if (configVMTronic.VMTronicConnected && (dynoDataConnection != null))
            {
                float selectedSignal = 0;

                // triggerSetups is indexed 1 to 4 here, while the mask uses 0 to 3.
                for (outputChannel = 1; outputChannel < 5; outputChannel++)
                {
                    // A signal that is not read this tick is 0, not the previous relay's value.
                    selectedSignal = 0;
                    switch (configVMTronic.triggerSetups[outputChannel].triggerChannel)//Name of the selected datachannel
                    {
                        case "EngineRPM":

                            if (dynoDataConnection?.polledDataSet != null)
                            {
                                selectedSignal = (float)dynoDataConnection?.polledDataSet.instantEngineRPM;
                            }


                            break;

                        case "Aux1":

                            if (dynoDataConnection?.polledDataSet != null)
                            {
                                selectedSignal = (float)dynoDataConnection?.polledDataSet.aux1;
                            }

                            break;

                        case "Aux2":

                            if (dynoDataConnection?.polledDataSet != null)
                            {
                                selectedSignal = (float)dynoDataConnection?.polledDataSet.aux2;
                            }

                            break;

                        case "Aux3":

                            if (dynoDataConnection?.polledDataSet != null)
                            {
                                selectedSignal = (float)dynoDataConnection?.polledDataSet.aux3;
                            }

                            break;

                        case "ThermoC":

                            if (dynoDataConnection?.polledDataSet != null)
                            {
                                selectedSignal = (float)dynoDataConnection?.polledDataSet.EGT;
                            }
                            break;

                        case "<none>":
                            break;
                        default: // Received name from plugin dataconnections
                            try
                            {
                                selectedSignal = allPluginChannels.First(x => x.name == configVMTronic.triggerSetups[outputChannel].triggerChannel).y;
                            }
                            catch
                            {
                                configVMTronic.triggerSetups[outputChannel].triggerChannel = "<none>"; // Signal not found, set to default
                            }
                            break;

                    }

                    if (configVMTronic.triggerSetups[outputChannel].triggerChannel != "<none>")
                    {
                        // Comparisons are strict: with compareTo 2000 and EngineRPM 2500 the
                        // greater-than rule gives 1, but a reading of exactly 2000 gives 0 under
                        // either rule.
                        if (configVMTronic.triggerSetups[outputChannel].operatationIsLessThan)
                        {
                            setOkMask[outputChannel - 1] = (selectedSignal < configVMTronic.triggerSetups[outputChannel].compareTo) ? 1 : 0;
                        }
                        else
                        {
                            setOkMask[outputChannel - 1] = (selectedSignal > configVMTronic.triggerSetups[outputChannel].compareTo) ? 1 : 0;
                        }
                    }
                    else
                    {
                        setOkMask[outputChannel - 1] = 255; // Out of range value, known to be invalid by setOutputs()
                    }

                }
                // The mask is sent on every tick, whether or not any entry changed.
                configVMTronic.setOutputs(setOkMask);
            }
        }
    }
}

/*
 * Publishes a set of named logging channels to the dyno host and refreshes their values each time
 * a processed sample arrives. initDynoDataConnection binds to the DynoDataConnection and
 * subscribes to its data event once. It then builds or updates channel descriptors from
 * SensorAndBrakeConfig and the application settings, stamps each descriptor with the plugin name,
 * and notifies listeners with the full list. DynoDataReceivedEventHandler copies readings from the
 * sample, and from the connection's own properties, into each descriptor's y value. The shared
 * data list is what the host sees; the aux, rpmFreqChannels and EGT collections point into it so
 * that each reading reaches its descriptor. Initialisation has to run before the first sample,
 * because the handler reads from the stored connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PluginContracts;
using DataConnection;
using System.Windows.Forms;
using System.ComponentModel.Composition;

namespace BrakeRpmAndLoadCell
{
    /// <summary>
    /// The MEF Export attribute lets a composition container that imports IDataIOProvider discover
    /// and create this class without a direct reference to it.
    /// </summary>
    [Export(typeof(IDataIOProvider))]
    public class BrakeRpmAndLoadCell : IDataIOProvider
    {
       
        /// <summary>
        /// Assigned on every initialisation call. The handler reads gear ratio, brake, PID and
        /// ambient values straight from this object, so it must be set before any sample is
        /// handled.
        /// </summary>
        DynoDataConnection dynoDataConnection;

        /// <summary>
        /// Set after the first subscription, so later initialisation calls do not attach the
        /// handler again. A second subscription would run the whole update twice for every sample.
        /// </summary>
        bool moduleIsInitialized;
        #region Event

        /// <summary>
        /// Raised at the end of initDynoDataConnection with the current channel list, and only when
        /// at least one handler is attached.
        /// </summary>
        public event ConfigChangeEventHandler OnConfigurationChange;

        #endregion
        #region Public Members
        #region Hotkeys

        /// <summary>
        /// Returns null rather than a list, so this plugin registers no hotkeys and hotkeyPressed
        /// has nothing to handle.
        /// </summary>
        public List<Keys> hotkeys
        {
            get { return null; }
        }

        public void hotkeyPressed(Keys hotkey)
        {
            
        }

        #endregion
        #region meta data

        /// <summary>
        /// This string is also copied into the pluginName of every published channel at the end of
        /// initialisation, so changing it relabels all of them.
        /// </summary>
        public string name
        {
            get { return "Internal data logging"; }
        }

        public string pluginDescription
        {
            get { return "This plugin provides logging various internal parameters like acceleration, load cell data, drag, brake control and gear ratio."; }
        }

        public string version
        {
            get { return "1.5"; }
        }

 
        #endregion

        #region initialization and deinitialization
        /// <summary>
        /// Maps an aux channel index to its descriptor. The same key indexes the processed sample's
        /// aux array in the handler. Only channels configured as AUTO are held here.
        /// </summary>
        Dictionary<int, OnePlugInDataConnection> aux = new Dictionary<int, OnePlugInDataConnection>();
        /// <summary>
        /// Keyed by the same physical channel names as SensorAndBrakeConfig.rpmSetup. The handler
        /// uses each key to look up the matching entry in the sample's rpmFreqChannels.
        /// </summary>
        Dictionary<string, OnePlugInDataConnection> rpmFreqChannels = new Dictionary<string, OnePlugInDataConnection>();
        /// <summary>
        /// A descriptor's position in this list equals its zero-based EGT number. AddEGT only
        /// appends when called with the next unused number, which keeps position and number
        /// aligned.
        /// </summary>
        List<OnePlugInDataConnection> EGT = new List<OnePlugInDataConnection>();
        /// <summary>
        /// The fixed descriptors are created up front so the handler can assign y to every one of
        /// them on each sample. Some are never added to data, for example Brake3 when only two
        /// brakes are configured. Only descriptors in data are visible through
        /// pluginDataConnections.
        /// </summary>
        OnePlugInDataConnection gearRatio = new OnePlugInDataConnection();
        OnePlugInDataConnection brakeVal1 = new OnePlugInDataConnection();
        OnePlugInDataConnection brakeVal2 = new OnePlugInDataConnection();
        OnePlugInDataConnection brakeVal3 = new OnePlugInDataConnection();
        OnePlugInDataConnection brakeVal4 = new OnePlugInDataConnection();
        OnePlugInDataConnection rawPID = new OnePlugInDataConnection();
        OnePlugInDataConnection RPMError = new OnePlugInDataConnection();
        OnePlugInDataConnection targetRPM = new OnePlugInDataConnection();

        OnePlugInDataConnection KpTimesError = new OnePlugInDataConnection();
        OnePlugInDataConnection KiTimesIntegratedError = new OnePlugInDataConnection();
        OnePlugInDataConnection KdTimesDErrorDt = new OnePlugInDataConnection();
        OnePlugInDataConnection loadCell1Torque = new OnePlugInDataConnection();
        OnePlugInDataConnection loadCell2Torque = new OnePlugInDataConnection();
        OnePlugInDataConnection loadCell3Torque = new OnePlugInDataConnection();
        OnePlugInDataConnection loadCell4Torque = new OnePlugInDataConnection();
        OnePlugInDataConnection angularAcceleration1 = new OnePlugInDataConnection();
        OnePlugInDataConnection angularAcceleration2 = new OnePlugInDataConnection();
        OnePlugInDataConnection angularAcceleration3 = new OnePlugInDataConnection();
        OnePlugInDataConnection angularAcceleration4 = new OnePlugInDataConnection();
        OnePlugInDataConnection dynoDragPower = new OnePlugInDataConnection();
        OnePlugInDataConnection dynoDragTq = new OnePlugInDataConnection();
        OnePlugInDataConnection measuredTq = new OnePlugInDataConnection();
        OnePlugInDataConnection measuredPower = new OnePlugInDataConnection();
        OnePlugInDataConnection ambientPressure = new OnePlugInDataConnection();
        OnePlugInDataConnection ambientTemperature = new OnePlugInDataConnection();
        OnePlugInDataConnection ambientHumidity = new OnePlugInDataConnection();
        /// <summary>
        /// torque and power are used only for their unitString, which labels the torque and power
        /// channels when they are first added.
        /// </summary>
        Torque torque = new Torque();
        Power power = new Power();
        /// <summary>
        /// The handler stores the connection's ambient reading in tInC and publishes this object's
        /// value. Its unitString labels the channel, so the label and the value come from the same
        /// object.
        /// </summary>
        Temperature ambientTemperatureValue = new Temperature();

        public BrakeRpmAndLoadCell()
        {
            // Subscribing to the data event is left to initDynoDataConnection, because the
            // connection object only arrives there.
            moduleIsInitialized = false;
        }

        /// <summary>
        /// The single list returned by pluginDataConnections and passed in OnConfigurationChange.
        /// Entries are added to it and removed from it in place, so the host always receives this
        /// same list object.
        /// </summary>
        List<OnePlugInDataConnection> data = new List<OnePlugInDataConnection>();

        /// <summary>
        /// Can be called more than once. Keyed channels are looked up and updated in place, and the
        /// fixed channels are guarded by name checks, so a repeated call refreshes aux, EGT and RPM
        /// labels without duplicating entries.
        /// </summary>
        public void initDynoDataConnection(DynoDataConnection d,List<OnePlugInDataConnection> p)
        {
            dynoDataConnection = d;
            if (!moduleIsInitialized)
            {
                // Happens at most once for the lifetime of this instance, no matter how often
                // initialisation runs.
                dynoDataConnection.OnDynoDataReceived += new DynoDataReceivedEventHandler(DynoDataReceivedEventHandler);
                moduleIsInitialized = true;
            }

            // Reads exactly eight aux slots, auxSetup[0] to auxSetup[7]. AddAux then decides for
            // each slot whether to add, update, remove or leave its channel.
            for (int i=0;i < 8; i++)
            {
                AddAux(SensorAndBrakeConfig.auxSetup[i]);
            }

            // EGT numbers are visited in ascending order from 0. This is the order AddEGT needs so
            // that each new descriptor's list position matches its number.
            for (int i = 0; i < Settings.Properties.Settings.Default.numberOfEGTs; i++)
            {
                AddEGT(i);
            }

            // Every configured RPM or frequency channel is passed with its physical key;
            // AddRpmFreq skips those marked UNUSED.
            foreach (KeyValuePair<string, SensorAndBrakeConfig.OneChannelSetup> pair in SensorAndBrakeConfig.rpmSetup)
            {
                AddRpmFreq(pair.Key, pair.Value);
            }

            // A fixed channel is added only when no entry with its name exists yet. Its fields,
            // including the unit string, are therefore set only by the call that first adds it.
            if (!data.Exists(x => x.name == "Gear Ratio"))
            {
                gearRatio.name = "Gear Ratio";
                gearRatio.unit = "";
                gearRatio.graphPane = 3;
                gearRatio.isY2Axis = true;
                gearRatio.showGaugeInRunWindow = true;
                gearRatio.applyNoiseFiltering = false;
                data.Add(gearRatio);

            }

            // Brake channels depend on NumberOfBrakes. With two brakes, Brake1 and Brake2 are
            // published, and Brake3 and Brake4 stay out of data even though the handler still
            // writes to them.
            if (!data.Exists(x => x.name == "Brake1") && SensorAndBrakeConfig.NumberOfBrakes() >= 1)
            {
                brakeVal1.name = "Brake1";
                brakeVal1.unit = "%";
                brakeVal1.graphPane = 3;
                brakeVal1.isY2Axis = true;
                brakeVal1.showGaugeInRunWindow = false;
                brakeVal1.applyNoiseFiltering = false;
                data.Add(brakeVal1);
            }

            if (!data.Exists(x => x.name == "Brake2") && SensorAndBrakeConfig.NumberOfBrakes() >= 2)
            {
                brakeVal2.name = "Brake2";
                brakeVal2.unit = "%";
                brakeVal2.graphPane = 3;
                brakeVal2.isY2Axis = true;
                brakeVal2.applyNoiseFiltering = false;
                brakeVal2.showGaugeInRunWindow = false;
                data.Add(brakeVal2);
            }

            if (!data.Exists(x => x.name == "Brake3") && SensorAndBrakeConfig.NumberOfBrakes() >= 3)
            {
                brakeVal3.name = "Brake3";
                brakeVal3.unit = "%";
                brakeVal3.graphPane = 3;
                brakeVal3.isY2Axis = true;
                brakeVal3.applyNoiseFiltering = false;
                brakeVal3.showGaugeInRunWindow = false;
                data.Add(brakeVal3);
            }

            if (!data.Exists(x => x.name == "Brake4") && SensorAndBrakeConfig.NumberOfBrakes() >= 4)
            {
                brakeVal4.name = "Brake4";
                brakeVal4.unit = "%";
                brakeVal4.graphPane = 3;
                brakeVal4.isY2Axis = true;
                brakeVal4.applyNoiseFiltering = false;
                brakeVal4.showGaugeInRunWindow = false;
                data.Add(brakeVal4);
            }

            // Raw PID, RPM Error, Target RPM and the three PID term channels are published only
            // when at least one brake is configured.
            if (!data.Exists(x => x.name == "Raw PID") && SensorAndBrakeConfig.NumberOfBrakes() >= 1)
            {
                rawPID.name = "Raw PID";
                rawPID.unit = "%";
                rawPID.graphPane = 3;
                rawPID.isY2Axis = true;
                rawPID.applyNoiseFiltering = false;
                rawPID.showGaugeInRunWindow = true;
                data.Add(rawPID);
            }

            if (!data.Exists(x => x.name == "RPM Error") && SensorAndBrakeConfig.NumberOfBrakes() >= 1)
            {
                RPMError.name = "RPM Error";
                RPMError.unit = "";
                RPMError.graphPane = 3;
                RPMError.isY2Axis = true;
                RPMError.applyNoiseFiltering = false;
                RPMError.showGaugeInRunWindow = true;
                data.Add(RPMError);
            }

            if (!data.Exists(x => x.name == "Target RPM") && SensorAndBrakeConfig.NumberOfBrakes() >= 1)
            {
                targetRPM.name = "Target RPM";
                targetRPM.unit = "";
                // Target RPM goes to graph pane 2, while the other brake-control channels use pane
                // 3.
                targetRPM.graphPane = 2;
                targetRPM.isY2Axis = true;
                targetRPM.applyNoiseFiltering = false;
                targetRPM.showGaugeInRunWindow = true;
                data.Add(targetRPM);
            }

            // The Kp, Ki and Kd term channels are plotted on the primary axis (isY2Axis false),
            // unlike the other brake-control channels.
            if (!data.Exists(x => x.name == "Kp factor") && SensorAndBrakeConfig.NumberOfBrakes() >= 1)
            {
                KpTimesError.name = "Kp factor";
                KpTimesError.unit = "";
                KpTimesError.graphPane = 3;
                KpTimesError.isY2Axis = false;
                KpTimesError.applyNoiseFiltering = false;
                KpTimesError.showGaugeInRunWindow = true;
                data.Add(KpTimesError);
            }

            if (!data.Exists(x => x.name == "Ki factor") && SensorAndBrakeConfig.NumberOfBrakes() >= 1)
            {
                KiTimesIntegratedError.name = "Ki factor";
                KiTimesIntegratedError.unit = "";
                KiTimesIntegratedError.graphPane = 3;
                KiTimesIntegratedError.isY2Axis = false;
                KiTimesIntegratedError.applyNoiseFiltering = false;
                KiTimesIntegratedError.showGaugeInRunWindow = true;
                data.Add(KiTimesIntegratedError);
            }

            if (!data.Exists(x => x.name == "Kd factor") && SensorAndBrakeConfig.NumberOfBrakes() >= 1)
            {
                KdTimesDErrorDt.name = "Kd factor";
                KdTimesDErrorDt.unit = "";
                KdTimesDErrorDt.graphPane = 3;
                KdTimesDErrorDt.isY2Axis = false;
                KdTimesDErrorDt.applyNoiseFiltering = false;
                KdTimesDErrorDt.showGaugeInRunWindow = true;
                data.Add(KdTimesDErrorDt);
            }

            // Each load-cell torque channel is published only when LoadCellActive reports its
            // one-based load-cell number as active.
            if (!data.Exists(x => x.name == "LoadCell1 Torque") && SensorAndBrakeConfig.LoadCellActive(1))
            {
                loadCell1Torque.name = "LoadCell1 Torque";
                loadCell1Torque.unit = torque.unitString();
                loadCell1Torque.graphPane = 1;
                loadCell1Torque.isY2Axis = true;
                loadCell1Torque.applyNoiseFiltering = true;
                loadCell1Torque.showGaugeInRunWindow = true;
                data.Add(loadCell1Torque);
            }

            if (!data.Exists(x => x.name == "LoadCell2 Torque") && SensorAndBrakeConfig.LoadCellActive(2))
            {
                loadCell2Torque.name = "LoadCell2 Torque";
                loadCell2Torque.unit = torque.unitString();
                loadCell2Torque.graphPane = 1;
                loadCell2Torque.isY2Axis = true;
                loadCell2Torque.applyNoiseFiltering = true;
                loadCell2Torque.showGaugeInRunWindow = true;
                data.Add(loadCell2Torque);
            }

            if (!data.Exists(x => x.name == "LoadCell3 Torque") && SensorAndBrakeConfig.LoadCellActive(3))
            {
                loadCell3Torque.name = "LoadCell3 Torque";
                loadCell3Torque.unit = torque.unitString();
                loadCell3Torque.graphPane = 1;
                loadCell3Torque.isY2Axis = true;
                loadCell3Torque.applyNoiseFiltering = true;
                loadCell3Torque.showGaugeInRunWindow = true;
                data.Add(loadCell3Torque);
            }

            if (!data.Exists(x => x.name == "LoadCell4 Torque") && SensorAndBrakeConfig.LoadCellActive(4))
            {
                loadCell4Torque.name = "LoadCell4 Torque";
                loadCell4Torque.unit = torque.unitString();
                loadCell4Torque.graphPane = 1;
                loadCell4Torque.isY2Axis = true;
                loadCell4Torque.applyNoiseFiltering = true;
                loadCell4Torque.showGaugeInRunWindow = true;
                data.Add(loadCell4Torque);
            }
            
            // An angular acceleration channel is published only when the matching RPM input is
            // neither UNUSED nor FREQUENCY. For example, RPM2 set to FREQUENCY leaves Angular
            // Acceleration 2 unpublished.
            if (!data.Exists(x => x.name == "Angular Acceleration 1") &&
               SensorAndBrakeConfig.rpmSetup["RPM1"].channelType != SensorAndBrakeConfig.ChannelType.UNUSED &&
               SensorAndBrakeConfig.rpmSetup["RPM1"].channelType != SensorAndBrakeConfig.ChannelType.FREQUENCY)
            {
                angularAcceleration1.name = "Angular Acceleration 1";
                angularAcceleration1.unit = "rad/s^2";
                angularAcceleration1.graphPane = 1;
                angularAcceleration1.isY2Axis = true;
                angularAcceleration1.applyNoiseFiltering = true;
                angularAcceleration1.showGaugeInRunWindow = true;
                data.Add(angularAcceleration1); ;
            }

            if (!data.Exists(x => x.name == "Angular Acceleration 2") &&
               SensorAndBrakeConfig.rpmSetup["RPM2"].channelType != SensorAndBrakeConfig.ChannelType.UNUSED &&
               SensorAndBrakeConfig.rpmSetup["RPM2"].channelType != SensorAndBrakeConfig.ChannelType.FREQUENCY)
            {
                angularAcceleration2.name = "Angular Acceleration 2";
                angularAcceleration2.unit = "rad/s^2";
                angularAcceleration2.graphPane = 1;
                angularAcceleration2.isY2Axis = true;
                angularAcceleration2.applyNoiseFiltering = true;
                angularAcceleration2.showGaugeInRunWindow = true;
                data.Add(angularAcceleration2);
            }

            if (!data.Exists(x => x.name == "Angular Acceleration 3") &&
                SensorAndBrakeConfig.rpmSetup["RPM3"].channelType != SensorAndBrakeConfig.ChannelType.UNUSED &&
                SensorAndBrakeConfig.rpmSetup["RPM3"].channelType != SensorAndBrakeConfig.ChannelType.FREQUENCY)
            {
                angularAcceleration3.name = "Angular Acceleration 3";
                angularAcceleration3.unit = "rad/s^2";
                angularAcceleration3.graphPane = 1;
                angularAcceleration3.isY2Axis = true;
                angularAcceleration3.applyNoiseFiltering = true;
                angularAcceleration3.showGaugeInRunWindow = true;
                data.Add(angularAcceleration3);
            }

            if (!data.Exists(x => x.name == "Angular Acceleration 4") &&
                SensorAndBrakeConfig.rpmSetup["RPM4"].channelType != SensorAndBrakeConfig.ChannelType.UNUSED &&
                SensorAndBrakeConfig.rpmSetup["RPM4"].channelType != SensorAndBrakeConfig.ChannelType.FREQUENCY)
            {
                angularAcceleration4.name = "Angular Acceleration 4";
                angularAcceleration4.unit = "rad/s^2";
                angularAcceleration4.graphPane = 1;
                angularAcceleration4.isY2Axis = true;
                angularAcceleration4.applyNoiseFiltering = true;
                angularAcceleration4.showGaugeInRunWindow = true;
                data.Add(angularAcceleration4);
            }

            // The drag, measured power, measured torque and ambient channels are published no
            // matter how sensors or brakes are configured.
            if (!data.Exists(x => x.name == "Dyno internal Power loss"))
            {
                dynoDragPower.name = "Dyno internal Power loss";
                dynoDragPower.unit = power.unitString();
                dynoDragPower.graphPane = 1;
                dynoDragPower.isY2Axis = false;
                dynoDragPower.applyNoiseFiltering = true;
                dynoDragPower.showGaugeInRunWindow = true;
                data.Add(dynoDragPower);
            }

            if (!data.Exists(x => x.name == "Dyno internal Torque loss"))
            {
                dynoDragTq.name = "Dyno internal Torque loss";
                dynoDragTq.unit = torque.unitString();
                dynoDragTq.graphPane = 1;
                dynoDragTq.isY2Axis = true;
                dynoDragTq.applyNoiseFiltering = true;
                dynoDragTq.showGaugeInRunWindow = true;
                data.Add(dynoDragTq);
            }

            if (!data.Exists(x => x.name == "Measured Power"))
            {
                measuredPower.name = "Measured Power";
                measuredPower.unit = power.unitString();
                measuredPower.graphPane = 1;
                measuredPower.isY2Axis = false;
                measuredPower.applyNoiseFiltering = true;
                measuredPower.showGaugeInRunWindow = true;
                data.Add(measuredPower);
            }

            if (!data.Exists(x => x.name == "Measured Torque"))
            {
                measuredTq.name = "Measured Torque";
                measuredTq.unit = torque.unitString();
                measuredTq.graphPane = 1;
                measuredTq.isY2Axis = true;
                measuredTq.applyNoiseFiltering = true;
                measuredTq.showGaugeInRunWindow = true;
                data.Add(measuredTq);
            }

            if (!data.Exists(x => x.name == "Ambient Pressure"))
            {
                ambientPressure.name = "Ambient Pressure";
                ambientPressure.unit = "mBar";
                ambientPressure.graphPane = 1;
                ambientPressure.isY2Axis = true;
                ambientPressure.applyNoiseFiltering = false;
                ambientPressure.showGaugeInRunWindow = true;
                data.Add(ambientPressure);
            }

            if (!data.Exists(x => x.name == "Ambient Temperature"))
            {
                ambientTemperature.name = "Ambient Temperature";
                // The unit label comes from the Temperature object that the handler also reads the
                // value from.
                ambientTemperature.unit = ambientTemperatureValue.unitString();
                ambientTemperature.graphPane = 1;
                ambientTemperature.isY2Axis = true;
                ambientTemperature.applyNoiseFiltering = false;
                ambientTemperature.showGaugeInRunWindow = true;
                data.Add(ambientTemperature);
            }

            if (!data.Exists(x => x.name == "Ambient Humidity"))
            {
                ambientHumidity.name = "Ambient Humidity";
                ambientHumidity.unit = "%";
                ambientHumidity.graphPane = 1;
                ambientHumidity.isY2Axis = true;
                ambientHumidity.applyNoiseFiltering = false;
                ambientHumidity.showGaugeInRunWindow = true;
                data.Add(ambientHumidity);
            }

            // Runs after all channels are collected, so aux, EGT and RPM descriptors added earlier
            // in this call get the plugin name as well.
            foreach (OnePlugInDataConnection pluginDataConnection in data)
            {
                pluginDataConnection.pluginName = this.name;
            }
            // Listeners are notified only after every descriptor is complete and named.
            if (OnConfigurationChange != null)
            {
                ConnectionChangeEventArgs e = new ConnectionChangeEventArgs();
                // Passes the live data list itself, the same object that pluginDataConnections
                // returns.
                e.pluginDataConnections = this.pluginDataConnections;
                OnConfigurationChange(this, e);
            }
        }

        /// <summary>
        /// Only AUTO channels are added or updated. An UNUSED channel that has an entry is removed
        /// from both aux and data. Any other channel type leaves an existing entry unchanged.
        /// </summary>
        void AddAux(SensorAndBrakeConfig.OneChannelSetup auxChannel)
        {
            if (auxChannel.channelType == SensorAndBrakeConfig.ChannelType.AUTO)
            {
                OnePlugInDataConnection pluginDataConnection;
                //add new dataconnection for this channel if it does not yet exist
                bool addPluginDataConnectionToDictionary = false; //avoid adding multiple times
                // Keyed by channelIndex, so a channel seen on an earlier initialisation reuses its
                // descriptor instead of creating a second one.
                if (!aux.ContainsKey(auxChannel.channelIndex))
                {
                    pluginDataConnection = new OnePlugInDataConnection();
                    addPluginDataConnectionToDictionary = true;
                }
                else
                {
                    pluginDataConnection = aux[auxChannel.channelIndex]; ;
                }
                // Name, unit and display fields are rewritten on every call, so a renamed channel
                // or a changed unit shows up after re-initialisation.
                pluginDataConnection.name = auxChannel.name;
                pluginDataConnection.unit = auxChannel.unitType;
                pluginDataConnection.graphPane = 2;
                pluginDataConnection.isY2Axis = false;
                pluginDataConnection.showGaugeInRunWindow = true;
                pluginDataConnection.applyNoiseFiltering = true;

                // A new descriptor is registered in both places: aux so the handler feeds it, and
                // data so the host can see it.
                if (addPluginDataConnectionToDictionary)
                {
                    aux.Add(auxChannel.channelIndex, pluginDataConnection);
                    data.Add(pluginDataConnection);
                }
            }
            else if (auxChannel.channelType == SensorAndBrakeConfig.ChannelType.UNUSED && aux.ContainsKey(auxChannel.channelIndex))
            {
                //remove
                data.Remove(aux[auxChannel.channelIndex]);
                // Dropping the key also stops the handler from reading this index out of the
                // sample's aux array.
                aux.Remove(auxChannel.channelIndex);
            }
        }

        /// <summary>
        /// Any channel type other than UNUSED is published on graph pane 3, keyed by its physical
        /// channel name rather than by an index.
        /// </summary>
        void AddRpmFreq(string physicalChannel, SensorAndBrakeConfig.OneChannelSetup rpmFreqChannel)
        {
            if (rpmFreqChannel.channelType != SensorAndBrakeConfig.ChannelType.UNUSED)
            {
                OnePlugInDataConnection pluginDataConnection;
                //add new dataconnection for this channel if it does not yet exist
                bool addPluginDataConnectionToDictionary = false; //avoid adding multiple times
                // The same reuse pattern as AddAux: an existing descriptor keeps its identity and
                // only its fields are refreshed.
                if (!rpmFreqChannels.ContainsKey(physicalChannel))
                {
                    pluginDataConnection = new OnePlugInDataConnection();
                    addPluginDataConnectionToDictionary = true;
                }
                else
                {
                    pluginDataConnection = rpmFreqChannels[physicalChannel]; ;
                }
                pluginDataConnection.name = rpmFreqChannel.name;
                pluginDataConnection.unit = rpmFreqChannel.unitType;
                pluginDataConnection.graphPane = 3;
                pluginDataConnection.isY2Axis = false;
                pluginDataConnection.showGaugeInRunWindow = true;
                pluginDataConnection.applyNoiseFiltering = true;

                // New descriptors go into rpmFreqChannels, so the handler fills them from the
                // sample, and into data, so the host can see them.
                if (addPluginDataConnectionToDictionary)
                {
                    rpmFreqChannels.Add(physicalChannel, pluginDataConnection);
                    data.Add(pluginDataConnection);
                }
            }
        }

        /// <summary>
        /// Creates or refreshes the descriptor for one zero-based EGT number, taking its name from
        /// the colon-separated egtChannelNames setting.
        /// </summary>
        void AddEGT(int egtNumber)
        {
            //split name of channels
            List<string> names = Settings.Properties.Settings.Default.egtChannelNames.Split(':').ToList();

            OnePlugInDataConnection pluginDataConnection;
            bool addPluginDataConnectionToDictionary = false; //avoid adding multiple times

            // A descriptor is created whenever egtNumber is at or beyond the current count.
            // Callers pass numbers in ascending order starting at the count, so the appended entry
            // lands at index egtNumber.
            if (egtNumber >= EGT.Count)
            {
                pluginDataConnection = new OnePlugInDataConnection();
                addPluginDataConnectionToDictionary = true;
            }
            else
            {
                pluginDataConnection = EGT[egtNumber];
            }

            // For example, with egtChannelNames "Front:Rear" there are two names: egtNumber 1
            // gives "Rear", and egtNumber 2 falls back to "EGT3".
            if (names.Count > egtNumber)
            {
                pluginDataConnection.name = names[egtNumber]; //get sensorname from settings
            }
            else
            {
                pluginDataConnection.name = "EGT" + (egtNumber+1).ToString();
            }

            // The comparison is an exact, case-sensitive string match. Any UnitSelection other
            // than "Metric" gives the unit F.
            if (Settings.Properties.Settings.Default.UnitSelection == "Metric")
            {
                pluginDataConnection.unit = "C";
            }
            else
            {
                pluginDataConnection.unit = "F";
            }

            pluginDataConnection.graphPane = 2;
            pluginDataConnection.isY2Axis = false;
            pluginDataConnection.showGaugeInRunWindow = true;
            pluginDataConnection.applyNoiseFiltering = true;

            // Added to data and to EGT together, which keeps the list positions of EGT descriptors
            // aligned with their numbers.
            if (addPluginDataConnectionToDictionary)
            {
                data.Add(pluginDataConnection);
                EGT.Add(pluginDataConnection);
            }
        }

        #endregion



        #region pluginDataConnections

        /// <summary>
        /// Returns null, so this plugin supplies no menu item.
        /// </summary>
        public System.Windows.Forms.ToolStripMenuItem pluginMenuEntry
        {
            get { return null; }
        }

        /// <summary>
        /// Hands out the live list rather than a copy, so later additions and removals are visible
        /// through the reference the host already holds.
        /// </summary>
        public List<OnePlugInDataConnection> pluginDataConnections
        {
            get { return data; }  
        }

        #endregion
        #endregion

        #region Private Members

        //update plugindata from polled data
  
        public void DynoDataReceivedEventHandler(Object sender, OnDataReceivedEventArgs e)
        {
            // Each aux key is both the channel index and the position read from the sample's aux
            // array, for example key 3 reads aux[3].
            foreach (KeyValuePair<int, OnePlugInDataConnection> pair in aux)
            {
                pair.Value.y = (float)e.processedDynoSample.aux[pair.Key];
            }

            // Each physical channel key looks up its reading in the sample's rpmFreqChannels.
            foreach (KeyValuePair<string, OnePlugInDataConnection> pair in rpmFreqChannels)
            {
                pair.Value.y = (float)e.processedDynoSample.rpmFreqChannels[pair.Key];
            }

            // If numberOfEGTs was raised after initialisation, the missing descriptors are created
            // here before any EGT index is used. They join data, but no OnConfigurationChange is
            // raised from this handler.
            for (int i = this.EGT.Count; i < Settings.Properties.Settings.Default.numberOfEGTs; i++)
            {
                AddEGT(i);
            }

            for (int i = 0; i < Settings.Properties.Settings.Default.numberOfEGTs; i++)
            {
                // The sample carries one EGT reading, for the first channel. The other channels
                // keep their last value instead of being reset.
                if (i == 0)
                {
                    this.EGT[i].y = (float)e.processedDynoSample.EGT;
                }
            }


            // Gear ratio, brake outputs and PID terms are read from the connection's current
            // properties rather than from the sample, so they reflect the connection's state at
            // the moment the event is handled.
            gearRatio.y = dynoDataConnection.polledDataSet.gearRatio;
            brakeVal1.y = (float)dynoDataConnection.brakeVal1;
            brakeVal2.y = (float)dynoDataConnection.brakeVal2;
            brakeVal3.y = (float)dynoDataConnection.brakeVal3;
            brakeVal4.y = (float)dynoDataConnection.brakeVal4;
            rawPID.y = (float)dynoDataConnection.rawPID;
            RPMError.y = (float)dynoDataConnection.RPMError;
            targetRPM.y = (float)dynoDataConnection.TargetRPM;
            KpTimesError.y = (float)dynoDataConnection.KpTimesError;
            KiTimesIntegratedError.y = (float)dynoDataConnection.KiTimesIntegratedError;
            KdTimesDErrorDt.y = (float)dynoDataConnection.KdTimesDErrorDt;
            // Load-cell, drag and measured quantities come from the processed sample and are
            // published through each quantity's value property.
            loadCell1Torque.y = (float)e.processedDynoSample.loadCell1Torque.value;
            loadCell2Torque.y = (float)e.processedDynoSample.loadCell2Torque.value;
            loadCell3Torque.y = (float)e.processedDynoSample.loadCell3Torque.value;
            loadCell4Torque.y = (float)e.processedDynoSample.loadCell4Torque.value;
            // Every angular acceleration is written even when its channel is not published; only
            // descriptors in data reach the host.
            angularAcceleration1.y = (float)e.processedDynoSample.angularAcceleration1;
            angularAcceleration2.y = (float)e.processedDynoSample.angularAcceleration2;
            angularAcceleration3.y = (float)e.processedDynoSample.angularAcceleration3;
            angularAcceleration4.y = (float)e.processedDynoSample.angularAcceleration4;
            dynoDragPower.y = (float)e.processedDynoSample.dynoDragPower.value;
            dynoDragTq.y = (float)e.processedDynoSample.dynoDragTq.value;
            measuredPower.y = (float)e.processedDynoSample.measuredPower.value;
            measuredTq.y = (float)e.processedDynoSample.measuredTq.value;            
            // Ambient humidity and pressure are taken from the connection, as are the brake and
            // PID values.
            ambientHumidity.y = (float)dynoDataConnection.ambientHumidity;
            // tInC has to be set before value is read, so that the published temperature belongs
            // to this sample and not to the previous one.
            ambientTemperatureValue.tInC = (float)dynoDataConnection.ambientTemperature;
            ambientTemperature.y = (float)ambientTemperatureValue.value;
            ambientPressure.y = (float)dynoDataConnection.ambientPressure;

            return;
        }


        #endregion
      
    }
}

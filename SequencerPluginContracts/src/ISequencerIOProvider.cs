using System.Collections.Generic;
using System.Windows.Forms;
using DataConnection;
using PluginContracts;

namespace SequencerPluginContracts
{
    public delegate void SequencerOnOffEventHandler(object source, SequencerEnableChangeEventArgs e);
    public delegate void LogDataOnOffEventHandler(object sender, LogDataOnOffEventArgs e);


    public interface ISequencerIOProvider
    {

        string sequencerName { get; }

        string pluginDescription { get; }

        string version { get; }


        /// <summary>
        /// Called by the host to hand over its data connection, data plug-ins and the shared
        /// start/stop and restart buttons and status label; the plug-in works through these
        /// host-owned controls rather than creating its own.
        /// </summary>
        void initSequencerConnection(DynoDataConnection dynoDataConnection,
            List<OnePlugInDataConnection> dataPlugins, Button startStopButton, Button restartButton, Label statusLabel);

        //
        // Enable and disable the use of the sequencer.
        //

        bool sequencerEnabled { get; set; }
        //
        // Fetch a Tabpage that the sequencer would like to have displayed in the main form.
        //
        TabPage sequencerTabPage { get; }

        //
        // This event gets triggered if there is an on/off change.
        //

    event SequencerOnOffEventHandler onStatusChange;
          /// <summary>
          /// Raised when the plug-in asks the host to clear, start, stop or pause logging.
          /// </summary>
          event LogDataOnOffEventHandler onLogDataChange;

    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DataConnection;

namespace PluginContracts
{
    public delegate void ConfigChangeEventHandler(object sender, ConnectionChangeEventArgs e);

    /// <summary>
    /// Raised by a plug-in when its list of channels changes; the host refreshes its channel list.
    /// </summary>
    public class ConnectionChangeEventArgs : EventArgs
    {
        public List<OnePlugInDataConnection> pluginDataConnections;
    }

    /// <summary>
    /// One channel published by a plug-in: its latest value y and how the host shows it.
    /// </summary>
    public class OnePlugInDataConnection
    {
        public string pluginName;
        public string name;
        public string unit;
        public float y;
        public int graphPane;
        public bool isY2Axis;
        public bool showGaugeInRunWindow;
        public bool applyNoiseFiltering;
    }

    /// <summary>
    /// A data plug-in, exported through MEF and composed by the dyno program. The host hands it the
    /// data connection and the list of every plug-in's channels in initDynoDataConnection.
    /// </summary>
    public interface IDataIOProvider
    {
        string name { get; }

        string pluginDescription { get; }

        string version { get; }

        ToolStripMenuItem pluginMenuEntry { get; }

        List<OnePlugInDataConnection> pluginDataConnections { get; }

        void initDynoDataConnection(DynoDataConnection d, List<OnePlugInDataConnection> p);

        event ConfigChangeEventHandler OnConfigurationChange;
    }
}

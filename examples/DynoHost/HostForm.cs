using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using DataConnection;
using PluginContracts;
using Settings.Properties;

namespace DynoHost
{
    /// <summary>
    /// The host's part: the dyno data connection, the plug-ins composed from the *.dll files beside
    /// the program, their menu entries, and one list of every plug-in's channels.
    /// </summary>
    public class HostForm : Form
    {
        [ImportMany]
        public List<IDataIOProvider> plugins = new List<IDataIOProvider>();

        /// <summary>
        /// Every plug-in's channels; refilled in place when a plug-in's channels change, since the
        /// plug-ins keep this list, and math channels compile their inputs' positions in it: a
        /// channel keeps its place, one that is gone is dropped and a new one goes at the end.
        /// </summary>
        public readonly List<OnePlugInDataConnection> channels = new List<OnePlugInDataConnection>();

        public readonly DynoDataConnection dynoDataConnection;
        private readonly OBDDataConnection obdDataConnection;
        private readonly Label statusLabel = new Label { Dock = DockStyle.Top, Height = 24 };
        private readonly ListView channelList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly Timer refreshTimer = new Timer { Interval = 250 };

        public HostForm()
        {
            Text = "Dyno";
            Width = 640;
            Height = 480;
            obdDataConnection = new OBDDataConnection();
            dynoDataConnection = new DynoDataConnection(ref obdDataConnection);

            new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "*.dll")).ComposeParts(this);
            plugins.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem pluginsMenu = new ToolStripMenuItem("Plugins");
            menu.Items.Add(pluginsMenu);
            foreach (IDataIOProvider plugin in plugins)
            {
                if (plugin.pluginMenuEntry != null)
                {
                    pluginsMenu.DropDownItems.Add(plugin.pluginMenuEntry);
                }
                plugin.OnConfigurationChange += (sender, e) => RefillChannels();
            }

            RefillChannels();
            foreach (IDataIOProvider plugin in plugins)
            {
                plugin.initDynoDataConnection(dynoDataConnection, channels);
            }

            channelList.Columns.Add("Plug-in", 160);
            channelList.Columns.Add("Channel", 200);
            channelList.Columns.Add("Value", 100);
            channelList.Columns.Add("Unit", 80);
            Controls.Add(channelList);
            Controls.Add(statusLabel);
            Controls.Add(menu);
            MainMenuStrip = menu;

            refreshTimer.Tick += (sender, e) => ShowValues();
            refreshTimer.Start();
        }

        public void RefillChannels()
        {
            List<OnePlugInDataConnection> published = plugins.Where(x => x.pluginDataConnections != null).SelectMany(x => x.pluginDataConnections).ToList();
            channels.RemoveAll(x => !published.Contains(x));
            channels.AddRange(published.Where(x => !channels.Contains(x)));
        }

        private void ShowValues()
        {
            OneProcessedSample sample = dynoDataConnection.polledDataSet;
            statusLabel.Text = (dynoDataConnection.dynoConnectionEstablished ? "Dyno connected" : "Dyno not connected") +
                (sample == null ? "" : string.Format("   Engine RPM {0:0}   Wheel power {1:0.0} {2}   Wheel torque {3:0.0} {4}",
                    sample.engineRPM, sample.wheelHP.value, sample.wheelHP.unitString(), sample.wheelTorque.value, sample.wheelTorque.unitString()));

            if (channelList.Items.Count != channels.Count)
            {
                channelList.Items.Clear();
                foreach (OnePlugInDataConnection channel in channels)
                {
                    channelList.Items.Add(new ListViewItem(new[] { "", "", "", "" }));
                }
            }
            for (int i = 0; i < channels.Count; i++)
            {
                ListViewItem item = channelList.Items[i];
                item.SubItems[0].Text = channels[i].pluginName;
                item.SubItems[1].Text = channels[i].name;
                item.SubItems[2].Text = channels[i].y.ToString("0.###");
                item.SubItems[3].Text = channels[i].unit;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            refreshTimer.Stop();
            dynoDataConnection.CloseDynoDataConnection();
            // Mono writes a setting that still holds its default value as an empty value; one given
            // its own value is written as it is.
            foreach (SettingsProperty property in global::Settings.Properties.Settings.Default.Properties)
            {
                global::Settings.Properties.Settings.Default[property.Name] = global::Settings.Properties.Settings.Default[property.Name];
            }
            global::Settings.Properties.Settings.Default.Save();
            SettingsFileRecovery.BackupUserSettings();
            base.OnFormClosed(e);
        }
    }
}

/*
 * Holds the serial link to a four-relay board and the rule that switches each relay, and sends the
 * board its on/off commands. The constructor rebuilds triggerSetups from the stored setting string
 * and may open the port at once. UpdateTriggerSignals then fills the signal lists and shows each
 * rule. Any later edit of a control runs keepSetup, which reads all four rows back into
 * triggerSetups and saves them. setOutputs is the only path that writes to the board, and a failed
 * write drops the link through Disconnect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace KMTronic
{
    /// <summary>
    /// The KMTronic window: the relay board's serial port, Connect/Disconnect, connecting
    /// automatically, and the signal, comparison and threshold that switch each of the four relays.
    /// It drives the board. Closing the window hides it; what is set is kept in the plug-in's
    /// settings as it changes.
    /// </summary>
    public class ConfigVMTronic : Form
    {
        /// <summary>
        /// Relays 1 to 4 (index 0 is not used), from the setting outputSetupString:
        /// "threshold,signal,isLessThan*" each.
        /// </summary>
        public TriggerSetup[] triggerSetups = new TriggerSetup[5];

        /// <summary>
        /// Only the baud rate is fixed here; the port name is copied from the combo box each time
        /// Connect runs.
        /// </summary>
        private SerialPort serialPort = new SerialPort { BaudRate = 9600 };
        private ComboBox portComboBox = new ComboBox { Name = "portComboBox", Location = new Point(80, 12), Width = 170 };
        private Button connectButton = new Button { Name = "connectButton", Text = "Connect", Location = new Point(260, 11), Width = 90 };
        private CheckBox connectAutomaticallyCheckBox = new CheckBox { Name = "connectAutomaticallyCheckBox", Text = "Connect automatically", Location = new Point(80, 40), AutoSize = true };
        /// <summary>
        /// These arrays are indexed by relay number, like triggerSetups, so slot 0 stays null.
        /// </summary>
        private ComboBox[] signalComboBoxes = new ComboBox[5];
        private ComboBox[] comparisonComboBoxes = new ComboBox[5];
        private NumericUpDown[] thresholdUpDowns = new NumericUpDown[5];
        /// <summary>
        /// True while UpdateTriggerSignals fills the controls. Without it, relay 1's change event
        /// would run keepSetup and overwrite the rules of relays 2 to 4 from controls not yet
        /// updated.
        /// </summary>
        private bool showingSetup;

        /// <summary>
        /// Reports only whether the port is open, not whether a board answers on it.
        /// </summary>
        public bool VMTronicConnected
        {
            get { return serialPort.IsOpen; }
        }

        public ConfigVMTronic()
        {
            Text = "KMTronic USB relay control";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(460, 220);

            // Saved values are loaded before any handler is attached, so loading them does not run
            // keepSetup while the relay rows are still null.
            portComboBox.Items.AddRange(SerialPort.GetPortNames());
            portComboBox.Text = Properties.Settings.Default.serialPortName;
            connectAutomaticallyCheckBox.Checked = Properties.Settings.Default.connectAutomatically;
            connectButton.Click += (sender, e) => { if (VMTronicConnected) Disconnect(); else Connect(); };
            portComboBox.TextChanged += (sender, e) => keepSetup();
            connectAutomaticallyCheckBox.CheckedChanged += (sender, e) => keepSetup();
            Controls.Add(new Label { Text = "Port", Location = new Point(12, 15), AutoSize = true });
            Controls.AddRange(new Control[] { portComboBox, connectButton, connectAutomaticallyCheckBox });

            // A saved string ends in '*', so the split gives an empty fifth entry that the loop
            // never reads.
            string[] rows = Properties.Settings.Default.outputSetupString.Split('*');
            for (int relay = 1; relay <= 4; relay++)
            {
                int top = 40 + 35 * relay;
                signalComboBoxes[relay] = new ComboBox { Name = "signalComboBox" + relay, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(80, top), Width = 170 };
                comparisonComboBoxes[relay] = new ComboBox { Name = "comparisonComboBox" + relay, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(260, top), Width = 100 };
                comparisonComboBoxes[relay].Items.AddRange(new object[] { "less than", "greater than" });
                thresholdUpDowns[relay] = new NumericUpDown { Name = "thresholdUpDown" + relay, Location = new Point(370, top), Width = 80, DecimalPlaces = 2, Minimum = -100000, Maximum = 100000 };
                signalComboBoxes[relay].SelectedIndexChanged += (sender, e) => keepSetup();
                comparisonComboBoxes[relay].SelectedIndexChanged += (sender, e) => keepSetup();
                thresholdUpDowns[relay].ValueChanged += (sender, e) => keepSetup();
                Controls.Add(new Label { Text = "Relay " + relay, Location = new Point(12, top + 3), AutoSize = true });
                Controls.AddRange(new Control[] { signalComboBoxes[relay], comparisonComboBoxes[relay], thresholdUpDowns[relay] });

                // A missing row gives null, which becomes an empty string whose split has one
                // field, so that relay keeps the default rule.
                string[] fields = (rows.ElementAtOrDefault(relay - 1) ?? "").Split(',');
                triggerSetups[relay] = new TriggerSetup { triggerChannel = "<none>" };
                // Only a row with exactly three fields is read, as threshold, channel and
                // comparison; "12.5,RPM1,True" gives threshold 12.5 on RPM1, less than.
                if (fields.Length == 3)
                {
                    triggerSetups[relay].compareTo = float.Parse(fields[0], CultureInfo.InvariantCulture);
                    triggerSetups[relay].triggerChannel = fields[1];
                    triggerSetups[relay].operatationIsLessThan = bool.Parse(fields[2]);
                }
            }

            // This runs before the form is shown, so a failed open shows its message box during
            // construction.
            if (Properties.Settings.Default.connectAutomatically)
            {
                Connect();
            }
        }

        /// <summary>
        /// Offers the signals in each relay's list and shows each relay's trigger.
        /// </summary>
        public void UpdateTriggerSignals(List<string> triggerSignals)
        {
            showingSetup = true;
            for (int relay = 1; relay <= 4; relay++)
            {
                signalComboBoxes[relay].Items.Clear();
                signalComboBoxes[relay].Items.AddRange(triggerSignals.ToArray());
                // A channel missing from the new list gives IndexOf -1, which Math.Max turns into
                // the first entry.
                signalComboBoxes[relay].SelectedIndex = Math.Max(0, triggerSignals.IndexOf(triggerSetups[relay].triggerChannel));
                // Index 0 is "less than" and 1 is "greater than", in the order the constructor
                // added them.
                comparisonComboBoxes[relay].SelectedIndex = triggerSetups[relay].operatationIsLessThan ? 0 : 1;
                thresholdUpDowns[relay].SetValue((decimal)triggerSetups[relay].compareTo);
            }
            showingSetup = false;
        }

        /// <summary>
        /// Sends the board's command for each relay whose entry is 1 (on) or 0 (off); a relay whose
        /// entry is 255 is left alone.
        /// </summary>
        public void setOutputs(int[] setOkMask)
        {
            try
            {
                for (int relay = 1; relay <= 4; relay++)
                {
                    // Mask index relay - 1 serves each relay, so {1, 0, 255, 1} switches relay 1
                    // on, relay 2 off, skips relay 3 and switches relay 4 on.
                    if (setOkMask[relay - 1] == 0 || setOkMask[relay - 1] == 1)
                    {
                        // Each command is three bytes: 0xFF, the relay number and the state.
                        serialPort.Write(new byte[] { 0xFF, (byte)relay, (byte)setOkMask[relay - 1] }, 0, 3);
                    }
                }
            }
            catch (Exception)
            {
                // The board is gone.
                Disconnect();
            }
        }

        private void Connect()
        {
            try
            {
                // PortName is set only while the port is closed, since Connect runs only when
                // VMTronicConnected is false.
                serialPort.PortName = portComboBox.Text;
                serialPort.Open();
            }
            catch (Exception e)
            {
                MessageBox.Show("Unable to open " + portComboBox.Text + ": " + e.Message, "KMTronic USB relay");
            }
            connectButton.Text = VMTronicConnected ? "Disconnect" : "Connect";
        }

        private void Disconnect()
        {
            try { serialPort.Close(); } catch { }
            connectButton.Text = "Connect";
        }

        /// <summary>
        /// Takes the relay rows into triggerSetups and keeps them, the port and connecting
        /// automatically in the settings.
        /// </summary>
        private void keepSetup()
        {
            if (showingSetup)
            {
                return;
            }

            string outputSetupString = "";
            for (int relay = 1; relay <= 4; relay++)
            {
                // If a signal list has no selection, SelectedItem is null and the relay keeps its
                // previous channel.
                triggerSetups[relay] = new TriggerSetup
                {
                    triggerChannel = (string)signalComboBoxes[relay].SelectedItem ?? triggerSetups[relay].triggerChannel,
                    operatationIsLessThan = comparisonComboBoxes[relay].SelectedIndex == 0,
                    compareTo = (float)thresholdUpDowns[relay].Value,
                };
                // A rule is stored as threshold,channel,comparison plus '*', e.g.
                // "12.5,RPM1,True*". The invariant culture lets the constructor's float.Parse read
                // it back in any locale.
                outputSetupString += triggerSetups[relay].compareTo.ToString(CultureInfo.InvariantCulture) + "," +
                    triggerSetups[relay].triggerChannel + "," + triggerSetups[relay].operatationIsLessThan + "*";
            }
            Properties.Settings.Default.outputSetupString = outputSetupString;
            Properties.Settings.Default.serialPortName = portComboBox.Text;
            Properties.Settings.Default.connectAutomatically = connectAutomaticallyCheckBox.Checked;
            // This saves on every change, including each keystroke in the port box.
            Properties.Settings.Default.Save();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a close by the user is turned into Hide, so the form, its open port and its
            // rules live on. Other close reasons, such as application exit, close it for real.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}

/*
 * Builds a modal dialog that edits the setup of eight analog inputs and a switching rule for four
 * outputs, and saves both to the plug-in's settings. The constructor lays out the controls and
 * parses the saved output string into triggerSetups. The output rows stay empty until
 * UpdateTriggerSignals supplies the signal names and copies triggerSetups into them. OK has the
 * embedded inputs control save its setup, then rebuilds triggerSetups from the rows and writes
 * them back as one string. Any other close swaps in a fresh inputs control so unsaved input edits
 * are dropped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using VM167Plugin.Properties;

namespace VM167Plugin
{
    /// <summary>
    /// The VM167 dialog: the setup of the eight analog inputs, and the signal, comparison and
    /// threshold that switch each of the first four digital outputs. OK keeps both in the
    /// plug-in's settings; Cancel, or closing the dialog, keeps what was saved.
    /// </summary>
    public class ConfigVM167 : Form
    {
        /// <summary>
        /// Not readonly because OnFormClosed replaces it with a new instance on any close other
        /// than OK, so a reference kept from before that close points at the discarded control.
        /// </summary>
        public AnalogInputChannelConfig analogInputChannelConfig = new AnalogInputChannelConfig();

        /// <summary>
        /// Outputs 0 to 3, from the setting outputSetupString: "threshold,signal,isLessThan*" each.
        /// </summary>
        public TriggerSetup[] triggerSetups = new TriggerSetup[4];

        /// <summary>
        /// Its selection decides which of the eight inputs the embedded control shows.
        /// </summary>
        private ComboBox inputComboBox = new ComboBox { Name = "inputComboBox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Width = 255 };
        /// <summary>
        /// These three arrays form one row per output: index i in each belongs to output i + 1.
        /// </summary>
        private ComboBox[] signalComboBoxes = new ComboBox[4];
        private ComboBox[] comparisonComboBoxes = new ComboBox[4];
        private NumericUpDown[] thresholdUpDowns = new NumericUpDown[4];
        private Button okButton = new Button { Name = "okButton", Text = "OK", Location = new Point(282, 330) };
        private Button cancelButton = new Button { Name = "cancelButton", Text = "Cancel", Location = new Point(370, 330) };

        public ConfigVM167()
        {
            Text = "VM167 configuration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(460, 365);
            AcceptButton = okButton;
            CancelButton = cancelButton;

            for (int i = 0; i < 8; i++)
            {
                inputComboBox.Items.Add("Analog input " + (i + 1));
            }
            // The handler is attached before the index is set, so setting it to 0 on the next line
            // selects channel 0 at construction.
            inputComboBox.SelectedIndexChanged += (sender, e) => analogInputChannelConfig.selectChannel(inputComboBox.SelectedIndex);
            inputComboBox.SelectedIndex = 0;
            analogInputChannelConfig.Location = new Point(12, 40);
            Controls.Add(inputComboBox);
            Controls.Add(analogInputChannelConfig);

            for (int i = 0; i < 4; i++)
            {
                // Rows start at 185 and are 35 apart, so the last row (i = 3) sits at 290, above
                // the buttons at 330.
                int top = 185 + 35 * i;
                signalComboBoxes[i] = new ComboBox { Name = "signalComboBox" + i, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(80, top), Width = 170 };
                comparisonComboBoxes[i] = new ComboBox { Name = "comparisonComboBox" + i, DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(260, top), Width = 100 };
                comparisonComboBoxes[i].Items.AddRange(new object[] { "less than", "greater than" });
                thresholdUpDowns[i] = new NumericUpDown { Name = "thresholdUpDown" + i, Location = new Point(370, top), Width = 80, DecimalPlaces = 2, Minimum = -100000, Maximum = 100000 };
                Controls.Add(new Label { Text = "Output " + (i + 1), Location = new Point(12, top + 3), AutoSize = true });
                Controls.AddRange(new Control[] { signalComboBoxes[i], comparisonComboBoxes[i], thresholdUpDowns[i] });

                // For the setting "1.5,Speed,True*", output 0 gets ["1.5", "Speed", "True"], and
                // output 1 gets the empty piece after the trailing '*', giving a single field. A
                // missing piece becomes "" in the same way.
                string[] fields = (Settings.Default.outputSetupString.Split('*').ElementAtOrDefault(i) ?? "").Split(',');
                // Rows with fewer or more than three fields keep "Not used" and the default
                // threshold and comparison.
                triggerSetups[i] = new TriggerSetup { triggerChannel = "Not used" };
                if (fields.Length == 3)
                {
                    // The invariant culture matches the format written in okButton_Click.
                    // float.Parse and bool.Parse throw if a field is malformed.
                    triggerSetups[i].compareTo = float.Parse(fields[0], CultureInfo.InvariantCulture);
                    triggerSetups[i].triggerChannel = fields[1];
                    triggerSetups[i].operatationIsLessThan = bool.Parse(fields[2]);
                }
            }

            okButton.Click += okButton_Click;
            cancelButton.DialogResult = DialogResult.Cancel;
            Controls.Add(okButton);
            Controls.Add(cancelButton);
        }

        /// <summary>
        /// Offers the signals in each output's list and shows each output's trigger.
        /// </summary>
        public void UpdateTriggerSignals(List<string> triggerSignals)
        {
            for (int i = 0; i < 4; i++)
            {
                signalComboBoxes[i].Items.Clear();
                signalComboBoxes[i].Items.AddRange(triggerSignals.ToArray());
                // A saved channel missing from the new list gives IndexOf -1, so the first entry
                // is selected. For example, with ["Not used", "Speed"], "Speed" selects 1 and
                // "Gone" selects 0.
                signalComboBoxes[i].SelectedIndex = Math.Max(0, triggerSignals.IndexOf(triggerSetups[i].triggerChannel));
                // Index 0 is "less than", following the order in which the items were added in the
                // constructor.
                comparisonComboBoxes[i].SelectedIndex = triggerSetups[i].operatationIsLessThan ? 0 : 1;
                thresholdUpDowns[i].SetValue((decimal)triggerSetups[i].compareTo);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            analogInputChannelConfig.saveSetup();
            analogInputChannelConfig.updateGainAndOffset();

            string outputSetupString = "";
            for (int i = 0; i < 4; i++)
            {
                // A row whose list has no selection is stored as "Not used".
                triggerSetups[i] = new TriggerSetup
                {
                    triggerChannel = (string)signalComboBoxes[i].SelectedItem ?? "Not used",
                    operatationIsLessThan = comparisonComboBoxes[i].SelectedIndex == 0,
                    compareTo = (float)thresholdUpDowns[i].Value,
                };
                // A threshold of 2.5 on "Speed" with "less than" appends "2.5,Speed,True*". bool's
                // "True" or "False" is read back by bool.Parse in the constructor.
                outputSetupString += triggerSetups[i].compareTo.ToString(CultureInfo.InvariantCulture) + "," +
                    triggerSetups[i].triggerChannel + "," + triggerSetups[i].operatationIsLessThan + "*";
            }
            Settings.Default.outputSetupString = outputSetupString;
            Settings.Default.Save();

            // Setting DialogResult on a modal form closes it, so OnFormClosed sees OK and keeps
            // the edited inputs control.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The output rows need no reset on cancel: triggerSetups changes only on OK, and
        /// UpdateTriggerSignals refills the rows from it.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The inputs' control edits its own arrays as the user types; a fresh one reads the
            // saved setup back.
            if (DialogResult != DialogResult.OK)
            {
                Controls.Remove(analogInputChannelConfig);
                // The initializer reads Location from the old control before the field is
                // reassigned.
                analogInputChannelConfig = new AnalogInputChannelConfig { Location = analogInputChannelConfig.Location };
                Controls.Add(analogInputChannelConfig);
                inputComboBox.SelectedIndex = 0;
                // Setting the index to 0 fires the handler only if it was not 0 already, so the
                // channel is selected directly as well.
                analogInputChannelConfig.selectChannel(0);
            }
            base.OnFormClosed(e);
        }
    }
}

/*
 * Keeps calibration for eight analog input channels: a name, a unit and two voltage/value pairs
 * that define a straight line from volts to sensor units. Values live in parallel arrays indexed
 * by channel. The constructor loads them from the settings string, computes gain and zero, then
 * shows channel 0. The controls show only currentChannel, and each Leave handler writes its
 * control's value back into that channel's slot. saveSetup and loadSetup share one string format,
 * and updateGainAndOffset must run again after edits.
 */
using PluginContracts;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using VM167Plugin.Properties;
using System.Globalization;

namespace VM167Plugin
{
    public partial class AnalogInputChannelConfig : UserControl
    {
        private int currentChannel;
        public string[] names = new string[8];
        public string[] units = new string[8];
        private float[] minVolt = new float[8];  //Loaded in loadsetup and saved in setup
        private float[] maxVolt = new float[8];
        private float[] minUnit = new float[8];  //Loaded in loadsetup and saved in setup
        private float[] maxUnit = new float[8];
        /// <summary>
        /// gain and zero are never saved; they stay stale until updateGainAndOffset runs.
        /// </summary>
        public float[] gain = new float[8];       //Calculated from the other values
        public float[] zero = new float[8];
        
        public AnalogInputChannelConfig()
        {
            InitializeComponent();
            currentChannel = 0;
            loadSetup();
            updateGainAndOffset();
            selectChannel(0);
        }   

        /// <summary>
        /// Numbers go through SetValue, so a stored value outside ±15000 is shown clamped, while
        /// the array keeps the original until that box is left.
        /// </summary>
        public void selectChannel(int channel)
        {
            currentChannel = channel;
            sensorTypeComboBox.Text = names[channel];
            unitComboBox.Text = units[channel];
            minVoltUpDown.SetValue((decimal)minVolt[channel]);
            maxVoltUpDown.SetValue((decimal)maxVolt[channel]);
            minSensorUpDown.SetValue((decimal)minUnit[channel]);
            maxSensorUpDown.SetValue((decimal)maxUnit[channel]);
            unit0VLabel.Text = units[channel];
            unit5VLabel.Text = units[channel];
        }

        public void saveSetup()
        {
            // The "en" culture uses '.' as its decimal point, so a number never contains the ','
            // field separator, whatever the user's locale.
            CultureInfo ci = new CultureInfo("en");

            var builder = new StringBuilder();
            for (int i = 0; i < 8; i++)
            {
                // Each channel becomes "name,unit,minVolt,maxVolt,minUnit,maxUnit*", so ',' and
                // '*' in a name or unit become '.', as they would shift fields or rows on reload.
                names[i] = names[i].Replace(',', '.').Replace('*', '.');
                units[i] = units[i].Replace(',', '.').Replace('*', '.');
                builder.AppendFormat("{0},{1},{2},{3},{4},{5}*",
                                     names[i], units[i],
                                     minVolt[i].ToString(ci),
                                     maxVolt[i].ToString(ci),
                                     minUnit[i].ToString(ci),
                                     maxUnit[i].ToString(ci));
            }
            // This only assigns the setting value; nothing here calls Settings.Default.Save.
            Settings.Default.setupString = builder.ToString();
        }
        private void loadSetup()
        {
            CultureInfo ci = new CultureInfo("en");
            string setupString = Settings.Default.setupString;
            for (int row = 0; row < 8; row++)
            {
                // These defaults remain when the setting is empty or a row fails; the voltage and
                // unit arrays keep their zero defaults.
                names[row] = "Channel " + row.ToString();
                units[row] = "";
            }
            if (setupString != "")
            {
                // The trailing '*' written by saveSetup yields a ninth, empty element, which the
                // loop never reads.
                string[] rows = setupString.Split(new string[] { "*" }, StringSplitOptions.None);
                for (int row = 0; row < 8; row++)
                {
                    string[] columns;
                    columns = rows[row].Split(new string[] { "," }, StringSplitOptions.None);
                    // A short row or a bad number stops at the failing field, and fields already
                    // assigned keep their new values. For example, "Oil,bar,x" sets the name and
                    // unit but leaves all four numbers unchanged.
                    try
                    {
                        names[row] = columns[0];
                        // Parentheses become square brackets, matching the KeyPress handler that
                        // blocks typing them.
                        names[row] = names[row].Replace('(', '[');
                        names[row] = names[row].Replace(')', ']');
                        units[row] = columns[1];
                        minVolt[row] = float.Parse(columns[2], ci);
                        maxVolt[row] = float.Parse(columns[3], ci);
                        minUnit[row] = float.Parse(columns[4], ci);
                        maxUnit[row] = float.Parse(columns[5], ci);
                    }
                    catch
                    {
                    }
                }
            }
        }


        private void sensorTypeComboBox_Leave(object sender, EventArgs e)
        {
            names[currentChannel] = sensorTypeComboBox.Text;
        }

        private void unitComboBox_Leave(object sender, EventArgs e)
        {
            units[currentChannel] = unitComboBox.Text;
            unit0VLabel.Text = unitComboBox.Text;
            unit5VLabel.Text = unitComboBox.Text;
        }

        private void minVoltUpDown_Leave(object sender, EventArgs e)
        {
            minVolt[currentChannel] = (float)minVoltUpDown.Value;
        }

        private void minSensorUpDown_Leave(object sender, EventArgs e)
        {
            minUnit[currentChannel] = (float)minSensorUpDown.Value;
        }

        private void maxVoltUpDown_Leave(object sender, EventArgs e)
        {
            maxVolt[currentChannel] = (float)maxVoltUpDown.Value;
        }

        private void maxSensorUpDown_Leave(object sender, EventArgs e)
        {
            maxUnit[currentChannel] = (float)maxSensorUpDown.Value;
        }

        public void updateGainAndOffset()
        {
            for (int i = 0; i < 8; i++)
            {
                // Equal voltages would divide by zero; gain 0 makes zero equal minUnit, so the
                // channel reads a constant.
                if ((maxVolt[i] - minVolt[i]) == 0)
                {
                    gain[i] = 0;
                }
                else
                {
                    // The line runs through (minVolt, minUnit) and (maxVolt, maxUnit), and value =
                    // gain*volt + zero. For example, 0 V→10 and 5 V→20 give gain 2 and zero 10, so
                    // 2.5 V reads 15.
                    gain[i] = (maxUnit[i] - minUnit[i]) / (maxVolt[i] - minVolt[i]);
                }
                zero[i] = minUnit[i] - gain[i] * minVolt[i];
            }
        }

        private void sensorTypeComboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking the key handled stops a typed '(' or ')' from reaching the text.
            e.Handled = e.KeyChar == '(' || e.KeyChar == ')';
        }


    }


    public static class NumericUpDownExtensions
    {
        /// <summary>
        /// Clamps to Minimum and Maximum first, since assigning Value outside that range throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static void SetValue(this NumericUpDown numericUpDown, decimal value)
        {
            if (value < numericUpDown.Minimum)
            {
                value = numericUpDown.Minimum;
            }
            else if (value > numericUpDown.Maximum)
            {
                value = numericUpDown.Maximum;
            }
            numericUpDown.Value = value;
        }
    }
}

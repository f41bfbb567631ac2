/*
 * Dialog for editing one math channel's formula. It shows the channel's current equation and lets
 * the user insert quoted channel names at the caret. On OK it hands the text to
 * MathChannel.parseAndCheckChannel and closes only if that call succeeds. The MathChannel passed
 * in is changed in place, so the caller reads the result from that object after the dialog
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.CodeAnalysis;

namespace MathChannels
{
    public partial class EditMathChannel : Form
    {
        List<PluginContracts.OnePlugInDataConnection> plugInDataCollection;

        MathChannel mathChannel;

        public EditMathChannel( List<PluginContracts.OnePlugInDataConnection> plugInDataCollection, MathChannel mathChannel )
        {
            InitializeComponent();

            this.plugInDataCollection = plugInDataCollection;
            this.mathChannel = mathChannel;

            equationTextBox.Text = mathChannel.channelEquation;

            // These eight names must match the cases in expandEquationString. Plugin channel names
            // follow, and each one resolves by its position in plugInDataCollection.
            channelSelectorComboBox.Items.Add("Engine RPM");
            channelSelectorComboBox.Items.Add("Time stamp");
            channelSelectorComboBox.Items.Add("Wheel Power");
            channelSelectorComboBox.Items.Add("Wheel Torque");
            channelSelectorComboBox.Items.Add("EGT");
            channelSelectorComboBox.Items.Add("Aux1");
            channelSelectorComboBox.Items.Add("Aux2");
            channelSelectorComboBox.Items.Add("Aux3");
            channelSelectorComboBox.SelectedIndex = 0;

            foreach (var connection in plugInDataCollection)
            {
                channelSelectorComboBox.Items.Add(connection.name);
            }
        }

        private void channelSelectorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void addChannelButton_Click(object sender, EventArgs e)
        {
            if(channelSelectorComboBox.SelectedItem != null)
            {
                // Wraps the selected name in double quotes, the delimiter expandEquationString
                // looks for, and inserts it at the caret. For example, the text 2 * with the caret
                // at 4 becomes 2 * "EGT".
                equationTextBox.Text = equationTextBox.Text.Insert(equationTextBox.SelectionStart, "\"" + channelSelectorComboBox.SelectedItem.ToString() + "\"");
            }
        }

        private void checkSyntaxButton_Click(object sender, EventArgs e)
        {
            // On failure the parser has already shown its message box, so the dialog stays open
            // for another attempt.
            if (mathChannel.parseAndCheckChannel(equationTextBox.Text, plugInDataCollection))
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}

/*
 * Shows a list of math channels as table rows and changes that same list as the user adds, edits,
 * deletes or renames channels. After each add, edit or delete, ShowChannels rebuilds every row
 * from the list in order. A row's index therefore matches its channel's list index, and the
 * cell-edit handler and the Edit and Delete buttons rely on that. Adding and editing go through a
 * modal EditMathChannel dialog; only an OK result adds the channel or refreshes the table.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DataConnection;
using PluginContracts;

namespace MathChannels
{
    /// <summary>
    /// The math channels: name, unit and formula of each. Add and Edit open EditMathChannel, Delete
    /// removes the selected channel, and name and unit are edited in the table. It edits the list
    /// and its channels in place.
    /// </summary>
    public class MathChannelTable : Form
    {
        private readonly List<MathChannel> mathChannels;
        private readonly List<OnePlugInDataConnection> allPluginConnections;
        private readonly DataGridView table = new DataGridView
        {
            Name = "table",
            Location = new Point(12, 12),
            Size = new Size(560, 220),
            AllowUserToAddRows = false,
            AllowUserToDeleteRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            MultiSelect = false,
            RowHeadersVisible = false,
        };

        public MathChannelTable(List<MathChannel> mathChannels, DynoDataConnection dynoDataConnection, List<OnePlugInDataConnection> allPluginConnections)
        {
            this.mathChannels = mathChannels;
            this.allPluginConnections = allPluginConnections;
            Text = "Math channels";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(584, 280);

            table.Columns.Add("name", "Name");
            table.Columns.Add("unit", "Unit");
            table.Columns.Add(new DataGridViewTextBoxColumn { Name = "formula", HeaderText = "Formula", ReadOnly = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
            table.CellEndEdit += (sender, e) =>
            {
                // The formula column is read-only, so only Name (column 0) and Unit (column 1)
                // reach here. An emptied cell comes back null and is stored as an empty string.
                string text = (string)table[e.ColumnIndex, e.RowIndex].Value ?? "";
                if (e.ColumnIndex == 0)
                    mathChannels[e.RowIndex].math1.name = text;
                else
                    mathChannels[e.RowIndex].math1.unit = text;
            };
            Controls.Add(table);

            AddButton("addButton", "Add", 12, (sender, e) =>
            {
                MathChannel channel = new MathChannel();
                if (Edit(channel))
                {
                    // The name is set after the dialog, replacing any name it gave; with two
                    // channels listed, the new one becomes Math3.
                    channel.math1.name = "Math" + (mathChannels.Count + 1);
                    mathChannels.Add(channel);
                    ShowChannels();
                }
            });
            AddButton("editButton", "Edit", 100, (sender, e) =>
            {
                // CurrentRow is null when the table has no rows, and the dialog is then skipped.
                if (table.CurrentRow != null && Edit(mathChannels[table.CurrentRow.Index]))
                {
                    ShowChannels();
                }
            });
            AddButton("deleteButton", "Delete", 188, (sender, e) =>
            {
                if (table.CurrentRow != null)
                {
                    // The channel is removed at once, with no confirmation.
                    mathChannels.RemoveAt(table.CurrentRow.Index);
                    ShowChannels();
                }
            });
            // Setting DialogResult closes the form when it is shown modally.
            AddButton("okButton", "OK", 410, (sender, e) => { DialogResult = DialogResult.OK; });
            AddButton("cancelButton", "Cancel", 497, (sender, e) => { DialogResult = DialogResult.Cancel; });

            ShowChannels();
        }

        private void AddButton(string name, string text, int left, EventHandler click)
        {
            Button button = new Button { Name = name, Text = text, Location = new Point(left, 245) };
            button.Click += click;
            Controls.Add(button);
        }

        private bool Edit(MathChannel channel)
        {
            // The dialog is disposed when this returns; the result is true only for OK.
            using (EditMathChannel edit = new EditMathChannel(allPluginConnections, channel))
            {
                return edit.ShowDialog(this) == DialogResult.OK;
            }
        }

        private void ShowChannels()
        {
            table.Rows.Clear();
            foreach (MathChannel channel in mathChannels)
            {
                table.Rows.Add(channel.math1.name, channel.math1.unit, channel.channelEquation);
            }
        }
    }
}

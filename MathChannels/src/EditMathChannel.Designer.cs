namespace MathChannels
{
    partial class EditMathChannel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditMathChannel));
            this.equationTextBox = new System.Windows.Forms.TextBox();
            this.checkSyntaxButton = new System.Windows.Forms.Button();
            this.channelSelectorComboBox = new System.Windows.Forms.ComboBox();
            this.addChannelButton = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // equationTextBox
            // 
            this.equationTextBox.Location = new System.Drawing.Point(12, 22);
            this.equationTextBox.Multiline = true;
            this.equationTextBox.Name = "equationTextBox";
            this.equationTextBox.Size = new System.Drawing.Size(552, 109);
            this.equationTextBox.TabIndex = 4;
            // 
            // checkSyntaxButton
            // 
            this.checkSyntaxButton.Location = new System.Drawing.Point(12, 164);
            this.checkSyntaxButton.Name = "checkSyntaxButton";
            this.checkSyntaxButton.Size = new System.Drawing.Size(81, 23);
            this.checkSyntaxButton.TabIndex = 5;
            this.checkSyntaxButton.Text = "OK";
            this.checkSyntaxButton.UseVisualStyleBackColor = true;
            this.checkSyntaxButton.Click += new System.EventHandler(this.checkSyntaxButton_Click);
            // 
            // channelSelectorComboBox
            // 
            this.channelSelectorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.channelSelectorComboBox.FormattingEnabled = true;
            this.channelSelectorComboBox.Location = new System.Drawing.Point(12, 137);
            this.channelSelectorComboBox.Name = "channelSelectorComboBox";
            this.channelSelectorComboBox.Size = new System.Drawing.Size(215, 21);
            this.channelSelectorComboBox.TabIndex = 6;
            // 
            // addChannelButton
            // 
            this.addChannelButton.Location = new System.Drawing.Point(233, 135);
            this.addChannelButton.Name = "addChannelButton";
            this.addChannelButton.Size = new System.Drawing.Size(141, 23);
            this.addChannelButton.TabIndex = 7;
            this.addChannelButton.Text = "Add channel to equation";
            this.addChannelButton.UseVisualStyleBackColor = true;
            this.addChannelButton.Click += new System.EventHandler(this.addChannelButton_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 7);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(49, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Equation";
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(469, 164);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(95, 23);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // EditMathChannel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(575, 194);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.addChannelButton);
            this.Controls.Add(this.channelSelectorComboBox);
            this.Controls.Add(this.checkSyntaxButton);
            this.Controls.Add(this.equationTextBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EditMathChannel";
            this.Text = "Edit Math Channel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox equationTextBox;
        private System.Windows.Forms.Button checkSyntaxButton;
        private System.Windows.Forms.ComboBox channelSelectorComboBox;
        private System.Windows.Forms.Button addChannelButton;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button cancelButton;
    }
}

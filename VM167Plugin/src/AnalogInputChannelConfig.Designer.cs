namespace VM167Plugin
{
    partial class AnalogInputChannelConfig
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.maxVoltUpDown = new System.Windows.Forms.NumericUpDown();
            this.minVoltUpDown = new System.Windows.Forms.NumericUpDown();
            this.unitComboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.unit5VLabel = new System.Windows.Forms.Label();
            this.unit0VLabel = new System.Windows.Forms.Label();
            this.sensorTypeComboBox = new System.Windows.Forms.ComboBox();
            this.maxSensorUpDown = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.minSensorUpDown = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.maxVoltUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minVoltUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxSensorUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minSensorUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 105);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(30, 13);
            this.label4.TabIndex = 31;
            this.label4.Text = "Max:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 77);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(27, 13);
            this.label2.TabIndex = 30;
            this.label2.Text = "Min:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(84, 105);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 29;
            this.label1.Text = "Volt equals: ";
            // 
            // maxVoltUpDown
            // 
            this.maxVoltUpDown.DecimalPlaces = 2;
            this.maxVoltUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.maxVoltUpDown.Location = new System.Drawing.Point(34, 103);
            this.maxVoltUpDown.Maximum = new decimal(new int[] {
            15000,
            0,
            0,
            0});
            this.maxVoltUpDown.Minimum = new decimal(new int[] {
            15000,
            0,
            0,
            -2147483648});
            this.maxVoltUpDown.Name = "maxVoltUpDown";
            this.maxVoltUpDown.Size = new System.Drawing.Size(48, 20);
            this.maxVoltUpDown.TabIndex = 5;
            this.maxVoltUpDown.Leave += new System.EventHandler(this.maxVoltUpDown_Leave);
            // 
            // minVoltUpDown
            // 
            this.minVoltUpDown.DecimalPlaces = 2;
            this.minVoltUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.minVoltUpDown.Location = new System.Drawing.Point(34, 75);
            this.minVoltUpDown.Maximum = new decimal(new int[] {
            15000,
            0,
            0,
            0});
            this.minVoltUpDown.Minimum = new decimal(new int[] {
            15000,
            0,
            0,
            -2147483648});
            this.minVoltUpDown.Name = "minVoltUpDown";
            this.minVoltUpDown.Size = new System.Drawing.Size(48, 20);
            this.minVoltUpDown.TabIndex = 3;
            this.minVoltUpDown.Leave += new System.EventHandler(this.minVoltUpDown_Leave);
            // 
            // unitComboBox
            // 
            this.unitComboBox.FormattingEnabled = true;
            this.unitComboBox.Items.AddRange(new object[] {
            "AFR",
            "psi",
            "MPa",
            "<custom>"});
            this.unitComboBox.Location = new System.Drawing.Point(70, 41);
            this.unitComboBox.Name = "unitComboBox";
            this.unitComboBox.Size = new System.Drawing.Size(67, 21);
            this.unitComboBox.TabIndex = 2;
            this.unitComboBox.Leave += new System.EventHandler(this.unitComboBox_Leave);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(3, 44);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(29, 13);
            this.label8.TabIndex = 23;
            this.label8.Text = "Unit:";
            // 
            // unit5VLabel
            // 
            this.unit5VLabel.AutoSize = true;
            this.unit5VLabel.Location = new System.Drawing.Point(224, 105);
            this.unit5VLabel.Name = "unit5VLabel";
            this.unit5VLabel.Size = new System.Drawing.Size(20, 13);
            this.unit5VLabel.TabIndex = 21;
            this.unit5VLabel.Text = "psi";
            // 
            // unit0VLabel
            // 
            this.unit0VLabel.AutoSize = true;
            this.unit0VLabel.Location = new System.Drawing.Point(224, 77);
            this.unit0VLabel.Name = "unit0VLabel";
            this.unit0VLabel.Size = new System.Drawing.Size(20, 13);
            this.unit0VLabel.TabIndex = 22;
            this.unit0VLabel.Text = "psi";
            // 
            // sensorTypeComboBox
            // 
            this.sensorTypeComboBox.FormattingEnabled = true;
            this.sensorTypeComboBox.Items.AddRange(new object[] {
            "Lambda",
            "MAP",
            "<custom>"});
            this.sensorTypeComboBox.Location = new System.Drawing.Point(70, 7);
            this.sensorTypeComboBox.Name = "sensorTypeComboBox";
            this.sensorTypeComboBox.Size = new System.Drawing.Size(104, 21);
            this.sensorTypeComboBox.TabIndex = 1;
            this.sensorTypeComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.sensorTypeComboBox_KeyPress);
            this.sensorTypeComboBox.Leave += new System.EventHandler(this.sensorTypeComboBox_Leave);
            // 
            // maxSensorUpDown
            // 
            this.maxSensorUpDown.DecimalPlaces = 2;
            this.maxSensorUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.maxSensorUpDown.Location = new System.Drawing.Point(151, 103);
            this.maxSensorUpDown.Maximum = new decimal(new int[] {
            15000,
            0,
            0,
            0});
            this.maxSensorUpDown.Minimum = new decimal(new int[] {
            15000,
            0,
            0,
            -2147483648});
            this.maxSensorUpDown.Name = "maxSensorUpDown";
            this.maxSensorUpDown.Size = new System.Drawing.Size(67, 20);
            this.maxSensorUpDown.TabIndex = 6;
            this.maxSensorUpDown.Leave += new System.EventHandler(this.maxSensorUpDown_Leave);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 10);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(66, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Sensor type:";
            // 
            // minSensorUpDown
            // 
            this.minSensorUpDown.DecimalPlaces = 2;
            this.minSensorUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.minSensorUpDown.Location = new System.Drawing.Point(151, 75);
            this.minSensorUpDown.Maximum = new decimal(new int[] {
            15000,
            0,
            0,
            0});
            this.minSensorUpDown.Minimum = new decimal(new int[] {
            15000,
            0,
            0,
            -2147483648});
            this.minSensorUpDown.Name = "minSensorUpDown";
            this.minSensorUpDown.Size = new System.Drawing.Size(67, 20);
            this.minSensorUpDown.TabIndex = 4;
            this.minSensorUpDown.Leave += new System.EventHandler(this.minSensorUpDown_Leave);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(84, 77);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(65, 13);
            this.label7.TabIndex = 18;
            this.label7.Text = "Volt equals: ";
            // 
            // AnalogInputChannelConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.maxVoltUpDown);
            this.Controls.Add(this.minSensorUpDown);
            this.Controls.Add(this.minVoltUpDown);
            this.Controls.Add(this.maxSensorUpDown);
            this.Controls.Add(this.unitComboBox);
            this.Controls.Add(this.sensorTypeComboBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.unit0VLabel);
            this.Controls.Add(this.unit5VLabel);
            this.Name = "AnalogInputChannelConfig";
            this.Size = new System.Drawing.Size(255, 131);
            ((System.ComponentModel.ISupportInitialize)(this.maxVoltUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minVoltUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxSensorUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minSensorUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown maxVoltUpDown;
        private System.Windows.Forms.NumericUpDown minVoltUpDown;
        private System.Windows.Forms.ComboBox unitComboBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label unit5VLabel;
        private System.Windows.Forms.Label unit0VLabel;
        private System.Windows.Forms.ComboBox sensorTypeComboBox;
        private System.Windows.Forms.NumericUpDown maxSensorUpDown;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown minSensorUpDown;
        private System.Windows.Forms.Label label7;
    }
}

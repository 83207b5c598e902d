namespace Smp2Controls
{
    partial class Smp2SampleView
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Smp2SampleView));
            this.groupBoxMeasurePower = new System.Windows.Forms.GroupBox();
            this.textBoxMeasurePowerPlus = new System.Windows.Forms.TextBox();
            this.labelMeasurePowerPlus5 = new System.Windows.Forms.Label();
            this.labelMeasurePowerMinus5 = new System.Windows.Forms.Label();
            this.textBoxMeasurePowerMinus = new System.Windows.Forms.TextBox();
            this.picture3StateButtonMeasure = new GuiControls.Picture3StateButton();
            this.linkLabelClearChart = new System.Windows.Forms.LinkLabel();
            this.linkLabelLogDataToFile = new System.Windows.Forms.LinkLabel();
            this.probeSampleControlProbeData = new ProbeSpecs.ProbeSampleViewControl();
            this.probeSampleGraph1 = new ProbeSpecs.ProbeSampleGraph();
            this.probeGainViewControl1 = new ProbeSpecs.ProbeGainViewControl();
            this.saveFileDialogLogEvent = new System.Windows.Forms.SaveFileDialog();
            this.buttonAutozeroBroadbandTabSamples = new Smp2Controls.ButtonAutozeroBroadband();
            this.controlProbeInfoTabSamples = new Smp2Controls.ControlProbeInfo();
            this.controlProbeInput1 = new Smp2Controls.ControlProbeInput();
            this.linkLabelOpenLog = new System.Windows.Forms.LinkLabel();
            this.groupBoxMeasurePower.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxMeasurePower
            // 
            this.groupBoxMeasurePower.BackColor = System.Drawing.Color.Lavender;
            this.groupBoxMeasurePower.Controls.Add(this.textBoxMeasurePowerPlus);
            this.groupBoxMeasurePower.Controls.Add(this.labelMeasurePowerPlus5);
            this.groupBoxMeasurePower.Controls.Add(this.labelMeasurePowerMinus5);
            this.groupBoxMeasurePower.Controls.Add(this.textBoxMeasurePowerMinus);
            this.groupBoxMeasurePower.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxMeasurePower.Location = new System.Drawing.Point(759, 88);
            this.groupBoxMeasurePower.Name = "groupBoxMeasurePower";
            this.groupBoxMeasurePower.Size = new System.Drawing.Size(109, 66);
            this.groupBoxMeasurePower.TabIndex = 80;
            this.groupBoxMeasurePower.TabStop = false;
            this.groupBoxMeasurePower.Text = "Power rail";
            // 
            // textBoxMeasurePowerPlus
            // 
            this.textBoxMeasurePowerPlus.BackColor = System.Drawing.Color.White;
            this.textBoxMeasurePowerPlus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxMeasurePowerPlus.Location = new System.Drawing.Point(39, 18);
            this.textBoxMeasurePowerPlus.MaxLength = 10;
            this.textBoxMeasurePowerPlus.Name = "textBoxMeasurePowerPlus";
            this.textBoxMeasurePowerPlus.ReadOnly = true;
            this.textBoxMeasurePowerPlus.Size = new System.Drawing.Size(61, 21);
            this.textBoxMeasurePowerPlus.TabIndex = 20;
            this.textBoxMeasurePowerPlus.Text = "0";
            // 
            // labelMeasurePowerPlus5
            // 
            this.labelMeasurePowerPlus5.AutoSize = true;
            this.labelMeasurePowerPlus5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMeasurePowerPlus5.Location = new System.Drawing.Point(2, 21);
            this.labelMeasurePowerPlus5.Name = "labelMeasurePowerPlus5";
            this.labelMeasurePowerPlus5.Size = new System.Drawing.Size(31, 15);
            this.labelMeasurePowerPlus5.TabIndex = 21;
            this.labelMeasurePowerPlus5.Text = "+5V:";
            // 
            // labelMeasurePowerMinus5
            // 
            this.labelMeasurePowerMinus5.AutoSize = true;
            this.labelMeasurePowerMinus5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMeasurePowerMinus5.Location = new System.Drawing.Point(6, 44);
            this.labelMeasurePowerMinus5.Name = "labelMeasurePowerMinus5";
            this.labelMeasurePowerMinus5.Size = new System.Drawing.Size(28, 15);
            this.labelMeasurePowerMinus5.TabIndex = 17;
            this.labelMeasurePowerMinus5.Text = "-5V:";
            // 
            // textBoxMeasurePowerMinus
            // 
            this.textBoxMeasurePowerMinus.BackColor = System.Drawing.Color.White;
            this.textBoxMeasurePowerMinus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxMeasurePowerMinus.Location = new System.Drawing.Point(40, 41);
            this.textBoxMeasurePowerMinus.MaxLength = 10;
            this.textBoxMeasurePowerMinus.Name = "textBoxMeasurePowerMinus";
            this.textBoxMeasurePowerMinus.ReadOnly = true;
            this.textBoxMeasurePowerMinus.Size = new System.Drawing.Size(61, 21);
            this.textBoxMeasurePowerMinus.TabIndex = 16;
            this.textBoxMeasurePowerMinus.Text = "0";
            // 
            // picture3StateButtonMeasure
            // 
            this.picture3StateButtonMeasure.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picture3StateButtonMeasure.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("picture3StateButtonMeasure.BackgroundImage")));
            this.picture3StateButtonMeasure.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.picture3StateButtonMeasure.Location = new System.Drawing.Point(841, 5);
            this.picture3StateButtonMeasure.Name = "picture3StateButtonMeasure";
            this.picture3StateButtonMeasure.PressedImage = ((System.Drawing.Image)(resources.GetObject("picture3StateButtonMeasure.PressedImage")));
            this.picture3StateButtonMeasure.Size = new System.Drawing.Size(30, 30);
            this.picture3StateButtonMeasure.TabIndex = 79;
            this.picture3StateButtonMeasure.Click += new System.EventHandler(this.picture3StateButtonMeasure_Click);
            this.picture3StateButtonMeasure.DoubleClick += new System.EventHandler(this.picture3StateButtonMeasure_DoubleClick);
            // 
            // linkLabelClearChart
            // 
            this.linkLabelClearChart.AutoSize = true;
            this.linkLabelClearChart.Location = new System.Drawing.Point(3, 166);
            this.linkLabelClearChart.Name = "linkLabelClearChart";
            this.linkLabelClearChart.Size = new System.Drawing.Size(58, 13);
            this.linkLabelClearChart.TabIndex = 87;
            this.linkLabelClearChart.TabStop = true;
            this.linkLabelClearChart.Text = "Clear chart";
            this.linkLabelClearChart.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelClearChart_LinkClicked);
            // 
            // linkLabelLogDataToFile
            // 
            this.linkLabelLogDataToFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabelLogDataToFile.AutoSize = true;
            this.linkLabelLogDataToFile.Location = new System.Drawing.Point(750, 166);
            this.linkLabelLogDataToFile.Name = "linkLabelLogDataToFile";
            this.linkLabelLogDataToFile.Size = new System.Drawing.Size(62, 13);
            this.linkLabelLogDataToFile.TabIndex = 88;
            this.linkLabelLogDataToFile.TabStop = true;
            this.linkLabelLogDataToFile.Text = "Log to file...";
            this.linkLabelLogDataToFile.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelLogDataToFile_LinkClicked);
            // 
            // probeSampleControlProbeData
            // 
            this.probeSampleControlProbeData.Location = new System.Drawing.Point(185, 5);
            this.probeSampleControlProbeData.Margin = new System.Windows.Forms.Padding(0);
            this.probeSampleControlProbeData.Name = "probeSampleControlProbeData";
            this.probeSampleControlProbeData.Size = new System.Drawing.Size(448, 155);
            this.probeSampleControlProbeData.TabIndex = 83;
            // 
            // probeSampleGraph1
            // 
            this.probeSampleGraph1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.probeSampleGraph1.Location = new System.Drawing.Point(0, 182);
            this.probeSampleGraph1.Name = "probeSampleGraph1";
            this.probeSampleGraph1.Size = new System.Drawing.Size(874, 446);
            this.probeSampleGraph1.TabIndex = 82;
            // 
            // probeGainViewControl1
            // 
            this.probeGainViewControl1.BackColor = System.Drawing.Color.Lavender;
            this.probeGainViewControl1.Location = new System.Drawing.Point(636, 92);
            this.probeGainViewControl1.Margin = new System.Windows.Forms.Padding(0);
            this.probeGainViewControl1.MaximumSize = new System.Drawing.Size(120, 65);
            this.probeGainViewControl1.MinimumSize = new System.Drawing.Size(120, 65);
            this.probeGainViewControl1.Name = "probeGainViewControl1";
            this.probeGainViewControl1.Size = new System.Drawing.Size(120, 65);
            this.probeGainViewControl1.TabIndex = 81;
            // 
            // saveFileDialogLogEvent
            // 
            this.saveFileDialogLogEvent.OverwritePrompt = false;
            // 
            // buttonAutozeroBroadbandTabSamples
            // 
            this.buttonAutozeroBroadbandTabSamples.Location = new System.Drawing.Point(636, 12);
            this.buttonAutozeroBroadbandTabSamples.Name = "buttonAutozeroBroadbandTabSamples";
            this.buttonAutozeroBroadbandTabSamples.Size = new System.Drawing.Size(75, 23);
            this.buttonAutozeroBroadbandTabSamples.TabIndex = 85;
            this.buttonAutozeroBroadbandTabSamples.Text = "Autozero";
            this.buttonAutozeroBroadbandTabSamples.UseVisualStyleBackColor = true;
            // 
            // controlProbeInfoTabSamples
            // 
            this.controlProbeInfoTabSamples.Location = new System.Drawing.Point(3, 3);
            this.controlProbeInfoTabSamples.Name = "controlProbeInfoTabSamples";
            this.controlProbeInfoTabSamples.Size = new System.Drawing.Size(170, 116);
            this.controlProbeInfoTabSamples.TabIndex = 84;
            // 
            // controlProbeInput1
            // 
            this.controlProbeInput1.Location = new System.Drawing.Point(637, 42);
            this.controlProbeInput1.MaximumSize = new System.Drawing.Size(200, 50);
            this.controlProbeInput1.MinimumSize = new System.Drawing.Size(200, 50);
            this.controlProbeInput1.Name = "controlProbeInput1";
            this.controlProbeInput1.Size = new System.Drawing.Size(200, 50);
            this.controlProbeInput1.TabIndex = 89;
            // 
            // linkLabelOpenLog
            // 
            this.linkLabelOpenLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabelOpenLog.AutoSize = true;
            this.linkLabelOpenLog.Enabled = false;
            this.linkLabelOpenLog.Location = new System.Drawing.Point(818, 166);
            this.linkLabelOpenLog.Name = "linkLabelOpenLog";
            this.linkLabelOpenLog.Size = new System.Drawing.Size(50, 13);
            this.linkLabelOpenLog.TabIndex = 90;
            this.linkLabelOpenLog.TabStop = true;
            this.linkLabelOpenLog.Text = "Open log";
            this.linkLabelOpenLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelOpenLog_LinkClicked);
            // 
            // Smp2SampleView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.linkLabelOpenLog);
            this.Controls.Add(this.controlProbeInput1);
            this.Controls.Add(this.linkLabelLogDataToFile);
            this.Controls.Add(this.linkLabelClearChart);
            this.Controls.Add(this.buttonAutozeroBroadbandTabSamples);
            this.Controls.Add(this.controlProbeInfoTabSamples);
            this.Controls.Add(this.probeSampleControlProbeData);
            this.Controls.Add(this.probeSampleGraph1);
            this.Controls.Add(this.probeGainViewControl1);
            this.Controls.Add(this.groupBoxMeasurePower);
            this.Controls.Add(this.picture3StateButtonMeasure);
            this.Name = "Smp2SampleView";
            this.Size = new System.Drawing.Size(874, 613);
            this.groupBoxMeasurePower.ResumeLayout(false);
            this.groupBoxMeasurePower.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Smp2Controls.ButtonAutozeroBroadband buttonAutozeroBroadbandTabSamples;
        private Smp2Controls.ControlProbeInfo controlProbeInfoTabSamples;
        private ProbeSpecs.ProbeSampleViewControl probeSampleControlProbeData;
        private ProbeSpecs.ProbeSampleGraph probeSampleGraph1;
        private ProbeSpecs.ProbeGainViewControl probeGainViewControl1;
        private System.Windows.Forms.GroupBox groupBoxMeasurePower;
        private System.Windows.Forms.TextBox textBoxMeasurePowerPlus;
        private System.Windows.Forms.Label labelMeasurePowerPlus5;
        private System.Windows.Forms.Label labelMeasurePowerMinus5;
        private System.Windows.Forms.TextBox textBoxMeasurePowerMinus;
        private GuiControls.Picture3StateButton picture3StateButtonMeasure;
        private System.Windows.Forms.LinkLabel linkLabelClearChart;
        private System.Windows.Forms.LinkLabel linkLabelLogDataToFile;
        private System.Windows.Forms.SaveFileDialog saveFileDialogLogEvent;
        private Smp2Controls.ControlProbeInput controlProbeInput1;
        private System.Windows.Forms.LinkLabel linkLabelOpenLog;
    }
}

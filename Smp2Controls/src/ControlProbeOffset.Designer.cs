namespace Smp2Controls
{
    partial class ControlProbeOffset
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.groupBoxProbeTests = new System.Windows.Forms.GroupBox();
            this.buttonProbeAutozeroBbStart = new ButtonAutozeroBroadband();
            this.buttonProbeOffsetRead = new System.Windows.Forms.Button();
            this.linkLabelProbeOffsetCopyToClipboard = new System.Windows.Forms.LinkLabel();
            this.buttonProbeOffsetMeasure = new System.Windows.Forms.Button();
            this.textBoxProbeOffset = new System.Windows.Forms.TextBox();
            this.groupBoxProbeTests.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxProbeTests
            // 
            this.groupBoxProbeTests.Controls.Add(this.buttonProbeAutozeroBbStart);
            this.groupBoxProbeTests.Controls.Add(this.buttonProbeOffsetRead);
            this.groupBoxProbeTests.Controls.Add(this.linkLabelProbeOffsetCopyToClipboard);
            this.groupBoxProbeTests.Controls.Add(this.buttonProbeOffsetMeasure);
            this.groupBoxProbeTests.Controls.Add(this.textBoxProbeOffset);
            this.groupBoxProbeTests.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxProbeTests.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBoxProbeTests.Location = new System.Drawing.Point(0, 0);
            this.groupBoxProbeTests.MaximumSize = new System.Drawing.Size(535, 150);
            this.groupBoxProbeTests.MinimumSize = new System.Drawing.Size(535, 150);
            this.groupBoxProbeTests.Name = "groupBoxProbeTests";
            this.groupBoxProbeTests.Size = new System.Drawing.Size(535, 150);
            this.groupBoxProbeTests.TabIndex = 67;
            this.groupBoxProbeTests.TabStop = false;
            this.groupBoxProbeTests.Text = "Broadband offset";
            // 
            // buttonProbeAutozeroBbStart
            // 
            this.buttonProbeAutozeroBbStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonProbeAutozeroBbStart.Location = new System.Drawing.Point(433, 87);
            this.buttonProbeAutozeroBbStart.Name = "buttonProbeAutozeroBbStart";
            this.buttonProbeAutozeroBbStart.Size = new System.Drawing.Size(86, 23);
            this.buttonProbeAutozeroBbStart.TabIndex = 31;
            this.buttonProbeAutozeroBbStart.Text = "Autozero";
            this.buttonProbeAutozeroBbStart.UseVisualStyleBackColor = true;
            this.buttonProbeAutozeroBbStart.Click += new System.EventHandler(this.buttonOffsetAutozero_Click);
            // 
            // buttonProbeOffsetRead
            // 
            this.buttonProbeOffsetRead.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonProbeOffsetRead.Location = new System.Drawing.Point(432, 19);
            this.buttonProbeOffsetRead.Name = "buttonProbeOffsetRead";
            this.buttonProbeOffsetRead.Size = new System.Drawing.Size(86, 23);
            this.buttonProbeOffsetRead.TabIndex = 30;
            this.buttonProbeOffsetRead.Text = "Read current";
            this.buttonProbeOffsetRead.UseVisualStyleBackColor = true;
            this.buttonProbeOffsetRead.Click += new System.EventHandler(this.buttonProbeControlOffsetRead_Click);
            // 
            // linkLabelProbeOffsetCopyToClipboard
            // 
            this.linkLabelProbeOffsetCopyToClipboard.AutoSize = true;
            this.linkLabelProbeOffsetCopyToClipboard.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabelProbeOffsetCopyToClipboard.Location = new System.Drawing.Point(429, 126);
            this.linkLabelProbeOffsetCopyToClipboard.Name = "linkLabelProbeOffsetCopyToClipboard";
            this.linkLabelProbeOffsetCopyToClipboard.Size = new System.Drawing.Size(89, 13);
            this.linkLabelProbeOffsetCopyToClipboard.TabIndex = 29;
            this.linkLabelProbeOffsetCopyToClipboard.TabStop = true;
            this.linkLabelProbeOffsetCopyToClipboard.Text = "Copy to clipboard";
            this.linkLabelProbeOffsetCopyToClipboard.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelProbeCopyOffsetToClipboard_LinkClicked);
            // 
            // buttonProbeOffsetMeasure
            // 
            this.buttonProbeOffsetMeasure.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonProbeOffsetMeasure.Location = new System.Drawing.Point(432, 56);
            this.buttonProbeOffsetMeasure.Name = "buttonProbeOffsetMeasure";
            this.buttonProbeOffsetMeasure.Size = new System.Drawing.Size(86, 23);
            this.buttonProbeOffsetMeasure.TabIndex = 27;
            this.buttonProbeOffsetMeasure.Text = "Measure";
            this.buttonProbeOffsetMeasure.UseVisualStyleBackColor = true;
            this.buttonProbeOffsetMeasure.Click += new System.EventHandler(this.buttonProbeControlOffsetMeasure_Click);
            // 
            // textBoxProbeOffset
            // 
            this.textBoxProbeOffset.BackColor = System.Drawing.Color.White;
            this.textBoxProbeOffset.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxProbeOffset.ForeColor = System.Drawing.Color.Black;
            this.textBoxProbeOffset.Location = new System.Drawing.Point(15, 21);
            this.textBoxProbeOffset.MaxLength = 1;
            this.textBoxProbeOffset.Multiline = true;
            this.textBoxProbeOffset.Name = "textBoxProbeOffset";
            this.textBoxProbeOffset.ReadOnly = true;
            this.textBoxProbeOffset.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxProbeOffset.Size = new System.Drawing.Size(411, 118);
            this.textBoxProbeOffset.TabIndex = 27;
            this.textBoxProbeOffset.TextChanged += new System.EventHandler(this.textBoxProbeOffset_TextChanged);
            // 
            // ControlProbeOffset
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxProbeTests);
            this.Name = "ControlProbeOffset";
            this.Size = new System.Drawing.Size(535, 150);
            this.groupBoxProbeTests.ResumeLayout(false);
            this.groupBoxProbeTests.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxProbeTests;
        private System.Windows.Forms.Button buttonProbeOffsetRead;
        private System.Windows.Forms.LinkLabel linkLabelProbeOffsetCopyToClipboard;
        private System.Windows.Forms.Button buttonProbeOffsetMeasure;
        private System.Windows.Forms.TextBox textBoxProbeOffset;
        private ButtonAutozeroBroadband buttonProbeAutozeroBbStart;
    }
}

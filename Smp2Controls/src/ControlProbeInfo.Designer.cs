namespace Smp2Controls
{
    partial class ControlProbeInfo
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
            this.labelProbeDescription = new System.Windows.Forms.Label();
            this.labelSerialTag = new System.Windows.Forms.Label();
            this.labelDateTag = new System.Windows.Forms.Label();
            this.labelVersionTag = new System.Windows.Forms.Label();
            this.labelClassTag = new System.Windows.Forms.Label();
            this.labelSerialValue = new System.Windows.Forms.Label();
            this.labelVersionValue = new System.Windows.Forms.Label();
            this.labelClassValue = new System.Windows.Forms.Label();
            this.labelDateValue = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelProbeDescription
            // 
            this.labelProbeDescription.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelProbeDescription.Location = new System.Drawing.Point(3, 6);
            this.labelProbeDescription.Name = "labelProbeDescription";
            this.labelProbeDescription.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.labelProbeDescription.Size = new System.Drawing.Size(167, 15);
            this.labelProbeDescription.TabIndex = 25;
            this.labelProbeDescription.Text = "[1Hz-400kHz]";
            this.labelProbeDescription.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelSerialTag
            // 
            this.labelSerialTag.AutoSize = true;
            this.labelSerialTag.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSerialTag.Location = new System.Drawing.Point(18, 25);
            this.labelSerialTag.Name = "labelSerialTag";
            this.labelSerialTag.Size = new System.Drawing.Size(42, 15);
            this.labelSerialTag.TabIndex = 27;
            this.labelSerialTag.Text = "Serial:";
            // 
            // labelDateTag
            // 
            this.labelDateTag.AutoSize = true;
            this.labelDateTag.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDateTag.Location = new System.Drawing.Point(24, 70);
            this.labelDateTag.Name = "labelDateTag";
            this.labelDateTag.Size = new System.Drawing.Size(36, 15);
            this.labelDateTag.TabIndex = 28;
            this.labelDateTag.Text = "Date:";
            // 
            // labelVersionTag
            // 
            this.labelVersionTag.AutoSize = true;
            this.labelVersionTag.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelVersionTag.Location = new System.Drawing.Point(9, 40);
            this.labelVersionTag.Name = "labelVersionTag";
            this.labelVersionTag.Size = new System.Drawing.Size(51, 15);
            this.labelVersionTag.TabIndex = 29;
            this.labelVersionTag.Text = "Version:";
            // 
            // labelClassTag
            // 
            this.labelClassTag.AutoSize = true;
            this.labelClassTag.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelClassTag.Location = new System.Drawing.Point(20, 55);
            this.labelClassTag.Name = "labelClassTag";
            this.labelClassTag.Size = new System.Drawing.Size(40, 15);
            this.labelClassTag.TabIndex = 30;
            this.labelClassTag.Text = "Class:";
            // 
            // labelSerialValue
            // 
            this.labelSerialValue.AutoSize = true;
            this.labelSerialValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSerialValue.Location = new System.Drawing.Point(66, 25);
            this.labelSerialValue.Name = "labelSerialValue";
            this.labelSerialValue.Size = new System.Drawing.Size(82, 15);
            this.labelSerialValue.TabIndex = 31;
            this.labelSerialValue.Text = "20WP150123";
            // 
            // labelVersionValue
            // 
            this.labelVersionValue.AutoSize = true;
            this.labelVersionValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelVersionValue.Location = new System.Drawing.Point(66, 40);
            this.labelVersionValue.Name = "labelVersionValue";
            this.labelVersionValue.Size = new System.Drawing.Size(14, 15);
            this.labelVersionValue.TabIndex = 32;
            this.labelVersionValue.Text = "1";
            // 
            // labelClassValue
            // 
            this.labelClassValue.AutoSize = true;
            this.labelClassValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelClassValue.Location = new System.Drawing.Point(66, 55);
            this.labelClassValue.Name = "labelClassValue";
            this.labelClassValue.Size = new System.Drawing.Size(14, 15);
            this.labelClassValue.TabIndex = 33;
            this.labelClassValue.Text = "2";
            // 
            // labelDateValue
            // 
            this.labelDateValue.AutoSize = true;
            this.labelDateValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelDateValue.Location = new System.Drawing.Point(66, 70);
            this.labelDateValue.Name = "labelDateValue";
            this.labelDateValue.Size = new System.Drawing.Size(71, 15);
            this.labelDateValue.TabIndex = 34;
            this.labelDateValue.Text = "2020-10-30";
            // 
            // ControlProbeInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelDateValue);
            this.Controls.Add(this.labelClassValue);
            this.Controls.Add(this.labelVersionValue);
            this.Controls.Add(this.labelSerialValue);
            this.Controls.Add(this.labelSerialTag);
            this.Controls.Add(this.labelDateTag);
            this.Controls.Add(this.labelVersionTag);
            this.Controls.Add(this.labelClassTag);
            this.Controls.Add(this.labelProbeDescription);
            this.Name = "ControlProbeInfo";
            this.Size = new System.Drawing.Size(170, 93);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelProbeDescription;
        private System.Windows.Forms.Label labelSerialTag;
        private System.Windows.Forms.Label labelDateTag;
        private System.Windows.Forms.Label labelVersionTag;
        private System.Windows.Forms.Label labelClassTag;
        private System.Windows.Forms.Label labelSerialValue;
        private System.Windows.Forms.Label labelVersionValue;
        private System.Windows.Forms.Label labelClassValue;
        private System.Windows.Forms.Label labelDateValue;
    }
}

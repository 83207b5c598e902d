namespace SMP2_reader
{
    partial class FormUpdateFirmwareExpBoard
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormUpdateFirmwareExpBoard));
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.openFileDialogSelectExpansionBin = new System.Windows.Forms.OpenFileDialog();
            this.labelExpBoardTransferProgress = new System.Windows.Forms.Label();
            this.labelUpdateResult = new System.Windows.Forms.Label();
            this.labelSetUp = new System.Windows.Forms.Label();
            this.labelExpBoardSetUpProgress = new System.Windows.Forms.Label();
            this.labelTransfer = new System.Windows.Forms.Label();
            this.progressBarWithColorSetup = new GuiControls.ProgressBarWithColor();
            this.progressBarWithColorTransfer = new GuiControls.ProgressBarWithColor();
            this.pictureBoxProcessing = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxProcessing)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonUpdate
            // 
            resources.ApplyResources(this.buttonUpdate, "buttonUpdate");
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // openFileDialogSelectExpansionBin
            // 
            this.openFileDialogSelectExpansionBin.CheckFileExists = false;
            resources.ApplyResources(this.openFileDialogSelectExpansionBin, "openFileDialogSelectExpansionBin");
            // 
            // labelExpBoardTransferProgress
            // 
            resources.ApplyResources(this.labelExpBoardTransferProgress, "labelExpBoardTransferProgress");
            this.labelExpBoardTransferProgress.Name = "labelExpBoardTransferProgress";
            // 
            // labelUpdateResult
            // 
            resources.ApplyResources(this.labelUpdateResult, "labelUpdateResult");
            this.labelUpdateResult.Name = "labelUpdateResult";
            // 
            // labelSetUp
            // 
            resources.ApplyResources(this.labelSetUp, "labelSetUp");
            this.labelSetUp.Name = "labelSetUp";
            // 
            // labelExpBoardSetUpProgress
            // 
            resources.ApplyResources(this.labelExpBoardSetUpProgress, "labelExpBoardSetUpProgress");
            this.labelExpBoardSetUpProgress.Name = "labelExpBoardSetUpProgress";
            // 
            // labelTransfer
            // 
            resources.ApplyResources(this.labelTransfer, "labelTransfer");
            this.labelTransfer.Name = "labelTransfer";
            // 
            // progressBarWithColorSetup
            // 
            resources.ApplyResources(this.progressBarWithColorSetup, "progressBarWithColorSetup");
            this.progressBarWithColorSetup.Name = "progressBarWithColorSetup";
            // 
            // progressBarWithColorTransfer
            // 
            resources.ApplyResources(this.progressBarWithColorTransfer, "progressBarWithColorTransfer");
            this.progressBarWithColorTransfer.Name = "progressBarWithColorTransfer";
            // 
            // pictureBoxProcessing
            // 
            this.pictureBoxProcessing.Image = global::SMP2_reader.Properties.Resources.processing_icon;
            resources.ApplyResources(this.pictureBoxProcessing, "pictureBoxProcessing");
            this.pictureBoxProcessing.Name = "pictureBoxProcessing";
            this.pictureBoxProcessing.TabStop = false;
            // 
            // FormUpdateFirmwareExpBoard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonUpdate);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.pictureBoxProcessing);
            this.Controls.Add(this.progressBarWithColorTransfer);
            this.Controls.Add(this.progressBarWithColorSetup);
            this.Controls.Add(this.labelTransfer);
            this.Controls.Add(this.labelExpBoardSetUpProgress);
            this.Controls.Add(this.labelSetUp);
            this.Controls.Add(this.labelUpdateResult);
            this.Controls.Add(this.labelExpBoardTransferProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUpdateFirmwareExpBoard";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormUpdateFirmwareExpBoard_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxProcessing)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonUpdate;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.OpenFileDialog openFileDialogSelectExpansionBin;
        private System.Windows.Forms.Label labelExpBoardTransferProgress;
        private System.Windows.Forms.Label labelUpdateResult;
        private System.Windows.Forms.Label labelSetUp;
        private System.Windows.Forms.Label labelExpBoardSetUpProgress;
        private System.Windows.Forms.Label labelTransfer;
        private GuiControls.ProgressBarWithColor progressBarWithColorSetup;
        private GuiControls.ProgressBarWithColor progressBarWithColorTransfer;
        private System.Windows.Forms.PictureBox pictureBoxProcessing;
    }
}

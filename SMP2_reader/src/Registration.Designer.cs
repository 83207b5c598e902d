namespace SMP2_reader
{
    partial class Registration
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Registration));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.webBrowserRegistration = new System.Windows.Forms.WebBrowser();
            this.buttonRemindLater = new System.Windows.Forms.Button();
            this.buttonDoNotRemind = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.webBrowserRegistration, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonRemindLater, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonDoNotRemind, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // webBrowserRegistration
            // 
            this.webBrowserRegistration.AllowWebBrowserDrop = false;
            this.tableLayoutPanel1.SetColumnSpan(this.webBrowserRegistration, 2);
            resources.ApplyResources(this.webBrowserRegistration, "webBrowserRegistration");
            this.webBrowserRegistration.IsWebBrowserContextMenuEnabled = false;
            this.webBrowserRegistration.Name = "webBrowserRegistration";
            this.webBrowserRegistration.ScriptErrorsSuppressed = true;
            this.webBrowserRegistration.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowserRegistration_DocumentCompleted);
            // 
            // buttonRemindLater
            // 
            resources.ApplyResources(this.buttonRemindLater, "buttonRemindLater");
            this.buttonRemindLater.Name = "buttonRemindLater";
            this.buttonRemindLater.UseVisualStyleBackColor = true;
            this.buttonRemindLater.Click += new System.EventHandler(this.buttonRemindLater_Click);
            // 
            // buttonDoNotRemind
            // 
            resources.ApplyResources(this.buttonDoNotRemind, "buttonDoNotRemind");
            this.buttonDoNotRemind.Name = "buttonDoNotRemind";
            this.buttonDoNotRemind.UseVisualStyleBackColor = true;
            this.buttonDoNotRemind.Click += new System.EventHandler(this.buttonDoNotRemind_Click);
            // 
            // panel1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 2);
            this.panel1.Controls.Add(this.label1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Registration
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "Registration";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.Registration_Load);
            this.Shown += new System.EventHandler(this.Registration_Shown);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button buttonDoNotRemind;
        private System.Windows.Forms.WebBrowser webBrowserRegistration;
        private System.Windows.Forms.Button buttonRemindLater;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer timer1;
    }
}

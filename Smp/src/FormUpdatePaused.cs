/*
 * Shows a topmost dialog that polls the device through the shared Communications object. A 500 ms
 * timer starts once the form is shown and pings the device. The first failed ping sets the result
 * to OK and closes the form. A disconnect closes it with the default Cancel result, and any close
 * without OK sends a non-blocking BACK command.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;

namespace Smp
{
	public class FormUpdatePaused : Form
	{
		private IContainer components;
		private TextBox textBoxExplanation;
		private PictureBox pictureBoxSmpMessage;

		//------------------------------------------------------------------------
		// Constructor

		private const int PING_TIMER_MSECS = 500;
		Communications _comms;
		System.Timers.Timer _ping_timer;
		private TextBox textBoxFileDownload;
		private PictureBox pictureBoxUncheckedCheckbox;
		private PictureBox pictureBoxCheckedCheckbox;
		private PictureBox pictureBoxAlert;
		private TextBox textBox1;
		private TextBox textBoxVerifyFile;
		private TextBox textBoxInstallNewFirmware;
		private PictureBox pictureBoxUncheckedBox2;
		/// <summary>
		/// The timer is created disabled and is started only from the Shown handler, so no ping
		/// runs before the window exists.
		/// </summary>
		public FormUpdatePaused(Communications comms) 
		{
			InitializeComponent();

			DialogResult = DialogResult.Cancel;	// default is to not erase and exit

			_comms = comms;

			Shown += new EventHandler(FormUpdatePaused_Shown);
			_comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(_comms_OnConnectionStateChanged);

			_ping_timer = new System.Timers.Timer(PING_TIMER_MSECS);
			_ping_timer.Elapsed += new ElapsedEventHandler(on_ping_timer_Elapsed);
			_ping_timer.AutoReset = true;
			_ping_timer.Enabled = false;
		}

		/// <summary>
		/// DialogResult stays at its Cancel default here, so closing on disconnect also leads to
		/// the BACK command in OnFormClosing.
		/// </summary>
		void _comms_OnConnectionStateChanged(object sender, ConnectionEventArgs event_args)
		{
			if(event_args.conn_status == ConnectionEventArgs.Status.Disconnected)
			{
				Utils.GuiUtils.CloseForm(this);
			}
		}

		void FormUpdatePaused_Shown(object sender, EventArgs e)
		{
			_ping_timer.Enabled = true;
		}

		/// <summary>
		/// System.Timers.Timer fires on a pool thread, so the timer is stopped while AnswersPing
		/// runs and restarted only if the device still answers. Each 500 ms wait therefore starts
		/// after the previous ping has finished.
		/// </summary>
		void on_ping_timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			_ping_timer.Enabled = false;	// stop, to prevent re-entrncy

			if(!_comms.AnswersPing())
			{
				DialogResult = DialogResult.OK;
				Utils.GuiUtils.CloseForm(this);
			}
			else
			{
				_ping_timer.Enabled = true;
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			_ping_timer.Enabled = false;

			// OK is set only when a ping went unanswered. Any other close, including a disconnect,
			// sends BACK to the device.
			if(DialogResult != DialogResult.OK)
			{
				DeviceOperation back = new DeviceOperation(new Smp2Commands.CommandKey("BACK", 2000), _comms);
				back.RunNonBlocking();					
			}
		}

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormUpdatePaused));
			this.textBoxExplanation = new System.Windows.Forms.TextBox();
			this.textBoxFileDownload = new System.Windows.Forms.TextBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBoxVerifyFile = new System.Windows.Forms.TextBox();
			this.textBoxInstallNewFirmware = new System.Windows.Forms.TextBox();
			this.pictureBoxUncheckedBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBoxAlert = new System.Windows.Forms.PictureBox();
			this.pictureBoxCheckedCheckbox = new System.Windows.Forms.PictureBox();
			this.pictureBoxUncheckedCheckbox = new System.Windows.Forms.PictureBox();
			this.pictureBoxSmpMessage = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxUncheckedBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxAlert)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxCheckedCheckbox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxUncheckedCheckbox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSmpMessage)).BeginInit();
			this.SuspendLayout();
			// 
			// textBoxExplanation
			// 
			resources.ApplyResources(this.textBoxExplanation, "textBoxExplanation");
			this.textBoxExplanation.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxExplanation.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxExplanation.ForeColor = System.Drawing.Color.Black;
			this.textBoxExplanation.Name = "textBoxExplanation";
			this.textBoxExplanation.ReadOnly = true;
			this.textBoxExplanation.TabStop = false;
			// 
			// textBoxFileDownload
			// 
			resources.ApplyResources(this.textBoxFileDownload, "textBoxFileDownload");
			this.textBoxFileDownload.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxFileDownload.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxFileDownload.ForeColor = System.Drawing.Color.Black;
			this.textBoxFileDownload.Name = "textBoxFileDownload";
			this.textBoxFileDownload.ReadOnly = true;
			this.textBoxFileDownload.TabStop = false;
			// 
			// textBox1
			// 
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.BackColor = System.Drawing.SystemColors.Control;
			this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBox1.ForeColor = System.Drawing.Color.Black;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.TabStop = false;
			// 
			// textBoxVerifyFile
			// 
			resources.ApplyResources(this.textBoxVerifyFile, "textBoxVerifyFile");
			this.textBoxVerifyFile.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxVerifyFile.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxVerifyFile.ForeColor = System.Drawing.Color.Black;
			this.textBoxVerifyFile.Name = "textBoxVerifyFile";
			this.textBoxVerifyFile.ReadOnly = true;
			this.textBoxVerifyFile.TabStop = false;
			// 
			// textBoxInstallNewFirmware
			// 
			resources.ApplyResources(this.textBoxInstallNewFirmware, "textBoxInstallNewFirmware");
			this.textBoxInstallNewFirmware.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxInstallNewFirmware.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxInstallNewFirmware.ForeColor = System.Drawing.Color.Black;
			this.textBoxInstallNewFirmware.Name = "textBoxInstallNewFirmware";
			this.textBoxInstallNewFirmware.ReadOnly = true;
			this.textBoxInstallNewFirmware.TabStop = false;
			// 
			// pictureBoxUncheckedBox2
			// 
			resources.ApplyResources(this.pictureBoxUncheckedBox2, "pictureBoxUncheckedBox2");
			this.pictureBoxUncheckedBox2.Image = global::Smp.Properties.Resources._1452871630_check_box_outline_blank;
			this.pictureBoxUncheckedBox2.Name = "pictureBoxUncheckedBox2";
			this.pictureBoxUncheckedBox2.TabStop = false;
			// 
			// pictureBoxAlert
			// 
			resources.ApplyResources(this.pictureBoxAlert, "pictureBoxAlert");
			this.pictureBoxAlert.Image = global::Smp.Properties.Resources._1452871686_alert;
			this.pictureBoxAlert.Name = "pictureBoxAlert";
			this.pictureBoxAlert.TabStop = false;
			// 
			// pictureBoxCheckedCheckbox
			// 
			resources.ApplyResources(this.pictureBoxCheckedCheckbox, "pictureBoxCheckedCheckbox");
			this.pictureBoxCheckedCheckbox.Image = global::Smp.Properties.Resources._1452871617_check_box_outline;
			this.pictureBoxCheckedCheckbox.Name = "pictureBoxCheckedCheckbox";
			this.pictureBoxCheckedCheckbox.TabStop = false;
			// 
			// pictureBoxUncheckedCheckbox
			// 
			resources.ApplyResources(this.pictureBoxUncheckedCheckbox, "pictureBoxUncheckedCheckbox");
			this.pictureBoxUncheckedCheckbox.Image = global::Smp.Properties.Resources._1452871630_check_box_outline_blank;
			this.pictureBoxUncheckedCheckbox.Name = "pictureBoxUncheckedCheckbox";
			this.pictureBoxUncheckedCheckbox.TabStop = false;
			// 
			// pictureBoxSmpMessage
			// 
			resources.ApplyResources(this.pictureBoxSmpMessage, "pictureBoxSmpMessage");
			this.pictureBoxSmpMessage.Image = global::Smp.Properties.Resources.SMP2_warning_icon1;
			this.pictureBoxSmpMessage.Name = "pictureBoxSmpMessage";
			this.pictureBoxSmpMessage.TabStop = false;
			// 
			// FormUpdatePaused
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.textBoxInstallNewFirmware);
			this.Controls.Add(this.pictureBoxUncheckedBox2);
			this.Controls.Add(this.textBoxVerifyFile);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.pictureBoxAlert);
			this.Controls.Add(this.pictureBoxCheckedCheckbox);
			this.Controls.Add(this.pictureBoxUncheckedCheckbox);
			this.Controls.Add(this.textBoxFileDownload);
			this.Controls.Add(this.pictureBoxSmpMessage);
			this.Controls.Add(this.textBoxExplanation);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormUpdatePaused";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxUncheckedBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxAlert)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxCheckedCheckbox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxUncheckedCheckbox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxSmpMessage)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion


	}
}

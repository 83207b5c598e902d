using System.Drawing;
using System.Windows.Forms;
using Smp;
using Smp2Controls;

namespace SMP2_reader
{
    /// <summary>
    /// Tools > Test (shown only with the liveFieldFullScreen setting): the hardware test window.
    /// It fills the screen with the sample view of Smp2Controls (live probe samples, probe info,
    /// sensor input, broadband autozero, power rails and a sample log) for the connected meter.
    /// </summary>
    public class FormMWC : Form
    {
        public FormMWC(SMP2 smp2)
        {
            Text = Properties.Settings.Default.SMP2 + " - test";
            StartPosition = FormStartPosition.CenterParent;
            WindowState = FormWindowState.Maximized;
            ClientSize = new Size(1000, 700);

            var view = new Smp2SampleView { Dock = DockStyle.Fill };
            Controls.Add(view);
            view.SetDevice(smp2);
        }
    }
}

/*
 * Builds a fixed-size dialog entirely in code: three stacked labels and one OK button, centred on
 * its owner and kept out of the taskbar.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace SMP2_reader
{
    /// <summary>
    /// Help > About: product name, version and copyright of this program, read from the assembly.
    /// </summary>
    public class AboutBox : Form
    {
        public AboutBox()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            var copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute));
            string product = Properties.Settings.Default.SMP2 + " Reader";

            Text = "About " + product;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 130);

            // The bold font is derived from the form's current font, so it keeps that family and
            // size.
            var labelProduct = new Label { AutoSize = true, Location = new Point(12, 12), Text = product, Font = new Font(Font, FontStyle.Bold) };
            var labelVersion = new Label { AutoSize = true, Location = new Point(12, 38), Text = "Version " + assembly.GetName().Version };
            var labelCopyright = new Label { AutoSize = true, Location = new Point(12, 60), Text = copyright != null ? copyright.Copyright : string.Empty };
            var buttonOk = new Button { Text = "OK", Location = new Point(273, 95), Size = new Size(75, 25), DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { labelProduct, labelVersion, labelCopyright, buttonOk });
            // The OK button carries DialogResult.OK and serves as both accept and cancel button,
            // so Enter, Esc and a click all close the dialog with the same result.
            AcceptButton = buttonOk;
            CancelButton = buttonOk;
        }
    }
}

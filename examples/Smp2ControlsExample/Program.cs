// Example host of the Smp2Controls library: connects to an SMP2 (or the stand-in, stubs/Smp2Device),
// shows the live sample view and the broadband offset control, and checks the last stored
// measurement with MeasureValidator, printing its report on the console.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Smp;
using Smp2Controls;

namespace Smp2ControlsExample
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            string local_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "SMP2");
            Directory.CreateDirectory(local_path);
            Application.EnableVisualStyles();
            SMP2 smp = new SMP2(local_path);

            Form form = new Form { Text = "Smp2Controls example", ClientSize = new System.Drawing.Size(1010, 800) };
            ControlProbeOffset offset = new ControlProbeOffset { Dock = DockStyle.Top };
            // The sample view fits its graph to its parent's height, so it gets a panel of its own.
            Panel panel = new Panel { Dock = DockStyle.Fill };
            Smp2SampleView view = new Smp2SampleView { Dock = DockStyle.Fill };
            panel.Controls.Add(view);
            form.Controls.Add(panel);
            form.Controls.Add(offset);
            view.SetDevice(smp);
            offset.SetDevice(smp);

            // The validator queries the meter and blocks, so it runs off the UI thread.
            form.Shown += (s, e) => new Thread(() => ValidateLastMeasure(smp)) { IsBackground = true }.Start();
            Application.Run(form);
        }

        static void ValidateLastMeasure(SMP2 smp)
        {
            for (int i = 0; i < 100 && !(smp.comms.is_connected && smp.system.info_is_valid); i++)
            {
                Thread.Sleep(100);
            }
            long id;
            if (!smp.comms.is_connected || !smp.user_data.measures.GetLastMeasureIdBlocking(out id))
            {
                Console.WriteLine("No meter connected or no stored measurement to validate.");
                return;
            }
            MeasureValidator validator = new MeasureValidator(id, smp);
            validator.CheckMeasureDataValidy();
            Console.WriteLine("Measurement #" + id + " coherence report:");
            Console.Write(validator.report.ToString());
        }
    }
}

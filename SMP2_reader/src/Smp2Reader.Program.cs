/*
 * Starts the Windows Forms application on a single-threaded apartment, turns on visual styles and
 * runs the Smp2Reader form. Any exception that escapes to the application domain is traced, and
 * the process is then killed at once.
 */
using System;
using System.Windows.Forms;

using Utils;
using ProbeSpecs;
using Smp;

namespace SMP2_reader
{
    public partial class Smp2Reader : Form
    {
        public enum UI : int
        {
            normal = 0,
            advanced,
            administration
        }
        enum actions : int
        {
            none = 0,
            saveSnapshots,
            exportScreenshots,
            deleteScreenshots,
            deleteAllData,
            log,
            screenshot
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Registered before the form is created, so exceptions thrown while building it also
            // reach the handler.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Smp2Reader());
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            DebugUtils.Trace("Unhandled exception captured in AppDomain.");
            // Kill ends the process immediately, skipping normal shutdown and any pending finally
            // blocks.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}

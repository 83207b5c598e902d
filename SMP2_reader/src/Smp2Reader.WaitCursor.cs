/*
 * Switches the busy cursor on and off for the main window. useWaitCursor can be called from any
 * thread: it runs UpdateCursor directly on the UI thread or through Invoke otherwise. It does
 * nothing once the form is disposed or before its handle exists.
 */
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using SpreadsheetLight;
using Firmware;
using Smp;
using Physics;
using Smp2Commands;
using Utils;
using SplashScreen;
using ProbeSpecs;
using GuiControls;
using PhysicsControls;

using GeoLoc;

namespace SMP2_reader
{
    public partial class Smp2Reader : Form
    {
        private void UpdateCursor(bool wait)
        {
            if (!wait)
            {
                this.Cursor = Cursors.Default;
                // Turning the wait cursor off also resets the samples grid, which can keep its own
                // cursor.
                GridViewSamples.Cursor = Cursors.Default;
            }
            else
                this.Cursor = Cursors.WaitCursor;
            Application.UseWaitCursor = wait;
            // Setting the position to itself makes the new cursor shape appear without waiting for
            // the mouse to move.
            System.Windows.Forms.Cursor.Position = System.Windows.Forms.Cursor.Position;
        }

        private void useWaitCursor(bool wait)
        {
            // Invoke needs a live window handle, so calls before creation or after disposal are
            // ignored.
            if ((!this.IsDisposed) && (this.IsHandleCreated)) 
            {
                if (this.InvokeRequired == false) 
                    UpdateCursor(wait);
                else
                    this.Invoke(new WaitCursorDlgt(this.UpdateCursor), wait);
            }
        }
    }
}

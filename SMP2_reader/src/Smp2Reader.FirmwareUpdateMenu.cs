/*
 * Starts the main-board firmware update and erases selected snapshots. The menu handler first
 * shows the battery and probe warning through the automatic-update helper. It then opens the
 * update dialog modally while the live timer is paused, and restarts the timer once the dialog
 * closes. Snapshot erasing asks for confirmation and deletes each checked list row both from the
 * user data and from the device disk. It then reloads the list, or reports that nothing was
 * selected.
 */
using System;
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
    public partial class Smp2Reader
    {
        private void updateFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _automaticUpdate.messageShowBatteryAndProbeWarningBeforeUpdate();
            // The false argument marks a menu-started update; the same launcher takes true for
            // automatic ones.
            launchUpdateFirmware(false);
        }

        private void launchUpdateFirmware(bool automatic){
            _timer_live.PauseIfRunning();
            FormUpdateFirmwareMainBoard form = new FormUpdateFirmwareMainBoard(_smp, automatic);
            form.ShowDialog();

            // Only a timer that was left paused is restarted, so a live timer that was stopped
            // before the update stays stopped.
            if (_timer_live.Paused)
            {
                EnableLiveTimer();
            }
        }

        private void buttonEraseSnapshots_Click(object sender, EventArgs e)
        {
            bool changes = false;
            string msg = Properties.Resources.confirm_erase_snapshots;
            string title = Properties.Resources.confirm_action_title;
            DialogResult r = MessageBox.Show(msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (r == DialogResult.Yes)
            {
                useWaitCursor(true);
                foreach (ListViewItem item in listViewSnapshots.Items)
                {
                    if (item.Checked)
                    {
                        // The file_name cell is read twice. Its Tag keys the user-data record, and
                        // its Text names the file on the device disk. DoEvents keeps the window
                        // responsive between deletions.
                        _smp.user_data.deleteSnapshot(item.SubItems[listViewSnapshots.Columns.IndexOfKey("file_name")].Tag.ToString(), null);
                        _smp.disk.DeleteFile(item.SubItems[listViewSnapshots.Columns.IndexOfKey("file_name")].Text.ToString(), null);
                        changes = true;
                        Application.DoEvents();
                    }
                }
                // The list is reloaded, and the action recorded as deleteScreenshots, only when at
                // least one checked row was erased.
                if (changes)
                {
                    this._currentAction = actions.deleteScreenshots;
                    _screenShotsToBeUpdated = true;
                    ReloadSnapshots();

                    // A throwaway TopMost form owns the message box so that the box is not hidden
                    // behind other windows.
                    Form form_top = new Form();
                    form_top.TopMost = true;
                    MessageBox.Show(form_top,
                        Properties.Resources.erase_snapshots_done,
                        Properties.Resources.InformationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Use Form object as owner to center MessageBox horizontally
                }
                else
                {
                    Form form_top = new Form();
                    form_top.TopMost = true;
                    MessageBox.Show(form_top,
                        Properties.Resources.erase_snapshots_empty,
                        Properties.Resources.InformationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    // Use Form object as owner to center MessageBox horizontally
                }
                // The wait cursor is restored only on the Yes path, the one path that set it.
                useWaitCursor(false);
            }
        }
    }
}

/*
 * Every public helper here funnels into the Control overload of RunOnUI, which finds a control
 * with a window handle, runs the change directly or queues it to that control's thread, and waits
 * until it has run or the control has gone. The generic overload carries a return value out of
 * that call, with a fallback for when the call is skipped. The ToolStripItem overload first finds
 * the ToolStrip that owns the item, because the item itself is not a Control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Utils
{
    /// <summary>
    /// Thread-safe UI helpers: worker threads call them. Each runs its change on the control's
    /// thread (Invoke when required) and skips controls that are disposed or being disposed.
    /// </summary>
    public static partial class GuiUtils
    {
        private static void RunOnUI(Control c, Action action)
        {
            // A null, disposed or disposing control is skipped without running the action, so
            // callers need no checks of their own.
            if (c == null || c.IsDisposed || c.Disposing)
                return;
            // A control without a handle (e.g. hidden) is marshalled through its nearest parent that has one,
            // so its handle is not created on a worker thread (Mono's InvokeRequired only looks at the control).
            for (Control p = c.Parent; !c.IsHandleCreated && p != null; p = p.Parent)
                if (p.IsHandleCreated) { c = p; break; }
            // Not required means we are already on the control's thread, so the action runs
            // synchronously before returning.
            if (!c.InvokeRequired)
            {
                action();
                return;
            }
            // This path blocks the worker thread until the UI thread has run the action; a call
            // from the UI thread never gets here, so it cannot deadlock on itself.
            try
            {
                // Mono drops a call queued to a window destroyed before it ran, and Invoke would wait for ever.
                IAsyncResult call = c.BeginInvoke(action);
                // Polls every 50 ms; once the control is disposed or loses its handle, it returns
                // without waiting further, and the queued action may never run.
                while (!call.AsyncWaitHandle.WaitOne(50))
                    if (c.IsDisposed || !c.IsHandleCreated)
                        return;
                // EndInvoke rethrows an exception raised by the action on the UI thread, so faults
                // in the action still reach the caller.
                c.EndInvoke(call);
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is InvalidOperationException)
            {
                // The control went away (form closing) before the call ran; anything else is a fault.
                if (!(c.IsDisposed || c.Disposing || !c.IsHandleCreated))
                    throw;
            }
        }

        /// <summary>
        /// The action is skipped when the control is null, disposed or loses its handle while
        /// waiting; result then keeps if_gone. For example, ComboBoxIsOpen on a disposed combo
        /// returns false.
        /// </summary>
        private static T RunOnUI<T>(Control c, Func<T> func, T if_gone)
        {
            T result = if_gone;
            RunOnUI(c, () => { result = func(); });
            return result;
        }

        // A ToolStripItem is marshalled through the ToolStrip of its top menu (the one on the form).
        private static void RunOnUI(ToolStripItem item, Action action)
        {
            // Follows OwnerItem up to the top-level item, because a dropdown item's own Owner is a
            // dropdown, not the ToolStrip on the form.
            ToolStripItem top = item;
            while (top.OwnerItem != null)
                top = top.OwnerItem;
            Control owner = top.Owner;
            // An item not placed on any ToolStrip has no control to marshal through, so the action
            // runs on the calling thread.
            if (owner == null)
                action();
            else
                RunOnUI(owner, action);
        }

        /// <summary>
        /// Blocks until the method has run on the UI thread, or until the control is gone.
        /// </summary>
        public static void CallMethodThatUpdatesControlUI(this Control c, Action method)
        {
            RunOnUI(c, method);
        }

        public static void CallMethodThatUpdatesControlUI<T>(this Control c, Action<T> method, T arg)
        {
            RunOnUI(c, () => method(arg));
        }

        public static void CloseForm(Form form)
        {
            RunOnUI(form, form.Close);
        }

        public static bool ComboBoxIsOpen(ComboBox combo)
        {
            // Reads DroppedDown on the UI thread; a gone combo box reads as closed.
            return RunOnUI(combo, () => combo.DroppedDown, false);
        }

        /// <summary>Replaces the items and selects selected.</summary>
        public static void ComboBoxSetItems<T>(this ComboBox combo, List<T> items, T selected)
        {
            RunOnUI(combo, () =>
            {
                // BeginUpdate and EndUpdate suppress redrawing while the list is refilled; the
                // selection is set only after the items are in place.
                combo.BeginUpdate();
                combo.Items.Clear();
                foreach (T item in items)
                    combo.Items.Add(item);
                combo.EndUpdate();
                combo.SelectedItem = selected;
            });
        }

        public static void DisableControl(this Control c)
        {
            SetControlEnabledState(c, false);
        }

        public static void DisableControl(this ToolStripItem item)
        {
            SetControlEnabledState(item, false);
        }

        public static void EnableControl(this Control c)
        {
            SetControlEnabledState(c, true);
        }

        public static void EnableControl(this ToolStripItem item)
        {
            SetControlEnabledState(item, true);
        }

        /// <summary>Adds a column with a key, a header text, a width and an alignment.</summary>
        public static ColumnHeader Add(this ListView.ColumnHeaderCollection columns, string key, string text, int width, HorizontalAlignment textAlign)
        {
            // The trailing -1 gives the column no image.
            return columns.Add(key, text, width, textAlign, -1);
        }

        public static ListView.ListViewItemCollection GetListViewItems(ListView lv)
        {
            // Returns null when the list view is null or disposed, so callers must check for it.
            return RunOnUI(lv, () => lv.Items, null);
        }

        public static void HideControl(params Control[] controls)
        {
            // Each control is marshalled and waited for separately, in array order.
            foreach (Control c in controls)
                SetControlVisibility(c, false);
        }

        public static void HideControl(this ToolStripItem item)
        {
            SetControlVisibility(item, false);
        }

        public static void ShowControl(params Control[] controls)
        {
            foreach (Control c in controls)
                SetControlVisibility(c, true);
        }

        public static void ListBoxSetSelected(ListBox lb, object item)
        {
            RunOnUI(lb, () => lb.SelectedItem = item);
        }

        public static void SetControlBackcolor(Control c, Color color)
        {
            RunOnUI(c, () => c.BackColor = color);
        }

        public static void SetControlForecolor(Control c, Color color)
        {
            RunOnUI(c, () => c.ForeColor = color);
        }

        public static void SetControlForecolor(params Tuple<Control, Color>[] pairs)
        {
            foreach (Tuple<Control, Color> pair in pairs)
                SetControlForecolor(pair.Item1, pair.Item2);
        }

        public static void SetControlEnabledState(this Control c, bool enabled)
        {
            RunOnUI(c, () => c.Enabled = enabled);
        }

        public static void SetControlEnabledState(this ToolStripItem item, bool enabled)
        {
            RunOnUI(item, () => item.Enabled = enabled);
        }

        public static void SetControlVisibility(this Control c, bool visible)
        {
            RunOnUI(c, () => c.Visible = visible);
        }

        public static void SetControlVisibility(this ToolStripItem item, bool visible)
        {
            RunOnUI(item, () => item.Visible = visible);
        }

        public static void SetImage(StatusStrip strip, ToolStripStatusLabel label, Image image)
        {
            RunOnUI(strip, () => label.Image = image);
        }

        /// <summary>Sets the value, kept within the bar's range.</summary>
        public static void SetProgressBarValue(ProgressBar bar, int value)
        {
            // ProgressBar.Value throws outside Minimum..Maximum, so the value is clamped first:
            // with a 0..100 range, 150 becomes 100 and -5 becomes 0.
            RunOnUI(bar, () => bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, value)));
        }

        public static void SetProgressBarValue(ToolStripProgressBar bar, int value)
        {
            // This is routed through the ToolStripItem overload, so it marshals through the owning
            // ToolStrip.
            RunOnUI(bar, () => bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, value)));
        }

        public static void SetSelectedTab(this TabControl tabs, TabPage page)
        {
            RunOnUI(tabs, () => tabs.SelectedTab = page);
        }

        public static void SetTag(Control c, object tag)
        {
            RunOnUI(c, () => c.Tag = tag);
        }

        public static void SetTag(ListView lv, int item_index, object tag)
        {
            // An out-of-range item_index throws on the UI thread; that exception is not one of the
            // two that are caught, so it reaches the caller.
            RunOnUI(lv, () => lv.Items[item_index].Tag = tag);
        }

        public static void SetText(this Control c, string text)
        {
            RunOnUI(c, () => c.Text = text);
        }

        public static void SetText(ListView lv, int item_index, int subitem_index, string text)
        {
            RunOnUI(lv, () => lv.Items[item_index].SubItems[subitem_index].Text = text);
        }

        public static void SetToolStripText(ToolStripItem item, string text)
        {
            RunOnUI(item, () => item.Text = text);
        }

        /// <summary>Assigns DataSource of a DataGridView or a ListControl (ListBox, ComboBox).</summary>
        public static void setDataSource(Control c, object data_source)
        {
            RunOnUI(c, () =>
            {
                // Any other control type is left unchanged, without an error.
                if (c is DataGridView)
                    ((DataGridView)c).DataSource = data_source;
                else if (c is ListControl)
                    ((ListControl)c).DataSource = data_source;
            });
        }
    }
}

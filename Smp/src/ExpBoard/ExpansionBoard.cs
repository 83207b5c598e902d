/*
 * Keeps a cached view of the expansion board (present, hibernating, powered, baud rate), refreshed
 * by a non-blocking get-data operation, and changes the board's comms baud rate. A load runs at
 * construction, on each connect, and every 31 seconds from an auto-reset timer. That timer is
 * turned on after a successful load or a connect and turned off on disconnect. Each finished load
 * first clears the flags, so a failed read leaves them all false with data_is_valid false, and the
 * data-updated event is raised either way.
 */
using System;
using System.Timers;

namespace Smp.ExpBoard
{
    public class ExpansionBoard : SmpComponent
    {
        public const int DEFAULT_PRODUCTION_BAUDRATE = 4000000;

        public bool is_present { get { return _is_present; } }
        public bool is_hibernating { get { return _is_hibernating; } }
        public bool is_powered { get { return _is_powered; } }
        public bool data_is_valid { get { return _data_is_valid; } }
        public int baudrate { get { return _baudrate; } }
        public Disk disk { get { return _disk; } }
        protected bool _data_is_valid = false;

        protected bool _is_hibernating = false;
        protected bool _is_powered= false;
        protected int _baudrate = DEFAULT_PRODUCTION_BAUDRATE;
        protected bool _is_present = false;

        protected System.Timers.Timer _update_timer;

        protected Disk _disk;

        internal ExpansionBoard(Communications comms, Disk disk)
            : base(comms)
        {
            this._disk = disk;
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so reloads can finish on
            // threads other than the caller's.
            this._update_timer = new Timer(31000);
            this._update_timer.Elapsed += new ElapsedEventHandler(OnUpdateTimerTick);
            this._update_timer.AutoReset = true;
            this._update_timer.Enabled = false;
            this.DiscardExpBoardData();
            this.LoadExpBoardData();
            this._comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(ExpBoard_ConnectionStateChanged);
        }

        public bool SetCommsBaudrateBlocking(int new_baudrate)
        {
            Smp2Commands.ReplySetExpboardCommBaudrate reply;
            DeviceOperationEventArgs result;
            bool success = false;

            // Asking for the rate that is already cached succeeds without sending anything.
            success = new_baudrate == this.baudrate;
            if (new_baudrate != this.baudrate)
            {
                result = new DeviceOperation(new Smp2Commands.CommandSetExpboardCommBaudrate(new_baudrate, 5000), _comms).RunBlocking();
                // The cached baudrate is updated when the board confirms the requested rate.
                if (result.answer.GetTypedResult<Smp2Commands.ReplySetExpboardCommBaudrate>(out reply))
                {
                    success = new_baudrate == reply.baudrate;
                    if (success)
                    {
                        this._baudrate = reply.baudrate;
                    }
                }
            }
            return success;
        }

        public void SetCommsBaudrate(int new_baudrate, EventHandler<DeviceOperationEventArgs> OnComplete = null)
        {
            if (new_baudrate != this.baudrate)
            {
                // Unlike the blocking version, this does not change the cached rate, which is
                // updated only when a later data load reads it back. OnComplete is not called when
                // the rate is unchanged.
                this.RunOperationNonBlocking(new Smp2Commands.CommandSetExpboardCommBaudrate(new_baudrate, 5000), null, OnComplete);
            }
        }

        public void LoadExpBoardData()
        {
            this.RunOperationNonBlocking(new Smp2Commands.CommandGetExpansionBoardData(2000), op_ExpBoardkGetDataComplete, null);
        }

        private void OnUpdateTimerTick(object source, ElapsedEventArgs e)
        {
            LoadExpBoardData();
        }

        protected virtual void op_ExpBoardkGetDataComplete(object sender, DeviceOperationEventArgs event_args)
        {
            this.DiscardExpBoardData();
            Smp2Commands.ReplyGetExpansionBoardData reply;
            if (event_args.answer.GetTypedResult<Smp2Commands.ReplyGetExpansionBoardData>(out reply))
            {
                this._is_present = reply.is_present;
                this._is_hibernating = reply.is_hibernating;
                this._is_powered = reply.is_powered;
                // DiscardExpBoardData does not clear the baud rate, so a failed load keeps the
                // last known value.
                this._baudrate = reply.baudrate;
                this._data_is_valid = true;
                // A successful load also turns the timer back on, even when the load came from a
                // direct LoadExpBoardData call.
                this._update_timer.Enabled = true;
            }
            this.RaiseDataUpdatedEvent();
        }

        protected void DiscardExpBoardData()
        {
            this._data_is_valid = false;
            this._is_present = false;
            this._is_powered = false;
            this._is_hibernating = false;
        }

        private void ExpBoard_ConnectionStateChanged(object sender, ConnectionEventArgs event_args)
        {
            if (event_args.conn_status == ConnectionEventArgs.Status.Connected)
            {
                this.LoadExpBoardData();
                this._update_timer.Enabled = true;
            }
            else if (event_args.conn_status == ConnectionEventArgs.Status.Disconnected)
            {
                // A disconnect clears the cached flags at once instead of waiting for a load to
                // fail.
                this.DiscardExpBoardData();
                this._update_timer.Enabled = false;
            }
        }
    }
}

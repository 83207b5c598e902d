/*
 * Represents the device's LCD: its panel model, brightness, power estimates and screen captures.
 * Captures are read in row chunks through blocking snapshot transactions, colour-converted,
 * wrapped in a Bitmap and rotated. A BackgroundWorker repeats this until cancelled, swapping
 * last_snapshot under a lock and raising the data-updated event after each frame. The model is
 * read back whenever the connection state changes to anything but Disconnected. Changing it sends
 * a set command whose completion reboots the device through the owning SMP2 object.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Smp
{
    public class LCD : SmpComponent
    {
        /// <summary>
        /// Numeric values are what is sent to and parsed from the device. Unknown is only a local
        /// marker; IsValidModel keeps it from being sent.
        /// </summary>
        public enum Model { LCD_PH480272T_006_I13Q = 0, LCD_PH480272T006_IGG, Unknown }

        /// <summary>
        /// Used by GetMaxCurrent_mA as the full-brightness power budget.
        /// </summary>
        public const float MAX_POWER_mW = 640;

        // -- Screenshot parameters --
        public const int LCD_WIDTH_PX = 480;
        public const int LCD_HEIGHT_PX = 272;
        /// <summary>
        /// 480 × 272 × 2 gives a raw frame of 261,120 bytes.
        /// </summary>
        public const int LCD_BYTES_PER_PIXEL = 2;

        /// <summary>
        /// Owning object, needed to reach its system component for the reboot after a model change.
        /// </summary>
        private SMP2 _smp2;
        protected System.Drawing.Bitmap _last_snapshot;

        /// <summary>
        /// Guarded by a lock because the background worker replaces the bitmap while other threads
        /// read it. The lock covers only the reference swap, not later use of the bitmap.
        /// </summary>
        public System.Drawing.Bitmap last_snapshot
        {
            get
            {
                lock (this)
                {
                    return _last_snapshot;
                }
            }

            protected set
            {
                lock (this)
                {
                    _last_snapshot = value;
                }
            }
        }
        protected LCD.Model _model = Model.Unknown;
        public LCD.Model model { get { return _model; } }

        /// <summary>
        /// Runs bw_TakeShotsContinuously and supports cancellation, so StopContinuousSnapshooting
        /// can end the loop.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _bck_snapshooter = null;

        #region Instance Constructors and Destructors

        internal LCD(SMP2 smp2)
            : base(smp2.comms)
        {
            _smp2 = smp2;

            // Gives readers a blank frame before the first capture.
            last_snapshot = new System.Drawing.Bitmap(LCD_WIDTH_PX, LCD_HEIGHT_PX);

            _bck_snapshooter = new System.ComponentModel.BackgroundWorker();
            _bck_snapshooter.WorkerSupportsCancellation = true;
            _bck_snapshooter.DoWork += new System.ComponentModel.DoWorkEventHandler(bw_TakeShotsContinuously);

            // This subscription keeps the cached model current across connection changes.
            comms.OnConnectionStateChanged += new EventHandler<ConnectionEventArgs>(comms_OnConnectionStateChanged);
        }
        #endregion Instance Constructors and Destructors

        #region Instance Methods
        
        /// <summary>
        /// A valid model that differs from the cached one is written to the device, and its
        /// completion handler reboots it. Unknown, undefined values, or the current model only
        /// trigger a fresh read. The comparison uses the cached model, which is Unknown until the
        /// device has reported one.
        /// </summary>
        public void SetModelNonBlocking(LCD.Model new_model)
        {
            if (IsValidModel (new_model) && new_model != model)
            {
                RunOperationNonBlocking(new Smp2Commands.CommandLcdModelSet((int)new_model),
                                              new EventHandler<DeviceOperationEventArgs>(op_SetModelComplete));
            }
            else
            {
                RetrieveModelNonBlocking ();
            }
        }

        /// <summary>
        /// A start while the worker is already running is ignored, so only one capture loop runs.
        /// </summary>
        public void StartContinuousSnapshooting()
        {
            if (!_bck_snapshooter.IsBusy)
            {
                _bck_snapshooter.RunWorkerAsync();
            }
        }

        #region Take snapshots

        /// <summary>
        /// Only requests cancellation. The loop notices at the start of its next iteration, so a
        /// capture in progress finishes first.
        /// </summary>
        public void StopContinuousSnapshooting()
        {
            if (_bck_snapshooter.WorkerSupportsCancellation && _bck_snapshooter.IsBusy)
            {
                _bck_snapshooter.CancelAsync();
            }
        }


        /// <summary>
        /// Loops with no delay between frames. A failed capture still publishes the error image, so
        /// listeners get one update per attempt. Cancellation is checked once per iteration and
        /// reported through e.Cancel.
        /// </summary>
        private void bw_TakeShotsContinuously(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            bool is_cancelled = false;
            System.ComponentModel.BackgroundWorker worker = sender as System.ComponentModel.BackgroundWorker;
            System.Drawing.Bitmap snapshot = null;

            while (!is_cancelled)
            {
                if (worker.CancellationPending)
                {
                    is_cancelled = true;
                    e.Cancel = true;
                }
                else
                {
                    if (Snapshot(out snapshot))
                    {
                        last_snapshot = snapshot;
                    }
                    else
                    {
						last_snapshot = GetSnapshotErrorImage();
                    }
                    RaiseDataUpdatedEvent();
                }
            }

        }//...bw_TakeShotsContinuously()

        /// <summary>
        /// Returns a black frame with a centred red "ERROR"; if drawing throws, a blank bitmap of
        /// the same size is returned. This frame is 480 × 272, while successful captures are
        /// rotated to 272 × 480.
        /// </summary>
        private System.Drawing.Bitmap GetSnapshotErrorImage()
        {
            System.Drawing.Bitmap bmp;
            try
            {
                bmp = new System.Drawing.Bitmap (LCD_WIDTH_PX, LCD_HEIGHT_PX);

                System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(bmp);
                graph.Clear (System.Drawing.Color.Black);

                System.Drawing.StringFormat str_format = new System.Drawing.StringFormat ();
                str_format.Alignment = System.Drawing.StringAlignment.Center;
                str_format.LineAlignment = System.Drawing.StringAlignment.Center;

                graph.DrawString (
                    "ERROR",
                    new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 25, System.Drawing.FontStyle.Bold),
                    new System.Drawing.SolidBrush(System.Drawing.Color.Red),
                    new System.Drawing.RectangleF (new System.Drawing.PointF (0,0), 
                                                   new System.Drawing.SizeF (LCD_WIDTH_PX, LCD_HEIGHT_PX)),
                    str_format);
                
                graph.Dispose();
            }
            catch
            {
                bmp = new System.Drawing.Bitmap (LCD_WIDTH_PX, LCD_HEIGHT_PX);
            }
            return bmp;
        }
        #endregion Take snapshots



        #region Power calculations etc.

        /// <summary>
        /// Retrieves the brightness setting from the device; the value is written in the out variable.
        /// </summary>
        /// <param name="level">Brightness level will be written in this out variable (0-100 % in integer steps).</param>
        /// <returns>True if the operation was successful, false otherwise.</returns>
        public bool GetBrightnessLevelPercentBlocking(out int level)
        {
            bool ret = false;
            //
            // Set up the operation.
            //
            DeviceOperation oper = new DeviceOperation(new Smp2Commands.CommandLcdInfoGet(), _comms);
            // Blocking call. Its result is parsed twice: once for the model, which also raises the
            // update event, and once for the level.
            DeviceOperationEventArgs event_args = oper.RunBlocking();
            level = -1;
            //
            // Parse the new LCD info and get the brightness percetage.
            //
            ParseNewLcdInfo(event_args);

            Smp2Commands.ReplyLcdInfoGet answ;
            // answer is dereferenced here and in ParseNewLcdInfo without a null check;
            // DeviceOperationEventArgs substitutes an empty Reply for a null one.
            if (event_args.answer.GetTypedResult<Smp2Commands.ReplyLcdInfoGet>(out answ))
            {
                level = answ.level_percent;
                ret = true;
            }
            return ret;
        }


        /// <summary>
        /// Milliwatts times 1000 over millivolts gives milliamps: at 3300 mV, 640,000 / 3300 ≈
        /// 193.9 mA. Because this is float division, zero volts gives infinity.
        /// </summary>
        public float GetMaxCurrent_mA(float voltage_mv)
        {
            // [1]: maximum output power = 640 mW.
            return MAX_POWER_mW * 1000 / voltage_mv;
        }


        /// <summary>
        /// Linear share of the maximum: 50 % at 3300 mV gives about 97 mA.
        /// </summary>
        public float GetCurrentForBrightness_mA(float voltage_mv, float brightness_percent)
        {
            return brightness_percent * GetMaxCurrent_mA(voltage_mv) / 100.0f;
        }


        /// <summary>
        /// Sends the bin number with its own timeout to the device; completion goes only to the
        /// caller's delegate.
        /// </summary>
        public void SetCursorInFFT(Int32 bin_number, 
                                    EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null,
                                    Int32 timeout_msec = 500)
        {
            RunOperationNonBlocking(new Smp2Commands.CommandSetUiCursor(bin_number, timeout_msec),
                                    null,
                                    on_complete_user_delegate);
        }
        #endregion Power calculations etc.

#endregion Instance Methods

        #region Instance Private Methods

        /// <summary>
        /// Reads the frame in chunks of up to 25 rows, continuing from where each reply ends. Each
        /// failed chunk counts an error and shrinks the chunk by 10, down to 5 (25, 15, 5, 5). The
        /// loop stops on disconnection or when errors reach the configured limit. Only a complete
        /// frame is converted. On failure the returned bitmap is a blank 272 × 480, matching the
        /// rotated size of a real capture, and a problem is reported.
        /// </summary>
        private bool Snapshot(out System.Drawing.Bitmap capture)
        {
            Smp2Commands.Reply answer = null;
			int current_row = 0, error_count = 0;
            byte[] pixel_info = new byte[LCD_WIDTH_PX * LCD_HEIGHT_PX * LCD_BYTES_PER_PIXEL];
            bool is_success = false;
            capture = null;
            int max_nops_needed = 25;

            while (this._comms.is_connected &&
                    error_count < Smp.Properties.Settings.Default.SNAPSHOT_MAX_ERRORS &&
                    current_row < LCD_HEIGHT_PX)
            {
                // -- Calculate the number of requested rows, so we don't request one too many rows. --
                int num_rows = Math.Min (max_nops_needed, LCD_HEIGHT_PX - current_row);

                if (GetScreenPixels(current_row, num_rows, pixel_info, ref answer))
                {
                    // The next request starts where the device says this chunk ended, so a reply
                    // with fewer rows than asked for is continued rather than skipped.
                    current_row = ((Smp2Commands.ReplySnapshot)answer).start_row + ((Smp2Commands.ReplySnapshot)answer).num_rows;
                }
                else
                {
                    ++error_count;
                    max_nops_needed = Math.Max(max_nops_needed - 10, 5);
                }
            }
            is_success = false;
            if (   (current_row >= LCD_HEIGHT_PX)
                && SwapColorInfoBgrToRgb(pixel_info))
            {
                try
                {
                    // The array is pinned so the Bitmap can read pixels through a raw pointer; the
                    // stride is 2 × 480 = 960 bytes per row.
                    GCHandle pinnedArray = GCHandle.Alloc(pixel_info, GCHandleType.Pinned);
                    IntPtr pointer = pinnedArray.AddrOfPinnedObject();

                    capture = new System.Drawing.Bitmap (
                        LCD_WIDTH_PX,
                        LCD_HEIGHT_PX,
                        LCD_BYTES_PER_PIXEL * LCD_WIDTH_PX,
                        System.Drawing.Imaging.PixelFormat.Format16bppArgb1555,
                        pointer);

                    // The raw frame is 480 wide and 272 tall; rotating by 90 degrees gives a 272 ×
                    // 480 image.
                    capture.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                    pinnedArray.Free();
                    is_success = true;
                }
                catch { }
            }
            if (!is_success)
            {
                capture = new System.Drawing.Bitmap(LCD_HEIGHT_PX, LCD_WIDTH_PX);
                Utils.ExceptionUtils.ReportProblem(new Exception("LCD.Snapshot: couldn't get full image."));
            }
            return is_success;
        }//..Snapshot()


        /// <summary>
        /// Copies the reply's pixel bytes into the frame buffer at the start of first_row, 960
        /// bytes per row, so row 25 starts at byte 24,000. A failed transaction, a wrong reply
        /// type, or a copy past the buffer end returns false.
        /// </summary>
        private bool GetScreenPixels(int first_row, int num_rows, byte [] pixel_info_out, ref Smp2Commands.Reply answer)
        {
            Int32 num_bytes_to_receive;
            bool ret = false;
            Smp2Commands.ReplySnapshot snapshot_reply;

            if (this._comms.DoTransactionBlocking(new Smp2Commands.CommandSnapshot(first_row, num_rows), ref answer)
                && answer.GetTypedResult<Smp2Commands.ReplySnapshot>(out snapshot_reply))
            {
                try
                {
                    // Start processing information.
                    num_bytes_to_receive = snapshot_reply.pixel_bytes.Length;
                    Array.Copy(snapshot_reply.pixel_bytes, 0, pixel_info_out, first_row * LCD_WIDTH_PX * LCD_BYTES_PER_PIXEL, num_bytes_to_receive);
                    ret = true;
                }
                catch { }
            }
            return ret;
        }


        /// <summary>
        /// Treats each even byte as the low half and the next as the high half of a 16-bit pixel.
        /// It swaps the 5-bit fields at bits 0–4 and 10–14, keeping bits 5–9 and the top bit.
        /// High-byte bits 2–6 move to low-byte bits 0–4, and low-byte bits 0–4 move to high-byte
        /// bits 2–6. Odd-length input is left untouched and returns false.
        /// </summary>
        private bool SwapColorInfoBgrToRgb(byte[] image_bytes)
        {
            bool is_success = false;

            if (image_bytes.Length % 2 == 0)
            {
                for (int byte_index = 0; byte_index < image_bytes.Length; byte_index+=2)
                {
                    byte byte1 = image_bytes[byte_index],
                         byte2 = image_bytes[byte_index + 1];
                    byte temp_swap1, temp_swap2, temp_swap3;

                    // [show]: BGR 5,5,5
                    //           VVGRRRVB

                    // Convert to: RGB, i.e. BGR <-> RGB
                    temp_swap1 = 0x7C;
                    temp_swap2 = (byte)(temp_swap1 & byte2);
                    temp_swap2 >>= 2;

                    temp_swap1 = 0x1F;
                    temp_swap3 = (byte)(temp_swap1 & byte1);
                    temp_swap1 = 0x83;
                    byte2 = (byte)(temp_swap1 & byte2);
                    temp_swap3 <<= 2;
                    byte2 |= temp_swap3;

                    temp_swap1 = 0xE0;
                    byte1 = (byte)(temp_swap1 & byte1);
                    byte1 |= temp_swap2;

                    image_bytes[byte_index] = byte1;
                    image_bytes[byte_index + 1] = byte2;
                }
                is_success = true;
            }
            return is_success;
        }//..SwapColorInfoBgrToRgb()


        #region Comms int. & SMP LCD device commands

        // -- LCD communication helpers --
        private void RetrieveModelNonBlocking()
        {
            // Nonblocking; the reply is parsed by op_GetLcdInfoOpComplete.
            RunOperationNonBlocking(new Smp2Commands.CommandLcdInfoGet(),
                                          new EventHandler<DeviceOperationEventArgs>(op_GetLcdInfoOpComplete));
        }

        private bool IsValidModel (LCD.Model model)
        {
            // IsDefined rejects numbers outside the enum, so a reported value of 7 is invalid, as
            // is Unknown itself.
            return System.Enum.IsDefined(typeof(LCD.Model), model) && (model != Model.Unknown);
        }


        // -- LCD info (device) --
        protected void ParseNewLcdInfo(DeviceOperationEventArgs event_args)
        {
            Smp2Commands.ReplyLcdInfoGet answ;
            // A missing or out-of-range reply resets the model to Unknown, and the update event is
            // raised in every case.
            if (!event_args.answer.GetTypedResult<Smp2Commands.ReplyLcdInfoGet>(out answ))
            {
                _model = Model.Unknown;
            }
            else if (IsValidModel((Model)answ.lcd_model))
            {
                _model = (LCD.Model)answ.lcd_model;
            }
            else
            {
                _model = Model.Unknown;
            }
            this.RaiseDataUpdatedEvent();
        }
        #endregion Comms int. & SMP LCD device commands

        #endregion Instance Private Methods

        #region Event Handlers

        /// <summary>
        /// Any completion, successful or not, reboots the device; the reply is not checked.
        /// </summary>
        protected void op_SetModelComplete(object sender, DeviceOperationEventArgs event_args)
        {
            _smp2.system.RebootNonBlocking();
        }


        protected void op_GetLcdInfoOpComplete(object sender, DeviceOperationEventArgs event_args)
        {
            ParseNewLcdInfo(event_args);
        }

        /// <summary>
        /// A disconnect clears the model at once; every other status re-reads it from the device.
        /// </summary>
        private void comms_OnConnectionStateChanged(object sender, ConnectionEventArgs e)
        {
            if (e.conn_status == ConnectionEventArgs.Status.Disconnected)
            {
                _model = Model.Unknown;
                RaiseDataUpdatedEvent();
            }
            else
            {
                RetrieveModelNonBlocking();
            }
        }


        #endregion Event Handlers
    }// ..class LCD
}

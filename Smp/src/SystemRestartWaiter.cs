using System;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using Smp2Commands;
using Utils;

namespace Smp
{
	/// <summary>
	/// Detects a device restart as a disconnect, then a reconnect, then valid system info, all
	/// within the timeout.
	/// </summary>
	internal class SystemRestartWaiter
	{
		public SystemRestartWaiter(Communications comms, Sys sys)
		{
			_comms = comms;
			_sys = sys;
		}

		/// <summary>
		/// Waits for the device to disconnect and then reconnect.
		/// It will return after the timeout if it doesn't disconnect
		/// and reconnect during the timeout period.
		/// </summary>
		/// <returns>True if the device rebooted, false otherwise.</returns>
		public bool WaitBlocking(int timeout_sec)
		{
			Stopwatch cleanup_time = new Stopwatch();

			bool disconnect_detected = false;
			bool reconnect_detected = false;
			System.Timers.Timer timeout_timer;

			// A negative timeout is treated as zero.
			timeout_sec = Math.Max(0, timeout_sec);

			// The interval is in milliseconds; a 30 s timeout gives 30000.
			timeout_timer = new System.Timers.Timer(Math.Max(1, timeout_sec * 1000));
			timeout_timer.Elapsed += OnTimeoutTimerTick;
			timeout_timer.AutoReset = false;		// one-shot
			_timeout_hit = false;

			// If device already disconnected, consider it here.
			disconnect_detected = !_comms.is_connected;

			// Starting the event already set when disconnected lets the first wait pass
			// immediately.
			using (_comms_off = new AutoResetEvent(disconnect_detected))
			{
				using (_comms_on = new AutoResetEvent(false))
				{
					cleanup_time.Start();
					// Subscribe before waiting so that a state change cannot be missed between the
					// check and the wait.
					_comms.OnConnectionStateChanged +=
						_comms_OnConnectionStateChanged_WaitingForRestart;
					timeout_timer.Enabled = true;

					// If we know we're connected, wait for a disconnect first.
					if (_comms.is_connected)
					{
						DebugUtils.Trace("SystemRestartWaiter - Waiting for disconnection");
						// Waits with no limit; the timer tick sets both events so that this wait
						// always ends.
						_comms_off.WaitOne();
					}
					else
					{
						DebugUtils.Trace("SystemRestartWaiter - Device already disconnected");
					}

					disconnect_detected = !_comms.is_connected;

					// Now wait for the reconnect
					_comms_on.Reset();

					if (! _timeout_hit)
					{
						DebugUtils.Trace("SystemRestartWaiter - Waiting for reconnection");
						_comms_on.WaitOne();
					}

					// Reads the live connection state, because a timeout tick also wakes the wait.
					reconnect_detected = _comms.is_connected;

					timeout_timer.Enabled = false;
					_comms.OnConnectionStateChanged -=
						_comms_OnConnectionStateChanged_WaitingForRestart;

					if (disconnect_detected && reconnect_detected)
					{
						DebugUtils.Trace("SystemRestartWaiter - Out by timeout");
					}

					// A disconnect followed by a connect indicates a system restart.
					// There is a qualifier, however.  It is possible that the device
					// got really busy doing something, and we were unable to talk to it
					// during the timeout window.  In that case, we will still have a
					// disconnect/connect cycle, but we were *not* able to discover the
					// sys_info.
					//
					// So the test for a reboot is:
					//    We did disconnect, and
					//    We did reconnect, and
					//    We were able to discover the sys info
					if (disconnect_detected && reconnect_detected)
					{
						// If we still have some timeout left, wait until we detect
						// that the sys_info is available.
						int modified_timeout_msec =
							Math.Max(500, (int)(timeout_sec * 1000 - cleanup_time.ElapsedMilliseconds));

						if (modified_timeout_msec > 0)
						{
							Waiter.WaitForConditionWithTimeout(
								SysInfoIsValid, modified_timeout_msec);
						}
					}
				}
			}

			// The handlers null-check these fields, so a late event after disposal is ignored.
			_comms_off = null;		// Delete threading objects.
			_comms_on = null;

			// All three conditions are needed; a busy device can drop and reconnect without having
			// rebooted.
			bool device_restarted = disconnect_detected &&
				reconnect_detected &&
				_sys.info_is_valid;

			if (device_restarted)
			{
				DebugUtils.Trace("SystemRestartWaiter - Reboot detected");
			}
			else
			{
				DebugUtils.Trace("SystemRestartWaiter - Failed to detect reboot");
			}

			return device_restarted;
		}


		private bool SysInfoIsValid()
		{
			return _sys.info_is_valid;
		}

		private void _comms_OnConnectionStateChanged_WaitingForRestart(
			object sender, ConnectionEventArgs event_args)
		{
			if (event_args.conn_status == ConnectionEventArgs.Status.Connected)
			{
				if (_comms_on != null)
				{
					_comms_on.Set();
				}
			}
			else if (event_args.conn_status == ConnectionEventArgs.Status.Disconnected)
			{
				if (_comms_off != null)
				{
					_comms_off.Set();
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread; the flag keeps the reconnect wait from being entered after
		/// the timeout.
		/// </summary>
		private void OnTimeoutTimerTick(object source, ElapsedEventArgs e)
		{
			_timeout_hit = true;

			// unblock the infinite WaitOne calls if necessary.
			if (_comms_off != null)
			{
				_comms_off.Set();
			}
			if (_comms_on != null)
			{
				_comms_on.Set();
			}
		}

		private Communications _comms;
		private Sys _sys;
		private AutoResetEvent _comms_off;
		private AutoResetEvent _comms_on;
		private bool _timeout_hit;
	}
}

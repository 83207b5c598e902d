using System;
using System.Collections.Generic;
using System.Linq;
using Smp2Commands;
using Utils;

namespace Smp
{
	/// <summary>
	/// Wraps measurement commands and queries sent over the shared serial link; the stored database
	/// object is not used by the methods here.
	/// </summary>
	public class Measures
	{
		// Construct a measures instance, given the comms and db objects.
		public Measures(Database db, Communications comms)
		{
			_comms = comms;
			_db = db;
		}

		// Blocking function that simply waits until the sample engine is stopped.
		public bool WaitForSampleEngineToStopBlocking(int timeout_msec=5000)
		{
			return WaitForSampleEngineDesiredStateBlocking(false, timeout_msec);
		}
		// Blocking function that simply waits until the sample engine is running.
		public bool WaitForSampleEngineToStartBlocking(int timeout_msec=5000)
		{
			return WaitForSampleEngineDesiredStateBlocking(true, timeout_msec);
		}

		/// <summary>
		/// Returns false when no typed status reply arrived; is_running is then left false, so
		/// callers must check the return value before trusting it.
		/// </summary>
		public bool GetSampleEngineRunningStateBlocking(out bool is_running, int timeout_msec=2000)
		{
			bool measure_state_available = false;
			DeviceOperation cmd_ask = new DeviceOperation(
				new CommandMeasureStatus(timeout_msec),
				_comms);

			is_running = false;	// by default

			ReplyMeasureStatus measure_status;
			DeviceOperationEventArgs event_args = cmd_ask.RunBlocking();
			if (event_args.answer.GetTypedResult<ReplyMeasureStatus>(
				out measure_status))
			{
				measure_state_available = true;

				if (measure_status.sample_engine_running)
				{
					is_running = true;
				}
			}

			return measure_state_available;
		}

		/// <summary>
		/// Success requires the reply to echo the same id, so a reply for another measure counts as
		/// a failure.
		/// </summary>
		public bool DeleteBlocking(long id, int timeout_msec=30000)
		{
			bool success = false;
			DeviceOperation delete_op = new DeviceOperation(
				new CommandDeleteMeasure(id, timeout_msec), _comms);

			ReplyDeleteMeasure reply_delete;
			DeviceOperationEventArgs e = delete_op.RunBlocking();
			if (e.answer.GetTypedResult<ReplyDeleteMeasure>(out reply_delete))
			{
				if (reply_delete.measure_id == id)
				{
					success = true;
				}
			}

			return success;
		}

		/// <summary>
		/// on_finished may be null; the result is reported only through that delegate.
		/// </summary>
		public void DeleteNonBlocking(long id, int timeout_msec=30000,
			EventHandler<DeviceOperationEventArgs> on_finished=null)
		{
			DeviceOperation delete_op = new DeviceOperation(
				new CommandDeleteMeasure(id, timeout_msec), _comms);

			delete_op.AddOnOpCompleteDelegate(on_finished);

			delete_op.RunNonBlocking();
		}


		/// <summary>
		/// id stays -1 whenever false is returned.
		/// </summary>
		public bool GetLastMeasureIdBlocking(out long id, int timeout_msec=5000)
		{
			bool success = false;
			id = -1;

			QueryOp query = new QueryOp(
				"SELECT MAX(id) AS max_id FROM Measures",
				timeout_msec,
				_comms,
				typeof(long));

			QueryOpEventArgs args = query.RunBlocking();
			if (args.is_success)
			{
				// The first cell is read as a string; anything that does not parse as a long, such
				// as a max over an empty table, yields false.
				long parsed_id;
				if (long.TryParse(Convert.ToString(args.data.Rows[0][0]), out parsed_id))
				{
					id = parsed_id;
					success = true;
				}
			}

			return success;
		}

		/// <summary>
		/// Collects ids in ascending order, 100 per query. Rows that do not parse are skipped but
		/// still advance the offset.
		/// </summary>
		public bool GetAllMeasureIds(out List<long> measure_ids, int timeout_msec=30000)
		{
			bool success;
			int current_batch_nb_ids;
			long current_id;

			int nb_ids_already_collected = 0;
			QueryOpEventArgs page_result;
			DateTime operation_start = DateTime.Now;
			double elapsed_msec;

			measure_ids = new List<long>();

			// Batch queries of 100 ids, and use LIMIT cmd to collect all ids.
			do
			{
				success = false;
				current_batch_nb_ids = 0;
				// With 200 ids already collected, the query ends with "LIMIT 200,100".
				QueryOp query = new QueryOp("SELECT id FROM Measures ORDER BY id ASC"
					+ " LIMIT " + nb_ids_already_collected + "," + 100,
					timeout_msec,
					_comms);

				page_result = query.RunBlocking();
				if (page_result.is_success)
				{
					success = true;

					// Update nb of ids collected
					nb_ids_already_collected += page_result.data.Rows.Count;
					current_batch_nb_ids = page_result.data.Rows.Count;

					// Add current batch of ids to list
					for (int i = 0; i < current_batch_nb_ids; i++)
					{
						if (long.TryParse((string)page_result.data.Rows[i][0], out current_id))
						{
							measure_ids.Add(current_id);
						}
					}
				}
				elapsed_msec = (DateTime.Now - operation_start).TotalMilliseconds;
			}	// ... while batch is 100, there might be more ids to collect, move to next batch
			// A batch shorter than 100 means the table is exhausted. A failed query also stops the
			// loop, leaving the ids gathered so far in the list.
			while (success && current_batch_nb_ids == 100 &&
				elapsed_msec > 0);

			// A negative elapsed time means the system clock went backwards; the partial list is
			// then discarded.
			if (elapsed_msec < 0)
			{
				measure_ids.Clear();
				success = false;	// reject op, we lost all ids collected !
			}

			return success;
		}	// End of GetAllMeasureIds



		/// <summary>
		/// Polls the status until it matches, the overall timeout expires, or three status queries
		/// fail.
		/// </summary>
		private bool WaitForSampleEngineDesiredStateBlocking(bool we_want_engine_on,
			int timeout_msec=5000)
		{
			bool measure_is_running = !we_want_engine_on;

			// Duration of this function is obviously bounded by 
			// timeout_msec but we use 3 tries for performance
			int retries_nb = 3;
			Waiter timer_wait = new Waiter(timeout_msec);

			// Wait until we get IS_RUNNING status
			do
			{
				// Each query is capped at 2000 ms and never outlasts the time remaining.
				if (GetSampleEngineRunningStateBlocking(out measure_is_running,
					(int)Math.Min(timer_wait.msecs_left, 2000)))
				{
					if (measure_is_running != we_want_engine_on)
					{
						// Pauses for 500 ms between polls when a status was received but is not
						// yet the one wanted.
						timer_wait.WaitForMs(500);
					}
				}
				else
				{
					measure_is_running = !we_want_engine_on;
					// Only failed queries use up a retry, so a reachable engine that stays in the
					// wrong state is bounded by the timeout alone.
					retries_nb -= 1;
				}
			} while (measure_is_running != we_want_engine_on
				&& !timer_wait.hit && retries_nb > 0);

			return measure_is_running == we_want_engine_on;
		}



		// Attributes
		protected Communications _comms;
		protected Database _db;
	}
}

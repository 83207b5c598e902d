/*
 * Event data carrying one flag that tells handlers whether a transaction is in progress.
 */
using System;

namespace Smp
{
    public class TransactionStateChangedEventArgs : EventArgs
    {
        public bool in_progress;

		public TransactionStateChangedEventArgs(bool transaction_in_progress)
		{
			in_progress = transaction_in_progress;
		}
    }
}

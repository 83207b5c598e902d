using System;
using System.Collections.Generic;
using System.Threading;

namespace Utils
{
    /// <summary>
    /// A lock that at most max_count threads may hold at once. Exit by a thread that does not
    /// hold it throws SynchronizationLockException.
    /// </summary>
    public class LockLimitedQueue
    {
        private readonly SemaphoreSlim _slots;
        private readonly List<int> _holders = new List<int>();

        public LockLimitedQueue(int max_count)
        {
            _slots = new SemaphoreSlim(max_count, max_count);
        }

        /// <summary>Waits up to timeout_ms for a free slot; false when none came free.</summary>
        public bool TryEnter(int timeout_ms)
        {
            if (!_slots.Wait(timeout_ms))
                return false;
            lock (_holders)
                _holders.Add(Thread.CurrentThread.ManagedThreadId);
            return true;
        }

        public void Exit()
        {
            lock (_holders)
            {
                if (!_holders.Remove(Thread.CurrentThread.ManagedThreadId))
                    throw new SynchronizationLockException("LockLimitedQueue.Exit: the calling thread does not hold the lock.");
            }
            _slots.Release();
        }
    }
}

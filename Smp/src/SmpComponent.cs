using System;

namespace Smp
{
    /// <summary>
    /// Represents a hardware component of the Smp device that can be controlled
    /// Functionally it encapsulates its state and operations like load, refresh, etc.
    /// </summary>
    public class SmpComponent : DataUpdater
    {
        protected Communications _comms;
        public Communications comms { get { return _comms; } }

        internal SmpComponent(Communications comms)
        {
            _comms = comms;
        }

        /// <summary>
        /// The library delegate is subscribed before the user delegate, so internal state is
        /// updated before the user is notified.
        /// </summary>
        protected void RunOperationNonBlocking(Smp2Commands.Command cmd, EventHandler<DeviceOperationEventArgs> on_complete_library_delegate = null, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate = null)
        {
            // Prepares and subscribes to two callbacks. First one to update internal values and second one that is notifying end of operation
            var op = PrepareOperation(cmd, on_complete_library_delegate, on_complete_user_delegate);
            op.RunNonBlocking();
        }

        /// <summary>
        /// The completion delegates are subscribed here, but DeviceOperation.RunBlocking does not
        /// raise OnOperationComplete, so on this path neither delegate is invoked.
        /// </summary>
        protected void RunOperationBlocking(Smp2Commands.Command cmd, EventHandler<DeviceOperationEventArgs> on_complete_library_delegate, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate)
        {
            // Prepares and subscribes to two callbacks. First one to update internal values and second one that is notifying end of operation
            var op = PrepareOperation(cmd, on_complete_library_delegate, on_complete_user_delegate);
            op.RunBlocking(); // Blocking operation
        }

        /// <summary>
        /// Null delegates are skipped, so either or both callbacks may be omitted.
        /// </summary>
        private void SubscribeOnCompleteDelegates(DeviceOperation op, EventHandler<DeviceOperationEventArgs> on_complete_library_delegate, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate)
        {
            if (op != null)
            {
                if (on_complete_library_delegate != null)
                {
                    op.OnOperationComplete += on_complete_library_delegate.Invoke;
                }

                if (on_complete_user_delegate != null)
                {
                    op.OnOperationComplete += on_complete_user_delegate.Invoke;
                }
            }
        }

        /// <summary>
        /// Each call builds a new DeviceOperation, so subscriptions never carry over between
        /// commands.
        /// </summary>
        private DeviceOperation PrepareOperation(Smp2Commands.Command cmd, EventHandler<DeviceOperationEventArgs> on_complete_library_delegate, EventHandler<DeviceOperationEventArgs> on_complete_user_delegate)
        {
            var op = new DeviceOperation(cmd, _comms);
            SubscribeOnCompleteDelegates(op, on_complete_library_delegate, on_complete_user_delegate);
            return op;
        }
    }
}

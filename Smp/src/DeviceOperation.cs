/*
 * Wraps one SMP command and its channel so the transaction can run either on the calling thread or
 * on a dedicated thread that reports the reply through OnOperationComplete. Both paths pass the
 * shared _answer field by reference to DoTransactionBlocking. Both substitute an empty Reply when
 * there is no channel, the transaction fails or no answer arrives, so consumers always get a Reply
 * object. Handlers should be subscribed before RunNonBlocking, because the event is raised once
 * when the worker thread finishes.
 */
using System;
using Smp2Commands;
using Utils;
using System.Threading;

namespace Smp
{
    /// <summary>
    /// This class implements logic for asynchronous execution of any SMP operation
    /// </summary>
    public class DeviceOperation
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="comms">communications channel. Use null for simulation</param>
        public DeviceOperation(Command cmd, Communications comms)
        {
            _answer = null;
            _cmd = cmd;
            _comms = comms;
        }

        /// <summary>
        /// Class destructor
        /// </summary>
        ~DeviceOperation()
        {
            try
            {
                if (_thread != null && _thread.IsAlive)
                {
                    // A worker thread that is still running is aborted at finalization, and any
                    // exception from the abort is reported instead of escaping the finalizer.
                    _thread.Abort();
                }
            }
            catch (Exception ex)
            {
                ExceptionUtils.ReportProblem(ex);
            }
        }

        public void RunNonBlocking()
        {
            // Clearing the previous reply first lets DoOperation's null check catch a transaction
            // that reports success without setting an answer.
            _answer = null;
            _thread = new Thread(new ThreadStart(DoOperation));
            // A foreground thread keeps the process alive until the transaction and the completion
            // handlers have finished.
            _thread.IsBackground = false;
            _thread.Start(); //Operation that follows is non-blocking. Sequential execution
        }

        public DeviceOperationEventArgs RunBlocking()
        {
            DeviceOperationEventArgs event_args;

            // Same transaction as DoOperation but on the caller's thread, handing the outcome back
            // as the return value instead of raising OnOperationComplete.
            if ((_comms != null) && _comms.DoTransactionBlocking(_cmd, ref _answer) && (_answer != null))
            {
                event_args = new DeviceOperationEventArgs(_answer);
            }
            else
            {
                event_args = new DeviceOperationEventArgs(new Reply());
            }
            return event_args;
        }

        public void AddOnOpCompleteDelegate(EventHandler<DeviceOperationEventArgs> handler)
        {
            if (handler != null)
            {
                // Null handlers are ignored; each non-null one is added through its Invoke method,
                // so adding the same handler twice makes it run twice.
                OnOperationComplete += handler.Invoke;
            }
        }

        /// <summary>
        /// Delegate for operation complete event
        /// </summary>
        public event EventHandler<DeviceOperationEventArgs> OnOperationComplete;

        private void DoOperation()
        {
            // Short-circuiting skips the transaction entirely when there is no channel; any of the
            // three failure cases replaces the answer with an empty Reply.
            if ((_comms == null) || !_comms.DoTransactionBlocking(_cmd, ref _answer) || (_answer == null))
            {
                _answer = new Reply();
            }
            // Raised from the worker thread with either the device reply or the empty substitute.
            OnOperationComplete.SafeInvoke(this, new DeviceOperationEventArgs(_answer));
        }

        protected Smp2Commands.Reply _answer;
        protected Smp2Commands.Command _cmd;
        protected Communications _comms;
        protected Thread _thread;
    }//DeviceOperation
}//Smp

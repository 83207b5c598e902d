using System;

namespace Smp
{
    /// <summary>
    /// Payload of Communications.OnConnectionStateChanged.
    /// </summary>
    public class ConnectionEventArgs : EventArgs
    {
        public enum Status
        {
            Connected, Disconnected,
            DISCONNECTED = Disconnected
        }

        public Status conn_status { get; private set; }
        /// <summary>Port of the connection; empty on a disconnect.</summary>
        public string port_name { get; private set; }

        public ConnectionEventArgs(Status status, string port_name)
        {
            conn_status = status;
            this.port_name = port_name;
        }
    }
}

/*
 * Carries the serial port and byte buffer for one asynchronous I/O operation, with ptr counting
 * the bytes filled so far and data_str decoding them as ASCII.
 */
using RJCP.IO.Ports;
using Smp.Properties;

namespace Smp
{
    /// <summary>
    /// This class will contain information that will be captured
    /// during Asynchronous IO Ops on a serial port. 
    /// </summary>
    internal class CommsSerialPortAsyncOpState
    {
        public readonly SerialPortStream SerialPort;

        public readonly byte[] data_bytes;
        /// <summary>
        /// data_str reads only the first ptr bytes, so ptr must not exceed the buffer length.
        /// </summary>
        public int ptr;
        
        public string data_str
        {
            get
            {
                string ret = string.Empty;
                if (data_bytes != null && ptr > 0)
                {
                    // .NET ASCII decoding turns bytes above 127 into '?'.
                    ret = System.Text.Encoding.ASCII.GetString(data_bytes, 0, ptr);
                }
                return ret;
            }
        }

        public CommsSerialPortAsyncOpState(SerialPortStream serial_port)
        {
            SerialPort = serial_port;            
            data_bytes = new byte[Settings.Default.SERIAL_IN_BUFFER_SIZE];
        }

        public CommsSerialPortAsyncOpState(SerialPortStream serial_port_, byte[] buffer_)
        {
            SerialPort = serial_port_;
            data_bytes = buffer_;
        }
    }
}

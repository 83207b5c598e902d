/*
 * Turns commands for the board's updater program into the hex text sent over the comms link. A
 * command holds an id from CmdId, an enum the reply parser also uses to choose reply types, and a
 * payload that is never null. ToString lays the frame out as described below and ends it with an
 * additive checksum of every byte before it.
 */
using System;
using System.Linq;
using System.Text;

namespace Smp.ExpBoard
{
    internal class ExpBoardUpdaterCmd
    {
        public enum CmdId
        {
            /// <summary>
            /// INVALID takes the next value, 5, and marks commands or replies with no known id.
            /// </summary>
            ERROR = 0x01, PING = 0x02, WRITE = 0x03, READ = 0x04, INVALID
        };

        const string CMD_START = "C";

        
        /* STRUCT
         * C + id_1byte + data_lenght_2bytes + data + CRC
         * 
         * Descr.:
         * The checksum is calculated by adding all the bytes from beginning to end, modulo 256 (in other words, 8-bit overflow = (0xFF+1) = 0x00)
        */

        private CmdId _id = CmdId.INVALID;
        public CmdId id { get { return _id; } }
        
        private byte[] _payload;
        protected byte[] payload
        {
            get { return _payload; }
            // Assigning null stores an empty array, so ToString can always read _payload.Length.
            set
            {
                if (value != null)
                {
                    _payload = value;
                }
                else
                {
                    _payload = new byte[0];
                }
            }
        }

        protected ExpBoardUpdaterCmd(CmdId id)
        {
            this._id = id;
            this.SetPayload(null);
        }

        protected ExpBoardUpdaterCmd(CmdId id, byte[] data)
        {
            this._id = id;
            this.SetPayload(data);
        }

        protected ExpBoardUpdaterCmd(CmdId id, string data) :
            this(id, Encoding.UTF8.GetBytes(data))
        {
        }

        public void SetPayload(byte[] data)
        {
            payload = data;
        }

        public override string ToString()
        {
            byte crc;
            byte[] data;
            StringBuilder hex_string = new StringBuilder();

            crc = 0;

            // Start: ascii char: C
            data = Encoding.UTF8.GetBytes(CMD_START);
            AccumulateCRC(data, ref crc);
            hex_string.Append(BitConverter.ToString(data));

            // Command id: BYTE
            data = new byte[1] { Convert.ToByte((int)_id) };
            AccumulateCRC(data, ref crc);
            hex_string.Append(BitConverter.ToString(data));

            // Payload len: INT16
            if (_payload.Length > Int16.MaxValue)
            {
                // The length is converted through Int16, so a payload over 32767 bytes throws
                // here.
                throw new Exception("Payload too big: protocol defines length as a 16-bit int.");
            }
            data = BitConverter.GetBytes(Convert.ToInt16(_payload.Length));
            if (BitConverter.IsLittleEndian)
            {
                //BitConverter converts a value to little endian, but we need to transfer it big endian
                Array.Reverse(data);
            }
            AccumulateCRC(data, ref crc);
            hex_string.Append(BitConverter.ToString(data));

            // Payload: bytes
            AccumulateCRC(_payload, ref crc);
            hex_string.Append(BitConverter.ToString(_payload));

            // CRC
            data = new byte[1] { crc };
            hex_string.Append(BitConverter.ToString(data));

            // Example: an empty PING frame is 43 02 00 00 followed by checksum 45, returned as
            // "4302000045".
            return (hex_string.ToString().Replace("-", "")).ToUpper();
        }

        /// <summary>
        /// The running sum is passed by ref, so one checksum builds up across the start byte, id,
        /// length and payload.
        /// </summary>
        private void AccumulateCRC(byte[] data, ref byte crc)
        {
            for (int i = 0; i < data.Length; i++)
            {
                crc += data[i];
            }
        }
    }
}

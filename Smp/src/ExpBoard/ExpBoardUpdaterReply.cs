/*
 * Parses hex text returned by the board's updater program into typed reply objects. FromHexString
 * converts the text to bytes, checks the frame layout with FormatIsValid, then chooses a subclass
 * from the id byte. The base constructor extracts the payload and records whether the final
 * checksum byte matches the sum of all the others. Parsing succeeds even with a bad checksum, so
 * callers must check crc_is_valid, as the transaction code does.
 */
using System;
using System.Linq;
using System.Text;
using Smp;
using Utils;
using Smp.ExpBoard;
using Smp.ExpBoard.Exp400k;

namespace Smp.ExpBoard
{
    internal class ExpBoardUpdaterReply
    {
        const string REPLY_START = "R";

        /* STRUCT
         * ´R´ + id_1byte + payload_len_2bytes + payload + CRC
         * 
         * The checksum is calculated by adding all the bytes from beginning to end, modulo 256 (in other words, 8-bit overflow = (0xFF+1) = 0x00)
        */


        // Static top-level methods:
        public static bool FromHexString(string hex_string, out ExpBoardUpdaterReply reply)
        {
            bool success = false;
            reply = null;
            byte[] _bytes;
            byte id;
            UInt16 payload_len;

            if (StringUtils.StringToByteArray(hex_string, out _bytes) && FormatIsValid(_bytes, out id, out payload_len))
            {
                // An id outside the four known ones still gives a reply, of the base type with id
                // INVALID.
                switch ((ExpBoardUpdaterCmd.CmdId)id)
                {
                    case ExpBoardUpdaterCmd.CmdId.ERROR:
                        reply = new ExpBoardUpdaterReplyError(_bytes, payload_len);
                        break;
                    case ExpBoardUpdaterCmd.CmdId.PING:
                        reply = new ExpBoardUpdaterReplyPing(_bytes, payload_len);
                        break;
                    case ExpBoardUpdaterCmd.CmdId.WRITE:
                        reply = new ExpBoardUpdaterReplyWrite(_bytes, payload_len);
                        break;
                    case ExpBoardUpdaterCmd.CmdId.READ:
                        reply = new ExpBoardUpdaterReplyRead(_bytes, payload_len);
                        break;
                    default:
                        reply = new ExpBoardUpdaterReply(ExpBoardUpdaterCmd.CmdId.INVALID, _bytes, payload_len);
                        break;
                }
                success = true;
            }
            return success;
        }


        // Fields and properties
        private ExpBoardUpdaterCmd.CmdId _id = ExpBoardUpdaterCmd.CmdId.INVALID;
        public ExpBoardUpdaterCmd.CmdId id { get { return _id; } }

        private byte[] _bytes;
        
        private byte[] _payload;
        public byte[] payload { get { return _payload; } }

        private bool _crc_is_valid;
        public bool crc_is_valid { get { return _crc_is_valid; } }

        protected bool _parse_error;
        /// <summary>
        /// The base constructor starts _parse_error as false; the field is protected, so subclasses
        /// can flag payloads they fail to decode.
        /// </summary>
        public bool data_is_valid { get { return (crc_is_valid) && (!_parse_error); } }



        // Constructors
        protected ExpBoardUpdaterReply(ExpBoardUpdaterCmd.CmdId id, byte[] bytes, UInt16 payload_len)
        {
            _id = id;
            _bytes = bytes;
            _parse_error = false;

            if (payload_len == 0)
            {
                _payload = new byte[0];
            }
            else
            {
                // Example: 8 bytes with payload_len 3 skip the first 4 and take bytes 4 to 6,
                // leaving the last byte as the checksum. For frames coming through FromHexString
                // the length is 5 plus payload_len, so this check passes.
                if (bytes.Length > payload_len + 1)
                {
                    /* Exclude the header and the CRC */
                    _payload = bytes.Skip(bytes.Length - 1 - payload_len).ToArray().Take(payload_len).ToArray();
                }
                else
                {
                    throw new Exception("Invalid byte array received. It is not a valid response.");
                }
            }

            _crc_is_valid = CrcIsValid(bytes);
        }



        // Static methods
        static bool CrcIsValid(byte[] bytes)
        {
            // Sums every byte except the last in 8-bit arithmetic and compares the result with the
            // last byte; arrays of one byte or fewer are invalid.
            byte calc_crc = 0;
            bool is_valid = false;

            if (bytes.Length > 1)
            {
                for (int i = 0; i < bytes.Length - 1; i++)
                {
                    calc_crc += bytes[i];
                }
                is_valid = calc_crc == bytes[bytes.Length - 1];
            }
            return is_valid;
        }

        static bool FormatIsValid(byte[] bytes, out byte id, out UInt16 payload_len)
        {
            byte[] start_bytes;
            int start_bytes_len;
            bool validated = false;
            byte[] payload_bytes;
            int current_index = 0;

            payload_len = 0;
            id = 0;

            // Five bytes is the smallest frame: one start byte, the id, two length bytes and the
            // checksum, as in "5202000054" for an empty PING reply.
            if ((bytes != null) && (bytes.Length >= 5))
            {
                /* check fixed section */
                start_bytes = Encoding.UTF8.GetBytes(REPLY_START);
                validated = start_bytes.Length > 0;
                start_bytes_len = 0;
                while (validated && (start_bytes_len < start_bytes.Length))
                {
                    if (current_index < bytes.Length)
                    {
                        validated = start_bytes[start_bytes_len] == bytes[current_index++];
                        start_bytes_len++;
                    }
                    else
                    {
                        validated = false;
                    }
                }

                if (validated)
                {
                    /* next byte: the ID of the command: */
                    id = (byte)bytes[current_index++];

                    /* check the next two bytes: the payload length: */
                    payload_bytes = new byte[2];
                    payload_bytes[0] = bytes[current_index++];
                    payload_bytes[1] = bytes[current_index++];
                    // The length bytes arrive big-endian, so they are reversed on little-endian
                    // hosts before conversion.
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(payload_bytes);
                    }
                    // Extra or missing bytes make the total differ from 5 + payload_len, and the
                    // frame is rejected.
                    payload_len = (UInt16)BitConverter.ToUInt16(payload_bytes, 0);

                    /* check length matches */
                    validated = (5 + payload_len) == bytes.Length;
                }
            }
            return validated;
        }
    }
}

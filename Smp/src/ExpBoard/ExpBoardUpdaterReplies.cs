using System;
using System.Text;

namespace Smp.ExpBoard
{
    /// <summary>
    /// Error reply. Payload: the error text (ASCII).
    /// </summary>
    internal class ExpBoardUpdaterReplyError : ExpBoardUpdaterReply
    {
        public string msg { get; private set; }

        public ExpBoardUpdaterReplyError(byte[] bytes, UInt16 payload_len)
            : base(ExpBoardUpdaterCmd.CmdId.ERROR, bytes, payload_len)
        {
            msg = Encoding.ASCII.GetString(payload);
        }
    }

    /// <summary>
    /// Ping reply. Payload: the text the ping carried.
    /// </summary>
    internal class ExpBoardUpdaterReplyPing : ExpBoardUpdaterReply
    {
        public string echo_msg { get; private set; }

        public ExpBoardUpdaterReplyPing(byte[] bytes, UInt16 payload_len)
            : base(ExpBoardUpdaterCmd.CmdId.PING, bytes, payload_len)
        {
            echo_msg = Encoding.UTF8.GetString(payload);
        }
    }

    /// <summary>
    /// Write reply. Payload: flash address and bytes written (4 bytes each, big-endian).
    /// </summary>
    internal class ExpBoardUpdaterReplyWrite : ExpBoardUpdaterReply
    {
        public int address { get; private set; }
        public int bytes_written { get; private set; }

        public ExpBoardUpdaterReplyWrite(byte[] bytes, UInt16 payload_len)
            : base(ExpBoardUpdaterCmd.CmdId.WRITE, bytes, payload_len)
        {
            if (payload.Length != 8)
            {
                _parse_error = true;
            }
            else
            {
                address = ExpBoardUpdaterBytes.GetBigEndian(payload, 0);
                bytes_written = ExpBoardUpdaterBytes.GetBigEndian(payload, 4);
            }
        }
    }

    /// <summary>
    /// Read reply. Payload: the bytes read.
    /// </summary>
    internal class ExpBoardUpdaterReplyRead : ExpBoardUpdaterReply
    {
        public byte[] bytes { get { return payload; } }

        public ExpBoardUpdaterReplyRead(byte[] bytes, UInt16 payload_len)
            : base(ExpBoardUpdaterCmd.CmdId.READ, bytes, payload_len)
        {
        }
    }
}

namespace Smp.ExpBoard
{
    /// <summary>
    /// 32-bit big-endian fields of the updater frames, like their 16-bit length field.
    /// </summary>
    internal static class ExpBoardUpdaterBytes
    {
        public static void PutBigEndian(byte[] bytes, int index, int value)
        {
            bytes[index] = (byte)(value >> 24);
            bytes[index + 1] = (byte)(value >> 16);
            bytes[index + 2] = (byte)(value >> 8);
            bytes[index + 3] = (byte)value;
        }

        public static int GetBigEndian(byte[] bytes, int index)
        {
            return (bytes[index] << 24) | (bytes[index + 1] << 16) | (bytes[index + 2] << 8) | bytes[index + 3];
        }
    }
}

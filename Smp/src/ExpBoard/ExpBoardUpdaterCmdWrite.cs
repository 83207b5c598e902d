namespace Smp.ExpBoard
{
    /// <summary>
    /// Write command. Payload: flash address (4 bytes, big-endian) followed by the data.
    /// </summary>
    internal class ExpBoardUpdaterCmdWrite : ExpBoardUpdaterCmd
    {
        public ExpBoardUpdaterCmdWrite(int address, byte[] data)
            : base(CmdId.WRITE)
        {
            byte[] payload = new byte[4 + data.Length];
            ExpBoardUpdaterBytes.PutBigEndian(payload, 0, address);
            data.CopyTo(payload, 4);
            SetPayload(payload);
        }
    }
}

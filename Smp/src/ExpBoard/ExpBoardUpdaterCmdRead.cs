namespace Smp.ExpBoard
{
    /// <summary>
    /// Read command. Payload: flash address and byte count (4 bytes each, big-endian).
    /// </summary>
    internal class ExpBoardUpdaterCmdRead : ExpBoardUpdaterCmd
    {
        public ExpBoardUpdaterCmdRead(int address, int length)
            : base(CmdId.READ)
        {
            byte[] payload = new byte[8];
            ExpBoardUpdaterBytes.PutBigEndian(payload, 0, address);
            ExpBoardUpdaterBytes.PutBigEndian(payload, 4, length);
            SetPayload(payload);
        }
    }
}

/*
 * Builds a PING command that carries the message as its UTF-8 payload.
 */
namespace Smp.ExpBoard
{
    internal class ExpBoardUpdaterCmdPing : ExpBoardUpdaterCmd
    {
        public ExpBoardUpdaterCmdPing(string msg)
            : base(CmdId.PING, msg)
        { 
        }
    }
}

/*
 * Requests the blocked executable list for one user by encoding the command code and the User
 * argument, each followed by a semicolon, and sending it through Service.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    class GetBlockedExeListCommand : Command
    {
        public override int
       getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_GET_BLOCKED_EXELIST_CMD);
            buffer.Append(";");
            // The User argument must be stored before the buffer is built.
            buffer.Append(getArgumentForIndex("User"));
            buffer.Append(";");
            return 0;
        }

    public override CommandResponse execute()
    {
        Service ser = Service.Instance;
        return ser.SendCommand(this);
    }

    }
}

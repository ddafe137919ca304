/*
 * Builds a request from the integer value of UI_READ_SET_SYS_ELRANEX_USER_MAP_CMD, a semicolon and
 * the "UserMap" argument. That argument must be set first with setArgument, or getCommandBuffer
 * throws. execute sends the command through the Service singleton.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    class SetSysElranexUserMapCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_READ_SET_SYS_ELRANEX_USER_MAP_CMD);
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("UserMap"));
            return 0;
        }
        public override CommandResponse execute()
        {
            Service service = Service.Instance;
            return service.SendCommand(this);
        }
    }
}

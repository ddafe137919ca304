/*
 * Sends only the command code followed by ';', with no arguments; Service.GetResponse returns the
 * reply text as UsersList and reports success.
 */
using System.Linq;
using System.Text;
using System.Management;

namespace TelroTor
{
    class GetWindowsUsersCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_READ_GET_WINDOWS_USERS_CMD);

            buffer.Append(";");
            
            return 0;
        }
        public override CommandResponse execute()
        {
            Service svc = Service.Instance;
            return svc.SendCommand(this);
        }
    }
}

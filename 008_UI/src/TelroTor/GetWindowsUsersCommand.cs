/*
 * Reads the Windows user list. The command carries no arguments, so its buffer is the command code
 * followed by a semicolon, sent through the shared Service instance.
 */
using System.ServiceProcess;
using System.Text;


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

        public override TelroTor.CommandResponse execute()
        {
            Service serviceInstance = Service.Instance;

            return (serviceInstance.SendCommand(this));
        }
    }
}

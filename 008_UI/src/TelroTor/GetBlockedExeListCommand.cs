/*
 * Builds the request for one user's blocked executable list and sends it through the shared
 * Service instance.
 */
using System.ServiceProcess;
using System.Text;


namespace TelroTor
{
    class GetBlockedExeListCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_GET_BLOCKED_EXELIST_CMD);
            buffer.Append(";");

            // Adds the "User" argument after the command code, so the buffer reads
            // "<code>;<user>;".
            buffer.Append(getArgumentForIndex("User"));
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

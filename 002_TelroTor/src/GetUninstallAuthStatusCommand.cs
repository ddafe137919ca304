/*
 * Builds the request for the uninstall authorisation status: the buffer holds only the command
 * code and a semicolon. execute passes the command to the Service instance.
 */
using System;
using System.Linq;
using System.Text;

namespace TelroTor {
    public class GetUninstallAuthStatusCommand : Command {
        public GetUninstallAuthStatusCommand() { }

        public override int getCommandBuffer(ref StringBuilder buffer) {
            buffer.Append((Int32)ValtedorReadCommand.UI_GET_UNINSTALL_AUTH_STATUS_CMD);
            buffer.Append(";");

            return 0;
        }

        public override CommandResponse execute() {
            Service service = Service.Instance;

            return service.SendCommand(this);
        }
    }
}

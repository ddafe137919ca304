/*
 * Builds the request that lifts executable blocking for one user. The buffer holds the command
 * code, then the User, UserSid and AllowList arguments, each ending in a semicolon. execute hands
 * the command to the Service instance and returns its response.
 */
using System;
using System.Linq;
using System.Text;

namespace TelroTor {
    class AllowExeCommand: Command {
        public AllowExeCommand() {}

        public override int getCommandBuffer(ref StringBuilder buffer) {
            buffer.Append((Int32)ValtedorReadCommand.UI_ALLOW_EXE_CMD);
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("User"));
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("UserSid"));
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("AllowList"));
            buffer.Append(";");

            return 0;
        }

        public override CommandResponse execute() {
            Service service = Service.Instance;

            return service.SendCommand(this);
        }
    }
}

/*
 * Builds the request that enables app blocking: the buffer holds only the command code and a
 * semicolon. execute passes the command to the Service instance.
 */
using System;
using System.Linq;
using System.Text;

namespace TelroTor {
    class EnableAppBlockerCommand: Command {
        public EnableAppBlockerCommand() {}

        public override int getCommandBuffer(ref StringBuilder buffer) {
            buffer.Append((Int32)ValtedorReadCommand.UI_ENABLE_APP_BLOCKER_CMD);
            buffer.Append(";");

            return 0;
        }

        public override CommandResponse execute() {
            Service service = Service.Instance;

            return service.SendCommand(this);
        }
    }
}

/*
 * Builds the request for the child list: the buffer holds only the command code and a semicolon.
 * execute passes the command to the Service instance.
 */
using System;
using System.Linq;
using System.Text;

namespace TelroTor {
    class ChildListCommand: Command {
        public ChildListCommand() {}

        public override int getCommandBuffer(ref StringBuilder buffer) {
            buffer.Append((Int32)ValtedorReadCommand.UI_READ_GET_CHILD_LIST_CMD);
            buffer.Append(";");

            return 0;
        }

        public override CommandResponse execute() {
            Service service = Service.Instance;

            return service.SendCommand(this);
        }
    }
}

using System;
using System.Linq;
using System.Text;

namespace TelroTor {
    public class GetUninstallAuthStatusCommand : Command {
        public GetUninstallAuthStatusCommand() { }

        public override int getCommandBuffer(ref StringBuilder buffer) {
            buffer.Append((Int32)CommandOpcode.GET_CHILD_UNINSTALL_AUTH_STATUS);
            buffer.Append(";");

            return 0;
        }

        public override CommandResponse execute() {
            Service service = Service.Instance;

            return service.SendCommand(this);
        }
    }
}

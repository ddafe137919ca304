using System;
using System.Linq;
using System.Text;

namespace TelroTor {
    class RegisterDeviceCommand: Command {
        public RegisterDeviceCommand() {}

        public override int getCommandBuffer(ref StringBuilder buffer) {
            buffer.Append((Int32)CommandOpcode.REGISTER_DEVICE);
            buffer.Append(";");

            return 0;
        }

        public override CommandResponse execute() {
            Service service = Service.Instance;

            return service.SendCommand(this);
        }
    }
}

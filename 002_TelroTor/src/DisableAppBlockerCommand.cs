using System.Linq;
using System.Text;

namespace TelroTor
{
    class DisableAppBlockerCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append(513.ToString());
            buffer.Append(";");
            return 0;
        }
        public override CommandResponse execute()
        {
            Service service = Service.Instance;
            return service.SendCommand(this);
        }
    }
}

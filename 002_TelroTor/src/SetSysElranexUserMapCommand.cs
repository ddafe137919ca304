using System.Linq;
using System.Text;

namespace TelroTor
{
    class SetSysElranexUserMapCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append(259.ToString());
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("UserMap"));
            return 0;
        }
        public override CommandResponse execute()
        {
            Service service = Service.Instance;
            return service.SendCommand(this);
        }
    }
}

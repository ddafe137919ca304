/*
 * Check-out request with no arguments, passed as-is to the shared Service singleton.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    class CheckOutCommand : Command
    {
        public override CommandResponse execute()
        {
            Service sv = Service.Instance;
            return sv.SendCommand(this);
        }
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            // Only the integer command code and ";" are written; values in mArgList are left out.
            buffer.Append(((int)ValtedorReadCommand.UI_READ_CHECKOUT_CMD).ToString());
            buffer.Append(";");

            return 0;
        }
    }
}

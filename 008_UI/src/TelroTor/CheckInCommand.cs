/*
 * Check-in request with no arguments, sent through the shared Service singleton when executed.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    internal class CheckInCommand : Command
    {
        public override CommandResponse execute()
        {
            Service sv = Service.Instance;
            return sv.SendCommand(this);
        }
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            // Writes the enum's integer value, not its name, then a ";" terminator, and always
            // returns 0.
            buffer.Append(((int)ValtedorReadCommand.UI_READ_CHECKIN_CMD).ToString());
            buffer.Append(";");

            return 0;
        }
    }
}

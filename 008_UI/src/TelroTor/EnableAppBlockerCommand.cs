/*
 * Request to switch the app blocker on, with no arguments, sent through the shared Service
 * singleton.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    class EnableAppBlockerCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            // Writes only the integer command code and a ";" terminator.
            buffer.Append(((int)ValtedorReadCommand.UI_ENABLE_APP_BLOCKER_CMD).ToString());
            buffer.Append(";");

            return 0;
        }

        public override CommandResponse execute()
        {
            Service sv = Service.Instance;
            return sv.SendCommand(this);
        }
    }
}

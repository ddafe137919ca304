/*
 * Command with no arguments whose request text is only the integer value of
 * UI_DISABLE_APP_BLOCKER_CMD followed by a semicolon; execute hands itself to the Service
 * singleton's SendCommand.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    class DisableAppBlockerCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_DISABLE_APP_BLOCKER_CMD);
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

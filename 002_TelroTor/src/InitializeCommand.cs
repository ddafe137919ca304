/*
 * Encodes an initialize request as its numeric command code plus a semicolon and sends it through
 * the shared Service instance.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    class InitializeCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            //Header
            buffer.Append((int)ValtedorReadCommand.UI_INITIALIZE_CMD);
            // The semicolon closes the code field; no arguments follow it.
            buffer.Append(";");
            return 0;
        }

        public override CommandResponse execute()
        {
            Service ser = Service.Instance;
            return ser.SendCommand(this);
        }
    }
}

/*
 * Sends a set-version request made of the command code followed by the V1, V2 and V3 arguments,
 * each closed by a semicolon, through the shared Service instance.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    class SetVersionCommand : Command
    {
        public override int
        getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_SET_VERSION_CMD);
            buffer.Append(";");
            // With V1=1, V2=4 and V3=2 stored, the buffer grows by the code then ;1;4;2; in that
            // order.
            buffer.Append(getArgumentForIndex("V1"));
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("V2"));
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("V3"));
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

/*
 * Builds the dashboard-URL read request as the numeric command code followed by a semicolon, and
 * executes it by passing itself to the shared Service instance.
 */
using System.Text;
using System.Linq;


namespace TelroTor
{
    class GetDashboardUrlCommand : Command
    {
        override public int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_READ_GET_DASHBOARD_URL_CMD);
            buffer.Append(";");
            return 0;
        }

        override public CommandResponse execute()
        {
            Service serv = Service.Instance;
            return serv.SendCommand(this);
        }
    }
}

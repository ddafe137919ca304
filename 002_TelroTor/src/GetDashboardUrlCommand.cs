using System.Text;
using System.Linq;


namespace TelroTor
{
    class GetDashboardUrlCommand : Command
    {
        override public int getCommandBuffer(ref StringBuilder buffer)
        {
            // The request is only the command number followed by a semicolon, and it carries no
            // arguments.
            buffer.Append(268.ToString());
            buffer.Append(";");
            return 0;
        }

        override public CommandResponse execute()
        {
            // The response comes from the shared service instance.
            Service serv = Service.Instance;
            return serv.SendCommand(this);
        }
    }
}

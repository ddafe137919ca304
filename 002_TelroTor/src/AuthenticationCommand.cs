/*
 * Turns login data into a ';'-separated command for the background service and sends it through
 * the Service singleton, which reads back and judges the reply.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    public class AuthenticationCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            // Wire format is the numeric command code, then name,value pairs each ended by ';', in
            // this fixed order, for example
            // code;UserName,u;Password,p;Command,c;Uninstall,x;S2,a;S3,b;
            buffer.Append((int)ValtedorReadCommand.UI_READ_AUTHENTICATION_CMD);

            buffer.Append(";");

            buffer.Append("UserName,");
            buffer.Append(getArgumentForIndex("UserName"));
            buffer.Append(";");

            buffer.Append("Password,");
            buffer.Append(getArgumentForIndex("Password"));
            buffer.Append(";");
	    buffer.Append("Command,");
	    buffer.Append(getArgumentForIndex("Command"));
	    buffer.Append(";");
	    buffer.Append("Uninstall,");
	    buffer.Append(getArgumentForIndex("Uninstall"));
            buffer.Append(";");
            buffer.Append("S2,");
            buffer.Append(getArgumentForIndex("S2"));
            buffer.Append(";");
            buffer.Append("S3,");
            buffer.Append(getArgumentForIndex("S3"));
            buffer.Append(";");
            // Service.SendCommand passes this 0 to the pipe write as the size.
            return 0;
        }
        public override CommandResponse execute()
        {
            Service svc = Service.Instance;
            return svc.SendCommand(this);
        }
    }
}

/*
 * Builds the request that allows executables for a user and sends it through the shared Service
 * instance.
 */
using System.Linq;
using System.Text;
using TelroTor;

namespace TelroTor
{
    class AllowExeCommand : Command
    {

        /// <summary>
        /// Writes the command code, then User, UserSid and AllowList, each ended by a semicolon, as
        /// in "code;user;sid;list;", and always returns 0.
        /// </summary>
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_ALLOW_EXE_CMD);
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("User"));
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("UserSid"));
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("AllowList"));
            buffer.Append(";");
            return 0;
        }

        public override CommandResponse execute()
        {
            Service clientObj = Service.Instance;
            return clientObj.SendCommand(this);
        }
    }
}

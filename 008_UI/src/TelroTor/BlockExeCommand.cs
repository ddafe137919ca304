/*
 * Builds the request that blocks executables for a user and passes it to the shared Service
 * instance.
 */
using System.Text;

namespace TelroTor
{
    class BlockExeCommand : Command
    {

        /// <summary>
        /// Writes the command code, User, UserSid and BlackList in that order, each ended by a
        /// semicolon, and always returns 0.
        /// </summary>
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_BLOCK_EXE_CMD);
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("User"));
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("UserSid"));
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("BlackList"));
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

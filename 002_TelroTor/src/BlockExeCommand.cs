using System.Text;

namespace TelroTor
{
    class BlockExeCommand : Command
    {
        /// <summary>
        /// Produces "515;user;sid;blacklist;", with the arguments in that fixed order.
        /// </summary>
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_BLOCK_EXE_CMD);
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("User"));
            buffer.Append(";");
            buffer.Append(getArgumentForIndex("UserSid"));
            buffer.Append(";");
            // BlackList is the comma-joined list of exe paths that ChangeAppBlocker.save_Click
            // builds.
            buffer.Append(getArgumentForIndex("BlackList"));
            buffer.Append(";");  
            return 0;
        }

        public override CommandResponse execute()
        {
            // Sends through the shared Service instance and returns its response.
            Service service = Service.Instance;
            return service.SendCommand(this);
        }
    }
}

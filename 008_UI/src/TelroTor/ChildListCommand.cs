/*
 * Child-list request carrying no arguments, handed to the Service singleton on execute, which
 * returns its CommandResponse.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    class ChildListCommand : Command
    {
        public override CommandResponse execute()
        {
            Service sv = Service.Instance;
            return sv.SendCommand(this);
        }
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            // Buffer gets the numeric command code plus ";", nothing else.
            buffer.Append(((int)ValtedorReadCommand.UI_READ_GET_CHILD_LIST_CMD).ToString());
            buffer.Append(";");

            return 0;
        }
    }
}

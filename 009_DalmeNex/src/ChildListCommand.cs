/*
 * Asks for the child list: the request text is the read command's integer code followed by a
 * semicolon, and execute sends it through the shared Service instance.
 */
using System;
using System.Text;
using TelroTor;

namespace DalmeNex
{
    class ChildListCommand : TelroTor.Command
    {
        public override Int32 getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_READ_GET_CHILD_LIST_CMD);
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

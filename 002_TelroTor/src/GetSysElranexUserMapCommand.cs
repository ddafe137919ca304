/*
 * Sends only the command code followed by ';', with no arguments; Service.GetResponse stores the
 * reply under UserMap and reports success.
 */
using System.Linq;
using System.Text;

namespace TelroTor
{
    class GetSysElranexUserMapCommand : Command
    {
         public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_READ_GET_SYS_ELRANEX_USER_MAP_CMD);

            buffer.Append(";");
            
            return 0;
        }
        public override CommandResponse execute()
        {
            Service svc = Service.Instance;
            return svc.SendCommand(this);
        }
   
    }
}

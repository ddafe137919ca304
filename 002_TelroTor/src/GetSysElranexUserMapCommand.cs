using System.Linq;
using System.Text;

namespace TelroTor
{
    /// <summary>
    /// Requests the account-to-child mapping. GetResponse stores the reply under "UserMap" for code
    /// 258.
    /// </summary>
    class GetSysElranexUserMapCommand : Command
    {
         public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((258).ToString());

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

/*
 * Requests the system user map by appending that read command's integer code and a semicolon to
 * the buffer; execute passes this command to the singleton Service and returns its response.
 */
using System;
using System.Text;
using TelroTor;

namespace DalmeNex
{
    class GetSysElranexUserMapCommand : TelroTor.Command
    {
        public override Int32 getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_READ_GET_SYS_ELRANEX_USER_MAP_CMD);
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

/*
 * Requests the device list by writing only the numeric command code and a semicolon, then passes
 * itself to the shared Service instance to send.
 */
using System.ServiceProcess;
using System.Text;


namespace TelroTor
{
    class GetDeviceListCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_GET_DEVICE_LIST_CMD);
            buffer.Append(";");

            return 0;
        }

        public override TelroTor.CommandResponse execute()
        {
            Service serviceInstance = Service.Instance;

            return (serviceInstance.SendCommand(this));
        }
    }
}

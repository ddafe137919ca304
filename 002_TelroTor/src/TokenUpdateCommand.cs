using System.Text;

namespace TelroTor
{
    /// <summary>
    /// Sends only the code, "266;"; DeviceSetup runs it as step 2 after a successful check-in.
    /// </summary>
    class TokenUpdateCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_READ_TOKEN_UPDATE_CMD);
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

using System.Text;

namespace TelroTor
{
    /// <summary>
    /// Commands are serialised as ";"-terminated fields starting with the numeric command code;
    /// this one gives "521;".
    /// </summary>
    class GetVersionCommand : Command
    {
        public override int getCommandBuffer(ref StringBuilder buffer)
        {
            buffer.Append((int)ValtedorReadCommand.UI_GET_VERSION_CMD);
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

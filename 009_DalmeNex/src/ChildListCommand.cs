using System;
using System.Text;

namespace DalmeNex
{
    class ChildListCommand : Command
    {
        public override Int32 getCommandBuffer(ref StringBuilder buffer)
        {
            // Writes only the numeric value of the enum member, then a ";" terminator, with no
            // arguments; this always returns 0.
            buffer.Append(((int)UCCommandEnum.ChildList).ToString());
            buffer.Append(";");
            return 0;
        }

        /// <summary>
        /// Sends this command through the shared Service instance and passes back its response
        /// unchanged.
        /// </summary>
        public override CommandResponse execute()
        {
            Service service = Service.Instance;
            return service.SendCommand(this);
        }
    }
}

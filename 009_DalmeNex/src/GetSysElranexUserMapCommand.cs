using System;
using System.Text;

namespace DalmeNex
{
    class GetSysElranexUserMapCommand : Command
    {
        public override Int32 getCommandBuffer(ref StringBuilder buffer)
        {
            // The buffer gets the enum's integer and a ";" terminator, with no arguments after it.
            buffer.Append(((int)UCCommandEnum.GetSysElranexUserMap).ToString());
            buffer.Append(";");
            return 0;
        }

        /// <summary>
        /// Goes through the same Service instance as the other commands, and returns its response
        /// as is.
        /// </summary>
        public override CommandResponse execute()
        {
            Service service = Service.Instance;
            return service.SendCommand(this);
        }
    }
}

/*
 * Sends command 272 with an empty payload to migrate the device registration, and returns the
 * untyped response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valtedor.Service.Command
{
    class MigrateDeviceCommand : Command<object, object>
    {
        protected override int CommandCode => 272;

        public MigrateDeviceCommand() : base(null)
        {
        }

        protected override async Task<object> ExecuteCommandAsync()
        {
            var commandData = new Dictionary<string, object> { };

            return await IPCService.Instance.ExecuteCommandAsync<object>(CommandCode, commandData);
        }
    }
}

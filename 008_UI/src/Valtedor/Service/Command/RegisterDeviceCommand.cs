/*
 * Sends command code 267 over the IPC service with no parameters; the base ExecuteAsync wraps the
 * returned object, or any thrown exception, in a result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valtedor.Service.Command
{
    class RegisterDeviceCommand : Command<object, object>
    {
        protected override int CommandCode => 267;

        public RegisterDeviceCommand() : base(null)
        {
        }

        protected override async Task<object> ExecuteCommandAsync()
        {
            var paramMap = new Dictionary<string, object>();

            return await IPCService.Instance.ExecuteCommandAsync<object>(CommandCode, paramMap);
        }
    }
}

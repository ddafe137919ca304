/*
 * Sends command code 266 through the IPC service with an empty parameter map, and returns the
 * reply as an untyped object for the base class to wrap.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valtedor.Service.Command
{
    class TokenUpdateCommand : Command<object, object>
    {
        protected override int CommandCode => 266;

        public TokenUpdateCommand() : base(null)
        {
        }

        protected override async Task<object> ExecuteCommandAsync()
        {
            var paramMap = new Dictionary<string, object>();
            return await IPCService.Instance.ExecuteCommandAsync<object>(CommandCode, paramMap);
        }
    }
}

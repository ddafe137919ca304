/*
 * Passes a URL string to the service as command 273 and returns the service's untyped response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valtedor.Service.Command
{
    class LaunchUrlCommand : Command<string, object>
    {
        protected override int CommandCode => 273;

        public LaunchUrlCommand(string url) : base(url)
        {
        }

        protected override async Task<object> ExecuteCommandAsync()
        {
            var commandData = new Dictionary<string, object>
            {
                ["url"] = Parameters
            };

            return await IPCService.Instance.ExecuteCommandAsync<object>(CommandCode, commandData);
        }
    }
}

/*
 * Sends command 1041 with an empty payload to turn parent mode off, and passes the untyped
 * response through unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valtedor.Service.Command
{
    class DisableParentModeCommand : Command<object, object>
    {
        protected override int CommandCode => 1041;

        public DisableParentModeCommand() : base(null)
        {
        }

        protected override async Task<object> ExecuteCommandAsync()
        {
            var commandData = new Dictionary<string, object> { };

            return await IPCService.Instance.ExecuteCommandAsync<object>(CommandCode, commandData);
        }
    }
}

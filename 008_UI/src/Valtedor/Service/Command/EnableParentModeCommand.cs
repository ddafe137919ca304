/*
 * Sends command 1040 to turn parent mode on, using the mode type and end time from the UI
 * ParentMode model, and passes back the untyped response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.Models;

namespace Valtedor.Service.Command
{
    class EnableParentModeCommand : Command<ParentMode, object>
    {
        protected override int CommandCode => 1040;

        public EnableParentModeCommand(ParentMode parentMode) : base(parentMode)
        {
        }

        protected override async Task<object> ExecuteCommandAsync()
        {
            var commandData = new Dictionary<string, object>
            {
                ["parent_mode"] = new Dictionary<string, object>
                {
                    ["parent_mode_type"] = (int)Parameters.Type,
                    ["end_time"] = Parameters.EndTimeEpoch
                }
            };

            return await IPCService.Instance.ExecuteCommandAsync<object>(CommandCode, commandData);
        }
    }
}

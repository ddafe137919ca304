/*
 * Asks the service for update information through command 270, with no parameters and an empty
 * payload, and unwraps the response to its UpdateInfo.
 */
using Valtedor.Service.JsonModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valtedor.Service.Command
{
    class CheckForUpdatesCommand : Command<object, UpdateInfo>
    {
        protected override int CommandCode => 270;

        public CheckForUpdatesCommand() : base(null)
        {
        }

        protected override async Task<UpdateInfo> ExecuteCommandAsync()
        {
            var commandData = new Dictionary<string, object>();

            var response = await IPCService.Instance.ExecuteCommandAsync<CheckForUpdatesResponse>(CommandCode, commandData);

            // Callers receive only the nested UpdateInfo as the command's data, not the
            // CheckForUpdatesResponse wrapper.
            return response.UpdateInfo;
        }
    }
}

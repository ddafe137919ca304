/*
 * Copies a string-to-string map into the object-valued parameter map that the IPC service takes,
 * and sends it with command code 259.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valtedor.Service.JsonModels;

namespace Valtedor.Service.Command
{
    class SetSysElranexUserMapCommand : Command<Dictionary<String,String>, object>
    {
        protected override int CommandCode => 259;

        public SetSysElranexUserMapCommand(Dictionary<String,String> userMap) : base(userMap)
        {
        }

        protected override async Task<object> ExecuteCommandAsync()
        {
            Dictionary<string, object> paramMap = new Dictionary<string, object>();
            // A null map makes this loop throw, and ExecuteAsync reports that as an ErrorResult.
            foreach (var item in Parameters)
            {
                paramMap[item.Key] = item.Value;
            }

            // The reply is parsed as LoginResponse but returned typed as object.
            return await IPCService.Instance.ExecuteCommandAsync<LoginResponse>(CommandCode, paramMap);
        }
    }
}

/*
 * Sends command code 269 with the given email as its only parameter, which the base constructor
 * stores in Parameters before ExecuteCommandAsync reads it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valtedor.Service.Command
{
    class ResetPasswordCommand : Command<String, object>
    {
        protected override int CommandCode => 269;

        public ResetPasswordCommand(string email) : base(email)
        {
        }

        protected override async Task<object> ExecuteCommandAsync()
        {
            // The service receives the email under the key "email"; a null email is still sent, as
            // a null value.
            var paramMap = new Dictionary<string, object>
                {
                  { "email", Parameters },
                };
            return await IPCService.Instance.ExecuteCommandAsync<object>(CommandCode, paramMap);
        }
    }
}

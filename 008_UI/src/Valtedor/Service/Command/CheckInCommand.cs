/*
 * Sends command code 264 to the IPC service with an empty parameter map, and returns whatever
 * object comes back so the base class can wrap it in a result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Valtedor.Service.Command
{
    class CheckInCommand : Command<object, object>
    {
        #region implemented abstract members of Command

        protected override int CommandCode => 264;

        public CheckInCommand() : base(null)
        {
        }

        protected override async Task<object> ExecuteCommandAsync()
        {
            var paramMap = new Dictionary<string, object>();

            return await IPCService.Instance.ExecuteCommandAsync<object>(CommandCode, paramMap);
        }

        #endregion
    }
}

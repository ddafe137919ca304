using System.Collections.Generic;
using System.Threading.Tasks;
using Valtedor.Service.JsonModels;

namespace Valtedor.Service.Command
{
    /// <summary>
    /// Asks the service whether uninstalling needs the parent's sign-in (520, the uninstall status
    /// code of the older clients).
    /// </summary>
    class UninstallInfoCommand : Command<object, UninstallInfo>
    {
        protected override int CommandCode => 520;

        public UninstallInfoCommand() : base(null)
        {
        }

        protected override async Task<UninstallInfo> ExecuteCommandAsync()
        {
            return await IPCService.Instance.ExecuteCommandAsync<UninstallInfo>(CommandCode, new Dictionary<string, object>());
        }
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;
using UI.Models;
using Valtedor.Service.JsonModels;

namespace Valtedor.Service.Command
{
    /// <summary>
    /// Signs the parent in with the service (256, the log-in code of the older clients); the
    /// reply carries the account, its children, the device state and the user map.
    /// </summary>
    class LoginCommand : Command<LoginCommand.Params, LoginResponse>
    {
        protected override int CommandCode => 256;

        public LoginCommand(Params parameters) : base(parameters)
        {
        }

        protected override async Task<LoginResponse> ExecuteCommandAsync()
        {
            var commandData = new Dictionary<string, object>
            {
                ["email"] = Parameters.Email,
                ["password"] = Parameters.PasswordMd5
            };
            // A migration hands over the device registered by the other product.
            if (Parameters.Device != null)
            {
                commandData["device"] = new Dictionary<string, object>
                {
                    ["uuid"] = Parameters.Device.Uuid,
                    ["profile_hash"] = Parameters.Device.ProfileHash
                };
            }

            return await IPCService.Instance.ExecuteCommandAsync<LoginResponse>(CommandCode, commandData);
        }

        public class Params
        {
            public string Email { get; }
            public string PasswordMd5 { get; }
            public MigrationParams.DeviceParam Device { get; }

            public Params(string email, string passwordMd5, MigrationParams.DeviceParam device)
            {
                Email = email;
                PasswordMd5 = passwordMd5;
                Device = device;
            }
        }
    }
}

/*
 * Builds a create-managed-user request from the values in Params and sends it through IPCService
 * as command 268. It returns the service's AddManagedUserResponse as the command's data. The base
 * Command class receives Params through the constructor and exposes it as Parameters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valtedor.Utils;
using Valtedor.Service.JsonModels;

namespace Valtedor.Service.Command
{
    class AddChildCommand : Command<AddChildCommand.Params, AddManagedUserResponse>
    {
        protected override int CommandCode => 268;

        public AddChildCommand(Params parameters) : base(parameters)
        {
        }

        protected async override Task<AddManagedUserResponse> ExecuteCommandAsync()
        {
            var commandData = new Dictionary<string, object>
            {
                ["managed_user"] = new Dictionary<string, object>
                {
                    ["name"] = Parameters.Name,
                    ["birth_date"] = Parameters.Birthday.ToString("yyyyMMdd"),
                    ["filter_level"] = Parameters.FilterLevel,
                    ["encoded_image"] = Parameters.EncodedImage
                }
            };

            return await IPCService.Instance.ExecuteCommandAsync<AddManagedUserResponse>(CommandCode, commandData);
        }

        public class Params
        {
            public string Name { get; }
            public DateTime Birthday { get; }
            public int FilterLevel { get; }
            public string EncodedImage { get; }

            /// <summary>
            /// Stores the values exactly as given, and the birthDay argument becomes the Birthday
            /// property.
            /// </summary>
            public Params(string name, DateTime birthDay, int filterLevel, string encodedImage)
            {
                Name = name;
                Birthday = birthDay;
                FilterLevel = filterLevel;
                EncodedImage = encodedImage;
            }
        }
    }
}

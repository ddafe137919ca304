using System.Text.Json;
using Valtedor.Utils;

namespace Valtedor.Service.Json
{
    internal class JsonSnakeCasePropertyNamingPolicy : JsonNamingPolicy
    {
        /// <summary>
        /// Every JSON property name is passed through StringUtils.ToSnakeCase.
        /// </summary>
        public override string ConvertName(string name)
        {
            return StringUtils.ToSnakeCase(name);
        }
    }
}

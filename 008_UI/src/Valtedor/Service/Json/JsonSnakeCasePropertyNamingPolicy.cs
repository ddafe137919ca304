/*
 * Gives System.Text.Json snake_case property names through the ToSnakeCase extension.
 */
using System.Text.Json;
using Valtedor.Utils;

namespace Valtedor.Service.Json
{
    class JsonSnakeCasePropertyNamingPolicy : JsonNamingPolicy
    {
        public override string ConvertName(string name)
        {
            return name.ToSnakeCase();
        }
    }
}

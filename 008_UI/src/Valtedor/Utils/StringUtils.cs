using System.Text.Json;

namespace Valtedor.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// The service's JSON key for a property name: "ManagedUsers" gives "managed_users", and an
        /// acronym stays one word, so "UUID" gives "uuid".
        /// </summary>
        public static string ToSnakeCase(this string name)
        {
            return JsonNamingPolicy.SnakeCaseLower.ConvertName(name);
        }
    }
}

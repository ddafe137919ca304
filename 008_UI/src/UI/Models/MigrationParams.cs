/*
 * Mutable parameter bag for a migration request. It groups email and password, device identity and
 * a string-to-string user map. Every property is settable and starts as null.
 */
using System.Collections.Generic;

namespace UI.Models
{
    class MigrationParams
    {
        public MigrationParams()
        {

        }

        public UserParam User { get; set; }

        public DeviceParam Device { get; set; }

        public Dictionary<string, string> UserMap { get; set; }

        public class UserParam
        {
            public string Email { get; set; }

            public string Password { get; set; }
        }

        public class DeviceParam
        {
            public string Uuid { get; set; }

            public string ProfileHash { get; set; }
        }
    }
}

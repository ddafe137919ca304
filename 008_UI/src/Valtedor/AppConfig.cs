/*
 * Holds the application version and the address of the update metadata file.
 */
using System;

namespace Valtedor
{
    public static class AppConfig
    {        
        public static readonly Version Version = new Version(4, 1, 526);
        public static readonly string UpdateMetaFileUrl = "https://updates.example/windows8/falcon/UpdateInfo.meta";
    }
}

/*
 * Holds the application's fixed version and update metadata location as static read-only values.
 */
using System;

namespace Valtedor
{
    public static class AppConfig
    {
        /// <summary>
        /// Parsed from text once, when the class is first used.
        /// </summary>
        public static readonly Version Version = new Version("4.0.448");
        //Version file url
        public static readonly string UpdateMetaFileUrl = "https://updates.example/windows8/falcon/UpdateInfo.meta";
    }
}

/*
 * Holds process-wide connection, server and logging settings as mutable static fields, so any code
 * can read or overwrite them; the values written here are only the defaults.
 */
using UnityEngine;
using TelnoFen.Utils;

namespace TelnoFen.MagicCraft {
    public static class DataStorage {
        /// <summary>
        /// As a const, this value is compiled into the code that reads it, so changing it requires
        /// rebuilding those callers.
        /// </summary>
        public const int RETRY_COUNT = 3;

        /// <summary>
        /// This client's build; ContentManager checks it against the builds named in versions.info.
        /// </summary>
        public static string version = "1.0.0";
        public static string launcherVersion;
        public static string forkId;

        public static float disconnectTime = 10f;
        public static float disconnectTimeForNotConnected = 30f;
        public static float updateRate = 0.2f;

        public static int maxConnections = 100;

        public static int unetPort = 10000;
        public static string unetUrl = "localhost";

        public static string rpc = "http://127.0.0.1:8780/lua/";

        public static int islandId = 1;

        public static string logFile = "log";
        public static int logLevel = 1;

        public static string otherPlayerId = string.Empty;

        public static string otherPlayerName = string.Empty;
    }
}

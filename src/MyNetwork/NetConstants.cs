/*
 * Holds the connection settings; the server address can be overridden by an environment variable.
 */
using UnityEngine;

namespace MyNetwork
{
    class NetConstants
    {
        public static readonly string SERVER_IP = System.Environment.GetEnvironmentVariable("EMBATTLE_SERVER_IP") ?? "203.0.113.10";
        public const int TCP_PORT = 21121;
        public const int UDP_PORT = 21121;
        public const int WEB_SERVER_PORT = 21122;
        /// <summary>
        /// Offset at which each wrap here starts reading a reply body.
        /// </summary>
        public const int SERVER_MSG_HEADER = 8;
    }
}

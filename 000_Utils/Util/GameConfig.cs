/*
 * Stores the game server and resource server addresses, rewriting their hosts through Local at
 * assignment, so readers always see the rewritten value.
 */
using System;
using System.Text.RegularExpressions;

namespace Util
{
    /// <summary>
    /// Server addresses; SPLENDOR_SERVER_HOST, when set, replaces the IPv4 host in every address.
    /// </summary>
    public static class GameConfig
    {
        private static string serverIp;
        private static string resServer;

        public static string SERVER_IP
        {
            get { return serverIp; }
            set { serverIp = Local(value); }
        }

        public static string RES_SERVER
        {
            get { return resServer; }
            set { resServer = Local(value); }
        }

        public static string Local(string address)
        {
            string host = Environment.GetEnvironmentVariable("SPLENDOR_SERVER_HOST");
            if (string.IsNullOrEmpty(host) || address == null)
            {
                return address;
            }
            // Each word-bounded group of four dot-separated 1–3 digit numbers is replaced by host,
            // keeping any scheme, port or path around it; a null address or unset host returns the
            // input unchanged.
            return Regex.Replace(address, @"\b\d{1,3}(\.\d{1,3}){3}\b", host);
        }
    }
}

using System.Collections.Generic;
using GalreRex.Mail.Common.Enums;

namespace GalreRex.Mail.AutoConfiguration
{
    /// <summary>
    /// SSL and STARTTLS share the same port lists for each server type; only Plain differs.
    /// </summary>
    internal class StaticData
    {
        /// <summary>
        /// Array order is SSL, STARTTLS, Plain.
        /// </summary>
        public static SocketType[] KnownSocketTypes = {SocketType.SSL, SocketType.STARTTLS, SocketType.Plain};

        public static ServerType[] KnownServerTypes = {ServerType.IMAP, ServerType.SMTP, ServerType.POP3};

        public static Dictionary<ServerType, Dictionary<SocketType, int[]>> KnownPorts =
            new Dictionary<ServerType, Dictionary<SocketType, int[]>>
            {
                {
                    ServerType.IMAP, new Dictionary<SocketType, int[]>
                    {
                        {SocketType.SSL, new[] {993}},
                        {SocketType.STARTTLS, new[] {993}},
                        {SocketType.Plain, new[] {143}}
                    }
                },
                {
                    ServerType.SMTP, new Dictionary<SocketType, int[]>
                    {
                        {SocketType.SSL, new[] {465, 587, 2525}},
                        {SocketType.STARTTLS, new[] {465, 587, 2525}},
                        {SocketType.Plain, new[] {25}}
                    }
                },
                {
                    ServerType.POP3, new Dictionary<SocketType, int[]>
                    {
                        {SocketType.SSL, new[] {995}},
                        {SocketType.STARTTLS, new[] {995}},
                        {SocketType.Plain, new[] {110}}
                    }
                }
            };

        /// <summary>
        /// Host name prefixes per server type, with "mail" listed first for every type.
        /// </summary>
        public static Dictionary<ServerType, string[]> KnownHostnames = new Dictionary<ServerType, string[]>
        {
            {ServerType.IMAP, new[] {"mail", "imap"}},
            {ServerType.SMTP, new[] {"mail", "smtp"}},
            {ServerType.POP3, new[] {"mail", "pop3"}},
        };
    }
}

/*
 * Holds fixed lookup tables as static fields with no logic: the socket and server types to try,
 * candidate ports for each server and socket type, and candidate hostname labels for each server
 * type.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.AutoConfiguration
{
    /// <summary>
    /// SSL, STARTTLS and Plain each have their own port lists for each server type.
    /// </summary>
    internal class StaticData
    {
        /// <summary>
        /// Lists the socket types in the order SSL, STARTTLS, Plain.
        /// </summary>
        public static SocketType[] KnownSocketTypes = {SocketType.SSL, SocketType.STARTTLS, SocketType.Plain};

        public static ServerType[] KnownServerTypes = {ServerType.Imap, ServerType.Smtp, ServerType.Pop3};

        /// <summary>
        /// Ports can repeat across socket types: SMTP 587 and 2525 appear under both SSL and
        /// STARTTLS, and IMAP 143 and POP3 110 are shared by STARTTLS and Plain.
        /// </summary>
        public static Dictionary<ServerType, Dictionary<SocketType, int[]>> KnownPorts =
            new Dictionary<ServerType, Dictionary<SocketType, int[]>>
            {
                {
                    ServerType.Imap, new Dictionary<SocketType, int[]>
                    {
                        {SocketType.SSL, new[] {993}},
                        {SocketType.STARTTLS, new[] {143}},
                        {SocketType.Plain, new[] {143}}
                    }
                },
                {
                    ServerType.Smtp, new Dictionary<SocketType, int[]>
                    {
                        {SocketType.SSL, new[] {465, 587, 2525}},
                        {SocketType.STARTTLS, new[] {25, 587, 2525}},
                        {SocketType.Plain, new[] {25}}
                    }
                },
                {
                    ServerType.Pop3, new Dictionary<SocketType, int[]>
                    {
                        {SocketType.SSL, new[] {995}},
                        {SocketType.STARTTLS, new[] {110}},
                        {SocketType.Plain, new[] {110}}
                    }
                }
            };

        /// <summary>
        /// "mail" appears for all three server types, next to one label specific to each type.
        /// </summary>
        public static Dictionary<ServerType, string[]> KnownHostnames = new Dictionary<ServerType, string[]>
        {
            {ServerType.Imap, new[] {"mail", "imap"}},
            {ServerType.Smtp, new[] {"mail", "smtp"}},
            {ServerType.Pop3, new[] {"mail", "pop3"}},
        };
    }
}

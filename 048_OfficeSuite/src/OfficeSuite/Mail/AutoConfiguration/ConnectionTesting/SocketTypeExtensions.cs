/*
 * Maps the auto-configuration socket type to the matching MailKit secure socket mode: Plain to
 * None, SSL to SslOnConnect, STARTTLS to StartTls. Any other value throws NotSupportedException;
 * inside TryConnect this is caught and counted as a failed attempt.
 */
using System;
using MailKit.Security;

namespace OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;

internal static class SocketTypeExtensions
{
    public static SecureSocketOptions GetSecureSocketOptions(this SocketType socketType)
    {
        return socketType switch
        {
            SocketType.Plain => SecureSocketOptions.None,
            SocketType.SSL => SecureSocketOptions.SslOnConnect,
            SocketType.STARTTLS => SecureSocketOptions.StartTls,
            _ => throw new NotSupportedException("Not supported SocketType"),
        };
    }
}

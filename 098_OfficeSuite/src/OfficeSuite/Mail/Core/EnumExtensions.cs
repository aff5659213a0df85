/*
 * Maps the mail code's own enums to one another and to MailKit's SecureSocketOptions.
 * GetServerType turns an account type into its incoming server type, and GetAccountType maps those
 * three server types back. GetSecureSocketOptions translates a connection security choice into the
 * value MailKit clients take. Each method starts from a fallback and replaces it only when a case
 * matches.
 */
namespace OfficeSuite.Mail.Core;

using OfficeSuite.Mail.Common.Enums;

public static class EnumExtensions
{
    public static ServerType GetServerType(this MailAccountType accountType)
    {
        // An account type with no case returns default(ServerType), the enum's zero value, rather
        // than throwing.
        var result = default(ServerType);
        switch (accountType)
        {
            case MailAccountType.Imap:
                result = ServerType.Imap;
                break;
            case MailAccountType.Pop3:
                result = ServerType.Pop3;
                break;
            case MailAccountType.Exchange:
                result = ServerType.Exchange;
                break;
        }
        return result;
    }

    /// <summary>
    /// Reverses GetServerType for the three incoming kinds, so GetServerType followed by this method
    /// returns the original account type.
    /// </summary>
    public static MailAccountType GetAccountType(this ServerType serverType)
    {
        // Outgoing server types such as Smtp have no case, so they map to the default
        // MailAccountType.
        var result = default(MailAccountType);
        switch (serverType)
        {
            case ServerType.Imap:
                result = MailAccountType.Imap;
                break;
            case ServerType.Pop3:
                result = MailAccountType.Pop3;
                break;
            case ServerType.Exchange:
                result = MailAccountType.Exchange;
                break;
        }
        return result;
    }

    public static MailKit.Security.SecureSocketOptions GetSecureSocketOptions(this MailSecureSocketOptions mailSocketOptions)
    {
        // A value outside the four cases keeps this fallback, so it connects with no SSL or TLS
        // instead of failing.
        var result = MailKit.Security.SecureSocketOptions.None;
        switch (mailSocketOptions)
        {
            case MailSecureSocketOptions.None:
                result = MailKit.Security.SecureSocketOptions.None;
                break;
            case MailSecureSocketOptions.SslTlsOnConnect:
                // The names differ: SslTlsOnConnect maps to MailKit's SslOnConnect, which starts
                // encryption as soon as the socket opens.
                result = MailKit.Security.SecureSocketOptions.SslOnConnect;
                break;
            case MailSecureSocketOptions.StartTls:
                result = MailKit.Security.SecureSocketOptions.StartTls;
                break;
            case MailSecureSocketOptions.Auto:
                result = MailKit.Security.SecureSocketOptions.Auto;
                break;
        }
        return result;
    }
}

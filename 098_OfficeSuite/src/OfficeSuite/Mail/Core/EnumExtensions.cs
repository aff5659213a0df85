namespace OfficeSuite.Mail.Core;

using OfficeSuite.Mail.Common.Enums;

public static class EnumExtensions
{
    public static ServerType GetServerType(this MailAccountType accountType)
    {
        // An account type not listed below falls through and gets the default ServerType, not an
        // error.
        var result = default(ServerType);
        switch (accountType)
        {
            case MailAccountType.IMAP:
                result = ServerType.IncomingImap;
                break;
            case MailAccountType.POP3:
                result = ServerType.IncomingPop3;
                break;
            case MailAccountType.Exchange:
                result = ServerType.IncomingExchange;
                break;
            case MailAccountType.Gmail:
                result = ServerType.IncomingGmail;
                break;
        }
        return result;
    }

    /// <summary>
    /// Reverses GetServerType for the four incoming kinds, so GetServerType followed by this method
    /// returns the original account type.
    /// </summary>
    public static MailAccountType GetAccountType(this ServerType serverType)
    {
        // Outgoing server types such as OutgoingSmtp have no case, so they map to the default
        // MailAccountType.
        var result = default(MailAccountType);
        switch (serverType)
        {
            case ServerType.IncomingImap:
                result = MailAccountType.IMAP;
                break;
            case ServerType.IncomingPop3:
                result = MailAccountType.POP3;
                break;
            case ServerType.IncomingExchange:
                result = MailAccountType.Exchange;
                break;
            case ServerType.IncomingGmail:
                result = MailAccountType.Gmail;
                break;
        }
        return result;
    }

    /// <summary>
    /// Maps each value by name onto MailKit's SecureSocketOptions. A new member needs its own case,
    /// or it silently becomes None.
    /// </summary>
    public static MailKit.Security.SecureSocketOptions GetSecureSocketOptions(this MailSecureSocketOptions mailSocketOptions)
    {
        // Starts as None, so a value with no case below gives an unencrypted connection.
        var result = MailKit.Security.SecureSocketOptions.None;
        switch (mailSocketOptions)
        {
            case MailSecureSocketOptions.None:
                result = MailKit.Security.SecureSocketOptions.None;
                break;
            case MailSecureSocketOptions.SslOnConnect:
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

/*
 * Maps an auto-configuration socket type to the mail library's secure-socket option: None stays
 * None, Ssl becomes SSLOnConnect and Tls becomes StartTls. Any value outside these three cases
 * keeps the initial None.
 */
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Common.Enums;

public static partial class EnumExtensions
{
    public static MailSecureSocketOptions GetMailSecureSocketOptions(this SocketType socketType)
    {
        var mailSecureSocketOptions = MailSecureSocketOptions.None;

        switch (socketType)
        {
            case SocketType.None:

                mailSecureSocketOptions = MailSecureSocketOptions.None;

                break;
            case SocketType.Ssl:

                mailSecureSocketOptions = MailSecureSocketOptions.SSLOnConnect;

                break;
            case SocketType.Tls:

                mailSecureSocketOptions = MailSecureSocketOptions.StartTls;

                break;
        }
        return mailSecureSocketOptions;
    }
}

/*
 * Maps a mail auto-configuration socket type onto the secure-socket option that a mail connection
 * is opened with.
 */
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Common.Enums;

public static partial class EnumExtensions
{
    public static MailSecureSocketOptions GetMailSecureSocketOptions(this SocketType socketType)
    {
        // Starts at None, so any SocketType value outside the three cases below also yields None.
        var convertedType = MailSecureSocketOptions.None;

        switch (socketType)
        {
            case SocketType.Plain:
                convertedType = MailSecureSocketOptions.None;
                break;
            case SocketType.SSL:
                convertedType = MailSecureSocketOptions.SslTlsOnConnect;
                break;
            case SocketType.STARTTLS:
                convertedType = MailSecureSocketOptions.StartTls;
                break;
        }

        return convertedType;
    }
}

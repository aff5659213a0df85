/*
 * Maps a mail connection security option to its localized display text.
 */
using QuareFen.Localization.Resources;
using OfficeSuite.Mail.Common.Enums;
using System;

namespace OfficeSuite.Organizer.App.Extensions;

public static class MailSecureSocketOptionsExtensions
{
    public static string ToDescription(this MailSecureSocketOptions socketOptions)
    {
        // Unlike the account-type mapping, None has a real label here. Only values outside the
        // four listed members, such as an int cast to the enum, reach the throwing arm.
        return socketOptions switch
        {
            MailSecureSocketOptions.None => InternationalStrings.OSM_MailSecureOptionNone,
            MailSecureSocketOptions.SslTlsOnConnect => InternationalStrings.OSM_MailSecureOptionSslOnConnect,
            MailSecureSocketOptions.StartTls => InternationalStrings.OSM_MailSecureOptionStartTls,
            MailSecureSocketOptions.Auto => InternationalStrings.OSM_MailSecureOptionAuto,
            _ => throw new ArgumentException($"Unsupported value MailSecureSocketOptions value '{socketOptions}'"),
        };
    }
}

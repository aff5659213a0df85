/*
 * Maps a mail account type to the localized text shown for it.
 */
using QuareFen.Localization.Resources;
using OfficeSuite.Mail.Common.Enums;
using System;

namespace OfficeSuite.Organizer.App.Extensions;

public static class MailAccountTypeExtensions
{
    /// <summary>
    /// Returns an empty string for None and Temp, and throws ArgumentException for any other
    /// value not listed.
    /// </summary>
    public static string ToDescription(this MailAccountType accountType)
    {
        // Every enum member needs an arm here. A member without a matching arm reaches the discard
        // arm and throws at runtime when it is shown. For example, a value cast from an int that
        // matches no member throws ArgumentException.
        return accountType switch
        {
            MailAccountType.None => string.Empty,
            MailAccountType.Imap => InternationalStrings.OSM_AccountAdvancedIMAP,
            MailAccountType.Pop3 => InternationalStrings.OSM_AccountAdvancedPop3,
            MailAccountType.Temp => string.Empty,
            MailAccountType.Exchange => InternationalStrings.OSM_AccountAdvancedExchange,
            MailAccountType.Graph => InternationalStrings.OSM_AccountAdvancedGraph,
            MailAccountType.Local => InternationalStrings.OSM_AccountAdvancedLocal,
            _ => throw new ArgumentException($"Unsupported value MailAccountType value '{accountType}'")
        };
    }
}

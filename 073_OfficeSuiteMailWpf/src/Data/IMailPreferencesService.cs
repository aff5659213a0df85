using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Mail.Wpf.Data;

/// <summary>
/// Represents a service that returns the mail view preferences for a specific folder.
/// </summary>
public interface IMailPreferencesService
{
    /// <summary>
    /// Returns the mail view preferences.
    /// </summary>
    /// <param name="accountFolder">The account folder.</param>
    /// <returns>The mail view preferences.</returns>
    MailFolder LoadPreferences(AccountFolder accountFolder);
}

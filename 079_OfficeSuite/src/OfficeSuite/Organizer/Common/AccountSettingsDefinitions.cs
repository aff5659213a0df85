using System;
using OfficeSuite.Organizer.Common.Configuration;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Common;

/// <summary>
/// The settings that every kind of account shares; the calendar, mail and contacts definitions
/// build on it. It holds the definitions that the suite's code reads from it.
/// </summary>
public class AccountSettingsDefinitions
{
    /// <summary>
    /// The configured kinds of the account (mail, calendar, contacts) as one flags value.
    /// </summary>
    public static readonly SettingDefinition<AccountType> AccountType = new("account_type", Enums.AccountType.None);

    /// <summary>
    /// Stored under the mail definitions' keys, so the address and name that mail setup writes are the ones read here.
    /// </summary>
    public static readonly SettingDefinition<string> MailAddress = new("mail_address", string.Empty);
    public static readonly SettingDefinition<string> MailDisplayName = new("mail_display_name", string.Empty);

    public static readonly SettingDefinition<string> DisplayName = new("display_name", string.Empty);

    /// <summary>
    /// -1 means no order has been chosen for the account yet.
    /// </summary>
    public static readonly SettingDefinition<int> AccountOrder = new("account_order", -1);

    public static readonly SettingDefinition<ServerProviderType> ServerProviderType = new("server_provider_type", Enums.ServerProviderType.None);
    public static readonly SettingDefinition<bool> IsOAuth = new("is_oauth", false);
    public static readonly SettingDefinition<string> AccessToken = new("access_token", string.Empty);
    public static readonly SettingDefinition<string> RefreshToken = new("refresh_token", string.Empty);

    /// <summary>
    /// The access token's expiry (UTC) and its lifetime when issued; DateTime.MinValue counts as expired.
    /// </summary>
    public static readonly SettingDefinition<DateTime> TokenExpires = new("token_expires", DateTime.MinValue);
    public static readonly SettingDefinition<int> TokenExpiresInSeconds = new("token_expires_in_seconds", 0);
}

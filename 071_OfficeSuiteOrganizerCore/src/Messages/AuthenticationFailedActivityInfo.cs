/*
 * Activity entry for a failed authentication that adds account type and connection type. It uses
 * the base constructor that takes details and no parameters.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Core.Messages;

public class AuthenticationFailedActivityInfo(
    Activity activity,
    ActivityType type,
    string details,
    AccountType accountType,
    ConnectionType connectionType)
    : ActivityInfo(activity, type, details)
{
    public AccountType AccountType { get; } = accountType;

    public ConnectionType ConnectionType { get; } = connectionType;
}

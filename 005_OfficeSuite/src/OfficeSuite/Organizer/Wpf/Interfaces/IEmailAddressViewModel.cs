/*
 * Extends IEmailAddress with a display name, a validity flag, a nullable settable id and a
 * settable account.
 */
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Wpf.Interfaces;

public interface IEmailAddressViewModel : IEmailAddress
{
    string DisplayName { get; }
    bool IsValid { get; }
    ulong? Id { get; set; }
    Account Account { get; set; }
}

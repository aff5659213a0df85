/*
 * Read-only data that a mail address popup binds to: a ulong id, two display names, an email
 * address and the contact's Account.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Wpf.Controls.ViewModels;

public interface IMailAddressPopupViewModel
{
    ulong Id { get; }

    string DisplayName { get; }

    string MailAddressPopupFirstRowDisplayName { get; }

    Account ContactAccount { get; }

    string Email { get; }
}

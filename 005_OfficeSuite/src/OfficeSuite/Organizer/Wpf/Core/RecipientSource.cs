namespace OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// None is 0 and is the default, meaning neither mail nor contacts.
/// </summary>
public enum RecipientSource
{
    None,
    Mail,
    Contacts,
    // Addresses that the mail server finds are mail entries to the filters.
    Server = Mail
}

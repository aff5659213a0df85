/*
 * Holds one instant-messenger handle with its purpose and display name, all set through the
 * constructor.
 */
using OfficeSuite.Contacts.Core;

namespace OfficeSuite.Contacts.Wpf.ViewModels.Contacts;

public class ContactInstantMessengerViewModel
{
    public ContactInstantMessengerViewModel()
    {
    }

    public ContactInstantMessengerViewModel(string? uin, string? purpose, string? displayName)
    {
        Uin = uin;
        Purpose = purpose;
        DisplayName = displayName;

        // The check matches an empty purpose or "OTHER" but not a null one, and only then is
        // TrimStart with "x-apple:" applied to the handle.
        if (Purpose == string.Empty || Purpose == "OTHER")
        {
            Uin = Uin.TrimStart("x-apple:");
        }
    }

    public string?  Uin  { get; set; }
    public string?  Purpose { get; }
    public string?  DisplayName { get; }
}

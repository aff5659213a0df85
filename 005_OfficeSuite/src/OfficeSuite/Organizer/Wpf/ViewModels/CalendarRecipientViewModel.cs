/*
 * Extends a recipient with a calendar attendee role. Each constructor hands its recipient source
 * to the base class and then sets the role, which raises change notification when the role is
 * edited later.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Core;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels;

public class CalendarRecipientViewModel : RecipientViewModel
{
    private CalendarAttendeeRole role;

    /// <summary>
    /// Every overload sets Role through the property after the base constructor has run.
    /// </summary>
    public CalendarRecipientViewModel(string address, string displayName, CalendarAttendeeRole role) : base(address, displayName)
    {
        Role = role;
    }

    public CalendarRecipientViewModel(RecipientViewModel recipient, CalendarAttendeeRole role) : base(recipient)
    {
        Role = role;
    }

    public CalendarRecipientViewModel(AccountRecipient accountRecipient, CalendarAttendeeRole role) : base(accountRecipient)
    {
        Role = role;
    }

    public CalendarRecipientViewModel(IAccountGroup accountGroup, CalendarAttendeeRole role) : base(accountGroup)
    {
        Role = role;
    }

    public CalendarAttendeeRole Role
    {
        get => role;
        set => SetProperty(ref role, value);
    }
}

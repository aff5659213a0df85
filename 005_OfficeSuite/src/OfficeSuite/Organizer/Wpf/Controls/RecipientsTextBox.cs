/*
 * Concrete recipient text boxes over RecipientTextBoxBase that differ only in the view model built
 * from an address and a display name. The calendar variant marks each new attendee as Required.
 */
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Organizer.Wpf.Controls;

public class RecipientsTextBox : RecipientTextBoxBase<RecipientViewModel>
{
    protected override RecipientViewModel CreateRecipientViewModel(string mailAddress, string displayName)
    {
        return new RecipientViewModel(mailAddress, displayName);
    }
}

public class CalendarRecipientsTextBox : RecipientTextBoxBase<CalendarRecipientViewModel>
{
    protected override CalendarRecipientViewModel CreateRecipientViewModel(string mailAddress, string displayName)
    {
        return new CalendarRecipientViewModel(mailAddress, displayName, CalendarAttendeeRole.Required);
    }
}

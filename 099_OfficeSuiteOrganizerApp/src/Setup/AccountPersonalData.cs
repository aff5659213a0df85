/*
 * Pairs mail personal data with optional calendar personal data; the one-argument constructor
 * leaves CalendarPersonalData null, and both properties are set only at construction.
 */
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Mail.Wpf.Models;

namespace OfficeSuite.Organizer.App.Setup;

public class AccountPersonalData
{
    public EmailPersonalData MailPersonalData { get; }
    public CalendarPersonalData CalendarPersonalData { get; }

    public AccountPersonalData(EmailPersonalData mailPersonalData)
    {
        MailPersonalData = mailPersonalData;
    }

    public AccountPersonalData(EmailPersonalData mailPersonalData, CalendarPersonalData calendarPersonalData)
    {
        MailPersonalData = mailPersonalData;
        CalendarPersonalData = calendarPersonalData;
    }
}

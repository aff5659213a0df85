/*
 * Groups import sources by kind of data; None is 0.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum ImportGroupType
{
    None,
    CalendarFiles,
    ContactsFiles,
    MailFiles
}

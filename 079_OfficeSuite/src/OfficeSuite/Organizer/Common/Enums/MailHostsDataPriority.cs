/*
 * Two priority levels for mail host data, with Default being zero.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
    public enum MailHostsDataPriority
    {
        Default = 0,
        OverridesAutoConfiguration = 1
    }
}

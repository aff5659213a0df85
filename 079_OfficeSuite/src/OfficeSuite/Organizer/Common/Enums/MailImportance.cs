/*
 * Mail importance numbered Low 0, Normal 1 and High 2, so a larger value means higher importance.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
    public enum MailImportance
    {
        Low = 0,
        Normal,
        High
    }
}

/*
 * Mail layout orientation, with Horizontal being the default zero value.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
    public enum MailLayoutType
    {
        Horizontal,
        Vertical,
    }
}

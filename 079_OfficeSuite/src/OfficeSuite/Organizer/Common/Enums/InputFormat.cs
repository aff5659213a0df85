/*
 * Input text format: PlainText is 0 and the default, and Html is 1.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
    public enum InputFormat
    {
        PlainText = 0,
        Html,
    }
}

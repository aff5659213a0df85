/*
 * Chooses whether flags are set or cleared, with Set being the default zero value.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
    public enum FlagOperation
    {
        Set,
        Clear
    }
}

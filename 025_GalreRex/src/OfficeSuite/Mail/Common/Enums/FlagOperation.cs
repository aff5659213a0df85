/*
 * Chooses whether a flag is set or cleared; the default value 0 means Set.
 */
namespace OfficeSuite.Mail.Common.Enums
{
    public enum FlagOperation
    {
        Set = 0,

        Clear = 1
    }
}

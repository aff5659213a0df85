/*
 * Win-back state with the period held as a typed IPeriod instead of a JSON string.
 */
namespace MiraLor.Settings
{
    public interface IOldWinBackSettings
    {
        int DisplayDay { get; set; }
        int DisplayCountPerDay { get; set; }
        long ExpirationTime { get; set; }
        bool ShouldApplyRules { get; set; }
        IPeriod Period { get; set; }
    }
}

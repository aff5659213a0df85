/*
 * Time units days, months and years valued 0–2, bounded by aliases.
 */
namespace DocumentLibrary
{
    public enum TimeUnit
    {
        days = 0,
        months = 1,
        years = 2,
        MIN_VALUE = 0,
        MAX_VALUE = 2,
    }
}

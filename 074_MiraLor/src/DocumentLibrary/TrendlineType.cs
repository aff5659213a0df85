/*
 * Trendline fits 0–5 with -1 invalid; MIN_VALUE and MAX_VALUE bound the valid fits.
 */
namespace DocumentLibrary
{
    public enum TrendlineType
    {
        invalid = -1,
        exp = 0,
        linear = 1,
        log = 2,
        movingAvg = 3,
        poly = 4,
        power = 5,
        MIN_VALUE = 0,
        MAX_VALUE = 5,
    }
}

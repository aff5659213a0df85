/*
 * Two axis cross modes; MIN_VALUE and MAX_VALUE alias the first and last.
 */
namespace DocumentLibrary
{
    public enum CrossBetween
    {
        between = 0,
        midCat = 1,
        MIN_VALUE = 0,
        MAX_VALUE = 1,
    }
}

/*
 * Error bar directions both, minus and plus (0–2), with MIN_VALUE/MAX_VALUE aliases.
 */
namespace DocumentLibrary
{
    public enum ErrorBarType
    {
        both = 0,
        minus = 1,
        plus = 2,
        MIN_VALUE = 0,
        MAX_VALUE = 2,
    }
}

/*
 * Five ways an error bar amount is given (0–4), bounded by aliases.
 */
namespace DocumentLibrary
{
    public enum ErrorBarValueType
    {
        cust = 0,
        fixedVal = 1,
        percentage = 2,
        stdDev = 3,
        stdErr = 4,
        MIN_VALUE = 0,
        MAX_VALUE = 4,
    }
}

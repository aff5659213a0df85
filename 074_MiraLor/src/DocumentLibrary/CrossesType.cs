/*
 * Axis crossing at auto zero, max or min (0–2), with range-bound aliases.
 */
namespace DocumentLibrary
{
    public enum CrossesType
    {
        autoZero = 0,
        max = 1,
        min = 2,
        MIN_VALUE = 0,
        MAX_VALUE = 2,
    }
}

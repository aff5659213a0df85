/*
 * Spacing is measured in percents (0) or points (1).
 */
namespace DocumentLibrary
{
    public enum SpacingUnits
    {
        UNITS_PERCENTS,
        UNITS_POINTS
    }
}

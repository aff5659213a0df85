/*
 * Legend placements 0–4; LegendPositionCount follows as 5, the number of positions.
 */
namespace DocumentLibrary
{
    public enum LegendPosition
    {
        bottom = 0,
        left = 1,
        right = 2,
        top = 3,
        topRight = 4,
        LegendPositionCount,
    }
}

/*
 * Tick label placements high, low, nextTo and none, valued 0–3.
 */
namespace DocumentLibrary
{
    public enum TickLabelPosition
    {
        high = 0,
        low = 1,
        nextTo = 2,
        none = 3,
    }
}

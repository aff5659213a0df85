/*
 * Distribution direction: horizontal at 0 or vertical at 1.
 */
namespace DocumentLibrary
{
    public enum ShapeDistribution
    {
        DISTRIBUTE_HORIZONTALLY,
        DISTRIBUTE_VERTICALLY
    }
}

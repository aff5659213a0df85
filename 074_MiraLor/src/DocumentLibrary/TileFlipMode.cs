/*
 * Tile flips none, X, XY and Y as 0–3, where XY comes before Y.
 */
namespace DocumentLibrary
{
    public enum TileFlipMode
    {
        FLIP_NONE = 0,
        FLIP_X,
        FLIP_XY,
        FLIP_Y
    }
}

/*
 * Two enums: a Left/Right side choice, and tooltip placement of either None or Right.
 */
namespace MiraLor.Behaviors
{
    public enum LeftRight
    {
        Left,
        Right
    }

    public enum CustomToolTipPlacement
    {
        None,
        Right
    }
}

namespace QuareFen.Wpf.Controls.Callouts;

/// <summary>
/// Determines the position of the arrow relative to the border
/// </summary>
public enum ArrowPosition
{
    /// <summary>
    /// Side of the border on which the callout arrow is drawn.
    /// </summary>
    Left,
    Top,
    Right,
    Bottom
}

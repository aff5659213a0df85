namespace QuareFen.Wpf.Controls.Popups.Helpers;

/// <summary>
/// Indicates interest points of a rectangle
/// </summary>
internal enum InterestPoint
{
    /// <summary>
    /// Four corners plus the centre of a rectangle.
    /// </summary>
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
    Center
}

/*
 * Maps a popup placement to the arrow side that faces the placement target: placed below the
 * target, the arrow goes on top; placed left, it goes on the right, and so on.
 */
using QuareFen.Wpf.Controls.Callouts;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuareFen.Wpf.Controls.Popups
{
    #region - Internal Classes -

    internal static class PopupExtensions
    {
        public static ArrowPosition ToArrowPosition(this PlacementMode placementMode)
        {
            switch (placementMode)
            {
                case PlacementMode.Bottom:
                    return ArrowPosition.Top;
                case PlacementMode.Top:
                    return ArrowPosition.Bottom;
                case PlacementMode.Left:
                    return ArrowPosition.Right;
                case PlacementMode.Right:
                    return ArrowPosition.Left;
                default:
                    // Every other PlacementMode, such as Center or Mouse, ends in this exception.
                    throw new InvalidOperationException($"{placementMode} not supported");
            }
        }
    }
    #endregion
}

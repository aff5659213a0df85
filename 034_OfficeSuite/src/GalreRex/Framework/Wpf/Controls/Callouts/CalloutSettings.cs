/*
 * Plain data carrier that CalloutBehavior fills and the callout services copy onto a new popup,
 * one property per popup setting; both offsets default to zero and the reference-type values to
 * null.
 */
using System.Windows;
using GalreRex.Framework.Wpf.Controls.Popups;

namespace GalreRex.Framework.Wpf.Controls.Callouts
{
    public class CalloutSettings
    {
        public System.Windows.Controls.Primitives.PlacementMode DesiredPlacement { get; set; }

        public PopupOpenClose PopupOpenClose { get; set; }

        public System.Windows.Controls.Primitives.PopupAnimation PopupAnimation { get; set; }

        public bool AutoCenter { get; set; }

        public double HorizontalOffset { get; set; } = 0;

        public double VerticalOffset { get; set; } = 0;

        public bool UseLegacyOppositePlacementOnly { get; set; }

        public bool UseAbsolutePositioning { get; set; }

        /// <summary>
        /// Copied to the popup's CalloutStyle, not to its Style.
        /// </summary>
        public Style Style { get; set; }

        public DataTemplate CalloutTemplate { get; set; }

        public object Content { get; set; }
    }
}

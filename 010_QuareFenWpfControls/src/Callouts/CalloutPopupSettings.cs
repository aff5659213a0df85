/*
 * Collects placement, animation, offset, style and template options, and turns them into a new
 * CalloutPopup on each CreatePopup call, so one settings object can produce many popups. Each
 * option is copied into the property with the same name, except that Style becomes CalloutStyle,
 * CalloutTemplate becomes ContentTemplate and the view model becomes Content. When a view model is
 * given, the popup's open state is bound to it both ways.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using QuareFen.Wpf.Controls.Popups;

namespace QuareFen.Wpf.Controls.Callouts
{
    public class CalloutPopupSettings
    {
        public PlacementMode DesiredPlacement { get; set; }

        public PopupOpenClose PopupOpenClose { get; set; }

        public PopupAnimation PopupAnimation { get; set; }

        public bool AutoCenter { get; set; }

        public double HorizontalOffset { get; set; }

        public double VerticalOffset { get; set; }

        public bool UseLegacyOppositePlacementOnly { get; set; }

        public bool SurpassOffScreenNudge { get; set; }

        public bool UseAbsolutePositioning { get; set; }

        public Style Style { get; set; }

        public DataTemplate CalloutTemplate { get; set; }

        public CalloutViewModel CalloutViewModel { get; set; }

        /// <summary>
        /// Virtual, so subclasses can change how a popup is built or configured after it is
        /// created.
        /// </summary>
        public virtual CalloutPopup CreatePopup()
        {
            var popup = new CalloutPopup()
            {
                Placement = DesiredPlacement,
                PopupOpenClose = PopupOpenClose,
                PopupAnimation = PopupAnimation,
                AutoCenter = AutoCenter,
                HorizontalOffset = HorizontalOffset,
                VerticalOffset = VerticalOffset,
                UseLegacyOppositePlacementOnly = UseLegacyOppositePlacementOnly,
                SurpassOffScreenNudge = SurpassOffScreenNudge,
                UseAbsolutePositioning = UseAbsolutePositioning,
                CalloutStyle = Style,
                ContentTemplate = CalloutTemplate,
                Content = CalloutViewModel
            };

            if (CalloutViewModel != null)
            {
                // Two-way binding keeps Popup.IsOpen and the view model's IsOpen in step, so
                // closing either one closes the other and can raise the view model's Closed event.
                var binding = new Binding("IsOpen") { Mode = BindingMode.TwoWay, Source = CalloutViewModel };
                popup.SetBinding(Popup.IsOpenProperty, binding);
            }

            return popup;
        }
    }
}

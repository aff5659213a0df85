using System;
using System.Windows;
using System.Windows.Data;
using MiraLor;

namespace PowerPoint
{
    /// <summary>RadMenuItem with ItemStyle.
    /// Also, sets its own visibility to Collapsed if IsEnabled is set to false.
    /// </summary>
    public class HidingRadMenuItem : Telerik.Windows.Controls.RadMenuItem
    {
        /// <summary>
        /// The bound IsEnabled is a bool, so true maps to Visible and false to Collapsed, which
        /// hides a disabled item instead of greying it out.
        /// </summary>
        private static readonly IValueConverter VISIBILITY_CONVERTER = new System.Windows.Controls.BooleanToVisibilityConverter();
        /// <summary>
        /// This is read once, when the type is first used, so the resource must already be in the
        /// application resources by then.
        /// </summary>
        private static readonly Style ItemStyle = EldaNix.Current.Resources["OfficeMenuItemStyle"] as Style;

        public HidingRadMenuItem()
        {
            base.Style = ItemStyle;
            base.IconColumnWidth = 0;
            // The binding has this item as its source, so the item's own IsEnabled drives its
            // Visibility, whatever the DataContext is.
            base.SetBinding(VisibilityProperty, new Binding("IsEnabled")
            {
                Source = this,
                Converter = VISIBILITY_CONVERTER
            });
        }
    }
}

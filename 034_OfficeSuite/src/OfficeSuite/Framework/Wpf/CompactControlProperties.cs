/*
 * Defines two attached properties for controls with a compact layout. DisplayMode forwards each
 * new value to the element when that element implements ICompactControl. DynamicSize is a plain
 * boolean flag with no change handling. Both are read and written through the static Get/Set
 * accessors.
 */
using OfficeSuite.Framework.Wpf.Controls;
using System.Windows;

namespace OfficeSuite.Framework.Wpf
{
    public static class CompactControlProperties
    {
        #region DisplayMode Property

        /// <summary>
        /// Defaults to Expanded. AffectsParentMeasure makes every change re-measure the parent, so
        /// the parent's layout can react to the new mode.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.RegisterAttached(
            "DisplayMode",
            typeof(DisplayMode),
            typeof(CompactControlProperties),
            new FrameworkPropertyMetadata(DisplayMode.Expanded, FrameworkPropertyMetadataOptions.AffectsParentMeasure, OnDisplayModeChanged)
            );

        private static void OnDisplayModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements that don't implement ICompactControl still store the value but get no
            // callback.
            var ctl = d as ICompactControl;
            if (ctl != null)
            {
                if (e.NewValue is DisplayMode mode)
                {
                    ctl.OnDisplayModeChanged(mode);
                }
            }
        }

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Controls.Control))]
        public static DisplayMode GetDisplayMode(DependencyObject ctl)
        {
            return (DisplayMode)ctl.GetValue(DisplayModeProperty);
        }

        public static void SetDisplayMode(DependencyObject ctl, DisplayMode value)
        {
            ctl.SetValue(DisplayModeProperty, value);
        }
        #endregion

        #region DynamicSize Property

        /// <summary>
        /// Nothing here reacts to changes; it only stores the flag, which defaults to false.
        /// </summary>
        public static readonly DependencyProperty DynamicSizeProperty =
             DependencyProperty.RegisterAttached(
             "DynamicSize",
             typeof(bool),
             typeof(CompactControlProperties),
             new PropertyMetadata(false));

        [AttachedPropertyBrowsableForType(typeof(System.Windows.Controls.Control))]
        public static bool GetDynamicSize(DependencyObject ctl)
        {
            return (bool)ctl.GetValue(DynamicSizeProperty);
        }

        public static void SetDynamicSize(DependencyObject ctl, bool value)
        {
            ctl.SetValue(DynamicSizeProperty, value);
        }
        #endregion
    }
}

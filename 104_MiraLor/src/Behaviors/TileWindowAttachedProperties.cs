/*
 * Defines an attached IsClosable flag for TileWindow, defaulting to true. False hides the title
 * bar, disables the caption context menu and turns on Alt+F4 handling through
 * WindowAttachedProperties; true reverses all three. The callback runs only on a change, so a
 * window left at the default keeps its own settings.
 */
using System.Windows;
using QuareFen.Wpf.Behaviors;

namespace MiraLor.Behaviors
{
    public class TileWindowAttachedProperties
    {
        public static readonly DependencyProperty IsClosableProperty = DependencyProperty.RegisterAttached(
            "IsClosable", typeof(bool), typeof(TileWindowAttachedProperties), new PropertyMetadata(true, OnIsClosableChanged));

        public static bool GetIsClosable(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsClosableProperty);
        }

        public static void SetIsClosable(DependencyObject obj, bool value)
        {
            obj.SetValue(IsClosableProperty, value);
        }

        private static void OnIsClosableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements other than TileWindow store the value but are otherwise unaffected.
            if (d is TileWindow window && e.NewValue is bool isClosable)
            {
                window.IsTitleBarVisible = isClosable;
                WindowAttachedProperties.SetDisableChromeCaptionContextMenu(window, !isClosable);
                WindowAttachedProperties.SetHandleAltF4(window, !isClosable);
            }
        }
    }
}

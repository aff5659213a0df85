/*
 * Adds two opt-in behaviors to MSSplitButton: releasing the right button toggles the drop-down,
 * and turning the mouse wheel over the button closes an open drop-down. Each attached bool
 * defaults to false. Its change callback subscribes a static handler when the value becomes true
 * and unsubscribes it when the value goes back to false. WPF calls the callback only when the
 * value actually changes, so setting true twice does not subscribe twice. Elements that are not an
 * MSSplitButton accept the value but get no handler.
 */
namespace MiraLor.Utils.AttachedBehaviors
{
    [CreateModuleInterface]
    public static class InkMSSplitButtonBehaviors
    {
        public static bool GetShouldCloseDropDownOnMouseWheel(DependencyObject obj) =>
            (bool)obj.GetValue(ShouldCloseDropDownOnMouseWheelProperty);

        public static void SetShouldCloseDropDownOnMouseWheel(DependencyObject obj, bool value) =>
            obj.SetValue(ShouldCloseDropDownOnMouseWheelProperty, value);
        public static bool GetShouldOpenDropDownOnRightClick(DependencyObject obj) =>
            (bool)obj.GetValue(ShouldOpenDropDownOnRightClickProperty);

        public static void SetShouldOpenDropDownOnRightClick(DependencyObject obj, bool value) =>
            obj.SetValue(ShouldOpenDropDownOnRightClickProperty, value);

        public static readonly DependencyProperty ShouldOpenDropDownOnRightClickProperty =
            DependencyProperty.RegisterAttached("ShouldOpenDropDownOnRightClick", typeof(bool),
                typeof(InkMSSplitButtonBehaviors), new PropertyMetadata(false, OnShouldOpenDropDownOnRightClickChanged));

        public static readonly DependencyProperty ShouldCloseDropDownOnMouseWheelProperty =
            DependencyProperty.RegisterAttached("ShouldCloseDropDownOnMouseWheel", typeof(bool),
                typeof(InkMSSplitButtonBehaviors), new PropertyMetadata(false, OnShouldCloseDropDownOnMouseWheelChanged));

        /// <summary>
        /// Runs on every effective change of ShouldOpenDropDownOnRightClick. The handler keeps no
        /// per-button state, so one static delegate serves every button.
        /// </summary>
        private static void OnShouldOpenDropDownOnRightClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MSSplitButton button)
            {
                if ((bool)e.NewValue)
                {
                    button.MouseRightButtonUp += Button_MouseRightButtonUp;
                }
                else
                {
                    button.MouseRightButtonUp -= Button_MouseRightButtonUp;
                }
            }
        }

        /// <summary>
        /// Toggles rather than opens, so a second right click on the button closes the drop-down
        /// again. Buttons whose HasTriangle is false are left alone.
        /// </summary>
        private static void Button_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is MSSplitButton button && button.HasTriangle && !RightClickOnPopupOccured(e.OriginalSource as FrameworkElement))
            {
                button.IsDropDownOpen = !button.IsDropDownOpen;
            }
        }

        /// <summary>
        /// Prevent the dropDown to close and reopen when right click occur on the popup
        /// </summary>
        /// <param name="originalSource"></param>
        /// <returns></returns>
        private static bool RightClickOnPopupOccured(FrameworkElement originalSource)
        {
            return originalSource.ParentOfType<Popup>() != null;
        }

        private static void OnShouldCloseDropDownOnMouseWheelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MSSplitButton button)
            {
                if ((bool)e.NewValue)
                {
                    button.MouseWheel += Button_MouseWheel;
                }
                else
                {
                    button.MouseWheel -= Button_MouseWheel;
                }
            }
        }

        /// <summary>
        /// Only closes the drop-down, since a wheel turn never opens it. The event is not marked
        /// handled, so it keeps routing to other handlers.
        /// </summary>
        private static void Button_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is MSSplitButton button && button.IsDropDownOpen)
            {
                button.IsDropDownOpen = false;
            }
        }
    }
}

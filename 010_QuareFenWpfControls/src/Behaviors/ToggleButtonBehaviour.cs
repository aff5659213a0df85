/*
 * Attached properties that change how a ToggleButton reacts to the user. IsUncheckable swallows
 * mouse presses and Space or Enter on a button that is already checked, so user input cannot
 * uncheck it. TurnsOnFromIndeterminate rewrites the three-state cycle after each click. Each
 * change callback hooks or unhooks static handlers on the button, and other element types are
 * ignored.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public class ToggleButtonBehaviour
    {
        #region uncheckable

        public static readonly DependencyProperty IsUncheckableProperty =
            DependencyProperty.RegisterAttached(
                "IsUncheckable",
                typeof(bool),
                typeof(ToggleButtonBehaviour),
                new PropertyMetadata(false, OnIsUncheckableChanged));

        public static bool GetIsUncheckable(DependencyObject obj)
            => (bool)obj.GetValue(IsUncheckableProperty);

        public static void SetIsUncheckable(DependencyObject obj, bool value)
            => obj.SetValue(IsUncheckableProperty, value);

        private static void OnIsUncheckableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ToggleButton toggle)
            {
                // Unsubscribing first keeps a repeated true from attaching the handlers twice, and
                // leaves them detached when the value becomes false.
                toggle.PreviewMouseLeftButtonDown -= Button_PreviewClick;
                toggle.PreviewKeyDown -= Button_PreviewKeyDown;

                if ((bool)e.NewValue)
                {
                    // Intercept the click BEFORE ToggleButton processes it
                    toggle.PreviewMouseLeftButtonDown += Button_PreviewClick;
                    // Handle keyboard space and enter presses
                    toggle.PreviewKeyDown += Button_PreviewKeyDown;
                }
            }
        }

        #endregion uncheckable

        #region turns on from indeterminate


        /// <summary>
        /// Inherits lets a value set on a container flow down to the ToggleButtons inside it.
        /// </summary>
        public static readonly DependencyProperty TurnsOnFromIndeterminateProperty =
            DependencyProperty.RegisterAttached(
                "TurnsOnFromIndeterminate",
                typeof(bool),
                typeof(ToggleButtonBehaviour),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits, OnTurnsOnFromIndeterminateChanged));

        public static bool GetTurnsOnFromIndeterminate(DependencyObject obj)
            => (bool)obj.GetValue(TurnsOnFromIndeterminateProperty);

        public static void SetTurnsOnFromIndeterminate(DependencyObject obj, bool value)
            => obj.SetValue(TurnsOnFromIndeterminateProperty, value);

        private static void OnTurnsOnFromIndeterminateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ToggleButton toggle)
            {
                // Remove first so we don't double-subscribe if binding changes
                toggle.Click -= Button_ClickReversesCycle;

                if ((bool)e.NewValue)
                    toggle.Click += Button_ClickReversesCycle;
            }
        }

        private static void Button_ClickReversesCycle(object sender, RoutedEventArgs e)
        {
            // Click is raised after ToggleButton has already advanced IsChecked along false, true,
            // null. The OriginalSource test skips Click events bubbling up from buttons nested in
            // this one's content, and two-state buttons are left alone.
            if (ReferenceEquals(e.OriginalSource, sender) &&
                sender is ToggleButton toggle &&
                toggle.IsThreeState)
            {
                // Maps the already-advanced state so the cycle runs false, null, true. A click on
                // false had landed on true and is set to null, a click on true had landed on null
                // and is set to false, and a click on null had landed on false and is set to true.
                // SetCurrentValue keeps any binding on IsChecked.
                toggle.SetCurrentValue(
                    ToggleButton.IsCheckedProperty,
                    toggle.IsChecked == true ? (bool?)null : toggle.IsChecked.HasValue);
            }
        }

        #endregion turns on from indeterminate

        #region private methods

        private static void Button_PreviewClick(object sender, RoutedEventArgs e)
        {
            if (sender is ToggleButton toggle)
            {
                // Only a checked button is blocked; an unchecked or indeterminate one still takes
                // the click.
                if (toggle.IsChecked == true)
                {
                    e.Handled = true;
                }
            }
        }

        private static void Button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (IsCommandKey(e.Key))
            {
                if (sender is ToggleButton toggle)
                    if (toggle.IsChecked == true)
                        e.Handled = true;
            }
        }

        /// <summary>
        /// Space and Enter are the keys treated as a press; any other key passes through.
        /// </summary>
        private static bool IsCommandKey(Key key)
        {
            return key == Key.Space ||
                   key == Key.Enter;
        }

        #endregion private methods
    }
}

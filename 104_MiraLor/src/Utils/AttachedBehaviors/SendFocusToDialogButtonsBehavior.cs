/*
 * Moves keyboard focus onto a dialog's buttons when an OfficeSuiteDialogWindow with the attached
 * IsEnabled property set to true loads. On load it finds the window's DialogView and focuses the
 * first visible default button, falling back to the first visible button. The Loaded and Unloaded
 * handlers are attached when the property turns true and removed when it turns false or the window
 * unloads.
 */
using QuareFen.Wpf.Dialogs;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Utils.AttachedBehaviors
{
    public static class SendFocusToDialogButtonsBehavior
    {
        public static readonly DependencyProperty IsEnabledProperty 
            = DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(SendFocusToDialogButtonsBehavior),
            new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is OfficeSuiteDialogWindow window)
            {
                if ((bool)e.NewValue)
                {
                    window.Loaded += DialogWindow_Loaded;
                    window.Unloaded += DialogWindow_Unloaded;
                }
                else
                {
                    window.Loaded -= DialogWindow_Loaded;
                    window.Unloaded -= DialogWindow_Unloaded;
                }
            }
        }

        /// <summary>
        /// After unloading, the property still reads true, so a later Loaded is not handled unless
        /// the property is set to false and then back to true.
        /// </summary>
        private static void DialogWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (sender is OfficeSuiteDialogWindow window)
            {
                window.Loaded -= DialogWindow_Loaded;
                window.Unloaded -= DialogWindow_Unloaded;
            }
        }

        private static void DialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is OfficeSuiteDialogWindow window)
            {
                // When no DialogView is found this is null, and both focus attempts return false
                // without focusing anything.
                var dialogView = window.FindChildByType<DialogView>();

                // The fallback also runs when a default button exists but refuses focus, and in
                // that case it may pick that same button again.
                if (!TryFocusDefaultButton(dialogView))
                {
                    TryFocusFirstButton(dialogView);
                }
            }
        }

        private static bool TryFocusDefaultButton(DialogView? dialogView)
        {
            Button? button = dialogView?.ChildrenOfType<Button>()
                .Where(b => b.IsDefault && b.IsVisible).FirstOrDefault();

            if (button is null)
            {
                return false;
            }

            return button.Focus();
        }

        private static bool TryFocusFirstButton(DialogView? dialogView)
        {
            Button? button = dialogView?.ChildrenOfType<Button>()
                .Where(b => b.IsVisible).FirstOrDefault();

            if (button is null)
            {
                return false;
            }

            return button.Focus();
        }
    }
}

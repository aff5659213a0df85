using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Runtime.InteropServices;

namespace OfficeSuite.Mail.Cef
{
    /// <summary>
    /// Helper to workaround some issues with Native keyboard focus for Cef <see langword="UIElement"/> when hosted in a Popup.
    /// Things like <see langword="ComboBox"/> might not always be in sync with the actual native Focus.
    /// </summary>
    public class CefNativeFocusFixForPopups
    {
        /// <summary>
        /// Attached property; setting it to true on a control inside a popup keeps the native Win32
        /// focus in step with WPF focus.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty
                = DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(CefNativeFocusFixForPopups), new PropertyMetadata(OnIsEnabledChanged));

        [DllImport("user32.dll", EntryPoint = "GetFocus")]
        private static extern IntPtr GetFocus();

        [DllImport("user32.dll", EntryPoint = "SetFocus", SetLastError = true)]
        private static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Gets a value indicating whether we should try to force native focus
        /// </summary>
        /// <param name="obj"></param>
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
            // Elements that are not a UIElement are ignored.
            UIElement uiElement = d as UIElement;

            // Special treatment for ComboBox, since it loses the focus to it's Popup when opening
            var comboBox = uiElement as ComboBox;

            // This handler is attached only while enabled, and at most once.
            if (comboBox != null)
            {
                comboBox.DropDownClosed -= ComboBox_DropDownClosed;

                if ((bool)e.NewValue)
                {
                    comboBox.DropDownClosed += ComboBox_DropDownClosed;
                }
            }

            if (uiElement != null)
            {
                if ((bool)e.NewValue)
                {
                    uiElement.GotKeyboardFocus += UiElement_GotKeyboardFocus;
                }
                else
                {
                    uiElement.GotKeyboardFocus -= UiElement_GotKeyboardFocus;
                }
            }
        }

        /// <summary>
        /// ComboBox Lost the focus to the Popup in the MenuBar. Let's Restore it
        /// </summary>
        private static void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // After the drop-down closes, WPF may report focus on an element whose native window
            // does not hold it.
            var lostFocusElement = Keyboard.FocusedElement as UIElement;

            if (lostFocusElement != null)
            {
                // it might be something like an Image from the ToolPanel
                // we don't need to always restore the focus to YellowPad from the MenuBar, when clicking on the ToolPanel,
                // we just need to "fix" the focus for the ComboBox case
                // e.g. press on From address and then in ToolBar color from pallete
                //      then, try to paste from keyboard without this fix it will try to paste in the palette combobox
                Popup lostFocusElementPopup = lostFocusElement.FindParent<Popup>();

                Popup popup = (sender as UIElement).FindParent<Popup>();

                // Focus is restored only when it landed outside the combo box's own popup.
                if (popup != null && lostFocusElementPopup != popup)
                {
                    ForceFixFocus(popup, popup.Child);
                }
            }
        }

        /// <summary>
        /// Fixes the Native focus of the popup Child
        /// </summary>
        private static bool FixFocus(Popup popup, UIElement uIElementToFocus, bool usePopupChild)
        {
            bool result = false;

            if (popup != null)
            {
                // usePopupChild picks which visual's HWND receives native focus: the popup's child
                // or the popup itself.
                Visual popupFocusHandle = usePopupChild ? popup.Child : popup;

                // get the source for the window. If there is none, then
                // the control hasn't been initialized yet
                var source = PresentationSource.FromVisual(popupFocusHandle) as HwndSource;

                // if it's not initialized, we don't have to do things
                if (source != null)
                {
                    // if the window doesn't have focus
                    if (GetFocus() != source.Handle)
                    {
                        // if the focused element in Chromium is not the one that is forcing the focus, leave it at that
                        if (HtmlView.IsKeyboardFocusInCef())
                        {
                            result = true;

                            // set the focus to the container window
                            SetFocus(source.Handle);

                            // set the focus to the accepting child
                            uIElementToFocus.Focus();
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike FixFocus, this skips the check on the current native focus and on Chromium.
        /// </summary>
        private static void ForceFixFocus(Popup popup, UIElement uIElementToFocus)
        {
            if (popup != null)
            {
                // Unconditional restore for exact for Html Editor like ComboBoxes
                var source = PresentationSource.FromVisual(popup.Child) as HwndSource;

                if (source != null)
                {
                    // set the focus to the container window
                    SetFocus(source.Handle);

                    // set the focus to the accepting child
                    uIElementToFocus.Focus();
                }
            }
        }

        private static void UiElement_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // We can only "fix" Focus for UIElements in a Popup.
            //       This usually happens when we have, e.g. some MenuBars in Popups, like for the Table
            Popup popup = (sender as UIElement).FindParent<Popup>();

            if (popup != null)
            {
                var comboBox = e.Source as ComboBox;

                if (comboBox != null)
                {
                    // A ComboBox might get focus and not reset focus to popup

                    // Case 1. ComboBox is not opened, we simply restore focus to the popup Child (which is might be a MenuBar)
                    // This is useful when we don't have somewhere else to go, e.g. focus ends up on some control in the popup,
                    // this will restore keyboard navigation and keyboard shortcuts for, e.g. SFE
                    if (!comboBox.IsDropDownOpen)
                    {
                        // With the drop-down closed, the popup child's window takes native focus.
                        FixFocus(popup, (UIElement)e.OriginalSource, true);
                    }

                    // Case 2. ComboBox dropped, we need to fix the dropped "Popup"
                    else
                    {
                        // e.OriginalSource is not reliable here since it will always indicate the combo
                        Popup comboBoxPopup = comboBox.FindChild<Popup>(string.Empty);

                        FixFocus(comboBoxPopup, (UIElement)e.OriginalSource, false);
                    }
                }
            }
        }
    }
}

/*
 * Defines attached properties for Fluent ribbon DropDownButtons and their popups. Most of them
 * only hold values such as widths, padding, corner radius, offset and shadow; they have no
 * callback and change nothing unless a style or template binds to them. Two have change callbacks
 * that attach or detach static handlers on a DropDownButton. DoNotHighlightFirstItemOnDropDownOpen
 * moves keyboard focus to the popup child when a drop-down is opened without the keyboard.
 * PressedStateIsEnabled keeps the read-only IsPressed in step with the left mouse button and with
 * the drop-down closing. On elements that are not DropDownButtons, both callbacks do nothing.
 */
using Fluent;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public class FluentDropDownAttachedProperties
    {
        /// <summary>
        /// Using a DependencyProperty as the backing store for DropDownWidth.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty DropDownWidthProperty =
            DependencyProperty.RegisterAttached("DropDownWidth", typeof(double), typeof(FluentDropDownAttachedProperties), new PropertyMetadata(double.NaN));

        /// <summary>
        /// The positive-infinity default is WPF's usual value meaning no maximum.
        /// </summary>
        public static readonly DependencyProperty MaxDropDownWidthProperty =
            DependencyProperty.RegisterAttached("MaxDropDownWidth", typeof(double), typeof(FluentDropDownAttachedProperties), new PropertyMetadata(double.PositiveInfinity));

        /// <summary>
        /// Defaults to zero on all four sides.
        /// </summary>
        public static readonly DependencyProperty DropDownPopupPaddingProperty =
            DependencyProperty.RegisterAttached("DropDownPopupPadding", typeof(Thickness), typeof(FluentDropDownAttachedProperties), new PropertyMetadata(new Thickness(0, 0, 0, 0)));

        /// <summary>
        /// Using a DependencyProperty as the backing store for DoNotHighlightFirstItemOnDropDownOpen.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty DoNotHighlightFirstItemOnDropDownOpenProperty =
            DependencyProperty.RegisterAttached("DoNotHighlightFirstItemOnDropDownOpen", typeof(bool), typeof(FluentDropDownAttachedProperties),
                                                new PropertyMetadata(false, OnDoNotHighlightFirstItemOnDropDownOpenPropertyChanged));

        /// <summary>
        /// Using a DependencyProperty as the backing store for PressedStateIsEnabled.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty PressedStateIsEnabledProperty =
            DependencyProperty.RegisterAttached("PressedStateIsEnabled", typeof(bool), typeof(FluentDropDownAttachedProperties),
                                                new PropertyMetadata(false, OnPressedStateEnabledChanged));

        /// <summary>
        /// Using a DependencyProperty as the backing store for IsPressed.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyPropertyKey IsPressedPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("IsPressed", typeof(bool), typeof(FluentDropDownAttachedProperties),
                                                        new PropertyMetadata(false));
        /// <summary>
        /// Public identifier for triggers and bindings to read; writes need IsPressedPropertyKey,
        /// which SetIsPressed uses.
        /// </summary>
        public static readonly DependencyProperty IsPressedProperty = IsPressedPropertyKey.DependencyProperty;

        /// <summary>
        /// Using a DependencyProperty as the backing store for FocusablePopupChildren.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty FocusablePopupChildrenProperty =
            DependencyProperty.RegisterAttached("FocusablePopupChildren", typeof(bool), typeof(FluentDropDownAttachedProperties), new PropertyMetadata(true));


        /// <summary>
        /// Using a DependencyProperty as the backing store for PopupCornerRadius.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty PopupCornerRadiusProperty =
            DependencyProperty.RegisterAttached("PopupCornerRadius", typeof(CornerRadius), typeof(FluentDropDownAttachedProperties), new PropertyMetadata(new CornerRadius(0)));

        /// <summary>
        /// Using a DependencyProperty as the backing store for PopupHorizontalOffset.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty PopupHorizontalOffsetProperty =
            DependencyProperty.RegisterAttached("PopupHorizontalOffset", typeof(double), typeof(FluentDropDownAttachedProperties), new PropertyMetadata(0.0));

        /// <summary>
        /// Using a DependencyProperty as the backing store for PopupShadowMarginProperty.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty PopupShadowMarginProperty =
            DependencyProperty.RegisterAttached("PopupShadowMargin", typeof(Thickness), typeof(FluentDropDownAttachedProperties), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Using a DependencyProperty as the backing store for PopupShadow.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty PopupShadowProperty =
            DependencyProperty.RegisterAttached("PopupShadow", typeof(FrameworkElement), typeof(FluentDropDownAttachedProperties));
       
        /// <summary>
        /// Getters unbox directly; this relies on WPF rejecting values of the wrong type in
        /// SetValue, so an int set on a double property fails there and not here.
        /// </summary>
        public static bool GetPressedStateIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(PressedStateIsEnabledProperty);
        }

        public static void SetPressedStateIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(PressedStateIsEnabledProperty, value);
        }

        public static Thickness GetDropDownPopupPadding(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(DropDownPopupPaddingProperty);
        }

        public static void SetDropDownPopupPadding(DependencyObject obj, Thickness value)
        {
            obj.SetValue(DropDownPopupPaddingProperty, value);
        }

        /// <summary>
        /// Returns NaN unless set, so any consumer must treat NaN as "no width given".
        /// </summary>
        public static double GetDropDownWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(DropDownWidthProperty);
        }

        public static void SetDropDownWidth(DependencyObject obj, double value)
        {
            obj.SetValue(DropDownWidthProperty, value);
        }

        /// <summary>
        /// Reads MaxDropDownWidthProperty, the maximum drop-down width.
        /// </summary>
        public static double GetMaxDropDownWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(MaxDropDownWidthProperty);
        }

        public static void SetMaxDropDownWidth(DependencyObject obj, double value)
        {
            obj.SetValue(MaxDropDownWidthProperty, value);
        }

        public static bool GetDoNotHighlightFirstItemOnDropDownOpen(DependencyObject obj)
        {
            return (bool)obj.GetValue(DoNotHighlightFirstItemOnDropDownOpenProperty);
        }

        public static void SetDoNotHighlightFirstItemOnDropDownOpen(DependencyObject obj, bool value)
        {
            obj.SetValue(DoNotHighlightFirstItemOnDropDownOpenProperty, value);
        }

        public static bool GetFocusablePopupChildren(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusablePopupChildrenProperty);
        }

        public static void SetFocusablePopupChildren(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusablePopupChildrenProperty, value);
        }

        /// <summary>
        /// No public setter exists; only the mouse and close handlers below change this value.
        /// </summary>
        public static bool GetIsPressed(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsPressedProperty);
        }

        public static void SetPopupCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(PopupCornerRadiusProperty, value);
        }

        public static CornerRadius GetPopupCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(PopupCornerRadiusProperty);
        }

        public static void SetPopupHorizontalOffset(DependencyObject obj, double value)
        {
            obj.SetValue(PopupHorizontalOffsetProperty, value);
        }

        public static double GetPopupHorizontalOffset(DependencyObject obj)
        {
            return (double)obj.GetValue(PopupHorizontalOffsetProperty);
        }        

        public static void SetPopupShadowMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(PopupShadowMarginProperty, value);
        }

        public static Thickness GetPopupShadowMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(PopupShadowMarginProperty);
        }

        public static void SetPopupShadow(DependencyObject obj, FrameworkElement value)
        {
            obj.SetValue(PopupShadowProperty, value);
        }

        /// <summary>
        /// PopupShadow was registered without metadata, so this returns null until a value is set.
        /// </summary>
        public static FrameworkElement GetPopupShadow(DependencyObject obj)
        {
            return (FrameworkElement)obj.GetValue(PopupShadowProperty);
        }

        /// <summary>
        /// Read-only attached properties can only be written through their key.
        /// </summary>
        private static void SetIsPressed(DependencyObject obj, bool value)
        {
            obj.SetValue(IsPressedPropertyKey, value);
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting true twice subscribes
        /// once, and setting false unsubscribes.
        /// </summary>
        private static void OnDoNotHighlightFirstItemOnDropDownOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as DropDownButton;
            if (dropDownButton != null)
            {
                if (e.NewValue is bool && (bool)e.NewValue == true)
                {
                    dropDownButton.DropDownOpened += DropDownButtonDropDownOpened;
                }
                else
                {
                    // Removing a handler that was never added is harmless, so a false value set on
                    // a fresh button is fine.
                    dropDownButton.DropDownOpened -= DropDownButtonDropDownOpened;
                }
            }
        }

        /// <summary>
        /// Static handler shared by every subscribed button; the sender tells it which button
        /// opened.
        /// </summary>
        static void DropDownButtonDropDownOpened(object sender, EventArgs e)
        {
            var dropDownButton = sender as DropDownButton;
            if (dropDownButton != null)
            {
                // Mouse, stylus or a null device all fail the keyboard test and take the focus
                // branch, while keyboard-opened drop-downs keep their default behavior.
                var device = InputManager.Current.MostRecentInputDevice;
                var keyboardDevice = device as KeyboardDevice;
                if (keyboardDevice == null)
                {
                    // BeginInvoke defers the focus change until the current opening work on the
                    // dispatcher has finished.
                    dropDownButton.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Keyboard.Focus(dropDownButton.DropDownPopup.Child);
                    }));
                }
            }
        }

        private static void OnPressedStateEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dropDownButton = d as DropDownButton;
            if (dropDownButton != null)
            {
                if (e.NewValue is bool && (bool)e.NewValue == true)
                {
                    // The three handlers are added and removed together, so a button either has
                    // the whole pressed-state tracking or none of it.
                    dropDownButton.PreviewMouseLeftButtonDown += DropDownButton_PreviewMouseLeftButtonDown;
                    dropDownButton.PreviewMouseLeftButtonUp += DropDownButton_PreviewMouseLeftButtonUp;
                    // Closing the drop-down also clears IsPressed, so the state resets whenever
                    // the popup closes.
                    dropDownButton.DropDownClosed += DropDownButton_DropDownClosed;
                }
                else
                {
                    dropDownButton.PreviewMouseLeftButtonDown -= DropDownButton_PreviewMouseLeftButtonDown;
                    dropDownButton.PreviewMouseLeftButtonUp -= DropDownButton_PreviewMouseLeftButtonUp;
                    dropDownButton.DropDownClosed -= DropDownButton_DropDownClosed;
                }
            }
        }

        /// <summary>
        /// The tunneling preview event reaches this handler before the button's own mouse handling.
        /// </summary>
        private static void DropDownButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dropDownButton = sender as DropDownButton;
            if (dropDownButton != null)
            {
                SetIsPressed(dropDownButton, true);
            }
        }

        private static void DropDownButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var dropDownButton = sender as DropDownButton;
            if (dropDownButton != null)
            {
                SetIsPressed(dropDownButton, false);
            }
        }

        private static void DropDownButton_DropDownClosed(object sender, EventArgs e)
        {
            var dropDownButton = sender as DropDownButton;
            if (dropDownButton != null)
            {
                SetIsPressed(dropDownButton, false);
            }
        }
    }
}

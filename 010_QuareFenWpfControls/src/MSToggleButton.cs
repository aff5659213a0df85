/*
 * Extends the toggle button with a corner radius property, a cancellable PreviewClick event raised
 * before each toggle, and an Activate event raised after it. Clicks, including those from
 * OnToggleInternal, run through OnClick. There, a handler that marks PreviewClick handled stops
 * the toggle, Activate and the state update. UpdateVisualStates maps the current enabled, pressed,
 * mouse-over, checked and focus flags onto named visual states. It runs when the template applies,
 * after a toggle, and on mouse enter, mouse leave and left-button release.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls
{
    public class MSToggleButton : ToggleButton
    {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(MSToggleButton));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public static readonly RoutedEvent PreviewClickEvent =
            EventManager.RegisterRoutedEvent("PreviewClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                             typeof(MSToggleButton));

        public event RoutedEventHandler PreviewClick
        {
            add { AddHandler(PreviewClickEvent, value); }
            remove { RemoveHandler(PreviewClickEvent, value); }
        }

        public static readonly RoutedEvent ActivateEvent =
            ActivateEvent = EventManager.RegisterRoutedEvent("Activate", RoutingStrategy.Bubble,
                typeof(EventHandler<RoutedEventArgs>), typeof(MSToggleButton));

        public event EventHandler<RoutedEventArgs> Activate
        {
            add { AddHandler(ActivateEvent, value); }
            remove { RemoveHandler(ActivateEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            UpdateVisualStates();
        }

        /// <summary>
        /// Sets one state in each of four groups: common, checked, focus and background. Disabled
        /// and mouse-over pick a Checked variant when IsChecked is true, while Pressed has none.
        /// For a null IsChecked, Unchecked is used when the template has no Indeterminate state,
        /// since GoToState returns false then. Background states switch without transitions.
        /// </summary>
        internal void UpdateVisualStates()
        {
            // Handle the common states
            if (!IsEnabled)
            {
                if (IsChecked == true)
                    VisualStateManager.GoToState(this, "DisabledChecked", true);
                else
                    VisualStateManager.GoToState(this, "Disabled", true);
            }
            else if (IsPressed)
            {
                VisualStateManager.GoToState(this, "Pressed", true);
            }
            else if (IsMouseOver)
            {
                if (IsChecked == true)
                    VisualStateManager.GoToState(this, "MouseOverChecked", true);
                else
                    VisualStateManager.GoToState(this, "MouseOver", true);
            }
            else
            {
                VisualStateManager.GoToState(this, "Normal", true);
            }

            // Handle the Checked states
            if (IsChecked == true)
            {
                VisualStateManager.GoToState(this, "Checked", true);
            }
            else if (IsChecked == false)
            {
                VisualStateManager.GoToState(this, "Unchecked", true);
            }
            else
            {
                if (!VisualStateManager.GoToState(this, "Indeterminate", true))
                    VisualStateManager.GoToState(this, "Unchecked", true);
            }

            // Handle the Focused states
            if (IsFocused && IsEnabled)
                VisualStateManager.GoToState(this, "Focused", true);
            else
                VisualStateManager.GoToState(this, "Unfocused", true);

            // Handle the Background states
            if (IsMouseOver || IsPressed)
                VisualStateManager.GoToState(this, "BackgroundVisible", false);
            else VisualStateManager.GoToState(this, "BackgroundHidden", false);
        }

        /// <summary>
        /// Lets code in the same assembly trigger a click that still honours PreviewClick
        /// cancellation.
        /// </summary>
        internal void OnToggleInternal()
        {
            OnClick();
        }

        /// <summary>
        /// PreviewClick goes out first. If any handler marks it handled, the base toggle with its
        /// Click event and command, Activate, and the visual update are all skipped.
        /// </summary>
        protected override void OnClick()
        {
            RoutedEventArgs e = new RoutedEventArgs(PreviewClickEvent, this);
            RaiseEvent(e);

            if (!e.Handled)
            {
                base.OnClick();
                RaiseEvent(new RoutedEventArgs(ActivateEvent, this));
                UpdateVisualStates();
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            UpdateVisualStates();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            UpdateVisualStates();
        }

        /// <summary>
        /// IsPressed changes on release, so the states are refreshed after the base handling.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            UpdateVisualStates();
        }
    }
}

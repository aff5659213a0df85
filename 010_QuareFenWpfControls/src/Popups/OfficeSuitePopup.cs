using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Popups
{
    /// <summary>
    /// The suite's popup: PopupEx's placement, with the content that the child's template shows,
    /// how the popup closes (<see cref="PopupOpenClose"/>) and, with AutoCenter, its middle on the
    /// middle of the target's side that it opens on.
    /// </summary>
    public class OfficeSuitePopup : PopupEx
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content), typeof(object), typeof(OfficeSuitePopup), new PropertyMetadata(null));

        public static readonly DependencyProperty PopupOpenCloseProperty = DependencyProperty.Register(
            nameof(PopupOpenClose), typeof(PopupOpenClose), typeof(OfficeSuitePopup), new PropertyMetadata(PopupOpenClose.Default));

        public static readonly DependencyProperty AutoCenterProperty = DependencyProperty.Register(
            nameof(AutoCenter), typeof(bool), typeof(OfficeSuitePopup), new PropertyMetadata(false));

        private bool closingGracefully;

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>
        /// Default leaves closing to the owner; MouseCapture closes on a click outside the popup;
        /// MouseEnterLeave closes once the mouse has left both the popup and its target.
        /// </summary>
        public PopupOpenClose PopupOpenClose
        {
            get => (PopupOpenClose)GetValue(PopupOpenCloseProperty);
            set => SetValue(PopupOpenCloseProperty, value);
        }

        public bool AutoCenter
        {
            get => (bool)GetValue(AutoCenterProperty);
            set => SetValue(AutoCenterProperty, value);
        }

        /// <summary>
        /// Raised once the popup has closed, however it was closed; IsGraceful tells whether it
        /// was closed by the user's own choice through <see cref="Close"/>.
        /// </summary>
        public new event EventHandler<PopupClosedEventArgs> Closed;

        /// <summary>
        /// Closes the popup; focusPlacementTarget hands the keyboard focus back to the element the
        /// popup was opened on.
        /// </summary>
        public void Close(bool isGraceful, bool focusPlacementTarget)
        {
            if (!IsOpen)
            {
                return;
            }

            closingGracefully = isGraceful;
            IsOpen = false;
            if (focusPlacementTarget)
            {
                PlacementTarget?.Focus();
            }
        }

        protected override void OnOpened(EventArgs e)
        {
            if (PopupOpenClose == PopupOpenClose.MouseCapture)
            {
                StaysOpen = false;
            }

            if (PopupOpenClose == PopupOpenClose.MouseEnterLeave)
            {
                if (Child != null)
                {
                    Child.MouseLeave += OnMouseLeft;
                }

                if (PlacementTarget != null)
                {
                    PlacementTarget.MouseLeave += OnMouseLeft;
                }
            }

            base.OnOpened(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            if (Child != null)
            {
                Child.MouseLeave -= OnMouseLeft;
            }

            if (PlacementTarget != null)
            {
                PlacementTarget.MouseLeave -= OnMouseLeft;
            }

            base.OnClosed(e);

            bool isGraceful = closingGracefully;
            closingGracefully = false;
            Closed?.Invoke(this, new PopupClosedEventArgs { IsGraceful = isGraceful });
        }

        /// <summary>
        /// The target's rectangle is moved by the offsets; with AutoCenter, also by half of what
        /// the target is wider (or taller) than the child, so that their middles meet.
        /// </summary>
        protected override Vector GetPlacementOffset(double referenceWidth, double referenceHeight, PlacementMode probingPlacement)
        {
            if (!AutoCenter)
            {
                return new Vector(HorizontalOffset, VerticalOffset);
            }

            Size childSize = GetChildSize(probingPlacement);
            switch (probingPlacement)
            {
                case PlacementMode.Top:
                case PlacementMode.Bottom:
                    return new Vector((referenceWidth - childSize.Width) / 2.0 + HorizontalOffset, VerticalOffset);
                case PlacementMode.Left:
                case PlacementMode.Right:
                    return new Vector(HorizontalOffset, (referenceHeight - childSize.Height) / 2.0 + VerticalOffset);
                default:
                    return new Vector((referenceWidth - childSize.Width) / 2.0 + HorizontalOffset, (referenceHeight - childSize.Height) / 2.0 + VerticalOffset);
            }
        }

        private void OnMouseLeft(object sender, MouseEventArgs e)
        {
            if (Child?.IsMouseOver != true && PlacementTarget?.IsMouseOver != true)
            {
                IsOpen = false;
            }
        }
    }
}

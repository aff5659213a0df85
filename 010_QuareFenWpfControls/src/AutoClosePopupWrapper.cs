/*
 * Wraps a WPF Popup so that it closes itself on clicks outside it, on loss of keyboard focus, or
 * on a button release after the pointer has been over the popup. The constructor subscribes to
 * events on the popup and its owner element. Dispose closes the popup, detaches the same handlers
 * and clears both references, so the wrapper is unusable afterwards. While the popup is open, the
 * mouse is captured to the owner in SubTree mode, so outside clicks are routed to the owner's
 * handlers. If the owner implements IPopupWrapperOwner, it is consulted before each close or
 * recapture.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls
{
    internal class AutoClosePopupWrapper : IPopupWrapper, IDisposable
    {
        public AutoClosePopupWrapper(Popup popup, FrameworkElement owner, bool useAnimation = true)
        {
            Popup = popup;
            Owner = owner;

            Popup.Opened += OnPopupOpened;
            Popup.Closed += OnPopupClosed;

            // Popup animations only take effect when AllowsTransparency is true, so it is set even
            // when useAnimation is false.
            Popup.AllowsTransparency = true;
            if (useAnimation)
            {
                // Follows the system's combo box animation setting, which may itself be None.
                Popup.PopupAnimation = SystemParameters.ComboBoxPopupAnimation;
            }

            Owner.PreviewMouseDown += OnPreviewMouseButtonDown;
            Owner.IsKeyboardFocusWithinChanged += OwnerKeyboardFocusWithinChanged;

            Owner.MouseLeftButtonUp += OnMouseLeftButtonUp;
            Owner.MouseLeftButtonDown += OnMouseLeftButtonDown;
            Owner.LostMouseCapture += OnLostMouseCapture;

            if (Popup.Child != null)
            {
                // Only the child present at construction is hooked, and hasMouseEntered is set
                // only by this handler.
                Popup.Child.MouseMove += PopupChild_MouseMove;
            }
        }

        public event EventHandler Opened;

        public event EventHandler Closed;

        public bool IsOpen
        {
            get { return Popup.IsOpen; }
            set
            {
                if (value)
                {
                    // Reset so that releasing the click that opened the popup cannot close it
                    // before the pointer has moved over the popup child.
                    hasMouseEntered = false;
                    // SubTree capture sends mouse input from outside the owner's subtree to the
                    // owner, which is how outside clicks reach the handlers below.
                    Mouse.Capture(Owner, CaptureMode.SubTree);
                    Popup.IsOpen = true;
                }
                else
                {
                    hasMouseEntered = false;
                    Popup.IsOpen = false;
                    // Releases capture only if the owner still holds it, leaving any other
                    // element's capture alone.
                    if (Mouse.Captured == Owner)
                    {
                        Mouse.Capture(null);
                    }
                }
            }
        }

        protected FrameworkElement Owner { get; private set; }

        protected Popup Popup { get; private set; }

        public void Dispose()
        {
            // Closing first releases capture while Owner is still set.
            IsOpen = false;

            Owner.PreviewMouseDown -= OnPreviewMouseButtonDown;
            Owner.IsKeyboardFocusWithinChanged -= OwnerKeyboardFocusWithinChanged;
            Owner.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            Owner.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            Owner.LostMouseCapture -= OnLostMouseCapture;
            if (Popup.Child != null)
            {
                Popup.Child.MouseMove -= PopupChild_MouseMove;
            }
            Owner = null;

            Popup.Opened -= OnPopupOpened;
            Popup.Closed -= OnPopupClosed;
            Popup = null;
        }

        protected virtual void OnPopupOpened(object sender, EventArgs e)
        {
            // Capture is requested again here, so it also holds when Popup.IsOpen was set directly
            // rather than through this wrapper.
            Mouse.Capture(Owner, CaptureMode.SubTree);

            if (Opened != null)
            {
                Opened(this, EventArgs.Empty);
            }
        }

        protected virtual void OnPopupClosed(object sender, EventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        private void ClickedOutsidePopup(object sender, RoutedEventArgs e)
        {
            IPopupWrapperOwner ownerAware = sender as IPopupWrapperOwner;
            if (ownerAware == null || ownerAware.ShouldCloseOnMouseButtonUp(e.OriginalSource as UIElement) || ownerAware.ShouldCloseOnMouseButtonDown(e.OriginalSource as UIElement))
            {
                IsOpen = false;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Any press routed through the owner closes the popup unless the owner's rule declines;
        /// the event is not marked handled.
        /// </summary>
        private void OnPreviewMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            IPopupWrapperOwner ownerAware = sender as IPopupWrapperOwner;
            if (ownerAware == null || ownerAware.ShouldCloseOnMouseButtonDown(e.OriginalSource as UIElement))
            {
                IsOpen = false;
            }
        }

        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            IPopupWrapperOwner ownerAware = sender as IPopupWrapperOwner;
            // Without an owner rule capture is always taken back while the popup is open, so the
            // popup keeps getting outside clicks until it closes.
            if (IsOpen && (ownerAware == null || ownerAware.ShouldRecaptureMouse((DependencyObject)e.OriginalSource)))
            {
                Mouse.Capture(Owner, CaptureMode.SubTree);
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true; // prevent click propagation
            // With SubTree capture, a press outside the subtree reports the capturing owner as
            // OriginalSource, so this condition detects an outside click.
            if (Mouse.Captured == Owner && e.OriginalSource == Owner)
            {
                IsOpen = false;
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IPopupWrapperOwner ownerAware = sender as IPopupWrapperOwner;

            // The child's IsMouseOver separates a release inside the popup from one outside it.
            bool mouseOverPopup = Popup.Child != null && Popup.Child.IsMouseOver;

            // Example: press opens the popup, release over the button without reaching the popup
            // leaves it open; after moving over the child, a release outside closes it.
            if (hasMouseEntered && !mouseOverPopup && IsOpen &&
                (ownerAware == null || ownerAware.ShouldCloseOnMouseButtonUp(e.OriginalSource as UIElement)))
            {
                IsOpen = false;
                e.Handled = true; // prevent click propagation
            }
        }

        private void OwnerKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when focus leaves the owner's tree while open; gaining focus changes
            // nothing.
            if (IsOpen && !Owner.IsKeyboardFocusWithin)
            {
                IPopupWrapperOwner ownerAware = sender as IPopupWrapperOwner;
                if (ownerAware == null || ownerAware.ShouldCloseOnKeyboardFocusWithinChanged(sender as UIElement))
                {
                    IsOpen = false;
                }
            }
        }

        private void PopupChild_MouseMove(object sender, MouseEventArgs e)
        {
            // Any move over the child sets the flag, and it stays set until IsOpen is next
            // assigned.
            bool currentdata = true;
            hasMouseEntered |= currentdata;
        }

        private bool hasMouseEntered = false;
    }
}

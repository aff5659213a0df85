using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Controls.Popups;

namespace MiraLor.Controls.Collaboration;

using Input = System.Windows.Input;

/// <summary>
/// This is a user control (implement as ToggleButton) which has a popup with UserCard inside it
/// </summary>
public partial class UserToggleButtonWithPopupCard
{
    /// <summary>
    /// Defaults to Bottom; the template binds the popup's Placement to this value.
    /// </summary>
    public static readonly DependencyProperty PopupPlacementProperty = DependencyProperty.Register(
        nameof(PopupPlacement),
        typeof(PlacementMode),
        typeof(UserToggleButtonWithPopupCard),
        new FrameworkPropertyMetadata
        {
            DefaultValue = PlacementMode.Bottom,
        });

    private ScrollViewer? _parentScrollViewer;

    /// <summary>
    /// The card opens by binding the popup's IsOpen to IsChecked, so every close path only has to
    /// clear IsChecked.
    /// </summary>
    public UserToggleButtonWithPopupCard()
    {
        InitializeComponent();

        Checked += UserToggleButtonWithPopupCard_Checked;

        Loaded += UserToggleButtonWithPopupCard_Loaded;
        Unloaded += UserToggleButtonWithPopupCard_Unloaded;
    }

    public PlacementMode PopupPlacement
    {
        get => (PlacementMode)GetValue(PopupPlacementProperty);
        set => SetValue(PopupPlacementProperty, value);
    }

    public void Close()
    {
        IsChecked = false;
    }

    protected override void OnKeyDown(Input.KeyEventArgs e)
    {
        // Escape and Space close the card and send focus back into the tree with a First traversal
        // request; other keys go to the base handler.
        if (e.OriginalSource is UIElement)
            switch (e.Key)
            {
                case Input.Key.Escape:
                    UIElement? popupContent = GetPopupContent();
                    // Escape only acts while keyboard focus is inside the card, so an Escape
                    // pressed elsewhere is left alone.
                    if (popupContent != null && popupContent.IsKeyboardFocusWithin)
                    {
                        Close();
                        MoveFocus(request: new Input.TraversalRequest(focusNavigationDirection: Input.FocusNavigationDirection.First));
                    }

                    break;

                case Input.Key.Space:
                    // A Space already handled inside the card, for example by one of its buttons,
                    // must not close it as well.
                    if (!e.Handled)
                        if (IsChecked == true)
                        {
                            Close();
                            e.Handled = true;
                            MoveFocus(request: new Input.TraversalRequest(focusNavigationDirection: Input.FocusNavigationDirection.First));
                        }

                    break;
            }

        // A key handled here does not reach the base ToggleButton, which would otherwise toggle on
        // Space.
        if (!e.Handled)
            base.OnKeyDown(e);
    }

    /// <summary>
    /// Unsubscribes from the same ScrollViewer found at Load, kept because the control is already
    /// out of the visual tree here.
    /// </summary>
    private void UserToggleButtonWithPopupCard_Unloaded(object sender, RoutedEventArgs e)
    {
        var parentScrollViewer = _parentScrollViewer;
        _parentScrollViewer = null;

        if (parentScrollViewer != null)
            parentScrollViewer.ScrollChanged -= ParentScrollViewer_ScrollChanged;
    }

    private void UserToggleButtonWithPopupCard_Loaded(object sender, RoutedEventArgs e)
    {
        if (_parentScrollViewer != null)
            _parentScrollViewer.ScrollChanged -= ParentScrollViewer_ScrollChanged;

        var parentScrollViewer = this.FindParent<ScrollViewer>(includingSelf: false);
        _parentScrollViewer = parentScrollViewer;

        if (parentScrollViewer != null)
            parentScrollViewer.ScrollChanged += ParentScrollViewer_ScrollChanged;
    }

    /// <summary>
    /// Scrolling the container closes the card so the popup does not float away from the button.
    /// </summary>
    private void ParentScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        Close();
    }

    private UIElement? GetPopupContent()
    {
        // Instead of exposing the popup content implementation detail
        // as a named part in the control template, we explicitly search for the named
        // element at runtime
        return GetTemplateChild("UserCardPopupContent") as UIElement;
    }

    private void UserToggleButtonWithPopupCard_Checked(object sender, RoutedEventArgs e)
    {
        SetFocusOnPopupContent();
    }

    private void SetFocusOnPopupContent()
    {
        // Deferred to Input priority because the popup's template content may not exist or be
        // focusable yet at the moment Checked fires.
        Dispatcher.BeginInvoke(priority: DispatcherPriority.Input, method: new DispatcherOperationCallback(_ =>
        {
            UIElement? popup = GetPopupContent();

            if (popup != null)
            {
                popup.Focus();

                // capture the mouse, so that it can be released [close popup] when leaving the popup
                Input.Mouse.Capture(popup, Input.CaptureMode.SubTree);

                popup.MouseUp += PopupContentMouseUpHandler;

                void PopupContentMouseUpHandler(object? sender, Input.MouseButtonEventArgs e)
                {
                    // The handler removes itself so each opening attaches exactly one handler.
                    popup.MouseUp -= PopupContentMouseUpHandler;

                    Close();

                    // disable mouse capture
                    Input.Mouse.Capture(null);
                }
            }

            return null;
        }), arg: null);
    }

    // Intended behavior as in OfficeSuite:
    // Clicking inside the popup content control should not close the popup, but clicking anywhere outside should
    private void UserCardPopupContent_MouseDown(object sender, Input.MouseButtonEventArgs e)
    {
        // Marking MouseDown handled stops the press from bubbling to the toggle button, so clicks
        // inside the card do not toggle it shut.
        e.Handled = true;
    }
}

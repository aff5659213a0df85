/*
 * A context menu whose template holds two grids, a main part and an additional part. Opening the
 * menu sets the main part's visibility from DefaultMenuPartVisibility and starts listening for
 * mouse presses on the additional part. Such a press hides the main part, closes an open submenu
 * in it, and attaches a key handler that hides the popup. Closing detaches both handlers.
 * OnApplyTemplate must run before the menu opens, because OnOpened uses the main grid without a
 * null check.
 */
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace MiraLor;

[TemplatePart(Name = "PART_AdditionalPart", Type = typeof(Grid))]
[TemplatePart(Name = "PART_MainPart", Type = typeof(Grid))]
public class TwoPartContextMenu : ContextMenu
{
    public static readonly DependencyProperty AdditionalPartProperty =
        DependencyProperty.Register(
            nameof(AdditionalPart),
            typeof(FrameworkElement),
            typeof(TwoPartContextMenu),
            new PropertyMetadata(default(PropertyChangedCallback)));

    public static readonly DependencyProperty ShouldSwapPartsProperty =
        DependencyProperty.Register(
            nameof(ShouldSwapParts),
            typeof(bool),
            typeof(TwoPartContextMenu),
            new PropertyMetadata(false));

    private Grid additionalPart;
    private Grid mainPart;

    public TwoPartContextMenu()
    {
        AutomationProperties.SetAutomationId(this, "TwoPartMenu");
    }

    public FrameworkElement AdditionalPart
    {
        get => (FrameworkElement)GetValue(AdditionalPartProperty);
        set => SetValue(AdditionalPartProperty, value);
    }

    public bool ShouldSwapParts
    {
        get => (bool)GetValue(ShouldSwapPartsProperty);
        set => SetValue(ShouldSwapPartsProperty, value);
    }

    public Visibility DefaultMenuPartVisibility { get; set; }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        additionalPart = GetTemplateChild("PART_AdditionalPart") as Grid;
        mainPart = GetTemplateChild("PART_MainPart") as Grid;
    }

    protected override void OnOpened(RoutedEventArgs e)
    {
        // Reset on every opening, since a press on the additional part during an earlier opening
        // leaves the main part Hidden.
        mainPart.Visibility = DefaultMenuPartVisibility;
        if (additionalPart != null)
        {
            additionalPart.PreviewMouseDown += AdditionalPart_PreviewMouseDown;
        }
        base.OnOpened(e);
    }

    protected override void OnClosed(RoutedEventArgs e)
    {
        if (additionalPart != null)
        {
            additionalPart.PreviewMouseDown -= AdditionalPart_PreviewMouseDown;
            KeyDown -= ContextMenu_KeyDown;
        }
        base.OnClosed(e);
    }

    private void AdditionalPart_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        mainPart.Visibility = Visibility.Hidden;

        // Only the first main-part item with an open submenu is found and closed.
        var openedMenuItem =
            mainPart
                .ChildrenOfType<MenuItem>()
                .ToList()
                .Where(item => item.IsSubmenuOpen)
                .FirstOrDefault();

        if (openedMenuItem != null)
        {
            openedMenuItem.IsSubmenuOpen = false;
        }
        // Removing before adding keeps one handler attached, even after repeated presses on the
        // additional part.
        KeyDown -= ContextMenu_KeyDown;
        KeyDown += ContextMenu_KeyDown;

    }

    private void ContextMenu_KeyDown(object sender, KeyEventArgs e)
    {
        // Keys that come from a TextBox keep the popup open, so text can be typed; any other key
        // hides it.
        if (e.OriginalSource is not TextBox)
        {
            ContextPopupService.HidePopup();
        }
    }
}

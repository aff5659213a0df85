/*
 * Code-behind for a user card whose buttons carry an email address as their DataContext. One
 * button copies the address to the clipboard, one opens it as a mailto link through the shell, and
 * one only closes the surrounding UI. Each path then closes the enclosing Popup and, when inside
 * one, the ToolBar overflow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using QuareFen.Wpf.Controls;

namespace MiraLor.Controls.Collaboration;

/// <summary>
/// Interaction logic for UserCard.xaml
/// </summary>
public partial class UserCard
{
    public static readonly DependencyProperty ShowButtonsProperty = DependencyProperty.Register(
        nameof(ShowButtons),
        typeof(bool),
        typeof(UserCard),
        new PropertyMetadata(true));

    public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register(
        nameof(IconSize),
        typeof(EIconSize),
        typeof(UserCard),
        new PropertyMetadata(EIconSize.Large));

    public UserCard()
    {
        InitializeComponent();
    }

    public bool ShowButtons
    {
        get => (bool)GetValue(ShowButtonsProperty);
        set => SetValue(ShowButtonsProperty, value);
    }

    public EIconSize IconSize
    {
        get => (EIconSize)GetValue(IconSizeProperty);
        set => SetValue(IconSizeProperty, value);
    }

    private static string? GetEmailFromSender(object sender)
    {
        // A DataContext that is not a string gives null, which the callers treat as nothing to do.
        return (sender as Button)!.DataContext as string;
    }

    private void OnCopyEmail(object sender, RoutedEventArgs e)
    {
        string? email = GetEmailFromSender(sender);

        // An empty or missing address returns before marking the event handled, so the popup stays
        // open.
        if (string.IsNullOrEmpty(email))
            return;

        // A clipboard failure is only logged; the event is still marked handled and the popup
        // still closed.
        try
        {
            Clipboard.SetText(email);
        }
        catch (Exception ex)
        {
            QuareFen.Logging.Log.WriteError(nameof(UserCard), $"Failed to copy email:\n{ex}");
        }

        e.Handled = true;

        CloseParentPopupAndToolbar();
    }

    private void OnSendEmail(object sender, RoutedEventArgs e)
    {
       string? email = GetEmailFromSender(sender);

        if (string.IsNullOrEmpty(email))
            return;

        try
        {
            // UseShellExecute lets the system open the mailto URI with its registered handler
            // instead of treating it as a program to run.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = $"mailto:{email}",
                UseShellExecute = true
            });
        }
        catch (Exception ex)
        {
            QuareFen.Logging.Log.WriteError(nameof(UserCard), $"Failed to send email:\n{ex}");
        }

        e.Handled = true;

        CloseParentPopupAndToolbar();
    }

    private void xGoToLocationButton_Click(object sender, RoutedEventArgs e)
    {
        CloseParentPopupAndToolbar();
    }

    private void CloseParentPopupAndToolbar()
    {
        // When the user card is shown in a toolbar overflow, both the popup and the
        // toolbar overflow need to be closed to avoid the toolbar overflow staying open.
        if (this.ParentOfType<Popup>() is not { } popup)
            return;

        popup.IsOpen = false;

        // Reached only when a Popup was found, so a ToolBar outside any popup is left open.
        if (this.ParentOfType<ToolBar>() is not { } toolBar)
            return;

        toolBar.IsOverflowOpen = false;
    }
}

/*
 * Code-behind for the no-card trial offer window, exposed to the dialog service through explicitly
 * implemented IDialogWindow members. Each member forwards to the matching inherited member, so
 * setting DataContext or Owner through the interface changes the window directly, and Show,
 * ShowDialog and Close act on the window itself.
 */
using QuareFen.Framework.Wpf.DialogService;
using System;
using System.Windows;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;
/// <summary>
/// Interaction logic for TrialWithoutCardDialog.xaml
/// </summary>
public partial class TrialWithoutCardDialog : TileWindow, IDialogWindow
{
    public TrialWithoutCardDialog()
    {
        InitializeComponent();
    }

    event RoutedEventHandler IDialogWindow.Loaded
    {
        add => Loaded += value;
        remove => Loaded -= value;
    }

    event EventHandler IDialogWindow.Closed
    {
        add => Closed += value;
        remove => Closed -= value;
    }

    /// <summary>
    /// Handlers added here go to the inherited Closing event, so a handler that cancels there
    /// affects the window's own close.
    /// </summary>
    event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
    {
        add => Closing += value;
        remove => Closing -= value;
    }

    object IDialogWindow.Content
    {
        get => Content;
        set => Content = value;
    }

    Window IDialogWindow.Owner
    {
        get => Owner;
        set => Owner = value;
    }

    object IDialogWindow.DataContext
    {
        get => DataContext;
        set => DataContext = value;
    }

    Style IDialogWindow.Style
    {
        get => Style;
        set => Style = value;
    }

    void IDialogWindow.Close()
    {
        Close();
    }

    void IDialogWindow.Show()
    {
        Show();
    }

    bool? IDialogWindow.ShowDialog()
    {
        return ShowDialog();
    }
}

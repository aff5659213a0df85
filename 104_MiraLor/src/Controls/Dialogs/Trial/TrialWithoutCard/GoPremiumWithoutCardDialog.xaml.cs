/*
 * Code-behind for a go-premium window that the dialog service drives through the IDialogWindow
 * interface. Each interface member is implemented explicitly and forwards to the same-named member
 * the class inherits, so the service works with the window's own events, content, owner, data
 * context and style. Handlers added through the interface are attached to the inherited events and
 * removed from them the same way, and ShowDialog returns the inherited modal result unchanged.
 */
using QuareFen.Framework.Wpf.DialogService;
using System;
using System.Windows;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

/// <summary>
/// Interaction logic for GoPremiumWithoutCardDialog.xaml
/// </summary>
public partial class GoPremiumWithoutCardDialog : TileWindow, IDialogWindow
{
    public GoPremiumWithoutCardDialog()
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

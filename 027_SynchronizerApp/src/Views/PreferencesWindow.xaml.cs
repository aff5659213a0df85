/*
 * Dialog window exposed to a dialog service through IDialogWindow, where each explicit interface
 * event, property and method forwards to the inherited window member of the same name.
 * Subscriptions made through the interface events are the window's own Loaded, Closing and Closed
 * subscriptions, so handlers attached either way see the same events. Show and ShowDialog keep
 * their usual WPF modeless and modal behaviour.
 */
using System;
using System.ComponentModel;
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf.Dialogs;

namespace SynchronizerApp.Views;

public partial class PreferencesWindow : DialogWindow2, IDialogWindow
{
    public PreferencesWindow()
    {
        InitializeComponent();
    }

    event RoutedEventHandler IDialogWindow.Loaded
    {
        add => base.Loaded += value;
        remove => base.Loaded -= value;
    }

    event EventHandler IDialogWindow.Closed
    {
        add => base.Closed += value;
        remove => base.Closed -= value;
    }

    event CancelEventHandler IDialogWindow.Closing
    {
        add => base.Closing += value;
        remove => base.Closing -= value;
    }

    object IDialogWindow.Content
    {
        get => base.Content;
        set => base.Content = value;
    }

    Window IDialogWindow.Owner
    {
        get => base.Owner;
        set => base.Owner = value;
    }

    object IDialogWindow.DataContext
    {
        get => base.DataContext;
        set => base.DataContext = value;
    }

    Style IDialogWindow.Style
    {
        get => base.Style;
        set => base.Style = value;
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

/*
 * WPF window code-behind for the AI announcement dialog that lets the framework dialog service
 * drive the window. Each IDialogWindow member is implemented explicitly and forwards to the Window
 * member of the same name. Through these members the service can subscribe to load and close
 * events, set owner, content, data context and style, and show the window modally or not.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.AIAnnouncement;

public partial class AIAnnouncementDialog : TileWindow, IDialogWindow
{
    public AIAnnouncementDialog()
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

    void IDialogWindow.Close() => Close();
    void IDialogWindow.Show() => Show();
    bool? IDialogWindow.ShowDialog() => ShowDialog();
}

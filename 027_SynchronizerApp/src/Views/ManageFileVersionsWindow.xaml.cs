/*
 * Tile window that implements IDialogWindow explicitly, forwarding each interface event, property
 * and method to the window member of the same name. This lets a dialog service show, own and close
 * it through the interface alone. Handlers added or removed through the interface events are added
 * to or removed from the window's own Loaded, Closing and Closed events.
 */
using System;
using MiraLor;
using QuareFen.Framework.Wpf.DialogService;
using System.Windows;

namespace SynchronizerApp.Views;

public partial class ManageFileVersionsWindow : TileWindow, IDialogWindow
{
    public ManageFileVersionsWindow()
    {
        InitializeComponent();
    }
    
    event RoutedEventHandler IDialogWindow.Loaded
    {
        add => Loaded += value;
        remove => Loaded -= value;
    }
    
    #region IDialogWindow Members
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
    #endregion
}

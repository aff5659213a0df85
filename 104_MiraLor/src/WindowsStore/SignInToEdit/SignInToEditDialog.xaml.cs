/*
 * Code-behind for the sign-in-to-edit window, which exposes the tile window to the dialog service
 * through IDialogWindow. Every interface member is an explicit implementation that passes straight
 * through to the inherited window member of the same name. The service can therefore wire events,
 * set owner, content, data context and style, and show, show modally or close the window through
 * the interface alone.
 */
namespace MiraLor.WindowsStore.SignInToEdit;

using System;
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;

public partial class SignInToEditDialog : TileWindow, IDialogWindow
{
    public SignInToEditDialog()
    {
        this.InitializeComponent();
    }

    event RoutedEventHandler IDialogWindow.Loaded
    {
        add => this.Loaded += value;
        remove => this.Loaded -= value;
    }

    event EventHandler IDialogWindow.Closed
    {
        add => this.Closed += value;
        remove => this.Closed -= value;
    }

    event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
    {
        add => this.Closing += value;
        remove => this.Closing -= value;
    }

    object IDialogWindow.Content
    {
        get => this.Content;
        set => this.Content = value;
    }

    Window IDialogWindow.Owner
    {
        get => this.Owner;
        set => this.Owner = value;
    }

    object IDialogWindow.DataContext
    {
        get => this.DataContext;
        set => this.DataContext = value;
    }

    Style IDialogWindow.Style
    {
        get => this.Style;
        set => this.Style = value;
    }

    void IDialogWindow.Close()
    {
        this.Close();
    }

    void IDialogWindow.Show()
    {
        this.Show();
    }

    bool? IDialogWindow.ShowDialog()
    {
        // The modal call blocks until the window closes and returns the window's DialogResult.
        return this.ShowDialog();
    }
}

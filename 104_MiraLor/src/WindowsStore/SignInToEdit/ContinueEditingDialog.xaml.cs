/*
 * Code-behind for the continue-editing window, which makes the tile window usable by the dialog
 * service through IDialogWindow. Each interface member is implemented explicitly and forwards to
 * the window's own event, property or method of the same name. This lets the service attach
 * handlers, set owner, content, data context and style, and show or close the dialog without
 * knowing the concrete type.
 */
namespace MiraLor.WindowsStore.SignInToEdit;

using System;
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;

public partial class ContinueEditingDialog : TileWindow, IDialogWindow
{
    public ContinueEditingDialog()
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

    /// <summary>
    /// In WPF, ShowDialog blocks until the window closes and returns its DialogResult.
    /// </summary>
    bool? IDialogWindow.ShowDialog()
    {
        return this.ShowDialog();
    }
}

/*
 * Window code-behind that implements the dialog-service window interface explicitly, forwarding
 * each interface event, property and method to the window's own member of the same name. Because
 * the implementations are explicit, a caller holding only the interface still reaches the real
 * Loaded, Closed and Closing events, the content, owner, data context and style, and the Show,
 * ShowDialog and Close calls.
 */
using System.ComponentModel;
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.Fallback;

public partial class FallbackDialog : IDialogWindow
{
    public FallbackDialog()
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

    event CancelEventHandler IDialogWindow.Closing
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

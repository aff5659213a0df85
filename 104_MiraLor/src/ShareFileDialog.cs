using System;
using System.Windows;

using QuareFen.Wpf.Dialogs;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor;

public partial class ShareFileDialog : DialogWindow2, IDialogWindow
{
    public ShareFileDialog()
    {
        // This loads the markup and must run before any member of the window is used.
        InitializeComponent();
    }

    #region IDialogWindow interface implementation

    // Explicit implementation to avoid "multiple matches" error
    // when casting current instance to IDialogWindow interface
    event RoutedEventHandler IDialogWindow.Loaded
    {
        // Handlers are forwarded to the Window's own event, so adding one through the interface
        // and removing it directly, or the other way round, acts on the same list.
        add { base.Loaded += value; }
        remove { base.Loaded -= value; }
    }

    // Explicit implementation to avoid "multiple matches" error
    // when casting current instance to IDialogWindow interface
    event EventHandler IDialogWindow.Closed
    {
        // The unqualified name binds to the Window's Closed event, because an explicit interface
        // member can't be reached by simple name, so this does not recurse.
        add { Closed += value; }
        remove { Closed -= value; }
    }

    // Explicit implementation to avoid "multiple matches" error
    // when casting current instance to IDialogWindow interface
    event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
    {
        add { base.Closing += value; }
        remove { base.Closing -= value; }
    }

    // Explicit implementation to avoid "multiple matches" error
    // when casting current instance to IDialogWindow interface
    object IDialogWindow.Content
    {
        get { return base.Content; }
        set { base.Content = value; }
    }

    // Explicit implementation to avoid "multiple matches" error
    // when casting current instance to IDialogWindow interface
    Window IDialogWindow.Owner
    {
        get { return base.Owner; }
        set { base.Owner = value; }
    }

    // Explicit implementation to avoid "multiple matches" error
    // when casting current instance to IDialogWindow interface
    object IDialogWindow.DataContext
    {
        get { return base.DataContext; }
        set { base.DataContext = value; }
    }

    // Explicit implementation to avoid "multiple matches" error
    // when casting current instance to IDialogWindow interface
    Style IDialogWindow.Style
    {
        get { return base.Style; }
        set { base.Style = value; }
    }

    // Explicit implementation to avoid "multiple matches" error
    // when casting current instance to IDialogWindow interface
    void IDialogWindow.Close()
    {
        base.Close();
    }

    // Explicit implementation to avoid "multiple matches" error
    // when casting current instance to IDialogWindow interface
    void IDialogWindow.Show()
    {
        base.Show();
    }

    // Explicit implementation to avoid "multiple matches" error
    // when casting current instance to IDialogWindow interface
    bool? IDialogWindow.ShowDialog()
    {
        // The call blocks until the window closes and returns the window's DialogResult.
        return base.ShowDialog();
    }

    #endregion // IDialogWindow interface implementation
}

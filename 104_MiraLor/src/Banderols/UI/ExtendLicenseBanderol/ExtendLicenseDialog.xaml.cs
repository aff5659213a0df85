/*
 * WPF window for the license-extension dialog that lets a dialog service drive it through
 * IDialogWindow. Each interface member is implemented explicitly and forwards to the Window's own
 * event, property or method of the same name. The window's close button is routed to the view
 * model's CloseCommand when DataContext is an ExtendLicenseDialogViewModel; with any other
 * DataContext the click does nothing.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace MiraLor.Banderols.UI.ExtendLicenseBanderol;

/// <summary>
/// Interaction logic for ExtendLicenseDialog.xaml
/// </summary>
public partial class ExtendLicenseDialog : TileWindow, QuareFen.Framework.Wpf.DialogService.IDialogWindow
{
    public ExtendLicenseDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Replaces closing the window directly, so the view model decides how the dialog ends.
    /// </summary>
    protected override void OnCloseClicked()
    {
        if (DataContext is ExtendLicenseDialogViewModel vm)
        {
            vm.CloseCommand.Execute(null);
        }
    }

    /// <summary>
    /// Explicit implementation is needed because the interface members share names with inherited
    /// Window members; each accessor just attaches to or detaches from the Window's own event.
    /// </summary>
    event RoutedEventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Loaded
    {
        add
        {
            Loaded += value;
        }

        remove
        {
            Loaded -= value;
        }
    }

    event EventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Closed
    {
        add
        {
            Closed += value;
        }

        remove
        {
            Closed -= value;
        }
    }

    event CancelEventHandler QuareFen.Framework.Wpf.DialogService.IDialogWindow.Closing
    {
        add
        {
            Closing += value;
        }

        remove
        {
            Closing -= value;
        }
    }

    object QuareFen.Framework.Wpf.DialogService.IDialogWindow.Content { get => Content; set => Content = value; }

    Window QuareFen.Framework.Wpf.DialogService.IDialogWindow.Owner { get => Owner; set => Owner = value; }

    object QuareFen.Framework.Wpf.DialogService.IDialogWindow.DataContext { get => DataContext; set => DataContext = value; }

    Style QuareFen.Framework.Wpf.DialogService.IDialogWindow.Style { get => Style; set => Style = value; }

    void QuareFen.Framework.Wpf.DialogService.IDialogWindow.Close()
    {
        Close();
    }

    void QuareFen.Framework.Wpf.DialogService.IDialogWindow.Show()
    {
        Show();
    }

    /// <summary>
    /// Passes through the Window's modal result, so true, false or null reaches the dialog service
    /// unchanged.
    /// </summary>
    bool? QuareFen.Framework.Wpf.DialogService.IDialogWindow.ShowDialog()
    {
        return ShowDialog();
    }
}

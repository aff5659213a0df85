/*
 * Ribbon tab shown only when the application mode allows upgrading or supports editing PDF forms;
 * its visibility is set when loaded and refreshed on relevant mode changes. Selecting it enters
 * form editing if that is supported and the command can run.
 */
using PDFCommon;
using PDFEditorApp.Controls;
using PDFEditorApp.ViewModels;
using MiraLor.AppMode;
using MiraLor.BrivoVia;
using MSAppUtils=MiraLor.Utils;
using System.Windows;

namespace PDFEditorApp.Views.Ribbon.Tabs;

/// <summary>
/// Interaction logic for FormTab.xaml
/// </summary>
public partial class FormTab
{
    public FormTab()
    {
        InitializeComponent();
        BrivoVia.Instance.ApplicationMode.ModeChanged += OnApplicationModeChanged;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        UpdateVisibility();
    }

    private void OnApplicationModeChanged(object sender, ApplicationModeChangedEventArgs e)
    {
        // Only changes to free status, subscription upgradability or form editing support trigger
        // a refresh, and the refresh is queued on the dispatcher so it runs on the UI thread.
        if (e.OldMode.IsFree != e.NewMode.IsFree ||
            e.OldMode.CanUpgradeSubscription != e.NewMode.CanUpgradeSubscription ||
            e.OldMode.IsEditFormsPdfSupported != e.NewMode.IsEditFormsPdfSupported)
        {
            _ = Dispatcher.InvokeAsync(UpdateVisibility);
        }
    }

    private void UpdateVisibility()
    {
        Visibility = BrivoVia.Instance.ApplicationMode.CanUpgrade || BrivoVia.Instance.ApplicationMode.IsEditFormsPdfSupported ? Visibility.Visible : Visibility.Collapsed;
    }

    public override void OnSelected()
    {
        base.OnSelected();

        if (BrivoVia.Instance.ApplicationMode.IsEditFormsPdfSupported && PDFCommon.PDFCommands.FormEdit.CanExecute(null, PDFCommon.PDFApplication.MainWindow))
        {
            PDFCommon.PDFCommands.FormEdit.Execute(null, PDFCommon.PDFApplication.MainWindow);
        }
    }
}

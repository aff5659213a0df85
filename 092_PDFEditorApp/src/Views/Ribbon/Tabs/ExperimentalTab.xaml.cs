/*
 * Ribbon tab with a test action that opens the tag manager configuration in a modal dialog, and a
 * static routed command named ExportDocument shared by every instance.
 */
using PDFEditorApp.ViewModels;
using MiraLor;
using MiraLor.Dialogs.Views;
using System.Windows;
using System.Windows.Input;
using Fluent;
using PDFCommon;
using CommonServiceLocator;
using PDFCommon.Utils;
using Prism.Events;
using PDFEditorApp.Views;
using MSAppUtils = MiraLor.Utils;
using PDFEditorApp.Controls;

namespace PDFEditorApp.Views.Ribbon.Tabs;

/// <summary>
/// Interaction logic for ExperimentalTab.xaml
/// </summary>
public partial class ExperimentalTab : PDFExtraFluentRibbonTabItem
{
    public static RoutedCommand ExportDocument = new RoutedCommand();

    public ExperimentalTab()
    {
        InitializeComponent();
    }

    private void TestTagManagerOnClick(object sender, RoutedEventArgs e)
    {
        var viewModel = ServiceLocator.Current.GetInstance<PdfExtraTagManagerConfigViewModel>();
        // The view model is told the dialog opened, with no parameter, before it is bound and
        // shown; ShowDialog then blocks this handler until the dialog closes.
        viewModel.OnDialogOpened(null);

        var dialog = new TestTagManagerConfigDialog
        {
            DataContext = viewModel
        };

        dialog.ShowDialog();
    }
}

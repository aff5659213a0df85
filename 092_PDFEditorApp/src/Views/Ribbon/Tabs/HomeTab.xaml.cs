/*
 * Ribbon tab whose OCR group is shown only when OCR is available, set when the tab is loaded and
 * recalculated after certain application mode changes.
 */
using PDFCommon;
using PDFCommon.Utils;
using PDFEditorApp.Controls;
using MiraLor.AppMode;
using MiraLor.BrivoVia;
using MSAppUtils=MiraLor.Utils;
using QuareFen.Extensions;
using Prism.Events;
using System.Windows;
namespace PDFEditorApp.Views.Ribbon.Tabs;

/// <summary>
/// Interaction logic for HomeTab.xaml
/// </summary>
public partial class HomeTab
{
    public HomeTab()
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
        // A change in free status, subscription upgradability or ultimate status queues a refresh
        // on the dispatcher; changes to other mode flags leave the OCR group as it is.
        if (e.OldMode.IsFree != e.NewMode.IsFree ||
            e.OldMode.CanUpgradeSubscription != e.NewMode.CanUpgradeSubscription ||
            e.OldMode.IsUltimate != e.NewMode.IsUltimate)
        {
            _ = Dispatcher.InvokeAsync(UpdateVisibility);
        }
    }

    private void UpdateVisibility()
    {
        OcrGroup.Visibility = PDFCommon.Utils.OCRVisibleHelper.OCRAvailable ? Visibility.Visible : Visibility.Collapsed;
    }
}

/*
 * Ribbon tab that shows or hides itself and its OCR group according to the current application
 * mode. It sets visibility when loaded, and again whenever a mode change alters one of the four
 * mode flags it watches.
 */
using PDFCommon;
using PDFCommon.Utils;
using PDFEditorApp.Controls;
using MiraLor.AppMode;
using MiraLor.BrivoVia;
using MSAppUtils=MiraLor.Utils;
using QuareFen.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace PDFEditorApp.Views.Ribbon.Tabs;

/// <summary>
/// Interaction logic for ConvertTab.xaml
/// </summary>
public partial class ConvertTab
{
    public ConvertTab()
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
        if (e.OldMode.IsFree != e.NewMode.IsFree ||
            e.OldMode.CanUpgradeSubscription != e.NewMode.CanUpgradeSubscription ||
            e.OldMode.IsPdfConvertSupported != e.NewMode.IsPdfConvertSupported ||
            e.OldMode.IsUltimate != e.NewMode.IsUltimate)
        {
            // InvokeAsync queues the update on this tab's dispatcher, so visibility is set on the
            // UI thread whichever thread raised ModeChanged; the operation is discarded rather
            // than awaited.
            _ = Dispatcher.InvokeAsync(UpdateVisibility);
        }
    }

    private void UpdateVisibility()
    {
        Visibility = BrivoVia.Instance.ApplicationMode.CanUpgrade || BrivoVia.Instance.ApplicationMode.IsPdfConvertSupported ? Visibility.Visible : Visibility.Collapsed;
        OcrGroup.Visibility = OCRVisibleHelper.OCRAvailable ? Visibility.Visible : Visibility.Collapsed;
    }
}

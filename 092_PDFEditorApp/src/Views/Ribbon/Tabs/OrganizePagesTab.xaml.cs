/*
 * Keeps the window view model's IsOrganizePagesVisible flag in step with this tab: selecting the
 * tab turns it on, and the ribbon's tab selection and minimize events turn it off when another tab
 * is current. Every path reaches the flag by casting PDFApplication.WindowViewModel to
 * PdfExtraWindowViewModel.
 */
using PDF;
using PDF.Controls;
using PDFCommon;
using PDFEditorApp.ViewModels;
using PDFCommon.Settings;
using Fluent;
using PDFCommon.Utils;
using PDFEditorApp.Controls;
using PDFEditorApp.Utils;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.BrivoVia;
using MSAppUtils = MiraLor.Utils;
using QuareFen.Extensions;
using System.Windows;
using System.Windows.Controls.Primitives;


namespace PDFEditorApp.Views.Ribbon.Tabs;

/// <summary>
/// Interaction logic for OrganizePagesTab.xaml
/// </summary>
public partial class OrganizePagesTab
{
    public OrganizePagesTab()
    {
        InitializeComponent();
        Loaded += OrganizePagesTab_Loaded;
    }

    public override void OnSelected()
    {
        base.OnSelected();

        // Written only when false, so reselecting the tab with the flag already on changes
        // nothing.
        if (!((PdfExtraWindowViewModel)PDFCommon.PDFApplication.WindowViewModel).IsOrganizePagesVisible)
        {
            ((PdfExtraWindowViewModel)PDFCommon.PDFApplication.WindowViewModel).IsOrganizePagesVisible = true;
        }

    }

    private void OrganizePagesTab_Loaded(object sender, RoutedEventArgs e)
    {
        // Handlers are attached on Loaded because ribbonView is only usable then; Loaded can fire
        // more than once, so any earlier attachment is removed before attaching again.
        ribbonView.IsMinimizedChanged -= RibbonView_IsMinimizedChanged;
        ribbonView.SelectedTabChanged -= RibbonView_SelectedTabChanged;
        ribbonView.IsMinimizedChanged += RibbonView_IsMinimizedChanged;
        ribbonView.SelectedTabChanged += RibbonView_SelectedTabChanged;
    }

    private void RibbonView_SelectedTabChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // A null selection leaves the flag alone; only a different tab becoming selected turns the
        // page organizer off.
        if (ribbonView.SelectedTabItem != null && ribbonView.SelectedTabItem != this)
        {
            ((PdfExtraWindowViewModel)PDFCommon.PDFApplication.WindowViewModel).IsOrganizePagesVisible = false;
        }
    }

    private void RibbonView_IsMinimizedChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // When the ribbon is expanded while another tab is selected, the organizer is turned off;
        // minimizing, or expanding with this tab selected, leaves it unchanged.
        if (!ribbonView.IsMinimized && ribbonView.SelectedTabItem != this)
        {
            ((PdfExtraWindowViewModel)PDFCommon.PDFApplication.WindowViewModel).IsOrganizePagesVisible = false;
        }

    }
}

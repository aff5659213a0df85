/*
 * Ribbon tab that, each time it is selected, runs the base selection logic and then, only if a PDF
 * document is active, executes the show object properties command with the main window as its
 * target.
 */
using PDFEditorApp.Controls;
using QuareFen.Extensions;
using MSAppUtils = MiraLor.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MiraLor;
using Prism.Commands;

namespace PDFEditorApp.Views.Ribbon.Tabs;

/// <summary>
/// Interaction logic for AnnotateTab.xaml
/// </summary>
public partial class AnnotateTab : PDFExtraFluentRibbonTabItem
{
    public AnnotateTab()
    {
        InitializeComponent();
    }

    public override void OnSelected()
    {
        base.OnSelected();


        if (PDFCommon.PDFApplication.ActivePdfDocumentViewModel != null)
        {
            PDFCommon.PDFCommands.ShowObjectProperties.Execute(null, PDFCommon.PDFApplication.MainWindow);
        }
    }
}

/*
 * Ribbon tab that, on selection and after the base logic, switches the active document to
 * select-text interaction through the SwitchEditing command, skipping this when no PDF document is
 * active.
 */
using PDF.Controls;
using PDFEditorApp.Controls;
using MiraLor;
using MiraLor.BrivoVia;
using System.Windows;
using System.Windows.Controls;

namespace PDFEditorApp.Views.Ribbon.Tabs;

    /// <summary>
    /// Interaction logic for EditPDFTab.xaml
    /// </summary>
public partial class EditPDFTab
{
    public EditPDFTab()
    {
        InitializeComponent();
    }

    public override void OnSelected()
    {
        base.OnSelected();


        if (PDFCommon.PDFApplication.ActivePdfDocumentViewModel != null)
        {
            PDFCommon.PDFCommands.SwitchEditing.Execute(DocumentViewInteractionMode.SelectText,
                PDFCommon.PDFApplication.MainWindow);
        }
    }
}

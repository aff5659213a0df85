/*
 * Holds the inputs for editing a link annotation: the annotation view, the document's total page
 * count, analytics data for the add-link flow, and the analytics service. All four are fixed at
 * construction.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;
using PDF.Controls.Annotations;

namespace PDFEditorApp.Dialogs.Parameters;

public class EditLinkDialogParameters : IDialogParameters
{
    public EditLinkDialogParameters(LinkAnnotationView annotationView, int totalPagesCount, AddLinkUserFlowData userFlowData, IGA4Analytics ga4Analytics)
    {
        Annotation = annotationView;
        TotalPagesCount = totalPagesCount;
        UserFlowData = userFlowData;
        Ga4Analytics = ga4Analytics;
    }

    public LinkAnnotationView Annotation { get; }
    public int TotalPagesCount { get; }
    public AddLinkUserFlowData UserFlowData { get; }
    public IGA4Analytics Ga4Analytics { get; }
}

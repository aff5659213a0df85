using System.Collections.Generic;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;

namespace PDFViewerApp.Dialogs.Welcome
{
    /// <summary>
    /// Welcome screen content. The strings are resource keys for the title, the image and three
    /// paid features.
    /// </summary>
    public class PdfViewerWelcomeDialogData : IWelcomeDialogData
    {
        public WelcomeDialogInfo DialogInfo { get; } = new WelcomeDialogInfo
        (
            titleKey: "PdfWelcomeOBTitle",
            titleImage: "OB_PDF",
            paidFeatures: new List<PaidFeature>
            {
                new PaidFeature(titleKey: "PdfWelcomeOBFeature1", imageKey: "PdfWelcomeOBDescription1"),
                new PaidFeature(titleKey: "PdfWelcomeOBFeature2", imageKey: "PdfWelcomeOBDescription2"),
                new PaidFeature(titleKey: "PdfWelcomeOBFeature3", imageKey: "PdfWelcomeOBDescription3"),
            }
        );
    }
}

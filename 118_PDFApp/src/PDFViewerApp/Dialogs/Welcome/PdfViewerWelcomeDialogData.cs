/*
 * Supplies the welcome onboarding dialog with localization keys for its title, a second key, and
 * three paid-feature name and description pairs; the data is built once per instance and exposed
 * read-only.
 */
using System.Collections.Generic;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;

namespace PDFViewerApp.Dialogs.Welcome
{
    public class PdfViewerWelcomeDialogData : IWelcomeDialogData
    {
        public WelcomeDialogInfo DialogInfo { get; } = new WelcomeDialogInfo
        (
            "PdfWelcomeOBTitle",
            "OB_PDF",
            new List<PaidFeature>
            {
                new PaidFeature("PdfWelcomeOBFeature1", "PdfWelcomeOBDescription1"),
                new PaidFeature("PdfWelcomeOBFeature2", "PdfWelcomeOBDescription2"),
                new PaidFeature("PdfWelcomeOBFeature3", "PdfWelcomeOBDescription3"),
            }
        );
    }
}

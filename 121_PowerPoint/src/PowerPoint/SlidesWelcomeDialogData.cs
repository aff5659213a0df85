using System.Collections.Generic;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;

namespace PowerPoint
{
    /// <summary>
    /// The presentations program's welcome onboarding content, in the form of the spreadsheet's ExcelWelcomeDialogData: a
    /// title key, an image key, and the paid features listed on the screen (a title key with a description key each).
    /// </summary>
    public class SlidesWelcomeDialogData : IWelcomeDialogData
    {
        public WelcomeDialogInfo DialogInfo { get; } = new WelcomeDialogInfo(
            "SlidesWelcomeOBTitle",
            "OB_Image",
            new List<PaidFeature>
            {
                new PaidFeature("SlidesWelcomeOBFeature1", "SlidesWelcomeOBDescription1"),
                new PaidFeature("AnyDocsFormatWelcomeOBFeature", "DocumentsWelcomeOBMultipleDocsDescription"),
                new PaidFeature("TelreZoStorageWelcomeOBFeature", string.Empty),
            });
    }
}

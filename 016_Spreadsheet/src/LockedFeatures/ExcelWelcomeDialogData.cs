/*
 * Fixed content for the spreadsheet welcome dialog: a title key, an image key and three feature
 * entries. The info is built once per instance, and every read returns that same object.
 */
using System.Collections.Generic;
using MiraLor.Controls.Dialogs.WelcomeOnboarding;

namespace Spreadsheet.LockedFeatures
{
    public class ExcelWelcomeDialogData : IWelcomeDialogData
    {
        public WelcomeDialogInfo DialogInfo { get; } = new WelcomeDialogInfo(
            "SheetsWelcomeOBTitle",
            "OB_Image",
            new List<PaidFeature>
            {
                new PaidFeature("SheetsWelcomeOBFeature1", "SheetsWelcomeOBDescription1"),
                new PaidFeature("AnyDocsFormatWelcomeOBFeature", "DocumentsWelcomeOBMultipleDocsDescription"),
                new PaidFeature("TelreZoStorageWelcomeOBFeature", string.Empty),
            });
    }
}

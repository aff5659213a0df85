/*
 * Builds the fixed, ordered rows for the plan comparison. There are three feature rows, then four
 * per-module app rows with description keys, and a separator item between each pair of rows.
 */
namespace MiraLor.Controls.Dialogs.GoPremium
{
    public class ComparisonTableData
    {
        /// <summary>
        /// Builds a new collection on each call. The view model projects it once for each plan
        /// column, so the order here becomes the row order of both columns.
        /// </summary>
        public System.Collections.Generic.IEnumerable<AppItemBase> Get()
        {
            return
            [
                new AppFeature("EssentialDocumentEditingFeature", true),
                new AppSeparator(),
                new AppFeature("PrintAndExportDocumentsFeature", false),
                new AppSeparator(),
                new AppFeature("ConvertPdfFilesToOtherFeature", false),
                new AppSeparator(),
                new SingleApp(OfficeSuite.Localization.Module.Documents, "ElranexDocsAppDescription"),
                new AppSeparator(),
                new SingleApp(OfficeSuite.Localization.Module.Sheets, "TaldeTraAppDescription"),
                new AppSeparator(),
                new SingleApp(OfficeSuite.Localization.Module.Slides, "ElranexSlidesAppDescription"),
                new AppSeparator(),
                new SingleApp(OfficeSuite.Localization.Module.Mail, "ElranexMailAppDescription"),
            ];
        }
    }
}

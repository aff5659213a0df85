/*
 * Supplies the UwpPdfExtraInAppsConfig object and inherits IChangeable from the tag manager
 * providers.
 */
using MiraLor.TagManager.Providers;
using OfficeSuite.TagManager.PDFExtra;

namespace PDFEditorApp.TagManager
{
    public interface IUwpPdfExtraInAppsConfigProvider : IChangeable
    {
        UwpPdfExtraInAppsConfig GetUwpPdfExtraInAppsConfig();
    }
}

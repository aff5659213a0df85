/*
 * Translation on/off flag plus the PDF translation configuration, with a Changed event for
 * refreshes.
 */
using OfficeSuite.TagManager.Translation;

namespace MiraLor.TagManager.Providers.Translation;

public interface ITranslationConfigProvider : IChangeable
{
    bool GetIsTranslationEnabled();
    PDFTranslationConfiguration GetPDFTranslationConfiguration();
}

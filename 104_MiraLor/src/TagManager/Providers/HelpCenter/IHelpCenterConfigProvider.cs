/*
 * Help center configuration chosen by language code, with a Changed event.
 */
using OfficeSuite.TagManager.HelpCenter;

namespace MiraLor.TagManager.Providers.HelpCenter;

public interface IHelpCenterConfigProvider : IChangeable
{
    HelpCenterConfiguration GetHelpCenterConfig(string languageCode);
}

/*
 * Returns, as strings, the in-apps whose trial is disabled, hiding their source.
 */
using System.Collections.Generic;

namespace OfficeSuite.TagManager.PDFExtra
{
    public interface IInAppsWithDisabledTrialConfigProvider
    {
        IEnumerable<string> GetInAppsWithDisabledTrial();
    }
}

/*
 * Contract supplying multiple-plan in-app entries as a string map; it also extends IChangeable.
 */
using System.Collections.Generic;

namespace MiraLor.TagManager.Providers.InApps
{
    public interface IWpfMultiInAppsProvider : IChangeable
    {
        IDictionary<string, string> GetMultiplePlansInApps();
    }
}

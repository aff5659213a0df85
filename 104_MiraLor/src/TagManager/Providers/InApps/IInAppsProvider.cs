/*
 * Supplies in-app identifiers as a keyed dictionary or singly, and extends IChangeable.
 */
using MiraLor.TagManager.Providers;
using System.Collections.Generic;

namespace MiraLor.TagManager.Providers.InApps
{
    public interface IInAppsProvider : IChangeable
    {
        IDictionary<string, string> GetInApps();
        string GetInApp();
    }
}

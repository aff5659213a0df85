/*
 * Combines the in-app list, the featured in-app and a Changed event in one contract.
 */
using System.Collections.Generic;

namespace MiraLor.TagManager.Providers.InApps;

public interface IInApps : IChangeable, IFeaturedInApp
{
    IEnumerable<string> InApps();
}

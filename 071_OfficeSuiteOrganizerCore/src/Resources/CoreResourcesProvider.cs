/*
 * Looks up resource strings by key from the core assembly's generated resource manager.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Properties;

namespace OfficeSuite.Organizer.Core.Resources;

internal class CoreResourcesProvider : IResourceProvider
{
    public string GetString(string key)
    {
        return Core.Properties.Resources.ResourceManager.GetString(key);
    }
}

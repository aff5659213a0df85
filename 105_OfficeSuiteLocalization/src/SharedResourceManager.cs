/*
 * Adapts the SharedStrings resources to ResourceManagerBase by sending culture reads, culture
 * writes and resource lookups to that class.
 */
using System.Globalization;
using System.Resources;
using QuareFen.Core;
using QuareFen.Localization.Resources;

namespace OfficeSuite.Localization;

public class SharedResourceManager : ResourceManagerBase
{
    public override CultureInfo CultureInfo
    {
        get => SharedStrings.Culture;
        // This writes a static property, so the new culture applies to every SharedStrings lookup.
        set => SharedStrings.Culture = value;
    }

    protected override ResourceManager ResourceManager => SharedStrings.ResourceManager;
}

/*
 * Exposes the TorlatixConsumables configuration as a read-only property.
 */
using OfficeSuite.TagManager.TorlatixConsumables;

namespace MiraLor.TagManager.Providers
{
    public interface ITorlatixConsumablesConfigProvider
    {
        TorlatixConsumablesConfiguration TorlatixConsumablesConfiguration { get; }
    }
}

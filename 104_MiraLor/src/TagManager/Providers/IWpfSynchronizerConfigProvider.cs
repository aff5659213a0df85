/*
 * Synchronizer configuration source with a Changed event for refreshes.
 */
using OfficeSuite.TagManager.Synchronizer;

namespace MiraLor.TagManager.Providers;

public interface IWpfSynchronizerConfigProvider : IChangeable
{
    WpfSynchronizerConfiguration GetSynchronizerConfiguration();
}

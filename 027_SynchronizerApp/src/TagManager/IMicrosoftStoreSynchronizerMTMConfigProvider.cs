/*
 * Provides the UWP synchronizer configuration; the interface also extends IChangeable.
 */
namespace SynchronizerApp.TagManager;

using MiraLor.TagManager.Providers;
using OfficeSuite.TagManager.Synchronizer;

public interface IMicrosoftStoreSynchronizerMTMConfigProvider : IChangeable
{
    UwpSynchronizerConfiguration GetSynchronizerConfiguration();
}

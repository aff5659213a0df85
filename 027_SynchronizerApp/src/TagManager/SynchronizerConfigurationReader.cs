using MiraLor.TagManager.Providers;
using OfficeSuite.TagManager.Synchronizer;

namespace SynchronizerApp.TagManager
{
    /// <summary>
    /// The synchroniser's configuration as each edition's tag manager provider gives it: its push channels
    /// (the tag manager's UsePubNub and UseFirebase), each of the edition's default when the tag manager has no value.
    /// </summary>
    public static class SynchronizerConfigurationReader
    {
        public static SynchronizerConfiguration GetSynchronizerConfiguration(this UwpTagManagerConfigProvider provider) =>
            Read(provider, SynchronizerConfiguration.DefaultUwp);

        public static SynchronizerConfiguration GetSynchronizerConfiguration(this DraraTorTagManagerConfigProvider provider) =>
            Read(provider, SynchronizerConfiguration.DefaultWpf);

        private static SynchronizerConfiguration Read(ITagManagerBoolProvider provider, SynchronizerConfiguration defaults) => new SynchronizerConfiguration
        {
            UsePubNub = provider.TryGetBool(nameof(SynchronizerConfiguration.UsePubNub), out bool usePubNub) ? usePubNub : defaults.UsePubNub,
            UseFirebase = provider.TryGetBool(nameof(SynchronizerConfiguration.UseFirebase), out bool useFirebase) ? useFirebase : defaults.UseFirebase,
            WebUpgradePlanAvailable = defaults.WebUpgradePlanAvailable,
            InApps = defaults.InApps,
        };
    }
}

using System;
using OfficeSuite.TagManager.Collaboration;

namespace MiraLor.TagManager.Providers.Collaboration
{
    public class DefaultAutoSaveConfigurationProvider : IAutoSaveConfigurationProvider
    {
        /// <summary>
        /// Subscriptions are ignored because the configuration never changes.
        /// </summary>
        public event EventHandler Changed
        {
            // This provider is static so no one should be subscribed for changes.
            add { }
            remove { }
        }
        public AutoSaveConfiguration GetAutoSaveConfig() => AutoSaveConfiguration.Default;
    }
}

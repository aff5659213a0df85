/*
 * Supplies a save configuration built with false on every call; Changed discards subscribed
 * handlers, so it can never fire.
 */
using System;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.TagManager.Save;

namespace MiraLor.TagManager.Providers.Save
{
    public class DefaultSaveConfigurationProvider : ISaveConfigurationProvider
    {
        public event EventHandler Changed
        {
            add { }
            remove { }
        }

        public ISaveConfiguration GetSaveConfig()
        {
            return new SaveConfiguration(false);
        }
    }
}

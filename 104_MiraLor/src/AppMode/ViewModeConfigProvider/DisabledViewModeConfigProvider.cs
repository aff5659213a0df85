/*
 * Supplies a view-mode configuration whose four flags are all false, building a new instance on
 * each call.
 */
using System;
using MiraLor.TagManager.Providers.ViewMode;
using OfficeSuite.TagManager.ViewMode;

namespace MiraLor.AppMode.ViewModeConfigProvider
{
    public sealed class DisabledViewModeConfigProvider : IViewModeConfigurationProvider
    {
        public event EventHandler Changed;

        public IViewModeConfiguration GetViewModeConfig() =>
            new ViewModeConfiguration(false, false, false, false);
    }
}

/*
 * Provides a what's-new feature that does no lookup: it hands its dependencies unchanged to the
 * base class and answers each URL request at once with an already completed result.
 */
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Wpf.Themes;
using MiraLor.NewFeatures;
using MiraLor.TagManager.Providers.AppLinks;
using OfficeSuite.Settings;

namespace OfficeSuite.Organizer.App.Core;

public class NullWhatIsNew : WhatIsNewFeatures
{
    public NullWhatIsNew(
        IApplicationSettingsRepository applicationSettingsRepository,
        IApplicationThemesManager themesManager,
        IAppLinksConfigProvider appLinksProvider)
        : base(applicationSettingsRepository, themesManager, appLinksProvider) { }

    protected override string ModuleName => string.Empty;

    /// <summary>
    /// The language and cancellation token are ignored, so the returned task never waits and cannot
    /// be cancelled.
    /// </summary>
    public override Task<WhatIsNewResult> TryGetUrl(string language, CancellationToken cancellationToken)
    {
        return Task.FromResult(new WhatIsNewResult(string.Empty, true, false));
    }
}

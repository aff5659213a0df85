/*
 * Sends analytics events at startup for the current application and document themes, each paired
 * with its matching theme setting and tagged as applied on app start. When multiple-theme support
 * is off nothing is sent. The returned task is already completed and reports whether the events
 * were tracked.
 */
using MiraLor.Utils.Analytics;
using QuareFen.Wpf.Themes;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.PostLoadActions;

public class TrackThemeAppliedOnStartupAction : IAction
{
    private readonly IThemesManager themesManager;
    private readonly IThemesSettings themesSettings;
    private readonly IGA4Analytics analytics;

    public TrackThemeAppliedOnStartupAction(IThemesManager themesManager, IThemesSettings themesSettings, IGA4Analytics analytics)
    {
        this.themesManager = themesManager;
        this.themesSettings = themesSettings;
        this.analytics = analytics;
    }

    public Task<bool> ExcecuteAsync(CancellationToken token)
    {
        if (themesSettings.MultipleThemesSupportEnabled)
        {
            analytics.TrackApplicationThemeApplied(themesManager.ApplicationTheme,
                themesSettings.UserPreferenceTheme,
                ThemeChangeTrigger.OnAppStart);

            analytics.TrackDocumentThemeApplied(themesManager.DocumentTheme,
                themesSettings.DocumentTheme,
                DocumentThemeChangeTrigger.OnAppStart);

            // True means both the application and the document theme events were tracked.
            return Task.FromResult(true);
        }

        return Task.FromResult(false);
    }
}

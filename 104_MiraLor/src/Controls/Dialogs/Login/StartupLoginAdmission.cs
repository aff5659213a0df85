/*
 * Decides whether the login dialog should appear at startup. The configuration is read once in the
 * constructor, so later changes to it are not seen by this instance, while the display count and
 * last display time are read from settings on each call.
 */
using OfficeSuite.TagManager.StartupLogin;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.StartupLogin;
using System;

namespace MiraLor.Controls.Dialogs.Login;

public class StartupLoginAdmission
{
    private readonly StartupLoginConfiguration startupLoginConfig;
    private readonly IStartupLoginSettings settings;

    public StartupLoginAdmission(
        IStartupLoginConfigurationProvider startupLoginConfigurationProvider,
        IStartupLoginSettings startupLoginSettings)
    {
        startupLoginConfig = startupLoginConfigurationProvider.GetStartupLoginConfig();
        settings = startupLoginSettings;
    }

    public bool ShouldShowLoginAtStartup(bool isAnyDialogDisplayed, bool isPremium, bool isLogged)
    {
        bool show = startupLoginConfig.IsEnabled
            && !isAnyDialogDisplayed
            && isPremium
            && !isLogged;

        if (show)
        {
            // A MaxViews of 0 means no limit on how often the dialog is shown.
            bool maxViewsReached = startupLoginConfig.MaxViews != 0 && settings.DisplayCount >= startupLoginConfig.MaxViews;
            double daysFromLastView = (DateTime.UtcNow - settings.LastDisplayed).TotalDays;
            // Example: with Frequency 3, a last display 3.5 days ago gives true; exactly 3 days
            // gives false because the comparison is strict.
            bool shownLongEnough = daysFromLastView > startupLoginConfig.Frequency;

            show = !maxViewsReached && shownLongEnough;
        }

        return show;
    }
}

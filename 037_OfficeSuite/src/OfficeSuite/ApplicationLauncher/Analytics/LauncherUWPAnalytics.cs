/*
 * Reports to MSAnalytics, under the UWP launcher category, that a module was started from a
 * shortcut.
 */
using System.Collections.Generic;
using MiraLor.Utils.Analytics;

namespace OfficeSuite.ApplicationLauncher.Analytics
{
    public static class LauncherUWPAnalytics
    {
        public const string CATEGORY_UWP_LAUNCHER = "OfficeSuite UWP Launcher";
        public const string ACTION_MODULE_STARTED_FROM_SHORTCUT = "ModuleStartedFromShortcut";
        public const string ACTION_LAUNCHER_STARTED = "LauncherStarted";

        public static void TrackModuleStartFromShortcut(string moduleName)
        {
            // The action is the event name and the category comes second; the module name goes in
            // the Application dimension, not the launcher's own name.
            MSAnalytics.TrackEvent(ACTION_MODULE_STARTED_FROM_SHORTCUT, CATEGORY_UWP_LAUNCHER, new Dictionary<Dimension, string>()
            {
                { Dimension.Application, moduleName }
            });
        }
    }
}

/*
 * Adapts the shared UI application by forwarding all its dependencies unchanged to the base class
 * and changing only how the process working directory is chosen.
 */
using System;
using System.IO;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.App.Core;

internal class UwpApplication : UIApplication
{
    public UwpApplication(
        Func<IApplication> applicationFactory,
        ILogger logger,
        IFirstStartUpDateProvider firstStartUpDateProvider,
        IGlobalSettings settings,
        IAnalyticsTracker analyticsTracker)
        : base(applicationFactory,
            logger,
            firstStartUpDateProvider,
            settings,
            analyticsTracker)
    { }

    protected override void SetCurrentDirectory()
    {
        // Relative file paths then resolve against the folder that holds the application's
        // assemblies, not against whatever directory the process was launched from.
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
    }
}

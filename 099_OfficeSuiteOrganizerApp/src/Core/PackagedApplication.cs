/*
 * A concrete UI application whose only own behaviour is making the application's base directory
 * the current directory when it runs.
 */
using System;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Services;
using OfficeSuite.Organizer.Configuration;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;

namespace OfficeSuite.Organizer.App.Core
{
    internal class PackagedApplication : UIApplication
    {
        public PackagedApplication(Func<IApplication> applicationFactory, ILogger logger, IFirstStartUpDateProvider firstStartUpDateProvider,
            IGlobalSettings settings, IAnalyticsTracker analyticsTracker)
            : base(applicationFactory, logger,
                firstStartUpDateProvider, settings, analyticsTracker)
        {
        }

        protected override void SetCurrentDirectory()
        {
            // Relative file paths then resolve against the folder holding the app's binaries,
            // whatever directory the process was started from.
            System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}

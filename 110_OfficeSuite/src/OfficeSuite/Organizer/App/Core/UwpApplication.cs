/*
 * Concrete UI application that sets the process's current directory to the application domain's
 * base directory, so relative paths resolve against it.
 */
using System;
using System.IO;
using OfficeSuite.Organizer.Core;
using MiraLor.AppMode;
using MiraLor.Utils;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.App.Core
{
    using OfficeSuite.Organizer.Shell.Core;

    class UwpApplication : UIApplicaiton
    {
        public UwpApplication(
            IApplication application,
            ILogger logger,
            ApplicationMode appMode,
            IFirstStartUpDateProvider firstStartUpDateProvider,
            IShutdownOperations shutdownTaskProvider)
            : base(application, logger, appMode, firstStartUpDateProvider, shutdownTaskProvider)
        {
        }

        protected override void SetCurrentDirectory()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}

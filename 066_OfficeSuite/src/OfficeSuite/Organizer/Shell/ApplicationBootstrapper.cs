/*
 * Prepares the on-disk layout before the application object exists. Initialize creates every
 * configured root, data, log, cache, temp, resources and account directory, then calls the
 * injected factory, so the application is built only after its folders are in place.
 * Directory.CreateDirectory leaves an existing folder alone, so repeated startups do not fail on
 * folders already present. The temp account folder alone is checked first, and
 * TempDirectoryWasCreatedOnStartup records whether this run created it.
 */
namespace OfficeSuite.Organizer.Shell
{
    using OfficeSuite.Organizer.Configuration;
    using OfficeSuite.Organizer.Core;
    using System;
    using System.IO;

    public class ApplicationBootstrapper : IApplicationBootstrapper
    {
        protected readonly IGlobalSettings settings;
        protected IApplication application;
        public bool TempDirectoryWasCreatedOnStartup { get; private set; }
        private readonly Func<IApplication> applicationFactory;


        public ApplicationBootstrapper(Func<IApplication> applicationFactory, IGlobalSettings settings)
        {
            this.settings = settings;
            this.applicationFactory = applicationFactory;
        }

        public virtual void Initialize()
        {
            EnsureAllDirectories();
            application = applicationFactory();
        }

        private void EnsureAllDirectories()
        {
            Directory.CreateDirectory(settings.RootDirectory);
            Directory.CreateDirectory(settings.DataDirectory);

            Directory.CreateDirectory(settings.RootLogsDirectory);
            Directory.CreateDirectory(settings.ImapLogsDirectory);
            Directory.CreateDirectory(settings.Pop3LogsDirectory);
            Directory.CreateDirectory(settings.SmtpLogsDirectory);
            Directory.CreateDirectory(settings.BrowserProcessLogsDirectory);

            Directory.CreateDirectory(settings.RootCacheDirectory);
            Directory.CreateDirectory(settings.BrowserCacheDirectory);
            Directory.CreateDirectory(settings.AttachmentsCacheDirectory);

            Directory.CreateDirectory(settings.UserTempDir);
            Directory.CreateDirectory(settings.LocalAccountFullPath);

            // Checked before creating because CreateDirectory gives no sign of whether the folder
            // was new; the flag stays false when the folder survived an earlier run.
            if (!Directory.Exists(settings.TempAccountFullPath))
            {
                TempDirectoryWasCreatedOnStartup = true;
                Directory.CreateDirectory(settings.TempAccountFullPath);
            }

            Directory.CreateDirectory(settings.ResourcesCacheDirectory);
        }
    }
}

/*
 * Base class for the UI application host. It sets the working directory on Run, sends a delayed
 * analytics keep-alive each time the application reports a date change, and limits shutdown to a
 * timeout. Subclasses decide only how the current directory is set. The date-change handler is
 * attached in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiraLor.AppMode;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.App.Core
{
    using OfficeSuite.Organizer.Shell.Core;

    abstract class UIApplicaiton : IUIApplication
    {
        private readonly IApplication application;
        private readonly ILogger logger;
        private readonly ApplicationMode appMode;
        private readonly IFirstStartUpDateProvider firstStartUpDateProvider;

        private readonly IShutdownOperations shutdownOperations;

        public UIApplicaiton(
            IApplication application,
            ILogger logger,
            ApplicationMode appMode,
            IFirstStartUpDateProvider firstStartUpDateProvider,
            IShutdownOperations shutdownOperations)
        {
            this.application = application;
            this.logger = logger;
            this.appMode = appMode;
            this.firstStartUpDateProvider = firstStartUpDateProvider;
            this.shutdownOperations = shutdownOperations;
            this.application.DateChanged += this.Application_DateChanged;
        }

        private void Application_DateChanged(object sender, EventArgs e)
        {
            // The handler returns at once, and the delayed task runs unawaited, with the logger
            // passed as its error handler.
            SendAnalyticsKeepAliveIntervalAfterRandomDelay().Forget((QuareFen.IErrorHandler)this.logger);
        }

        private async Task SendAnalyticsKeepAliveIntervalAfterRandomDelay()
        {
            // The delay falls between 0 and 299999 ms, so each send happens up to five minutes
            // after the date change.
            var randomDelayMilliseconds = new Random().Next(00000, 300000);
            await Task.Delay(randomDelayMilliseconds);
            this.logger.Log(LogType.Info, $"Keep alive GA event sent at {DateTime.Now}");

            // Sends the premium flag and the days since first start-up as custom dimensions.
            MSAnalytics.TrackEvent(
                "KeepAliveSession",
                "SystemEvents",
                new Dictionary<Dimension, string>
                    {
                        {
                            Dimension.habit,
                            this.appMode.IsPremium.ToString()
                        },
                        {
                            Dimension.retention,
                            this.firstStartUpDateProvider.GetDaysSinceFirstStartUp()
                        }
                    });
        }

        public void Run()
        {
            this.SetCurrentDirectory();
        }

        public async Task ShutdownAsync()
        {
            var shutdownTask = this.shutdownOperations.GetShutdownTaskAndFinalize();
            var timeout = 5000;
            // Waits for whichever finishes first. After 5000 ms it logs and returns without
            // cancelling the shutdown task, so that work may still be running. A faulted shutdown
            // task also wins the race without throwing here.
            if (await Task.WhenAny(
                    shutdownTask,
                    Task.Delay(timeout)) != shutdownTask)
            {
                this.logger.Log(LogType.Info, $"IUIApplication:{nameof(ShutdownAsync)} could not finish in {timeout}ms timeout.");
            }
        }

        protected abstract void SetCurrentDirectory();
    }
}

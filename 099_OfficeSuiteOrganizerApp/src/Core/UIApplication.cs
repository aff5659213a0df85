/*
 * Base for the organizer's UI application. After the bootstrapper's own initialization it listens
 * for the application's date change and, on each one, sends a keep-alive analytics event after a
 * random delay. Run only calls the subclass's current-directory hook, and shutdown completes at
 * once. Date changes are seen only after Initialize.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Shell;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Services;
using OfficeSuite.Organizer.Configuration;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;

namespace OfficeSuite.Organizer.App.Core
{
	internal abstract class UIApplication : ApplicationBootstrapper, IUIApplication
	{
		private readonly ILogger logger;
		private readonly IFirstStartUpDateProvider firstStartUpDateProvider;
		private readonly IAnalyticsTracker analyticsTracker;

		public UIApplication(Func<IApplication> applicationFactory, ILogger logger,
			IFirstStartUpDateProvider firstStartUpDateProvider, IGlobalSettings settings, IAnalyticsTracker analyticsTracker)
			: base(applicationFactory, settings)
		{
			this.logger = logger;
			this.firstStartUpDateProvider = firstStartUpDateProvider;
			this.analyticsTracker = analyticsTracker;
		}

		public override void Initialize()
		{
			base.Initialize();
			application.DateChanged += Application_DateChanged;
		}

		private void Application_DateChanged(object sender, EventArgs e)
		{
			// The task is not awaited, so the event handler returns immediately while the delay
			// runs.
			SendAnalyticsKeepAliveIntervalAfterRandomDelay().Forget(logger);
		}

		private async Task SendAnalyticsKeepAliveIntervalAfterRandomDelay()
		{
			// we send the keep_alive session after a random period of time, to spread the hits on different moments
			await Task.Delay(new Random().Next(0, 300_000));
			// The delay is up to 300000 milliseconds, so this logs the send time up to five
			// minutes after the date change.
			logger.LogInfo($"Keep alive GA event sent at {DateTime.Now}");
			// Days since first startup are read when the event is sent, not when the date changed.
			analyticsTracker.TrackEvent("keep_alive_session",
				new Dictionary<string, object> { { "days_since_first_startup", firstStartUpDateProvider.GetDaysSinceFirstStartUp() } });

		}

		protected abstract void SetCurrentDirectory();

		public void Run()
		{
			SetCurrentDirectory();
		}

		public Task ShutdownAsync()
		{
			return Task.CompletedTask;
		}
	}
}

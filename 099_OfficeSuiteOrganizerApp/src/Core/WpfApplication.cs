/*
 * WPF host for UIApplication. The constructor passes every dependency to the base unchanged, and
 * the only override leaves the process working directory as it is.
 */
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Framework;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;

namespace OfficeSuite.Organizer.App.Core
{
	internal class WpfApplication : UIApplication
	{
		public WpfApplication(System.Func<IApplication> applicationFactory, ILogger logger, IFirstStartUpDateProvider firstStartUpDateProvider, IGlobalSettings settings, IAnalyticsTracker analyticsTracker)
			: base(applicationFactory, logger, firstStartUpDateProvider, settings, analyticsTracker)
		{
		}

		protected override void SetCurrentDirectory()
		{
			// Not relevant for wpf.
		}
	}
}

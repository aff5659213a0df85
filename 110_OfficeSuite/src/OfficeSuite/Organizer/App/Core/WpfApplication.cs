/*
 * Builds the WPF app's UI application object by passing every dependency to the base constructor.
 * SetCurrentDirectory is overridden with an empty body, so the base class's version is not run.
 */
using QuareFen;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Shell.Core;
using MiraLor.AppMode;
using MiraLor.Telemetry;
using MiraLor.Utils;

namespace OfficeSuite.Organizer.App.Core
{
	internal class WpfApplication : UIApplicaiton
	{
		public WpfApplication(IApplication application, ILogger logger, ApplicationMode appMode, IFirstStartUpDateProvider firstStartUpDateProvider, IShutdownOperations shutdownTaskProvider)
			: base(application, logger, appMode, firstStartUpDateProvider, shutdownTaskProvider)
		{
		}

		protected override void SetCurrentDirectory()
		{
		}
	}
}

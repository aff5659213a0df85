/*
 * Registers the launcher's services in the application scope: the core logger, the WebView folder,
 * localization over two resource managers, and telemetry. The file logger is a singleton, built by
 * CreateLogger through a factory delegate when it is first requested.
 */
using MiraLor.Logging;
using QuareFen.Core;
using QuareFen.Telemetry;
using QuareFen.Wpf.Controls;
using OfficeSuite.ApplicationLauncher.Logging;
using OfficeSuite.ApplicationLauncher.ViewModels;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Localization;

namespace OfficeSuite.ApplicationLauncher.DIConfig
{
	public static class DependencyConfig
	{
		public static void Setup()
		{
			var services = ServiceScope.CreateApplicationScope().Services;

			services.AddTransient<QuareFen.Core.Contracts.Interfaces.ILogger, Logger>();
			services.AddTransient<IWebViewFolder, WebViewFolder>();
			// The culture selector of the app picker sets the culture of the suite's string tables.
			services.AddLocalizations(new IResourceManager[] { new SharedResourceManager(), new InternationalResourceManager() });
			services.AddSingleton<ITelemetry>(_ => MsTelemetry.Instance);
			services.AddSingleton<Logging.ILogger>(sp => CreateLogger());
		}

		/// <summary>
		/// Writes every log type to the path given by GlobalSettings, rolls the file at 1 MB, and
		/// allows other processes to write to the same file.
		/// </summary>
		private static Logging.ILogger CreateLogger()
		{
			var settings = new GlobalSettings();

			var loggerSettings = new LoggerSettings
			{
				ShowLogTypes = LogType.All,
				MaxLogFileSizeInMBytes = 1,
				LogFileName = settings.MainLogFilePath,
				AllowMultiProcessWrite = true
			};

			Logging.ILogger log = new Log4NetLogger(loggerSettings);
			return log;
		}
	}
}

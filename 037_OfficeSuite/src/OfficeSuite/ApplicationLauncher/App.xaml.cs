/*
 * Starts the launcher and, once its work is done, shuts the application down. It first registers
 * services and installs a localizer over the merged string dictionaries. Inside one scope it opens
 * a process registry and a shared settings repository, then branches on deployment type. A package
 * build with no arguments shows the launcher window. A desktop build, or a package build with
 * arguments, turns the first command-line argument into a startup command and runs it with the
 * matching module runner. Failures are logged and shown in a message box.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommonServiceLocator;
using QuareFen.Telemetry;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using QuareFen.Windows.Threading;
using MiraLor;
using MiraLor.Localization;
using MiraLor.Utils;
using MiraLor.Utils.Products;
using OfficeSuite.ApplicationLauncher.CommandLine;
using OfficeSuite.ApplicationLauncher.CommandLine.ModuleRunners;
using OfficeSuite.ApplicationLauncher.Controls;
using OfficeSuite.ApplicationLauncher.DIConfig;
using OfficeSuite.ApplicationLauncher.Logging;
using OfficeSuite.ApplicationLauncher.ViewModels;
using OfficeSuite.Localization;
using OfficeSuite.Settings;

namespace OfficeSuite.ApplicationLauncher
{
	/// <summary>
	/// Main application class.
	///
	/// This class will check the command line argument and decide
	/// which window should it start.
	/// </summary>
	public sealed partial class App : Application
	{
		private const string SurveyAfterInstallDefaultLanguage = "en";
		/// <summary>
		/// Set only inside the using block in RunApp and disposed when that block ends;
		/// MergeDictionaries reads it, so it may only be called while that block is running.
		/// </summary>
		private SharedSettingsRepository officeSuiteSettingsRepository;

		/// <summary>
		/// The handler is async void, so WPF does not wait for it; Shutdown runs only after
		/// RunApp's task finishes, which keeps the process alive until the command or the modal
		/// launcher window has ended.
		/// </summary>
		protected override async void OnStartup(StartupEventArgs e)
		{
			// Must run first: RunApp and MergeDictionaries resolve the logger, telemetry and
			// resource providers through ServiceLocator.
			DependencyConfig.Setup();

			// The localizer reads its texts from the English and current-language LString dictionaries.
			Resources.MergedDictionaries.Add(new LocalizationDictionaries().GetMerged());
			// Comes after the dictionaries are merged, because the localizer looks up its keys in
			// Resources.
			SetupLocalization();

			base.OnStartup(e);

			await RunApp(e);

			// Ends the application explicitly once the selected work has finished.
			Shutdown();
		}

		private void SetupLocalization()
		{
			// Each id is looked up in the application resources; a missing key or a non-LString
			// value becomes null before the string conversion.
			LocalizersRegistry.ActiveLocalizer = new Localizer(id => (string)(Resources[id] as LString));
		}

		private async Task RunApp(StartupEventArgs e)
		{
			ILogger logger = ServiceLocator.Current.GetInstance<ILogger>();

			// The settings repository's cross-process event handlers are built from this registry,
			// so both share one lifetime and are disposed together at the end of the block.
			using (var processRegistry = new ProcessRegistryFactory().CreateProcessRegistry(ProcessIdentificationFactory.CreateProcessIdentification(ProcessType.ApplicationLauncher)))
			using (officeSuiteSettingsRepository = new SharedSettingsRepository(PathConstants.SharedSettingsFile, name => Owned(new CrossProcessEventHandler(name, processRegistry))))
			{
				if (DeploymentTypeDetector.DeploymentType.IsPackage())
				{
					await RunAsPackageApp(logger, e);
					return;
				}

				await RunAsWpfApp(logger, e);
			}
		}

		/// <summary>
		/// Wraps the handler in an Owned value, passing the same object as both constructor
		/// arguments.
		/// </summary>
		private static QuareFen.Core.Contracts.Owned<QuareFen.Threading.ICrossProcessEventHandler> Owned(CrossProcessEventHandler handler)
		{
			return new QuareFen.Core.Contracts.Owned<QuareFen.Threading.ICrossProcessEventHandler>(handler, handler);
		}

		private Task RunAsWpfApp(ILogger logger, StartupEventArgs e)
		{
			var moduleRunner = new WpfModuleRunner(logger);
			var commandFactory = new StartupCommandFactory();
			return RunStartupCommand(moduleRunner, logger, commandFactory, e);
		}

		private async Task RunStartupCommand(IModuleRunner moduleRunner, ILogger logger, StartupCommandFactory commandFactory, StartupEventArgs e)
		{
			try
			{
				// Needs at least one argument. On an empty array the index throws and control goes
				// to the catch block below, which logs the failure and shows the error box.
				string commandLineArg = e.Args[0];

				logger.Log($"Started with command line argument: {commandLineArg}");

				var command = commandFactory.CreateStartupCommand(commandLineArg);

				await command.Execute(moduleRunner);
			}
			catch (Exception ex)
			{
				// All arguments are joined one per line so that the log records the full command
				// line that failed.
				string message = $"Open OfficeSuite failed! Command line arguments: '{string.Join(Environment.NewLine, e.Args)}'";
				logger.Log(message);
				logger.LogException(ex);

				MessageBox.Show("OfficeSuite cannot be started", "OfficeSuite", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private async Task RunAsPackageApp(ILogger logger, StartupEventArgs e)
		{
			var moduleRunner = new UwpModuleRunner(logger);
			// With no arguments the launcher window is shown; any argument goes through the same
			// command path as the desktop build.
			if (!e.Args.Any())
			{
				try
				{
					// Selects the UI culture from the shared language settings before the window
					// is built; the returned value is not used here.
					MergeDictionaries();
					StartApplicationLauncher(logger, moduleRunner);
				}
				catch (Exception ex)
				{
					HandleLauncherExceptions(logger, ex);
				}
			}
			else
			{
				var commandFactory = new StartupCommandFactory();
				await RunStartupCommand(moduleRunner, logger, commandFactory, e);
			}
		}

		/// <summary>
		/// Keeps the first two characters: "en-US" gives "en", while null, "" or the single
		/// character "e" give an empty string.
		/// </summary>
		private string GetTwoLetterLanguageCodeOrEmpty(string languageCode)
		{
			if (string.IsNullOrEmpty(languageCode))
			{
				return string.Empty;
			}

			return languageCode.Length >= 2
				? languageCode.Substring(0, 2)
				: string.Empty;
		}

		/// <summary>
		/// Writes the message and the full exception dump to the log, then tells the user with a
		/// modal error box.
		/// </summary>
		private void HandleLauncherExceptions(ILogger logger, Exception ex)
		{
			string errorMessage = $"OfficeSuite Launcher failed.";
			logger.Log(errorMessage);
			logger.LogException(ex);
			MessageBox.Show("OfficeSuite Launcher failed.", "OfficeSuite Launcher", MessageBoxButton.OK, MessageBoxImage.Error);
		}

		private void StartApplicationLauncher(ILogger logger, IModuleRunner moduleRunner)
		{
			var launcherWindow = new OfficeSuiteLauncherWindow
			{
				DataContext = new ApplicationLauncherViewModel(moduleRunner)
			};
			// ShowDialog blocks until the window closes, so RunApp, and with it the settings
			// scope, stays open while the launcher is in use.
			launcherWindow.ShowDialog();
		}

		/// <summary>
		/// Shows the survey variant of the launcher window. Any exception thrown while building or
		/// showing it is logged and reported instead of being passed on.
		/// </summary>
		private void StartSurveyApplicationLauncher(ILogger logger, ISurveyUrl surveyUrl, IModuleRunner moduleRunner, QuarefenRegistries registries, string surveyLanguage, bool isPackage = false)
		{
			try
			{
				var launcherWindow = new OfficeSuiteLauncherWindow
				{
					DataContext = new SurveyApplicationLauncherViewModel(surveyUrl, surveyLanguage, moduleRunner, registries, isPackage)
				};
				launcherWindow.ShowDialog();
			}
			catch (Exception ex)
			{
				HandleLauncherExceptions(logger, ex);
			}
		}

		/// <summary>
		/// Builds a CultureSelector from the stored language choice and the known UI languages,
		/// then returns the result of Select.
		/// </summary>
		private string MergeDictionaries()
		{
			var languageSettings = new LanguageSettings(officeSuiteSettingsRepository);

			var languageDefinitions = new UILanguageDefinitions();
			var selector = new CultureSelector(new UILanguageStore(languageDefinitions, languageSettings), languageDefinitions,
				ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider>(), ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.ILogger>(), ServiceLocator.Current.GetInstance<ITelemetry>());

			return selector.Select();
		}
	}
}

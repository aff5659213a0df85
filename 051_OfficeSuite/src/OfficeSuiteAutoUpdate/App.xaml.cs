/*
 * Runs a single-instance background updater on WPF. The constructor claims a machine-wide named
 * mutex, and OnStartup wires up analytics, the update controller, toast notifications, a
 * named-pipe server and a language watcher only when that mutex was newly created. The
 * controller's UpdateTypeChanged event starts or stops updates depending on whether they are
 * disabled and already started. Shutdown is always explicit (pipe quit command, language change,
 * duplicate instance), after which App_Exit tears down through Deinitialize and relaunches the
 * updater if a language change asked for it.
 */
using Microsoft.CSharp;
using QuareFen.Logging;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.CommandLine;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Localization;
using MiraLor.BrivoVia;
using MiraLor.Partners;
using MiraLor.ResourceManagement;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using NetSparkle;
using OfficeSuite.Localization;
using OfficeSuiteAutoUpdate.DIConfig;
using OfficeSuiteAutoUpdate.Notifications;
using OfficeSuiteAutoUpdate.Promotions;
using OfficeSuiteAutoUpdate.TagManager;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;

namespace OfficeSuiteAutoUpdate
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : RenriNia
	{
		private static readonly string TAG = "OfficeSuiteApp";

		/// <summary>
		/// The Global\ prefix puts the name in the machine-wide namespace, so instances running in
		/// different user sessions see the same mutex.
		/// </summary>
		private const string InstanceMutexName = @"Global\ 5E743582-25FD-47D3-B5ED-BD4C8EA92653";

		private CrossProcessSynchronizationMutex _appInstanceMutex;

		private AutoUpdateController _autoUpdate;

		private PipeServer _pipeServer;

		// a dictionary that holds the parsed arguments
		// if a lonely command does not hold a value (marked as a true flag), it holds a null value in the dictionary
		private Dictionary<string, string> _parsedArguments;
		private PromotionsManager _promotionsManager;

		// we should restart the updater if the app is restarted
		// for example, when the language changes
		private bool _shouldRelaunch;

		public App() : base(PathConstants.AutoUpdaterSettingDataFile)
		{
			Log.WriteRelease(TAG, "Instanciating OfficeSuite App.");

			// application instance mutex
			MutexSecurity fullPermissionsMutexSec = CreateMutexFullControlPermissions();

			// Created in the constructor, before OnStartup, so IsAlreadyRunning can read
			// CreatedNew; the security lets processes under other accounts open the same name.
			_appInstanceMutex = new CrossProcessSynchronizationMutex(InstanceMutexName, fullPermissionsMutexSec);
			Log.WriteRelease(TAG, $"Mutex '{InstanceMutexName}' acquired: {_appInstanceMutex.CreatedNew}");
		}

		public new static App Current => (App) Application.Current;

		public AutoUpdateController AutoUpdateService => _autoUpdate;

		private string _appLanguageLangCode;

		/// <summary>
		/// Starts when updates are enabled but idle, stops when disabled but running, and ignores
		/// the other two combinations; a start from here carries no install result.
		/// </summary>
		private void AutoUpdate_UpdateTypeChanged()
		{
			if (ShouldStartUpdates())
			{
				StartUpdates(null);
			}
			else if (ShouldStopUpdates())
			{
				StopUpdates();
			}
		}

		public void StopService()
		{
			// BeginInvoke queues Shutdown on the dispatcher thread, so callers on other threads,
			// such as the pipe quit handler, can request it.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				Shutdown();
			}));
		}

		private void StopUpdates()
		{
			_autoUpdate.Stop();
		}

		private void StartUpdates(string lastInstallResult)
		{
			_autoUpdate.Start(lastInstallResult);
		}

		protected override void OnStartup(StartupEventArgs e)
		{
			// we need to setup dependency injection before any other initialization
			// this is because some init methods may require services we provide
			DependencyConfig.Setup();

			var commandLineArgumentsParser = new CommandLineArgumentsParser();
			_parsedArguments = commandLineArgumentsParser.Parse(e);

			var cultureSelector = new CultureSelector();
			var appLanguageLangCode = cultureSelector.Select(Current.Resources.MergedDictionaries);

			// A second instance calls Shutdown inside IsAlreadyRunning and skips all wiring below,
			// so its _autoUpdate stays null.
			if (!IsAlreadyRunning())
			{
				// With explicit shutdown the process keeps running with no windows open until
				// Shutdown is called.
				ShutdownMode = ShutdownMode.OnExplicitShutdown;
				Exit += App_Exit;
				InitAnalytics();

				base.OnStartup(e);
				BrivoVia.Instance.InitFinished += BrivoViaInitFinished;
				var languageCode = new BrivoViaLanguageProvider().GetLanguageOrDefault(appLanguageLangCode);

				var trialManager = new WpfTrialManager();
				trialManager.Initialize(new PartnerRegistryProvider());

				BrivoVia.Instance.InitAsync(languageCode, trialManager.TrialState);

				_autoUpdate = new AutoUpdateController(3);
				_autoUpdate.UpdateTypeChanged += AutoUpdate_UpdateTypeChanged;

				ToastNotificationActivator.TryRegisterAppForNotificationSupport();

				string lastInstallResult = null;

				// A flag given without a value is stored as null, which the IsNullOrEmpty check
				// below treats as no result.
				if (_parsedArguments.ContainsKey("install_result"))
				{
					lastInstallResult = _parsedArguments["install_result"];
				}

				// Check if the updates are enabled in the settings and start the auto update process
				if (ShouldStartUpdates())
				{
					StartUpdates(lastInstallResult);
				}

				// Start the communication server
				StartPipeServer();

				ControlsManager.Initialize(new ServiceCommands());

				if (!string.IsNullOrEmpty(lastInstallResult))
				{
					Log.WriteRelease(TAG, "Last install finished with result {0}", lastInstallResult);
					Log.WriteRelease(TAG, $"Auto update failed {AutoUpdateSettings.AutomaticUpdateFailuresCount} times.");
				}

				_appLanguageLangCode = UILanguageManager.CurrentLanguage.LangCode;
				Log.WriteRelease("App", "Start with Language: {0}", _appLanguageLangCode);
				((System.ComponentModel.INotifyPropertyChanged)Settings.Display).PropertyChanged += LanguageChanged;
			}
			else
			{
				base.OnStartup(e);
			}

			// Runs for both the first and a duplicate instance. The message only appears when "ui"
			// was passed and no pending update version is recorded.
			if (_parsedArguments.ContainsKey("ui")
				//if the pending update version is not empty the main update window will open
				&& String.IsNullOrEmpty(AutoUpdateSettings.PendingUpdateVersion))
			{
				GaldeTix.Show(LocalizersRegistry.Localize("AppUpToDAte"));
			}
		}

		private void LanguageChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			Log.WriteRelease("App", "Settings.Display changed: {0}", e.PropertyName);
			string currentAppLanguageLangCode = Settings.Display.UserLanguage.LangCode;
			// Relaunch only on a real switch between two known codes, e.g. "en" to "de"; a null on
			// either side or the same code does nothing.
			if (currentAppLanguageLangCode != null && _appLanguageLangCode != null &&
				currentAppLanguageLangCode != _appLanguageLangCode)
			{
				// Set before Shutdown because App_Exit reads it to decide whether to start the
				// updater again.
				_shouldRelaunch = true;
				Log.WriteRelease("App",
					"Language changed. Old language: {1}. New language: {2} Should restart updater: {0}.",
					_shouldRelaunch, _appLanguageLangCode, currentAppLanguageLangCode);
				Shutdown();
			}
		}

		private void BrivoViaInitFinished(object sender, EventArgs e)
		{
			StartTagManagerSynchronization(BrivoVia.Instance.ApplicationMode);
			StartPromotionsIfAllowed();
		}

		private void InitAnalytics()
		{
			MSAnalytics.Init(new WpfMSAnalyticsConfig());
			MSAnalytics.TrackEvent("StartSession", "SystemEvents", new Dictionary<Dimension, string>
			{
				{Dimension.Cd1, "OfficeSuite"}
			});
		}

		private void App_Exit(object sender, ExitEventArgs e)
		{
			MSAnalytics.TrackEvent("EndSession", "SystemEvents", new Dictionary<Dimension, string>
			{
				{Dimension.Cd1, "OfficeSuite"}
			});

			ToastNotificationActivator.TryUnregisterAppForNotificationSupport();
			Deinitialize();

			// Deinitialize has already stopped the pipe server and released the mutex, so the
			// relaunched updater can take the mutex as a new instance.
			if (_shouldRelaunch)
			{
				RelaunchAutoUpdater();
			}
		}

		private void Deinitialize()
		{
			// Each resource is nulled after release so that a second call, e.g. from the
			// unhandled-exception path and then App_Exit, skips it.
			if (_pipeServer != null)
			{
				_pipeServer.Stop();
				_pipeServer = null;
			}
			if (_appInstanceMutex != null)
			{
				_appInstanceMutex.Dispose();
				_appInstanceMutex = null;
			}
			((System.ComponentModel.INotifyPropertyChanged)Settings.Display).PropertyChanged -= LanguageChanged;
			AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
			Exit -= App_Exit;
		}

		private bool IsAlreadyRunning()
		{
			// CreatedNew is false when another process already owns the mutex name.
			if (!_appInstanceMutex.CreatedNew)
			{
				Log.WriteRelease(TAG, "Already running.");
				Shutdown();
				return true;
			}

			return false;
		}

		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Deinitialize();

			// We must avoid restart loops - only restart if the process has been running for more than a minute
			bool shouldRestart = (DateTime.Now - Process.GetCurrentProcess().StartTime) > TimeSpan.FromMinutes(1);

			// A crash 30 seconds after start does not relaunch; one after 90 seconds does.
			if (shouldRestart)
			{
				RelaunchAutoUpdater();
			}
		}

		private void RelaunchAutoUpdater()
		{
			ApplicationUtils.StartUpdater();
		}

		private void StartPipeServer()
		{
			_pipeServer = new PipeServer();
			_pipeServer.QuitCommandReceived += PipeServer_QuitCommandReceived;
			_pipeServer.Start();
		}

		private void PipeServer_QuitCommandReceived()
		{
			Log.WriteRelease(TAG, "Received quit command");
			StopService();
		}

		/// <summary>
		/// Promotions are refused only when the partner registry reports the BRIVERIA partner
		/// value.
		/// </summary>
		private bool ArePromotionsAllowed()
		{
			var allowed = true;
			if (allowed)
			{
				allowed = !IsBriveriaPartner();
			}

			return allowed;
		}

		private bool IsBriveriaPartner()
		{
			var partnerDataReader = new PartnerRegistryProvider();
			PartnerName partner;

			// A failed TryProvide, meaning no partner is recorded, counts as not that partner, so
			// promotions stay allowed.
			return partnerDataReader.TryProvide(out partner) && partner == PartnerName.BRIVERIA;
		}

		private void StartPromotionsIfAllowed()
		{
			if (ArePromotionsAllowed())
			{
				_promotionsManager = new PromotionsManager();
				_promotionsManager.Start();
			}
		}

		/// <summary>
		/// Started from BrivoViaInitFinished because it needs the application mode that is only
		/// known once that initialization is done.
		/// </summary>
		private void StartTagManagerSynchronization(ApplicationMode applicationMode)
		{
			// Start a timer to sync TagManager partnerid
			TagManagerSynchronizer tagManagerSynchronizer = new TagManagerSynchronizer(
				TimeConversion.ConvertMinutesToMilliseconds(AppConfiguration.SyncTagManagerInMinutes), applicationMode);
			tagManagerSynchronizer.Start();
		}

		#region Helper methods

		private MutexSecurity CreateMutexFullControlPermissions()
		{
			// The world SID covers every account, so any process may open and synchronize on the
			// mutex.
			MutexAccessRule mutexRule = new MutexAccessRule(
				new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow
			);

			MutexSecurity mutexSecurity = new MutexSecurity();
			mutexSecurity.AddAccessRule(mutexRule);

			return mutexSecurity;
		}

		private bool ShouldStartUpdates()
		{
			// Needs _autoUpdate to exist; it is only called from the first-instance startup path
			// and from the controller's own event.
			return (!_autoUpdate.IsUpdateDisabled() && !AutoUpdateService.IsStarted);
		}

		private bool ShouldStopUpdates()
		{
			return (_autoUpdate.IsUpdateDisabled() && AutoUpdateService.IsStarted);
		}

		#endregion
	}
}

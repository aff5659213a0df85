/*
 * Tracks one module's install state and drives getting that module. UpdateInstallState polls the
 * installer, but it leaves in-progress and error states alone unless the module is now installed.
 * GetAsync starts only from NotInstalled or ErrorInstalling and is guarded by the acquiring flag.
 * It moves through Preparing (for in-app installs) and Installing (on each progress report) to a
 * final state chosen from the installer's result. An exception sets ErrorInstalling, logs the
 * error and sends telemetry.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using QuareFen.Localization;
using QuareFen.Logging;
using QuareFen.Modules;
using QuareFen.Telemetry;
using QuareFen.Windows.Installations;

using Prism.Mvvm;

namespace MiraLor.ViewModels.AppSwitcher;

public class InstallablePackage : BindableBase
{
	private readonly IAppModuleInstaller installer;
	private readonly Modules installModule;
	private AppSwitcherAppStateEnum appState;
	private uint installProgress;
	/// <summary>
	/// Stops a second GetAsync while the first is awaiting. This matters when InstallsInApp is
	/// false, because AppState stays NotInstalled until the first progress report.
	/// </summary>
	private bool acquiring;

	private static readonly Dictionary<string, string> InstallFailureTags = new()
	{
		{ "Feature", "AppSwitcher" },
		{ "Action", "Install" }
	};

	public InstallablePackage(IAppModuleInstaller installer,
		Modules installModule)
	{
		this.installer = installer;
		this.installModule = installModule;
	}

	public Modules Module => installModule;

	public AppSwitcherAppStateEnum AppState
	{
		get => appState;
		private set
		{
			// Listeners are told to re-read InstallProgress whenever AppState changes, even when
			// the number itself is unchanged.
			if (SetProperty(ref appState, value))
			{
				RaisePropertyChanged(nameof(InstallProgress));
			}
		}
	}

	public uint InstallProgress
	{
		get => installProgress;
		private set => SetProperty(ref installProgress, value);
	}

	/// <summary>
	/// Example: during an install, a poll that finds the module not yet installed keeps Installing,
	/// and after a failure it keeps ErrorInstalling instead of resetting to NotInstalled.
	/// </summary>
	public void UpdateInstallState()
	{
		if (installer.IsInstalled(installModule))
		{
			AppState = AppSwitcherAppStateEnum.Installed;
		}
		else if (AppState != AppSwitcherAppStateEnum.Preparing &&
		         AppState != AppSwitcherAppStateEnum.Installing &&
		         AppState != AppSwitcherAppStateEnum.ErrorInstalling)
		{
			AppState = AppSwitcherAppStateEnum.NotInstalled;
		}
	}

	public async Task GetAsync()
	{
		// && binds tighter than ||, so the method returns when a call is already running, or when
		// the state is neither NotInstalled nor ErrorInstalling.
		if (acquiring || AppState != AppSwitcherAppStateEnum.NotInstalled &&
		    AppState != AppSwitcherAppStateEnum.ErrorInstalling)
		{
			return;
		}

		acquiring = true;

		try
		{
			InstallProgress = 0;
			if (installer.InstallsInApp)
			{
				AppState = AppSwitcherAppStateEnum.Preparing;
			}

			// Progress<T> runs its callback on the SynchronizationContext captured when it is
			// created, so state changes arrive on the calling thread when that thread has one.
			var progress = new Progress<uint>(percentage =>
			{
				AppState = AppSwitcherAppStateEnum.Installing;
				InstallProgress = percentage;
			});

			try
			{
				var result = await installer.GetAsync(installModule, progress);

				// Any result not listed below leaves AppState as it was.
				switch (result)
				{
					case AppAcquireResult.Success:
						AppState = AppSwitcherAppStateEnum.Installed;
						break;

					// This result is treated as a failure: the messages say installation finished
					// without the package being registered.
					case AppAcquireResult.Installed:
						AppState = AppSwitcherAppStateEnum.ErrorInstalling;
						this.LogError($"Installation completed without registering the package for module '{installModule}'.");
						MsTelemetry.Instance.SendMessage(
							$"App Switcher: installation failed (package not registered) for module '{installModule}'.",
							SeverityLevel.Error);
						break;

					case AppAcquireResult.Canceled:
						AppState = AppSwitcherAppStateEnum.NotInstalled;
						break;
				}
			}
			catch (System.Exception e)
			{
				AppState = AppSwitcherAppStateEnum.ErrorInstalling;
				this.LogError($"Failed to install package for module '{installModule}'.", e);
				MsTelemetry.Instance.SendException(
					$"App Switcher: installation failed for module '{installModule}'.",
					e,
					errorInfo: null,
					tags: InstallFailureTags);
			}
		}
		finally
		{
			// Cleared on every outcome, including exceptions, so a later retry from
			// ErrorInstalling is not blocked.
			acquiring = false;
		}
	}
}

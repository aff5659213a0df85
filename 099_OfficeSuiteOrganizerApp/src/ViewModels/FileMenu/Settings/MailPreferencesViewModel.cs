/*
 * A settings entry whose title is the shared preferences format string filled with the mail app's
 * short name. Its button opens the application settings through the current shell's interaction
 * request.
 */
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using QuareFen.Localization.Resources;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Commands;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings;

public class MailPreferencesViewModel: ActionItemViewModel
{
	private readonly ApplicationViewModel applicationViewModel;
	private readonly ILogger logger;

	public MailPreferencesViewModel(ApplicationViewModel applicationViewModel, ILogger logger, ILocalizationService localizationService)
		: base(
			string.Format(
				SharedStrings.FileMenuSettings_CurrentApp_Preferences,
				InternationalStrings.MailShortApplicationName),
			SettingsImage.MailPreferences.GetDescription(),
			"MailPreferencesItem")
	{
		this.applicationViewModel = applicationViewModel;
		this.logger = logger;
		ActionCommand = new DelegateCommand(ActionCommandExecuted);
	}

	/// <summary>
	/// Settable so other code can replace the button's command; the constructor sets the default.
	/// </summary>
	public override System.Windows.Input.ICommand ActionCommand { get; set; }

	/// <summary>
	/// Raises on whichever shell is current at click time and does not await it; Forget receives
	/// the logger.
	/// </summary>
	private void ActionCommandExecuted()
	{
		this.applicationViewModel.CurrentShellViewModel.OpenApplicationSettingsInteraction.RaiseAsync(new OpenApplicationSettingsNotification())
			.Forget(logger);
	}
}

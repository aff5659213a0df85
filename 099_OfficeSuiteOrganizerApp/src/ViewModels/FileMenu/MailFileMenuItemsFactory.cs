/*
 * Supplies the mail app's file menu: Arrange gives the order of entries by key, and Get maps the
 * same seven keys to functions that build each entry. Most entries are created anew each time
 * their function runs, while About always returns the one injected view model. The Account entry
 * pulls most of its services from the global service locator at the moment it is built, not when
 * this factory is constructed.
 */
using MiraLor;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.Controls;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using MiraLor.Partners;
using MiraLor.Utils.Analytics;
using QuareFen.Constants.AppInfo;
using QuareFen.BrivoVia;
using OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings;
using OfficeSuite.Organizer.Wpf.Core;
using PDFEditorApp.FileMenu;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

internal class MailFileMenuItemsFactory : IFileMenuItemsFactory
{
	/// <summary>
	/// The single instance handed out by every call of the About entry's function.
	/// </summary>
	private readonly FileMenuAboutViewModel aboutViewModel;
	private readonly Func<MailFileMenuSettingsViewModel> settingsViewModelFactory;
	private readonly IGlobalCommands globalCommands;
	private readonly IBrivoViaService brivoViaService;
	/// <summary>
	/// Passed unchanged to the Account entry rather than invoked here.
	/// </summary>
	private readonly Func<UserInfo> currentUserFactory;

	public MailFileMenuItemsFactory(
		FileMenuAboutViewModel aboutViewModel,
		Func<MailFileMenuSettingsViewModel> settingsViewModelFactory,
		IGlobalCommands globalCommands,
		IBrivoViaService brivoViaService,
		Func<UserInfo> currentUserFactory)
	{
		this.aboutViewModel = aboutViewModel;
		this.settingsViewModelFactory = settingsViewModelFactory;
		this.globalCommands = globalCommands;
		this.brivoViaService = brivoViaService;
		this.currentUserFactory = currentUserFactory;
	}

	/// <summary>
	/// Display order of the file menu, using the keys that Get maps.
	/// </summary>
	public List<string> Arrange() =>
		new()
		{
			"Info",
			"Import",
			"Account",
			"Settings",
			"ContactSupport",
			"About",
			"Close"
		};

	/// <summary>
	/// The service locator lookups inside the lambdas run each time an entry is built; the fileMenu
	/// argument is not used.
	/// </summary>
	public Dictionary<string, Func<IFileMenuItem>> Get(IFileMenu fileMenu) =>
		new()
		{
			{ "Info", () => new MailInfoFileMenuItem() },
			{ "Import", () => new ImportFileMenuItem(globalCommands) },
			{ "Account", () => new AccountFileMenuItem(
					new AccountFileMenuItemLabels { AutomationId = "FileMenuAccountItem", TitleResourceKey = "OSM_FileMenuOfficeSuiteAccount" },
				   brivoViaService,
				   CommonServiceLocator.ServiceLocator.Current.GetInstance<IApplicationModeViewModel>(),
				   CommonServiceLocator.ServiceLocator.Current.GetInstance<IApplicationMode>(),
				   CommonServiceLocator.ServiceLocator.Current.GetInstance<BrivoViaAppInfo>(),
				   CommonServiceLocator.ServiceLocator.Current.GetInstance<IDialogsService>(),
				   CommonServiceLocator.ServiceLocator.Current.GetInstance<IUpdateChannelStore>(),
				   CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<IBetaChannelViewModel>>(),
				   CommonServiceLocator.ServiceLocator.Current.GetInstance<IPartnerProvider>(),
				   currentUserFactory,
				   CommonServiceLocator.ServiceLocator.Current.GetInstance<IFunctionalitySupport>(),
				   CommonServiceLocator.ServiceLocator.Current.GetInstance<INavigationAnalyticsTracker>()) },
			{ "Settings", () => new FileMenuSettingsItem(settingsViewModelFactory, CommonServiceLocator.ServiceLocator.Current.GetInstance<INavigationAnalyticsTracker>(), "SettingsItem", "miStartFileMenuSettings") },
			{ "ContactSupport", () => new HelpFileMenuItem() },
			{ "About", () => aboutViewModel },
			{ "Close", () => new MailCloseFileMenuItem(globalCommands) }
		};
}

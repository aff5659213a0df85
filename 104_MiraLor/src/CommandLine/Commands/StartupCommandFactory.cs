/*
 * Turns parsed command-line arguments into startup commands. Create collects every command yielded
 * by the base class's CreateAll into a single MacroCommand. Each override builds one command type
 * from the window, the messenger and the services held here. Some services are passed in, and six
 * are always taken from the service locator in the constructor. Cloud file and file version
 * arguments are checked for their required keys and throw ArgumentException when one is missing.
 * Other required keys are read through the indexer, which throws KeyNotFoundException when the key
 * is absent.
 */
using System;
using System.Collections.Generic;

using CommonServiceLocator;

using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.Windows.CommandLine;
using QuareFen.Windows.CommandLine.Startup;

using MiraLor.Cloud;
using MiraLor.Cloud.DataStorage;
using MiraLor.Controls.Dialogs.Winback;
using MiraLor.DialogServices;
using MiraLor.FileOpening;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;

using Prism.Events;

namespace MiraLor.CommandLine.Commands
{
	public class StartupCommandFactory : StartupArgumentsFactoryBase<IStartupCommand>
	{
		protected readonly IRecoveryFilesManager _recoveryFilesManager;
		protected readonly ICloudDataManager _cloudDataManager;
		protected readonly IDialogsService dialogsService;
		protected readonly IAbandonedCartActivator cartActivator;
		protected readonly IPromoPlansActivator promoPlansActivator;
		protected readonly IWinbackActivator winbackActivator;
		protected readonly IBrivoViaService brivoViaService;
		protected readonly ITelreZoIntegration telreZoIntegration;
		protected IEventAggregator _messenger;
		private readonly ILogger logger;
		protected MSWindow _window;

		/// <summary>
		/// Kept as a factory, not an instance, so analytics is resolved again each time a
		/// context-menu tracking command is built.
		/// </summary>
		private readonly Func<IGA4Analytics> analyticsFactory;

		/// <summary>
		/// The programs' form: the other services come from the service locator, as the ones below do, and the user
		/// templates from the running application (OfficeDocumentApplication), as its own argument parser takes them.
		/// </summary>
		public StartupCommandFactory(MSWindow window, IEventAggregator messenger)
			: this(window, messenger,
				ServiceLocator.Current.GetInstance<ILogger>(),
				ServiceLocator.Current.GetInstance<IBrivoViaService>(),
				ServiceLocator.Current.GetInstance<ITelreZoIntegration>(),
				() => ServiceLocator.Current.GetInstance<IGA4Analytics>(),
				EldaNix.CurrentMSApp as QuareFen.Windows.CommandLine.IUserTemplateDocumentManager)
		{
		}

		/// <summary>
		/// The recovery, cloud, dialog and three activator services are always taken from the
		/// service locator, even on this constructor. The locator must therefore be set up before
		/// either constructor runs.
		/// </summary>
		public StartupCommandFactory(
			MSWindow window,
			IEventAggregator messenger,
			ILogger logger,
			IBrivoViaService brivoViaService,
			ITelreZoIntegration telreZoIntegration,
			Func<IGA4Analytics> analyticsFactory,
			QuareFen.Windows.CommandLine.IUserTemplateDocumentManager userTemplateDocumentManager)
			: base(userTemplateDocumentManager)
		{
			_window = window;
			_messenger = messenger;
			this.logger = logger;
			this.brivoViaService = brivoViaService;
			this.telreZoIntegration = telreZoIntegration;
			this.analyticsFactory = analyticsFactory;
			_recoveryFilesManager = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
			_cloudDataManager = ServiceLocator.Current.GetInstance<ICloudDataManager>();
			dialogsService = ServiceLocator.Current.GetInstance<IDialogsService>();
			cartActivator = ServiceLocator.Current.GetInstance<IAbandonedCartActivator>();
			promoPlansActivator = ServiceLocator.Current.GetInstance<IPromoPlansActivator>();
			winbackActivator = ServiceLocator.Current.GetInstance<IWinbackActivator>();
		}

		#region Overrides of StartupArgumentsFactoryBase<IStartupCommand>

		/// <summary>
		/// Commands keep the order in which CreateAll yields them. If it yields none, an empty
		/// MacroCommand is still returned.
		/// </summary>
		public IStartupCommand Create(Dictionary<string, string> arguments)
		{
			MacroCommand command = new MacroCommand();
			foreach (IStartupCommand innerCommand in CreateAll(arguments))
			{
				command.Add(innerCommand);
			}
			return command;
		}

		protected override IStartupCommand CreateTrackContextMenuActionCommand(string triggeredBy)
		{
			// Calls analyticsFactory here, so with the one-argument-pair constructor the locator
			// is asked on every call.
			return new TrackShellContextMenuActionCommand(analyticsFactory(), triggeredBy);
		}

		protected override IStartupCommand CreateShowPrintDialogCommand()
		{
			// ViewModel is read when the command is built, not when it runs.
			return new ShowPrintDialogCommand(_window.ViewModel);
		}

		protected override IStartupCommand CreateRestoreFileCommand(int processId)
		{
			// The process id is passed through unchanged, together with the same services that the
			// restore factory takes.
			return new RestoreFileCommand(processId, _window, _messenger, _recoveryFilesManager, _cloudDataManager, dialogsService, logger, brivoViaService, telreZoIntegration);
		}

		protected override IStartupCommand CreateDefaultCommand(IDictionary<string, string> arguments)
		{
			// Returns null, so no fallback command is supplied.
			return null;
		}

		protected override IStartupCommand CreateRecoverCloudFileCommand(Dictionary<string, string> arguments)
		{
			// Recovering and opening a cloud file build the same command from the same arguments.
			return new OpenOrRecoverCloudFileCommand(CreateDriveFileArgument(arguments), _window, dialogsService, brivoViaService, telreZoIntegration);
		}

		protected override IStartupCommand CreateOpenCloudFileVersionCommand(Dictionary<string, string> arguments)
		{
			// CreateDriveFileVersionArgument throws ArgumentException before the command is built
			// if any version key is missing.
			return new OpenCloudFileVersionCommand(CreateDriveFileVersionArgument(arguments), _window, logger, brivoViaService);
		}

		protected override IStartupCommand CreateOpenCloudFileCommand(Dictionary<string, string> arguments)
		{
			return new OpenOrRecoverCloudFileCommand(CreateDriveFileArgument(arguments), _window, dialogsService, brivoViaService, telreZoIntegration);
		}

		protected override IStartupCommand CreateOpenFileCommand(Dictionary<string, string> arguments)
		{
			// Throws KeyNotFoundException if "open-file" is absent.
			return new OpenFileCommand(arguments["open-file"], _window, logger);
		}

		protected override IStartupCommand CreateRecoverNewFileCommand(string recoverNewFileName)
		{
			return new RecoverNewFileCommand(recoverNewFileName, _window, logger);
		}

		protected override IStartupCommand CreateOpenUserTemplateFileCommand(string userTemplateFileName)
		{
			return new OpenUserTemplateCommand(userTemplateFileName, _window, logger);
		}

		protected override IStartupCommand CreateOpenTemplateFileCommand(string templateFileName, string templateTitle, string templateLanguage)
		{
			var templateFile = new TemplateFile(templateFileName, templateTitle, templateLanguage);
			return new OpenTemplateFileCommand(templateFile, _window, logger);
		}

		protected override IStartupCommand CreateOpenTemporaryFileCommand(Dictionary<string, string> arguments)
		{
			// TryGetValue leaves null for a missing key, so either value can reach the command as
			// null.
			arguments.TryGetValue("open-temporary-file", out string openTemporaryFile);
			arguments.TryGetValue("temp-file-name", out string fileName);
			return new OpenTemporaryFileCommand(openTemporaryFile, fileName, _window, logger);
		}

		protected override IStartupCommand CreateOpenNewFileCommand()
		{
			return new OpenNewFileCommand(_window, logger);
		}

		protected override IStartupCommand CreateClearOpenFilesManagerCommand()
		{
			return new ClearOpenFilesManagerCommand(_recoveryFilesManager);
		}

		protected override IStartupCommand CreateOpenSharedLinkCommand(Dictionary<string, string> arguments)
		{
			// Each indexer throws KeyNotFoundException when its key is missing.
			string account = arguments["shared-link-file-account"];
			string fileKey = arguments["shared-link-file-key"];
			string fileName = arguments["shared-link-file-name"];
			return new OpenSharedLinkCommand(account, fileKey, fileName, _window, brivoViaService);
		}

		protected override IStartupCommand CreateOpenFileMenuCommand(Dictionary<string, string> arguments)
		{
			string fileMenu = arguments["open-filemenu"];
			// For example, an index of "2" gives the indexed overload with 2. A value of "abc", or
			// no index key at all, falls back to the overload without an index.
			if (arguments.ContainsKey("open-filemenu-submenu-index"))
			{
				if (int.TryParse(arguments["open-filemenu-submenu-index"], out int subMenuIndex))
				{
					return new OpenFileMenuCommand(_window, fileMenu, subMenuIndex, false);
				}
				else
				{
					return new OpenFileMenuCommand(_window, fileMenu, false);
				}
 			}

			return new OpenFileMenuCommand(_window, fileMenu, false);
		}

		protected override IStartupCommand CreateSignInCommand(string account, string xchangeCode)
		{
			// Passes an empty email, so the resulting sign-in never shows the switch-account
			// prompt.
			return new SignInCommand(account, xchangeCode, brivoViaService);
		}

		protected override IStartupCommand CreateSignInCommand(string account, string xchangeCode, string email)
		{
			// A blank or whitespace-only email still disables the prompt in SignInCommand.
			return new SignInCommand(account, xchangeCode, email, brivoViaService);
		}

		protected override IStartupCommand CreateActivationKeyCommand(string activationKey)
		{
			return new ActivationKeyCommand(activationKey, brivoViaService);
		}

		protected override IStartupCommand CreateShowGridLinesCommand()
		{
			return new ShowGridLinesCommand();
		}

		protected override IStartupCommand CreateShowAbandonedPurchaseCommand()
		{
			return new ShowAbandonedPurchaseCommand(cartActivator);
		}

		protected override IStartupCommand CreateShowPlansFromCustomPromoNotificationCommand()
		{
			return new ShowPlansFromCustomPromoNotificationCommand(promoPlansActivator);
		}

		protected override IStartupCommand CreateShowExtendLicenseDialogCommand()
		{
			return new ShowExtendLicenseDialogCommand(winbackActivator);
		}

		protected override IStartupCommand CreateShowWinbackPromoDialogCommand()
		{
			return new ShowWinbackPromoDialogCommand(winbackActivator);
		}

		/// <summary>
		/// All five keys must be present. The exchange code and launcher flag are optional: the
		/// code stays null without "xchange", and the flag is true whenever
		/// "started-by-app-launcher" is present, whatever its value.
		/// </summary>
		protected DriveFile CreateDriveFileArgument(Dictionary<string, string> arguments)
		{
			if (!(arguments.ContainsKey("cloud-file-key")
			      && arguments.ContainsKey("cloud-file-name")
			      && arguments.ContainsKey("cloud-file-path")
			      && arguments.ContainsKey("account-id")
			      && arguments.ContainsKey("cloud-file-account")))
			{
				throw new ArgumentException("Invalid command line arguments");
			}

			bool startedByAppLauncher = arguments.ContainsKey("started-by-app-launcher");
			arguments.TryGetValue("xchange", out string xchangeCode);

			return new DriveFile(
				arguments["account-id"],
				arguments["cloud-file-account"],
				arguments["cloud-file-key"],
				arguments["cloud-file-name"],
				arguments["cloud-file-path"],
				xchangeCode,
				startedByAppLauncher
			);
		}

		/// <summary>
		/// The checks run in a different order from the constructor arguments. The version goes
		/// fourth and the file name fifth.
		/// </summary>
		private static DriveFileVersion CreateDriveFileVersionArgument(Dictionary<string, string> arguments)
		{
			if (!(arguments.ContainsKey("file-version")
			      && arguments.ContainsKey("file-version-account")
			      && arguments.ContainsKey("file-version-file-account")
			      && arguments.ContainsKey("file-version-file-key")
			      && arguments.ContainsKey("file-version-file-name")))
			{
				throw new ArgumentException("Invalid command line arguments");
			}
			return new DriveFileVersion(
				arguments["file-version-account"],
				arguments["file-version-file-account"],
				arguments["file-version-file-key"],
				arguments["file-version"],
				arguments["file-version-file-name"]);
		}

		#endregion
	}
}

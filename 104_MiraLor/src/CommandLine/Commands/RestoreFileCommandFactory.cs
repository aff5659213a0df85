/*
 * Maps a recovery key to a startup command that reopens the file it stands for. Create looks up
 * the key's runtime type in a table that is built on first use. The matching entry casts the key
 * back to its concrete type and builds an open, recover or shared-link command from the window and
 * services held by the factory. Cloud and shared-link entries ask the cloud data manager for the
 * file name, and cloud entries also ask it for the downloaded path. The constructor checks only
 * the messenger, the window and the window's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

using CommonServiceLocator;

using QuareFen.BrivoVia;

using MiraLor.Cloud;
using MiraLor.Cloud.DataStorage;
using MiraLor.DialogServices;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions.XmlSerialization;

using Prism.Events;

namespace MiraLor.CommandLine.Commands
{
	using QuareFen.Core.Contracts.Interfaces;

	public class RestoreFileCommandFactory
	{
		#region Fields

		/// <summary>
		/// Built on the first Create call, not in the constructor. Keys are exact runtime types, so
		/// a subclass of a listed key type finds no entry and makes Create throw.
		/// </summary>
		private readonly Lazy<Dictionary<Type, Func<FileKey, IStartupCommand>>> restoreCommandFactories;

		private readonly IEventAggregator messenger;

		private readonly MSWindow window;

		private readonly IRecoveryFilesManager recoveryFilesManager;

		private readonly ICloudDataManager cloudDataManager;

		private readonly IDialogsService dialogsService;

		private readonly ILogger logger;

		private readonly IBrivoViaService brivoViaService;

		private readonly ITelreZoIntegration telreZoIntegration;

		#endregion

		#region Constructors

		internal RestoreFileCommandFactory(
			IEventAggregator messenger,
			MSWindow msWindow,
			IRecoveryFilesManager recoveryFilesManager,
			ICloudDataManager cloudDataManager,
			IDialogsService dialogsService,
			ILogger logger,
			IBrivoViaService brivoViaService,
			ITelreZoIntegration telreZoIntegration)
		{
			this.messenger = messenger;
			window = msWindow;
			// GetCommandFactories runs when Value is first read. Its lambdas capture this factory,
			// so every command they build uses the services stored here.
			restoreCommandFactories = new Lazy<Dictionary<Type, Func<FileKey, IStartupCommand>>>(GetCommandFactories);
			this.recoveryFilesManager = recoveryFilesManager;
			this.cloudDataManager = cloudDataManager;
			this.dialogsService = dialogsService;
			this.logger = logger;
			this.brivoViaService = brivoViaService;
			this.telreZoIntegration = telreZoIntegration;

			// Runs after every field is assigned because it reads them. The recovery, cloud,
			// dialog, logger and other services are not checked, so null values for them are
			// accepted.
			ValidateArguments();
		}

		#endregion

		#region Public Methods

		public IStartupCommand Create<TFileKey>(TFileKey fileKey)
			where TFileKey : FileKey
		{
			// Looks up by the runtime type, not by TFileKey. For example, a LocalFileKey passed
			// through a FileKey variable still picks the local-file entry.
			if (restoreCommandFactories.Value.TryGetValue(fileKey.GetType(), out var factoryFunction))
			{
				return factoryFunction(fileKey);
			}
			else
			{
				// A null key never reaches this line, because GetType on it fails first with a
				// NullReferenceException.
				throw new InvalidOperationException("File recovery type not supported.");
			}
		}

		#endregion

		#region Private methods

        private void ValidateArguments()
        {
            if (messenger == null)
			{
				throw new ArgumentNullException(nameof(messenger));
			}

			if (window == null)
			{
				throw new ArgumentNullException(nameof(window));
			}

			if (window.Dispatcher == null)
			{
				throw new ArgumentNullException(nameof(window.Dispatcher));
			}
        }

		private Dictionary<Type, Func<FileKey, IStartupCommand>> GetCommandFactories()
		{
			return new Dictionary<Type, Func<FileKey, IStartupCommand>>
			{
				{ typeof(NewFileKey), f => GetRestoreNewFileCommand((NewFileKey)f) },
				{ typeof(LocalFileKey), f => GetRestoreLocalFileCommand((LocalFileKey)f) },
				{ typeof(CloudFileKey), f => GetRestoreCloudFileCommand((CloudFileKey)f) },
				{ typeof(SharedLinkKey), f => GetRestoreSharedFileCommand((SharedLinkKey)f) },
			};
		}

		private IStartupCommand GetRestoreSharedFileCommand(SharedLinkKey fileKey)
		{
			// Account and key come from the key's FileId, while the display name is looked up in
			// the cloud data manager.
			return new OpenSharedLinkCommand(
				fileKey.FileId.Account,
				fileKey.FileId.FileKey,
				cloudDataManager.GetCloudFileName(fileKey),
				window,
				brivoViaService);
		}

		private IStartupCommand GetRestoreCloudFileCommand(CloudFileKey fileKey)
		{
			string fileName = cloudDataManager.GetCloudFileName(fileKey);
			string fileDownloadPath = cloudDataManager.GetDownloadedFilePath(fileKey);

			// The arguments follow the order used when a DriveFile is built from the command line.
			// The account goes first, the file's own account second, then key, name and download
			// path. Null and false take the exchange-code and launched-by-app-launcher positions.
			return new OpenOrRecoverCloudFileCommand(
					new DriveFile(
						fileKey.Account,
						fileKey.FileId.Account,
						fileKey.FileId.FileKey,
						fileName,
						fileDownloadPath,
						null,
						false),
					window,
					dialogsService,
					brivoViaService,
					telreZoIntegration);
		}

		private IStartupCommand GetRestoreLocalFileCommand(LocalFileKey fileKey)
		{
			return new OpenFileCommand(fileKey.FilePath, window, logger);
		}

		private IStartupCommand GetRestoreNewFileCommand(NewFileKey fileKey)
		{
			return new RecoverNewFileCommand(fileKey.FileName, window, logger);
		}

		#endregion
	}
}

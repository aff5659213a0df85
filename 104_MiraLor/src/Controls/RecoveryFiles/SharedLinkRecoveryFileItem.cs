/*
 * Recovery list entry for a file opened through a shared link; it keeps the link's key so
 * RecoverFile can reopen it in another instance, bring an open window forward, or open it in the
 * main window.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Office;
using MiraLor.FileSystemInteractions.XmlSerialization;
using Prism.Events;
using System.Xml.Serialization;
using MiraLor.FileOpening;
using MiraLor.Utils;

namespace MiraLor.Controls.RecoveryFiles
{
    public class SharedLinkRecoveryFileItem : RecoveryFileItem
    {
		private readonly IRecoveryFilesManager recoveryFilesManager;
		private SharedLinkKey _fileKey;
		private IEventAggregator _messenger;

		public SharedLinkRecoveryFileItem(SharedLinkKey fileKey, string name, string fullPath, string lastAccessDate, IEventAggregator messenger, IRecoveryFilesManager recoveryFilesManager) : base(name, fullPath, lastAccessDate)
		{
			_fileKey = fileKey;
			_messenger = messenger;
			this.recoveryFilesManager = recoveryFilesManager;
		}

		/// <summary>
		/// Does nothing when the application's main window is not an MSWindow.
		/// </summary>
		public override async Task RecoverFile()
		{
			MSWindow mainWin = EldaNix.Current.MainWindow as MSWindow;

			if (mainWin != null)
			{
				if (mainWin.ShouldRunAnotherInstance())
				{
					InstanceRunner.Runner.OpenSharedLink(_fileKey.FileId.Account, _fileKey.FileId.FileKey, Name);
				}
				else
				{
					// An already-open window for this key is activated instead of opening a
					// duplicate; only otherwise is a SharedFile built from the key's account, file
					// key, owner and access.
					if (!WindowActivator.TryActivateOpenedFile(_fileKey, recoveryFilesManager))
					{
						SharedFile sharedFile = new SharedFile(_fileKey.FileId.Account, _fileKey.FileId.FileKey, Name, _fileKey.OwnerName, _fileKey.Access);

						await mainWin.OpenOrRecoverSharedLink(sharedFile);
					}
				}
			}
		}
    }
}

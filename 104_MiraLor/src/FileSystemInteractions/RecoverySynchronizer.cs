/*
 * Keeps the cloud data store in step with the recovery file list. Once Wire has run, every key
 * removed from the recovery manager is also removed from the cloud data manager.
 */
using MiraLor.Cloud.DataStorage;
using MiraLor.EventArguments;

namespace MiraLor.FileSystemInteractions
{
	internal class RecoverySynchronizer
	{
		private ICloudDataManager cloudDataManager;

		internal void Wire(
			IRecoveryFilesManager recoveryFilesManager,
			ICloudDataManager cloudDataManager)
		{
			recoveryFilesManager.FileKeyRemoved += this.RecoveryFilesManager_KeyRemoved;
			this.cloudDataManager = cloudDataManager;
		}

		private void RecoveryFilesManager_KeyRemoved(object sender, FileKeyRemovedEventArgs e)
		{
			var removedKey = e.RemovedKey;
			// Events without a removed key are ignored.
			if (removedKey != null)
			{
				this.cloudDataManager.Remove(removedKey);
			}
		}
	}
}

/*
 * Reports a failed load of the open-files manager to telemetry, then clears the recovery file list
 * and the cloud data store, in that order, so both start empty.
 */
using CommonServiceLocator;
using QuareFen.Telemetry;
using MiraLor.Cloud.DataStorage;
using MiraLor.Exceptions;

namespace MiraLor.CommandLine.Commands
{
	internal class RecoveryFilesManagerLoadingFailedHandler
	{
		private readonly IRecoveryFilesManager recoveryFilesManager;
		private readonly ICloudDataManager cloudDataManager;

		public RecoveryFilesManagerLoadingFailedHandler(IRecoveryFilesManager rfm)
		{
			recoveryFilesManager = rfm;
			cloudDataManager = ServiceLocator.Current.GetInstance<ICloudDataManager>();
		}

		public void Handle(OpenFilesManagerException ex)
		{
			MsTelemetry.Instance.SendException("Failed to load OFM!", ex, null, null, false);
			recoveryFilesManager.Clear();
			cloudDataManager.Clear();
		}
	}
}

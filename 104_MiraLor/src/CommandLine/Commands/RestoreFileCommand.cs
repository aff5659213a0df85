using System.Threading.Tasks;
using MiraLor.Cloud;
using MiraLor.Cloud.DataStorage;
using MiraLor.DialogServices;
using MiraLor.FileSystemInteractions.XmlSerialization;
using Prism.Events;
using QuareFen.BrivoVia;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Reopens, in this window, the file that another process of the program held open (one that
    /// crashed or hung), with the command that its kind of file takes; nothing when that process
    /// holds no file.
    /// </summary>
    public class RestoreFileCommand : IStartupCommand
    {
        private readonly int processId;
        private readonly IRecoveryFilesManager recoveryFilesManager;
        private readonly RestoreFileCommandFactory commandFactory;

        public RestoreFileCommand(int processId, MSWindow window, IEventAggregator messenger, IRecoveryFilesManager recoveryFilesManager,
            ICloudDataManager cloudDataManager, IDialogsService dialogsService, ILogger logger, IBrivoViaService brivoViaService,
            ITelreZoIntegration telreZoIntegration)
        {
            this.processId = processId;
            this.recoveryFilesManager = recoveryFilesManager;
            commandFactory = new RestoreFileCommandFactory(messenger, window, recoveryFilesManager, cloudDataManager, dialogsService, logger,
                brivoViaService, telreZoIntegration);
        }

        public async Task Execute()
        {
            FileKey fileKey = recoveryFilesManager.GetFileKeyByProcessId(processId);
            if (fileKey != null)
            {
                await commandFactory.Create(fileKey).Execute();
            }
        }
    }
}

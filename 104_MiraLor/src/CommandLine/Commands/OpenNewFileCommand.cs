using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using MiraLor.Exceptions;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Opens a new blank document; a failure is logged and the window is closed. Made with the recovery files manager,
    /// it opens none while files wait for recovery after a crash (the start offers those instead).
    /// </summary>
    public class OpenNewFileCommand : IStartupCommand
    {
        private readonly MSWindow window;
        private readonly ILogger logger;
        private readonly IRecoveryFilesManager recoveryFilesManager;

        public OpenNewFileCommand(MSWindow window, ILogger logger)
        {
            this.window = window;
            this.logger = logger;
        }

        public OpenNewFileCommand(MSWindow window, IRecoveryFilesManager recoveryFilesManager)
            : this(window, ServiceLocator.Current.GetInstance<ILogger>())
        {
            this.recoveryFilesManager = recoveryFilesManager;
        }

        public async Task Execute()
        {
            if (HasFilesForRecovery())
                return;

            try
            {
                await window.ViewModel.Document.OpenNewFile();
            }
            catch (Exception exception)
            {
                logger.LogError(exception);
                window.Close();
            }
        }

        /// <summary>An open-files list that can't be loaded is reported and cleared: nothing is left to recover.</summary>
        private bool HasFilesForRecovery()
        {
            if (recoveryFilesManager == null)
                return false;

            try
            {
                return recoveryFilesManager.HasFilesForRecovery();
            }
            catch (OpenFilesManagerException exception)
            {
                new RecoveryFilesManagerLoadingFailedHandler(recoveryFilesManager).Handle(exception);
                return false;
            }
        }
    }
}

using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Opens a new blank document; a failure is logged and the window is closed.
    /// </summary>
    public class OpenNewFileCommand : IStartupCommand
    {
        private readonly MSWindow window;
        private readonly ILogger logger;

        public OpenNewFileCommand(MSWindow window, ILogger logger)
        {
            this.window = window;
            this.logger = logger;
        }

        public async Task Execute()
        {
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
    }
}

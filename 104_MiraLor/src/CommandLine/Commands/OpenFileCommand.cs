using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Opens (or recovers) the local file that the command line names; a failure is logged and the
    /// window is closed rather than left without a document.
    /// </summary>
    public class OpenFileCommand : IStartupCommand
    {
        private readonly string filePath;
        private readonly MSWindow window;
        private readonly ILogger logger;

        public OpenFileCommand(string filePath, MSWindow window, ILogger logger)
        {
            this.filePath = filePath;
            this.window = window;
            this.logger = logger;
        }

        public async Task Execute()
        {
            try
            {
                await window.OpenOrRecoverLocalFile(filePath);
            }
            catch (Exception exception)
            {
                logger.LogError(exception);
                window.Close();
            }
        }
    }
}

/*
 * Startup command that opens a temporary file in the window by its path and display name. If the
 * open throws any exception, the error is logged and the window is closed, so the exception never
 * leaves Execute.
 */
using QuareFen.Core.Contracts.Interfaces;
using System.Threading.Tasks;

namespace MiraLor.CommandLine.Commands
{
    public class OpenTemporaryFileCommand : IStartupCommand
    {
        private readonly string filePath;
        private readonly string fileName;
        private readonly MSWindow window;
        private readonly ILogger logger;

        public OpenTemporaryFileCommand(string filePath, string fileName, MSWindow window, ILogger logger)
        {
            this.filePath = filePath;
            this.fileName = fileName;
            this.window = window;
            this.logger = logger;
        }

        public async Task Execute()
        {
            try
            {
                await window.OpenTemporaryFile(filePath, fileName);
            }
            catch (System.Exception exception)
            {
                logger.LogError(exception);
                window.Close();
            }
        }
    }
}

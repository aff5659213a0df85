using System;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Recovers the unsaved new document of that name (after a restart or a crash); a failure is
    /// logged and the window is closed.
    /// </summary>
    public class RecoverNewFileCommand : IStartupCommand
    {
        private readonly string fileName;
        private readonly MSWindow window;
        private readonly ILogger logger;

        public RecoverNewFileCommand(string fileName, MSWindow window, ILogger logger)
        {
            this.fileName = fileName;
            this.window = window;
            this.logger = logger;
        }

        public async Task Execute()
        {
            try
            {
                await window.RecoverNewFile(fileName);
            }
            catch (Exception exception)
            {
                logger.LogError(exception);
                window.Close();
            }
        }
    }
}

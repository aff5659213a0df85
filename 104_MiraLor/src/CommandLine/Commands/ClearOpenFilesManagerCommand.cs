using System.Threading.Tasks;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Empties the list of open files that the recovery keeps (its folder is made again, empty).
    /// </summary>
    public class ClearOpenFilesManagerCommand : IStartupCommand
    {
        private readonly IRecoveryFilesManager recoveryFilesManager;

        public ClearOpenFilesManagerCommand(IRecoveryFilesManager recoveryFilesManager)
        {
            this.recoveryFilesManager = recoveryFilesManager;
        }

        public Task Execute()
        {
            recoveryFilesManager.Clear();
            return Task.CompletedTask;
        }
    }
}

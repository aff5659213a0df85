/*
 * Startup command whose Execute performs no action and completes immediately.
 */
using System.Threading.Tasks;

namespace MiraLor.CommandLine.Commands
{
    internal class ShowGridLinesCommand : IStartupCommand
    {
        public async Task Execute()
        {
            await Task.CompletedTask;
        }
    }
}

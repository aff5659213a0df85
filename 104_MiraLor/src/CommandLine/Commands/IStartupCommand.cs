/*
 * Startup command contract with a single parameterless Execute that returns a Task to await.
 */
using System.Threading.Tasks;

namespace MiraLor.CommandLine.Commands
{
    public interface IStartupCommand
    {
        Task Execute();
    }
}

using System.Threading.Tasks;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// The startup command of an application that handles no startup commands: it does nothing.
    /// </summary>
    public class NullCommand : IStartupCommand
    {
        public Task Execute()
        {
            return Task.CompletedTask;
        }
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// The startup commands of one command line, run one after the other in the order they were
    /// added; an argument that gave no command (null) is skipped.
    /// </summary>
    public class MacroCommand : IStartupCommand
    {
        private readonly List<IStartupCommand> commands = new List<IStartupCommand>();

        public void Add(IStartupCommand command)
        {
            if (command != null)
            {
                commands.Add(command);
            }
        }

        public async Task Execute()
        {
            foreach (IStartupCommand command in commands)
            {
                await command.Execute();
            }
        }
    }
}

using System.Threading.Tasks;

namespace OfficeSuite.ApplicationLauncher.CommandLine
{
    /// <summary>
    /// A command that the launcher's command line names; it opens its file in the module that the
    /// runner starts.
    /// </summary>
    public interface ICommandLineCommand
    {
        Task Execute(IModuleRunner moduleRunner);
    }
}

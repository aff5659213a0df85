using System.Threading.Tasks;
using QuareFen.Modules;

namespace OfficeSuite.ApplicationLauncher.CommandLine
{
    /// <summary>
    /// Starts a program of the suite by its module, with the given command-line arguments (null
    /// for none).
    /// </summary>
    public interface IModuleRunner
    {
        Task Run(Modules module, string arguments);
    }
}

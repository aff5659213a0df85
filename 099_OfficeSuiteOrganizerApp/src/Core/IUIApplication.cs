/*
 * Extends the application bootstrapper contract with Run and an asynchronous shutdown; the
 * interface is internal.
 */
using System.Threading.Tasks;
using OfficeSuite.Organizer.Shell;

namespace OfficeSuite.Organizer.App.Core;

interface IUIApplication : IApplicationBootstrapper
{
    void Run();
    Task ShutdownAsync();
}

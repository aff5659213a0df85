/*
 * Asynchronously handles the activation arguments supplied by the Windows App SDK lifecycle API.
 */
using Microsoft.Windows.AppLifecycle;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.Core
{
    public interface IActivatedEventArgsHandler
    {
        Task Handle(AppActivationArguments args);
    }
}

/*
 * Lets a view model hold a settable set of commands of unconstrained type T.
 */
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface ICommandingViewModel<T>
{
    T WindowCommands { get; set; }
}

/*
 * Exposes a private CommandSink as an ICommandSink, so a bindable view model can take part in
 * command routing. Both queries pass straight through and report back whether the sink handled the
 * command.
 */
using OfficeSuite.Framework.Wpf.Commanding;
using OfficeSuite.Organizer.Common.Interfaces;
using Prism.Mvvm;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.ViewModels;

public class CommandSinkViewModel : BindableBase, ICommandSink
{
    public bool CanExecuteCommand(ICommand command, object parameter, out bool handled)
        => commandSink.CanExecuteCommand(command, parameter, out handled);

    public void ExecuteCommand(ICommand command, object parameter, out bool handled)
        => commandSink.ExecuteCommand(command, parameter, out handled);

    /// <summary>
    /// The sink is created per instance, so command registrations are not shared between view
    /// models.
    /// </summary>
    private CommandSink commandSink = new CommandSink();
}

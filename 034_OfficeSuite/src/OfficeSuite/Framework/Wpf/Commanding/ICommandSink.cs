using System.Windows.Input;

namespace OfficeSuite.Framework.Wpf.Commanding;

/// <summary>
/// Very similar to <see cref="ICommandTarget"/>
/// </summary>
public interface ICommandSink
{
    /// <summary>
    /// The out handled flag tells the caller whether this sink dealt with the command, so the
    /// caller can fall back elsewhere.
    /// </summary>
    bool CanExecuteCommand(ICommand command, object parameter, out bool handled);
    void ExecuteCommand(ICommand command, object parameter, out bool handled);
}

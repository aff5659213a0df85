/*
 * Pairs handler methods that match the WPF routed command Executed and CanExecute event
 * signatures.
 */
using System.Windows.Input;

namespace GalreRex.Mail.Wpf.Commands
{
    public interface IRoutedCommandHandler
    {
        void Executed(object sender, ExecutedRoutedEventArgs e);

        void CanExecute(object sender, CanExecuteRoutedEventArgs e);
    }
}

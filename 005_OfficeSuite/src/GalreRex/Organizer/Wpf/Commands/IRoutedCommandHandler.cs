namespace GalreRex.Organizer.Wpf.Commands
{
    using System.Windows.Input;

    /// <summary>
    /// Provides methods to handle routed command.
    /// </summary>
    public interface IRoutedCommandHandler
    {
        /// <summary>
        /// Executeds the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        void Executed(object sender, ExecutedRoutedEventArgs e);

        /// <summary>
        /// Determines whether this instance can execute command.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
        void CanExecute(object sender, CanExecuteRoutedEventArgs e);
    }
}

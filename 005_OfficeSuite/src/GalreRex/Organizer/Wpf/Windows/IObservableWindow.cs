namespace GalreRex.Organizer.Wpf.Windows
{
    using System;

    using GalreRex.Organizer.Wpf.EventArguments;

    /// <summary>
    /// Extended window interface.
    /// </summary>
    public interface IObservableWindow
    {
        /// <summary>
        /// Occurs when this window is closing.
        /// </summary>
        event EventHandler<WindowClosingEventArgs> WindowClosing;

        /// <summary>
        /// Closes this window.
        /// </summary>
        /// <param name="notifyObservers">If notification is needed.</param>
        void Close(bool notifyObservers);
    }
}

namespace GalreRex.Organizer.Wpf.Interfaces
{
    using GalreRex.Organizer.Wpf.EventArguments;

    /// <summary>
    /// Handles when Window close event occurs.
    /// </summary>
    public interface ICloseNotificatable
    {
        /// <summary>
        /// Stop subscriptions and closes specific resources.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        void OnClosing(WindowClosingEventArgs eventArgs);
    }
}

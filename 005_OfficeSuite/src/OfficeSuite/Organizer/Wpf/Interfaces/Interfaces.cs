namespace OfficeSuite.Organizer.Wpf.Interfaces
{
    /// <summary>
    /// Implemented by views whose content can be scaled; the accepted range of the level is set by
    /// each implementer.
    /// </summary>
    public interface IZoomable
    {
        double ZoomLevel { get; set; }
    }

    /// <summary>
    /// Plays the app's notification sounds; callers choose the sound, and NONE is the way to play
    /// nothing.
    /// </summary>
    public interface ISoundPlayer
    {
        /// <summary>
        /// Play a specific sound.
        /// </summary>
        /// <param name="sound">The sound to play. If you don't want to play any sound, specify <see cref="Organizer.Common.Enums.Sound.NONE"/>.</param>
        void Play(Organizer.Common.Enums.Sound sound);
    }

    /// <summary>
    /// Abstraction for a control or window that allows resizing.
    /// </summary>
    public interface IResizableLayout
    {
        /// <summary>
        /// Event called when resizing operation is complete.
        /// </summary>
        event EventHandler<EventArgs> ResizingCompleted;

        /// <summary>
        /// Event called when resizing operation started.
        /// </summary>
        event EventHandler<EventArgs> ResizingStarted;

        /// <summary>
        /// Raise the event to notify that resizing has just started.
        /// </summary>
        void RaiseResizingStarted();

        /// <summary>
        /// Raise the event to notify that resizing is done.
        /// </summary>
        void RaiseResizingCompleted();
    }

    /// <summary>
    /// Abstraction for an object that manages security policies.
    /// </summary>
    public interface ISecurityPolicy
    {
        /// <summary>
        /// Checks whether an email address is trusted or not.
        /// </summary>
        bool IsTrustedSender(string mailAddress);

        /// <summary>
        /// Adds e-mail addresses to (Outlook's) trusted sender list.
        /// </summary>
        Task AddTrustedSendersAsync(IEnumerable<string> mailAddresses);
    }
}

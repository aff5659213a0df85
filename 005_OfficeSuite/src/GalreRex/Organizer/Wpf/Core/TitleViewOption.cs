namespace GalreRex.Organizer.Wpf.Core
{
    /// <summary>
    /// Option for mail subject.
    /// </summary>
    public enum TitleViewOption
    {
        /// <summary>
        /// Subject is shown.
        /// </summary>
        None,

        /// <summary>
        /// Sender is shown.
        /// </summary>
        Sender,

        /// <summary>
        /// Recipients are shown.
        /// </summary>
        Recipients
    }
}

namespace GalreRex.Organizer.Wpf.ViewModels
{
    /// <summary>
    /// Available sub menu.
    /// </summary>
    public enum FileSubMenu
    {
        /// <summary>
        /// No option.
        /// </summary>
        None = 0,

        /// <summary>
        /// Info.
        /// </summary>
        Info = 1,

        /// <summary>
        /// Account.
        /// </summary>
        Account = 2,

        /// <summary>
        /// Settings.
        /// </summary>
        Settings = 3,

        /// <summary>
        /// Activation.
        /// </summary>
        ActivateWithKey = 4,

        /// <summary>
        /// Close.
        /// </summary>
        Close = 5,

        /// <summary>
        /// Feedback.
        /// </summary>
        FeedbackAndSupport = 6,

        /// <summary>
        /// Help.
        /// </summary>
        Help = 7,

        /// <summary>
        /// About.
        /// </summary>
        About = 8
    }
}

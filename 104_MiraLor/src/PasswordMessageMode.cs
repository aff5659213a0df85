namespace MiraLor
{
    /// <summary>
    /// MS Message box password display mode enumeration.
    /// </summary>
    public enum PasswordMessageMode
    {
        /// <summary>
        /// Default MS Message box display mode.
        /// </summary>
        Default,

        /// <summary>
        /// Hidden mode.
        /// </summary>
        Hidden,

        /// <summary>
        /// Custom mode.
        /// </summary>
        Custom
    }
}

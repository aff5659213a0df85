namespace PDF.Controls
{
    /// <summary>
    /// Documentview touch mode
    /// </summary>
    public enum DocumentViewTouchMode
    {
        /// <summary>
        /// The mouse tool scrolls the view
        /// </summary>
        Scroll,
        /// <summary>
        /// The mouse tool selects text
        /// </summary>
        SelectText,
        /// <summary>
        /// The mouse tool edits content
        /// </summary>
        EditContent,
        /// <summary>
        /// The mouse tool edits form data
        /// </summary>
        EditForm
    }
}

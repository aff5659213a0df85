namespace Spreadsheet.Dialogs
{
    /// <summary>
    /// A dialog that DialogService closes while another window takes over (a child dialog, or browsing the sheet for a
    /// reference) and reopens afterwards as a new instance: it hands over its state before it closes and takes it back
    /// when it is reopened.
    /// </summary>
    public interface IStatefulDialog
    {
        /// <summary>
        /// The state to reopen the dialog with (its place, data context and field text).
        /// </summary>
        object StoreState();

        /// <summary>
        /// Restores a state that <see cref="StoreState"/> gave; <paramref name="ret"/> is the result of the window
        /// that was shown meanwhile. Returns whether the state was one this dialog takes.
        /// </summary>
        bool RestoreState(object state, bool? ret);
    }
}

namespace GalreRex.Framework.Wpf.Prism
{
    //
    // Summary:
    //     Specifies which message box button is clicked by the user.
    public enum MessageBoxResult
    {
        //
        // Summary:
        //     The message box returns no result.
        None = 0,

        //
        // Summary:
        //     The result value of the message box is OK.
        OK = 1,

        //
        // Summary:
        //     The result value of the message box is Cancel.
        Cancel = 2,

        //
        // Summary:
        //     The result value of the message box is Yes.
        Yes = 6,

        //
        // Summary:
        //     The result value of the message box is No.
        No = 7,

        /// <summary>
        /// OK together with "don't ask again". WPF has no such value, so only custom dialogs return
        /// it.
        /// </summary>
        OKDontAsk = 8,

        /// <summary>
        /// Cancel together with "don't ask again", again returned only by custom dialogs.
        /// </summary>
        CancelDontAsk = 9
    }
}

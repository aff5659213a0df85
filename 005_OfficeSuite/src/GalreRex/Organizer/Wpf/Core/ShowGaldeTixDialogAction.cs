namespace GalreRex.Organizer.Wpf.Core
{
    using GalreRex.Framework.Wpf.Prism.Dialogs;

    /// <summary>
    /// Shows GaldeTix dialog.
    /// </summary>
    /// <seealso cref="GalreRex.Framework.Wpf.Prism.Dialogs.ShowDialogAction" />
    public class ShowGaldeTixDialogAction : ShowDialogAction
    {
        /// <summary>
        /// Creates dialog.
        /// </summary>
        /// <returns>
        /// Dialog.
        /// </returns>
        protected override IDialog CreateDialog()
        {
            // A new dialog on each call, so no state carries over between showings.
            return new GaldeTixDialog();
        }
    }
}

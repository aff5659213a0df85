namespace GalreRex.Organizer.Wpf.Core
{
    using GalreRex.Framework.Wpf.Prism.Dialogs;

    /// <summary>
    /// Shows GaldeTixDontAskAgain dialog.
    /// </summary>
    /// <seealso cref="GalreRex.Framework.Wpf.Prism.Dialogs.ShowDialogAction" />
    public class ShowGaldeTixDontAskAgainDialogAction : ShowDialogAction
    {
        /// <summary>
        /// Creates dialog.
        /// </summary>
        /// <returns>
        /// Dialog.
        /// </returns>
        protected override IDialog CreateDialog()
        {
            // A new instance on each call; whatever was remembered about not asking again must
            // live outside this dialog.
            return new GaldeTixDontAskAgainDialog();
        }
    }
}

namespace GalreRex.Organizer.Wpf.Core
{
    using System.Windows;

    using GalreRex.Framework.Wpf.Prism.Dialogs;

    /// <summary>
    /// Shows specified dialog GaldeTixAdvanced.
    /// </summary>
    /// <seealso cref="GalreRex.Framework.Wpf.Prism.Dialogs.CloseableDialogAction" />
    public class ShowGaldeTixDialogAdvancedAction : CloseableDialogAction
    {
        /// <summary>
        /// Gets or sets the dialog.
        /// </summary>
        /// <value>
        /// The dialog.
        /// </value>
        public ICloseableDialog Dialog
        {
            // Backed by a dependency property so the dialog can be data bound in XAML rather than
            // created by the action.
            get { return (ICloseableDialog)this.GetValue(DialogProperty); }
            set { this.SetValue(DialogProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogProperty"/>.
        /// </summary>
        public static readonly DependencyProperty DialogProperty =
            DependencyProperty.Register("Dialog", typeof(ICloseableDialog), typeof(ShowGaldeTixDialogAdvancedAction));

        /// <summary>
        /// Gets the dialog.
        /// </summary>
        /// <returns>
        /// Dialog.
        /// </returns>
        protected override ICloseableDialog GetDialog()
        {
            // Returns whatever is bound, which can be null when nothing has been assigned.
            return this.Dialog;
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using MiraLor.MSValidation;

namespace MiraLor
{
    /// <summary>
    /// Dialog base whose contents its DialogValidator checks: the dialog's OK button (the element named xButtonOk
    /// in its XAML) closes it with a true result only when the validator, where the dialog sets one, finds no error.
    /// </summary>
    public class ValidatedDialogWindowBase : DialogWindowBase, IValidatedDialog
    {
        public ValidatedDialogWindowBase()
        {
            Loaded += OnLoaded;
        }

        public IModalDialogValidator DialogValidator { get; protected set; }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (FindName("xButtonOk") is Button okButton)
            {
                okButton.Click -= OnOkClick;
                okButton.Click += OnOkClick;
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (DialogValidator?.Validate() ?? true)
            {
                DialogResult = true;
            }
        }
    }
}

/*
 * Gives a user control an `IModalDialogValidator` that bindings and styles can set, so it can act
 * as an `IValidatedDialog`.
 */
using System.Windows;
using System.Windows.Controls;
using MiraLor.MSValidation;

namespace MiraLor.Controls
{
    public class ModalSidebarControl : UserControl, IValidatedDialog
    {
        /// <summary>
        /// The default is one `ModalDialogValidator` instance in the property metadata, so every
        /// instance without its own value shares it.
        /// </summary>
        public static readonly DependencyProperty DialogValidatorProperty =
            DependencyProperty.Register(nameof(DialogValidator), typeof(IModalDialogValidator),
                typeof(ModalSidebarControl), new PropertyMetadata(new ModalDialogValidator(null)));

        public IModalDialogValidator DialogValidator
        {
            get => (IModalDialogValidator)GetValue(DialogValidatorProperty);
            set => SetValue(DialogValidatorProperty, value);
        }
    }
}

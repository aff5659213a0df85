/*
 * WPF dialog action whose dialog comes from a bindable Dialog dependency property, which the base
 * class gets through GetDialog.
 */
using System.Windows;
using OfficeSuite.Framework.Wpf.Prism.Dialogs;

namespace OfficeSuite.Mail.Wpf.Core
{
    public class ShowGaldeTixDialogAdvancedAction : CloseableDialogAction
    {
        /// <summary>
        /// Registered with no metadata, so its default value is null.
        /// </summary>
        public static readonly DependencyProperty DialogProperty = DependencyProperty.Register("Dialog", typeof(ICloseableDialog), typeof(ShowGaldeTixDialogAdvancedAction));

        public ICloseableDialog Dialog
        {
            get { return (ICloseableDialog)GetValue(DialogProperty); }
            set { SetValue(DialogProperty, value); }
        }

        protected override ICloseableDialog GetDialog() => Dialog;
    }
}

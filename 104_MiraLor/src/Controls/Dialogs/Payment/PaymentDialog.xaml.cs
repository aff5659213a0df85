/*
 * Code-behind for the payment wizard window. The constructor loads the XAML-defined layout, and
 * the window reports that it is shown through the dialog service.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.Payment
{
	public partial class PaymentDialog : WizardDialogBase, IDialogWindow
	{
		protected override bool ShownByDialogService => true;

        public PaymentDialog()
		{
			InitializeComponent();
        }
    }
}

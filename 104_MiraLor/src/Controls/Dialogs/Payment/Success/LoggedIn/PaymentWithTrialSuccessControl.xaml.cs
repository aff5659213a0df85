/*
 * Code-behind for the logged-in trial success control; it only loads its XAML.
 */
using System.Windows.Controls;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;

namespace MiraLor.Controls.Dialogs.Payment.Success.LoggedIn
{
	public partial class PaymentWithTrialSuccessControl : UserControl
	{
		public PaymentWithTrialSuccessControl()
		{
			InitializeComponent();
		}
	}
}

/*
 * Code-behind for the logged-out success control, named like its logged-in counterpart but in
 * another namespace.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.DialogServices;
using MiraLor.Installations;
using MiraLor.BrivoVia;
using MiraLor.Account;
using QuareFen.BrivoVia;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.Payment.Success.LoggedOut
{
	public partial class PaymentSuccessControl : UserControl
	{
		/// <summary>
		/// InitializeComponent loads the markup defined in the XAML file.
		/// </summary>
		public PaymentSuccessControl()
		{
			InitializeComponent();
		}
	}
}

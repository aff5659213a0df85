/*
 * Code-behind for the logged-in success control; its namespace keeps it apart from the logged-out
 * class of the same name.
 */
using MiraLor.Account;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.DialogServices;
using MiraLor.Installations;
using MiraLor.BrivoVia;
using MiraLor.Utils;
using QuareFen.BrivoVia;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls.Dialogs.Payment.Success.LoggedIn
{
	public partial class PaymentSuccessControl : UserControl
	{
		/// <summary>
		/// InitializeComponent builds the visual tree and named elements from the XAML.
		/// </summary>
		public PaymentSuccessControl()
		{
			InitializeComponent();
		}
	}
}

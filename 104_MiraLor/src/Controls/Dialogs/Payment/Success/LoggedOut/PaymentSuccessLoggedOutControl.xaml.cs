/*
 * Code-behind for the logged-out payment success control. The constructor only loads the XAML, and
 * the class adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using MiraLor.Account;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.DialogStepTransitions;
using MiraLor.DialogServices;
using MiraLor.Installations;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.Utils;

namespace MiraLor.Controls.Dialogs.Payment.Success.LoggedOut
{
	public partial class PaymentSuccessLoggedOutControl : UserControl
	{
		/// <summary>
		/// Without this call the XAML content would never be created.
		/// </summary>
		public PaymentSuccessLoggedOutControl()
		{
			InitializeComponent();
		}
	}
}

/*
 * Code-behind for the logged-in payment success control. It adds no logic to UserControl beyond
 * loading its XAML markup in the constructor.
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
using Exceptions = OfficeSuite.BrivoVia.Exceptions;

namespace MiraLor.Controls.Dialogs.Payment.Success.LoggedIn
{
	public partial class PaymentSuccessLoggedInControl : UserControl
	{
		/// <summary>
		/// Without InitializeComponent the control would have no content from its XAML.
		/// </summary>
		public PaymentSuccessLoggedInControl()
		{
			InitializeComponent();
		}
	}
}

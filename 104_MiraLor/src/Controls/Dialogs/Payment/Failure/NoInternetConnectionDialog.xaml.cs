/*
 * Code-behind for a window that derives from TileWindow; the constructor only loads its XAML.
 */
using System.Windows;
using MiraLor.Controls.Dialogs;
using MiraLor.DialogServices;

namespace MiraLor.Controls.Dialogs.Payment.Failure
{
	public partial class NoInternetConnectionDialog : TileWindow
	{
		public NoInternetConnectionDialog()
		{
			InitializeComponent();
		}
	}
}

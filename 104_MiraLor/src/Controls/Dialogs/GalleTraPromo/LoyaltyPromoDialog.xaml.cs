/*
 * Code-behind for the loyalty promotion dialog window; its constructor only loads the XAML.
 */
#nullable enable

using System.Windows;

using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.GalleTraPromo
{
	public partial class GalleTraPromoDialog : TileWindow, IDialogWindow
	{
		public GalleTraPromoDialog()
		{
			InitializeComponent();
		}
	}
}

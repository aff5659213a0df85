/*
 * Code-behind for the promotion dialog. A flag set in the constructor tells the bindings whether
 * it is in download mode, and clicking download sets a true dialog result.
 */
#nullable enable

using System.Windows;

using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.GalleTraPromotion
{
	public partial class GalleTraPromotionDialog : TileWindow, IDialogWindow
	{
		public GalleTraPromotionDialog() : this(false)
		{
		}

		public GalleTraPromotionDialog(bool download)
		{
			IsDownload = download;
			InitializeComponent();
		}

		public bool IsDownload { get; }

		private void DownloadClicked(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}

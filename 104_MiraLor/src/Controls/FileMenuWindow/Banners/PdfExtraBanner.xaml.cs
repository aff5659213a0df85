/*
 * Code-behind for a banner control; the constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace MiraLor.Controls.FileMenuWindow.Banners;

public partial class PdfExtraBanner : UserControl
{
	public PdfExtraBanner()
	{
		InitializeComponent();
	}
}

namespace PDFEditorApp.Views;



/// <summary>
/// Interaction logic for PdfExtraMobileDropdownContent.xaml
/// </summary>
public partial class PdfExtraMobileDropdownContent
{
	public PdfExtraMobileDropdownContent()
	{
		InitializeComponent();
	}
}

/*
 * Code-behind for the name details view; its constructor only loads the XAML.
 */
namespace OfficeSuite.Contacts.Wpf.Views.ContactDialogs;

public partial class NameDetailsView
{
	public NameDetailsView()
	{
		InitializeComponent();
	}
}

/*
 * Code-behind for the address details view; its constructor only loads the XAML.
 */
namespace OfficeSuite.Contacts.Wpf.Views.ContactDialogs;

public partial class AddressDetailsView
{
	public AddressDetailsView()
	{
		InitializeComponent();
	}
}

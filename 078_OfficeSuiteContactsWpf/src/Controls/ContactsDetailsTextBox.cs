using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Contacts.Wpf.Controls
{
	/// <summary>
	/// A text box that shows a contact's or a group's detail text in the main layout: read only, as the
	/// details view models only read the item; editing opens the item's window.
	/// </summary>
	public class ContactsDetailsTextBox : TextBox
	{
		public ContactsDetailsTextBox()
		{
			IsReadOnly = true;
			TextWrapping = TextWrapping.Wrap;
		}
	}
}

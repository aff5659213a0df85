/*
 * Pairs copied node data with the tree node receiving the paste.
 */
namespace OfficeSuite.Contacts.Wpf.Controls.TreeView
{
	class ContactsPasteData
	{
		public ContactsViewModelData SourceNodeData { get; set; }
		public ContactsAccountItemNode TargetNode { get; set; }
	}
}

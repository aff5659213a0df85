/*
 * Picks the row template for the contacts list from the virtual item's list item id type. Contacts
 * get ContactTemplate and groups get ContactGroupTemplate.
 */
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using System;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Contacts.Wpf.Controls.ListView
{
	public class ContactsListDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ContactTemplate { get; set; }
		public DataTemplate ContactGroupTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			VirtualItem virtualItem = item as VirtualItem;

			// Items at level 0 are rejected with an exception, so the list must supply only deeper
			// items.
			if(virtualItem.Level == 0)
			{
				throw new NotImplementedException("Contacts' list view does not support groups!");
			}

			if (virtualItem.ListItemId.Type == (int)OfficeSuite.Contacts.Core.Enums.ContactListItemIdType.Contact)
			{
				return ContactTemplate;
			}
			else if (virtualItem.ListItemId.Type == (int)OfficeSuite.Contacts.Core.Enums.ContactListItemIdType.Group)
			{
				return ContactGroupTemplate;
			}

			// Unknown type values throw too.
			throw new NotImplementedException($"ListItemId type {virtualItem.ListItemId.Type} is not yet implemneted!");
		}
	}
}

/*
 * Contract that builds a stored contact for an account and folder id from an Exchange contact; the
 * component identifier is optional and defaults to null.
 */
using OfficeSuite.Organizer.Common.Data;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Organizer.Exchange.EntityFactories
{
	internal interface IExchangeContactFactory
	{
		OfficeSuite.Contacts.Storage.Entities.Contact Create(Account account, ulong folderId, Microsoft.Exchange.WebServices.Data.Contact contact, string componentIdentifier = null);
	}
}

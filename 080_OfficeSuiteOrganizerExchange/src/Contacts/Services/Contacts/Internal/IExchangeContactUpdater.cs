/*
 * Contract with one Update call that takes an Exchange contact and a stored contact entity.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Organizer.Exchange.Contacts.Services.Contacts.Internal
{
	public interface IExchangeContactUpdater
	{
		void Update(Microsoft.Exchange.WebServices.Data.Contact exchangeContact, OfficeSuite.Contacts.Storage.Entities.Contact contact);
	}
}

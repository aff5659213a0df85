/*
 * Carries the contacts account type into the registration methods, which choose per-type services
 * from it.
 */
using OfficeSuite.Contacts.Common;

namespace OfficeSuite.Contacts.Core;

public class ContactsAccountScopeRegistrationContext
{
	public ContactsAccountScopeRegistrationContext(ContactsAccountType contactsAccountType)
	{
		this.ContactsAccountType = contactsAccountType;
	}
	
	public ContactsAccountType ContactsAccountType { get; }
}

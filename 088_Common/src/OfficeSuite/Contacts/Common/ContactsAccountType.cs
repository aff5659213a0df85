/*
 * Lists contact account kinds; None is value zero and the settings default.
 */
namespace OfficeSuite.Contacts.Common
{
	public enum ContactsAccountType
	{
		None,
		Local,
		CardDav,
		Exchange,
		Graph
	}
}

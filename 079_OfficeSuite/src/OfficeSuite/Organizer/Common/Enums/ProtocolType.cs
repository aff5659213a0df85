/*
 * Mail and sync protocols for an account, with None being the default zero value.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
	public enum ProtocolType
	{
		None,
		Pop3, 
		Imap, 
		Exchange,
		CalDav,
		CardDav,
		Graph,
		LocalMail
    }
}

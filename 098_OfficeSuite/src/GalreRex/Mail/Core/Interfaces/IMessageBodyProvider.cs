/*
 * Declares producing a new message body string from given text.
 */
namespace OfficeSuite.Mail.Core.Interfaces
{
	public interface IMessageBodyProvider
	{
		string GetNewMessageBody(string text);
	}
}

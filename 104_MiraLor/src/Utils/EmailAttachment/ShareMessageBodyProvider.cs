/*
 * Builds localized message bodies for sharing by filling resource format strings: one takes a file
 * title for email, the other takes user name, item name and link.
 */
using QuareFen.Localization.Resources;

namespace MiraLor.Utils.EmailAttachment
{
	public class ShareMessageBodyProvider
    {
		public virtual string GetMailMessageBody(string fileTitle)
        {
			return string.Format(SharedStrings.ShareEmailBody, fileTitle);
        }

		/// <summary>
		/// Both templates receive the same three arguments in the same order; isDirectory only
		/// selects which template is filled.
		/// </summary>
		public virtual string GetSharedLinkMessageBody(string publiclySharedLink, string userName, string name, bool isDirectory)
		{
			string sendLinkBody;
			if (isDirectory)
				sendLinkBody = string.Format(SharedStrings.SendLinkForDirectoryBody, userName, name, publiclySharedLink);
			else
				sendLinkBody = string.Format(SharedStrings.SendLinkBody, userName, name, publiclySharedLink);
			
			return sendLinkBody;
		}
	}
}

namespace OfficeSuite.Organizer.Exchange.Helpers
{
	// src - https://learn.microsoft.com/en-us/office/client-developer/outlook/mapi/pr-icon-index-canonical-property
	internal enum PR_ICON_INDEX
	{
		/// <summary>
		/// Default. Use the default icon in the client.
		/// </summary>
		ICON_DEFAULT = -1,
		/// <summary>
		/// The item has been read.
		/// </summary>
		ICON_READ_MAIL = 256,
		/// <summary>
		/// The item has not been read.
		/// </summary>
		ICON_UNREAD_MAIL = 257,
		/// <summary>
		/// The item has been replied to.
		/// </summary>
		ICON_REPLIED = 261,
		/// <summary>
		/// The item has been forwarded.
		/// </summary>
		ICON_FORWARDED = 262
	}
}

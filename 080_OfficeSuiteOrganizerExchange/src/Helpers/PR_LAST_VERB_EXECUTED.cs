namespace OfficeSuite.Organizer.Exchange.Helpers
{
	// src - https://learn.microsoft.com/en-us/office/client-developer/outlook/mapi/pr-last-verb-executed-canonical-property
	internal enum PR_LAST_VERB_EXECUTED
	{
		/// <summary>
		/// The last response action that was taken on the original message was that the recipient replied to the sender of the original message.
		/// </summary>
		EXCHIVERB_REPLYTOSENDER = 102,
		/// <summary>
		/// The last response action that was taken on the original message was that the recipient replied to all recipients of the original message.
		/// </summary>
		EXCHIVERB_REPLYTOALL = 103,
		/// <summary>
		/// The last response action that was taken on the original message was that the recipient forwarded the original message.
		/// </summary>
		EXCHIVERB_FORWARD = 104
	}
}

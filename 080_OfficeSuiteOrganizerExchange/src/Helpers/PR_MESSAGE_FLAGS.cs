using System;

namespace OfficeSuite.Organizer.Exchange.Helpers
{
	// src - https://learn.microsoft.com/en-us/office/client-developer/outlook/mapi/pr-message-flags-canonical-property
	internal enum PR_MESSAGE_FLAGS
	{
		/// <summary>
		/// No flag is set
		/// </summary>
		None = 0,
		/// <summary>
		/// The message is marked as having been read.
		/// </summary>
		MSGFLAG_READ = 0x00000001,
		/// <summary>
		/// The message has not been modified since it was delivered, meaning its flags have not been set. This flag is not set in sent messages.
		/// </summary>
		MSGFLAG_UNMODIFIED = 0x00000002,
		/// <summary>
		/// Message is a response that is waiting for a non-delivery receipt (NDR).
		/// </summary>
		MSGFLAG_SUBMIT = 0x00000004,
		/// <summary>
		/// The message has not been sent. This flag is not set in received messages.
		/// </summary>
		MSGFLAG_UNSENT = 0x00000008,
		/// <summary>
		/// The message has at least one attachment. This flag corresponds to the Boolean variable, PR_HASATTACH. This flag is automatically set by the message store.
		/// </summary>
		MSGFLAG_HASATTACH = 0x00000010,
		/// <summary>
		/// The message is in the Outbox.
		/// </summary>
		MSGFLAG_FROMME = 0x00000020,
		/// <summary>
		/// The message is an associated content message.
		/// </summary>
		MSGFLAG_ASSOCIATED = 0x00000040,
		/// <summary>
		/// Message was marked for re-sending, but this has not occurred yet.
		/// </summary>
		MSGFLAG_RESEND = 0x00000080,
		/// <summary>
		/// The message has a read receipt pending.
		/// </summary>
		MSGFLAG_RN_PENDING = 0x00000100,
		/// <summary>
		/// The message has a non-delivery receipt pending.
		/// </summary>
		MSGFLAG_NRN_PENDING = 0x00000200,
		/// <summary>
		/// The message originated from X.400.
		/// </summary>
		MSGFLAG_ORIGIN_X400 = 0x00001000,
		/// <summary>
		/// The message originated from the Internet.
		/// </summary>
		MSGFLAG_ORIGIN_INTERNET = 0x00002000,
		/// <summary>
		/// The message originated from a different foreign system.
		/// </summary>
		MSGFLAG_ORIGIN_MISC_EXT = 0x00008000
	}
}

/*
 * Serializable message description with subject, body text, sender, recipients, attached files and
 * conversation id. DateReceived is nullable, so a message with no received date holds null.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Common.Mapi;

[Serializable]
public class MapiMessageInfo
{
	public string Subject { get; set; }
	public IEnumerable<MapiRecipientInfo> Recipients { get; set; }
	public string NoteText { get; set; }
	public string MessageType { get; set; }
	public DateTime? DateReceived { get; set; }
	public MapiRecipientInfo Sender { get; set; }
	public IEnumerable<MapiFileInfo> Files { get; set; }
	public string ConversationID { get; set; }
}

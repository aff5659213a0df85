/*
 * Holds the state of one editor session that the resource handlers and payload processors share.
 * This includes the message composition that inline images are added to, the accounts and messages
 * involved, the compose type, and an identifier that is unique per instance.
 */
using OfficeSuite.Organizer.Common.Data;
using System;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.MailComposition;
using System.Collections.Generic;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.MailEditor;

public class MailEditorContext
{
    public MailEditorContext()
    {
        // A new GUID for each instance gives every editor session a distinct identifier.
        this.Identifier = Guid.NewGuid().ToString();
    }

    public string Identifier { get; }

    public bool CanEditContent { get; set; }

    public Account? OutgoingAccount { get; set; }
    public AccountItem? InReplyOfMessage { get; set; }
    public AccountItem? NewMessage { get; set; }
    public MailComposeType MailComposeType { get; set; }
 
    public bool IsRightToLeft { get; set; }
    
    public IMailMessageComposition? MailMessageComposition { get; set; }

    /// <summary>
    /// Starts as an empty list, so it is not null unless a caller assigns null.
    /// </summary>
    public List<ICalendarEvent> CalendarEvents { get; set; } = new();
}

namespace OfficeSuite.Mail.Core.Messages
{
  using System;
  using System.Collections.Generic;
  using OfficeSuite.Mail.Common.Enums;
  using OfficeSuite.Organizer.Common.Data;

  /// <summary>
  /// Class UnseenMessagesCreated.
  /// </summary>
  public class UnseenMessagesCreated : EventArgs
  {
    /// <summary>
    /// Gets or sets the account.
    /// </summary>
    /// <value>
    /// The account.
    /// </value>
    public Account Account { get; set; }
    /// <summary>
    /// The flags let handlers tell which kind of folder received the messages.
    /// </summary>
    public MailFolderAttributes DestinationFolderAttributes { get; set; }
    /// <summary>
    /// Unlike the event-args version, this has no default and may be null.
    /// </summary>
    public IEnumerable<int> MessageIds { get; set; }
  }
}

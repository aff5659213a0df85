namespace OfficeSuite.Mail.Core.EventArguments
{
  using OfficeSuite.Mail.Common.Enums;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Class UnseenMessagesCreatedEventArgs.
  /// </summary>
  public class UnseenMessagesCreatedEventArgs : EventArgs
  {
    /// <summary>
    /// Gets or sets the message ids.
    /// </summary>
    /// <value>
    /// The message ids.
    /// </value>
    public IEnumerable<int> MessageIds { get; set; } = Enumerable.Empty<int>();

    /// <summary>
    /// Gets or sets the sync date.
    /// </summary>
    /// <value>
    /// The sync date.
    /// </value>
    public DateTime? SyncDate { get; set; }

    /// <summary>
    /// Gets or sets the destination folder flags.
    /// </summary>
    public MailFolderAttributes DestinationFolderAttributes { get; set; }
    /// <summary>
    /// Tells handlers whether the messages arrived while the connection was idling rather than
    /// during a full sync.
    /// </summary>
    public bool InIdle { get; set; }
  }
}

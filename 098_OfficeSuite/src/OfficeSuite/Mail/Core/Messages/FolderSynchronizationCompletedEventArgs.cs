using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core.Messages
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Carries the outcome of one folder sync. FolderId is a public field, not a property, so binding
  /// or reflection over properties will not see it.
  /// </summary>
  public class FolderSynchronizationCompletedEventArgs : System.EventArgs
  {
    /// <summary>
    /// Gets or sets the mail folder flags.
    /// </summary>
    /// <value>
    /// The mail folder flags.
    /// </value>
    public MailFolderAttributes MailFolderAttributes { get; set; }

    /// <summary>
    /// Gets or sets the unseen message ids.
    /// </summary>
    /// <value>
    /// The unseen message ids.
    /// </value>
    public IEnumerable<int> UnseenMessageIds { get; set; }

    /// <summary>
    /// The folder id
    /// </summary>
    public int FolderId;

    /// <summary>
    /// Gets or sets the previous sync date.
    /// </summary>
    /// <value>
    /// The previous sync date.
    /// </value>
    public DateTime? PreviousSyncDate { get; set; }

    /// <summary>
    /// Gets or sets the sync date.
    /// </summary>
    /// <value>
    /// The sync date.
    /// </value>
    public DateTime? SyncDate { get; set; }
  }
}

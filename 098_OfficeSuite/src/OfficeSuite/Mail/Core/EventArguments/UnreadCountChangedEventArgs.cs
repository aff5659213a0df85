/*
 * Event data carrying the long id of the folder whose unread count changed.
 */
using System;

namespace OfficeSuite.Mail.Core.EventArguments
{
  public class UnreadCountChangedEventArgs : EventArgs
  {
    public long FolderId { get; set; }
  }
}

/*
 * Event data for a received calendar item, giving its message and part ids, senders and send time.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.EventArguments
{
  public class CalendarItemReceivedEventArgs : EventArgs
  {
    public int MessageId { get; set; }
    public int MessagePartId { get; set; }
    public IEnumerable<string> From { get; set; }
    public DateTime DateSent { get; set; }

  }
}

/*
 * Event data for created sent messages; MessageIds defaults to an empty sequence, not null.
 */
namespace OfficeSuite.Mail.Core.EventArguments
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public class SentMessagesCreatedEventArgs : EventArgs
  {
    public IEnumerable<int> MessageIds { get; set; } = Enumerable.Empty<int>();
  }
}

/*
 * Extends MailMessagesAction with the names of changed properties and their old values, both
 * initialised empty rather than null.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.Messages
{
  public class MailMessagesUpdated : MailMessagesAction
  {
    public HashSet<string> UpdatedProperties { get; set; } = new HashSet<string>();
    public Dictionary<string, object> OldValues { get; set; } = new Dictionary<string, object>();
  }
}

/*
 * Flag values naming message states a filter can check, combinable together.
 */
using System;
using System.ComponentModel;

namespace OfficeSuite.Mail.Core.Enums
{
  [Flags]
  public enum FilterColumns
  {
    None = 0,
    [Description("")]
    IsUnread = 1,
    [Description("")]
    IsFlagged = 2,
  }
}

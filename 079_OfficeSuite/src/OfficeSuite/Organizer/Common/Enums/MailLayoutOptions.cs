/*
 * A flags set whose only option hides the reading panel; None is zero.
 */
using System;

namespace OfficeSuite.Organizer.Common.Enums
{
    [Flags]
    public enum MailLayoutOptions
    {
        None = 0,
        HideReadingPanel = 1
    }
}

using System;

namespace OfficeSuite.Organizer.Wpf.Enums;

/// <summary>
/// All is Email | Group, which is 3.
/// </summary>
[Flags]
public enum RecipientType
{
    None = 0,
    Email = 1,
    Group = 2,
    All = Email | Group,
    // A mail server's addresses are e-mail recipients, searched whenever e-mail ones are.
    Remote = Email
}

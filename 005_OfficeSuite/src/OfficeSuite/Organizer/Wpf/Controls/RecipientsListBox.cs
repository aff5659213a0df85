using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls;

/// <summary>
/// A list of recipients (a group's members in the contacts' main layout); the theme's RecipientsListBox colours
/// are its look.
/// </summary>
public class RecipientsListBox : ListBox
{
}

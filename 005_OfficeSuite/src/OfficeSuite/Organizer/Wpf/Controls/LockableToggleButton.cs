using System.Windows.Controls.Primitives;

namespace OfficeSuite.Organizer.Wpf.Controls
{
    /// <summary>
    /// The toggle button of the navigation bar (mail, calendar, contacts); its look comes from the
    /// theme's style for this type.
    /// </summary>
    public class LockableToggleButton : ToggleButton
    {
    }
}

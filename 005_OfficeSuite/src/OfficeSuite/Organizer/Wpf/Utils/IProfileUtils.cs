/*
 * Gives an address a profile color brush and reduces a name to its initials.
 */
using System.Windows.Media;

namespace OfficeSuite.Organizer.Wpf.Utils
{
    public interface IProfileUtils
    {
        SolidColorBrush GetProfileColorBrush(string address);

        string ExtractInitialsFromName(string name);
    }
}

using System.Collections.Concurrent;
using System.Windows;

namespace OfficeSuite.Organizer.App.Config
{
    /// <summary>
    /// Static holder; Dispose has an empty body, so calling it repeatedly changes nothing.
    /// </summary>
    public static partial class DependencyConfig
    {
        public static void Dispose()
        {

        }
    }
}

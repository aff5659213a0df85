/*
 * Loadable, saveable user settings, including whether permanent message deletion skips
 * confirmation.
 */
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public interface IUserSettings : ILoadable, ISaveable
    {
        bool SkipConfirmPermanentDeleteOfMessage { get; set; }
    }
}

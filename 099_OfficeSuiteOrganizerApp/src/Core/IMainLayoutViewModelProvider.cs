/*
 * Resolves a main layout type to its shell view model, returned as the common ShellViewModelBase.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Organizer.App.Core
{
    public interface IMainLayoutViewModelProvider
    {
        ShellViewModelBase GetShellViewModel(MainLayoutType mainLayoutType);
    }
}

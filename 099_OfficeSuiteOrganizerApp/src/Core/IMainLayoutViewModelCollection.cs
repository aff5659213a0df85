/*
 * Registers a shell view model type for a main layout type; each call returns the collection, so
 * registrations can be chained. The interface is internal.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Organizer.App.Core
{
    interface IMainLayoutViewModelCollection
    {
        IMainLayoutViewModelCollection RegisterLayoutViewModel<TShellViewModel>(MainLayoutType mainLayoutType) where TShellViewModel : ShellViewModelBase;
    }
}

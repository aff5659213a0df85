/*
 * Returns the shell view model registered for a given main layout type.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Organizer.App.Core;

public interface IMainLayoutViewModelProvider
{
	ShellViewModelBase GetShellViewModel(MainLayoutType mainLayoutType);
}

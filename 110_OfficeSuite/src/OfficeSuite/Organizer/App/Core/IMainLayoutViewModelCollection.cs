/*
 * Registers the shell view model type for each main layout type. It returns the collection, so
 * calls can be chained.
 */
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

namespace OfficeSuite.Organizer.App.Core;

internal interface IMainLayoutViewModelCollection
{
	IMainLayoutViewModelCollection RegisterLayoutViewModel<TShellViewModel>(MainLayoutType mainLayoutType)
		where TShellViewModel : ShellViewModelBase;
}

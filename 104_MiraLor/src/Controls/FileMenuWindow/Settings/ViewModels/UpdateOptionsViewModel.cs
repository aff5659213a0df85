/*
 * Settings-page item for update options, passing a localized title and "Updates" to the base
 * class.
 */
using QuareFen.Localization.Resources;
using MiraLor.ViewModels;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels;

public class UpdateOptionsViewModel : SelectableItemViewModel
{
	public UpdateOptionsViewModel()
		: base(SharedStrings.FileMenuSettings_UpdateOptions, "Updates")
	{
	}
}

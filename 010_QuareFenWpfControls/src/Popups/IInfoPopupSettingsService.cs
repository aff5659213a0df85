/*
 * Reads a popup's stored state by name synchronously and saves it asynchronously.
 */
using System.Threading.Tasks;
using QuareFen.Wpf.Controls.Popups.Helpers;

namespace QuareFen.Wpf.Controls.Popups;

public interface IInfoPopupSettingsService
{
	InfoPopupState ReadPopupState(string popupName);

	Task SavePopupState(string popupName, InfoPopupState infoPopupState);
}

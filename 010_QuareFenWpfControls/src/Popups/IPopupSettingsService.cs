/*
 * Reads a popup's seen state synchronously and saves it asynchronously, keyed by the popup's name.
 */
using System.Threading.Tasks;
using QuareFen.Wpf.Controls.Popups.Helpers;

namespace QuareFen.Wpf.Controls.Popups;

public interface IPopupSettingsService
{
    InfoPopupState ReadPopupState(string popupName);

    Task SavePopupState(string popupName, InfoPopupState infoPopupState);
}

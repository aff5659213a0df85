/*
 * A file menu entry keyed "Settings" with a fixed automation id and title key.
 */
using MiraLor.Controls.FileMenuWindow.ViewModels;
namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings;

internal class MailFileMenuSettingsItem : FileMenuItem
{
	public MailFileMenuSettingsItem()
		: base("Settings", "FileSettingsInfoItem", "OSM_FileMenuSettings")
	{
	}
}

/*
 * A selectable file menu entry keyed "Info" whose title comes from the email-accounts resource
 * key.
 */
using MiraLor.Controls.FileMenuWindow.ViewModels;
namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

internal class MailInfoFileMenuItem : FileMenuItem
{
	private const string InfoAutomationId = "FileMenuInfoItem";
	private const string InfoTitleResourceKey = "OSM_FileMenuEmailAccounts";

	public MailInfoFileMenuItem()
		: base("Info", InfoAutomationId, InfoTitleResourceKey)
	{
	}
}

/*
 * A file menu entry that cannot be selected and, when activated, runs the shared global Close
 * command instead of showing a page.
 */
using OfficeSuite.Organizer.Wpf.Core;
using MiraLor.Controls.FileMenuWindow.ViewModels;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu;

internal class MailCloseFileMenuItem : NonSelectableFileMenuItem
{
	private const string CloseAutomationId = "FileMenuCloseItem";
	private const string CloseTitleResourceKey = "OSM_FileMenuClose";
	private readonly IGlobalCommands globalCommands;

	public MailCloseFileMenuItem(IGlobalCommands globalCommands) : base("Close", CloseAutomationId, CloseTitleResourceKey)
	{
		this.globalCommands = globalCommands;
	}

	/// <summary>
	/// Passes null as the command parameter.
	/// </summary>
	protected override void OnActivate()
	{
		globalCommands.Close.Execute(null);
	}
}

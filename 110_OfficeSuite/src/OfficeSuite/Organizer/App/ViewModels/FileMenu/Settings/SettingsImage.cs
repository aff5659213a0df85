/*
 * Each image carries a Description attribute with its name; None is set to zero explicitly and has
 * an empty description.
 */
using System.ComponentModel;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings;

public enum SettingsImage
{
	[Description("")]
	None =  0,

	[Description("Settings")]
	Settings,

	[Description("MailPreferences")]
	MailPreferences,

	[Description("Shortcuts")]
	Shortcuts
}

/*
 * Sub-pages of the file menu, from Info through About; None is the zero default.
 */
namespace OfficeSuite.Organizer.App.ViewModels.FileMenu
{
	public enum FileSubMenu
	{
		None,
		Info,
		Account,
		Settings,
		ActivateWithKey,
		Close,
		FeedbackAndSupport,
		Help,
		About
	}
}

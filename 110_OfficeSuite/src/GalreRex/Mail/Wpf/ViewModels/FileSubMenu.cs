/*
 * Lists File menu sub-pages, each tagged with a RealName string equal to its member name; None is
 * first, so it is the default.
 */
namespace GalreRex.Mail.Wpf.ViewModels
{
	using GalreRex.Framework;

	public enum FileSubMenu
	{
		[RealName("None")]
		None,
		[RealName("Info")]
		Info,
		[RealName("Account")]
		Account,
		[RealName("Settings")]
		Settings,
		[RealName("ActivateWithKey")]
		ActivateWithKey,
		[RealName("Close")]
		Close,
		[RealName("FeedbackAndSupport")]
		FeedbackAndSupport,
		[RealName("Help")]
		Help,
		[RealName("About")]
		About
	}
}

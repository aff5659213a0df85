/*
 * Names the parts of the horizontal mail layout, including left and right thumbs.
 */
namespace OfficeSuite.Organizer.App.Controls.MainLayout;

public enum HorizontalLayoutPartType
{
	None,
	AccountItems,
	MailListView,
	MailViewer,
	RightThumb,
	LeftThumb,
	Banderol
}

/*
 * Names the parts of the vertical mail layout, which has vertical and horizontal thumbs.
 */
namespace OfficeSuite.Organizer.App.Controls.MainLayout;

public enum VerticalLayoutPartType
{
	None,
	AccountItems,
	MailListView,
	MailViewer,
	VerticalThumb,
	HorizontalThumb,
	Banderol
}

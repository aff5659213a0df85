/*
 * Lists indent thumbs plus start and end margins, numbered zero to five.
 */
namespace OfficeSuite.Wpf.Controls.Rulers
{
	public enum ThumbItem
	{
		FirstLineIndentThumb = 0,
		LeftIndentThumb = 1,
		RightIndentThumb = 2,
		HangingIndentThumb = 3,
		StartMargin = 4,
		EndMargin = 5,
	}
}

/*
 * Internal contract that lets gallery items report whether they are group headers.
 */
namespace PowerPoint
{
	internal interface RibbonGalleryData
	{
		bool IsGroupHeader { get; }
	}
}

/*
 * Passes the image source string straight to the base class and overrides the image-not-found hook
 * with an empty body.
 */
namespace MiraLor
{
	public class DpiAwareImageSource : QuareFen.Wpf.DpiAwareImageSource
	{
		public DpiAwareImageSource(string imageSource) : base(imageSource)
		{
		}

		protected override void OnImageNotFound(string imageName)
		{
		}
	}
}

/*
 * Lists slide extensions, dot included; none appears in another list, so each maps to Slides.
 */
namespace PowerPoint.Utils
{
	public static class SlidesSupportedExtensions
	{
		public static readonly string[] AllSupportedExtensions = new[]
		{
			".pptx",
			".ppt",
			".pptm",
			".ppsx",
			".ppsm",
			".potx",
			".pot",
			".potm",
			".pps",
			".odp",
			".key"
		};

	}
}

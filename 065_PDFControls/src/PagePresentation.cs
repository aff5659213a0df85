namespace PDF.Controls
{
	/// <summary>
	/// What the viewer keeps of one page while it presents it: the page, once loaded, and whether
	/// what was drawn of it is out of date. The page content itself comes from the wrapper, whose
	/// engine here is the plain stand-in (stubs/PDFEngine), so nothing is drawn or kept.
	/// </summary>
	public class PagePresentation
	{
		public Page Page { get; set; }

		/// <summary>Whether the page's content changed since it was last drawn.</summary>
		public bool IsDirty { get; private set; }

		public void SetDirty()
		{
			IsDirty = true;
		}

		/// <summary>The page left the document or the viewer: the presentation lets it go.</summary>
		public void Close()
		{
			Page = null;
		}
	}
}

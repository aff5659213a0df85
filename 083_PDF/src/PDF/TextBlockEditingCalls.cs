using System;

namespace PDF
{
	// The half of PageLayout that 065's content text editor (TextBlockEditor, through
	// DocumentView.InsertTextBlock) calls: a new text block of the page's content. It hands its
	// arguments to the engine and turns the engine's error code into an Error.
	public partial class PageLayout
	{
		/// <summary>Adds an empty text block, styled by style, to the page's content at pt.</summary>
		public unsafe VariableTextBlock InsertTextBlock(Point pt, RichTextStyle style)
		{
			CPdfVariableTextBlock* block = null;
			Error.ThrowIfError(NativeMethods.PageLayoutInsertTextBlock(PdfPageLayout, (CPdfPoint*)&pt, style.PdfStyle(), &block));
			GC.KeepAlive(this);
			return new VariableTextBlock(block);
		}
	}
}

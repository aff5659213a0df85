using System;
using System.Collections.Generic;

namespace PDF
{
	// The halves of the wrapper's classes that 065's text editors (FreeTextEditor and TextWidget, on
	// TextEditorBase) call: the text of a free text annotation or of a text field's widget, edited
	// in place. Each hands its arguments to the engine and turns the engine's error code into an Error.
	public partial class Annotation
	{
		/// <summary>
		/// The top and bottom points of the caret before the character at offset (after the
		/// previous one when atLineEnd), in the annotation's coordinates.
		/// </summary>
		public unsafe void GetCaretPosition(int offset, bool atLineEnd, out Point top, out Point bottom)
		{
			double* points = stackalloc double[4];
			Error.ThrowIfError(Module1.AnnotationTextGetCaretPosition(m_pAnnotation, offset, atLineEnd, points));
			top = new Point(points[0], points[1]);
			bottom = new Point(points[2], points[3]);
			GC.KeepAlive(this);
		}

		/// <summary>The boxes that cover the range, one per piece of a line.</summary>
		public unsafe IList<Quadrilateral> GetTextBoxes(int offset, int length)
		{
			var boxes = new List<Quadrilateral>();
			uint count = 0;
			Error.ThrowIfError(Module1.AnnotationTextGetBoxesCount(m_pAnnotation, offset, length, &count));
			double* corners = stackalloc double[8];
			for (uint i = 0; i < count; i++)
			{
				Error.ThrowIfError(Module1.AnnotationTextGetBox(m_pAnnotation, offset, length, i, corners));
				boxes.Add(new Quadrilateral
				{
					Point1 = new Point(corners[0], corners[1]),
					Point2 = new Point(corners[2], corners[3]),
					Point3 = new Point(corners[4], corners[5]),
					Point4 = new Point(corners[6], corners[7])
				});
			}
			GC.KeepAlive(this);
			return boxes;
		}

		/// <summary>
		/// The offset of the character at point (page coordinates); with approximate the nearest
		/// one, else null off the text. atLineEnd tells that it is the end of a line.
		/// </summary>
		public unsafe int? GetContentOffset(Point point, bool approximate, out bool atLineEnd)
		{
			int offset = -1;
			bool end = false;
			bool found = Module1.AnnotationTextGetContentOffset(m_pAnnotation, point.x, point.y, approximate, &offset, &end);
			atLineEnd = end;
			GC.KeepAlive(this);
			return found ? offset : (int?)null;
		}

		/// <summary>The offset on line nearest to point's horizontal position.</summary>
		public unsafe int ContentOffset(Point point, int line, out bool atLineEnd)
		{
			int offset = 0;
			bool end = false;
			Error.ThrowIfError(Module1.AnnotationTextGetLineOffset(m_pAnnotation, point.x, point.y, line, &offset, &end));
			atLineEnd = end;
			GC.KeepAlive(this);
			return offset;
		}

		/// <summary>The line of the caret at offset (the line before when atLineEnd).</summary>
		public unsafe int GetLineNumber(int offset, bool atLineEnd)
		{
			int line = Module1.AnnotationTextGetLineNumber(m_pAnnotation, offset, atLineEnd);
			GC.KeepAlive(this);
			return line;
		}

		public unsafe int GetLineLength(int line)
		{
			int length = Module1.AnnotationTextGetLineLength(m_pAnnotation, line);
			GC.KeepAlive(this);
			return length;
		}

		public unsafe int GetLineStart(int line)
		{
			int start = Module1.AnnotationTextGetLineStart(m_pAnnotation, line);
			GC.KeepAlive(this);
			return start;
		}

		/// <summary>The text of the range; lines end in "\n".</summary>
		public unsafe string Extract(int offset, int length)
		{
			char* text = null;
			Error.ThrowIfError(Module1.AnnotationTextExtract(m_pAnnotation, offset, length, false, &text));
			string result = text != null ? new string(text) : string.Empty;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>The range as the clipboard's HTML format holds rich text.</summary>
		public unsafe string ExtractClipboardHtml(int offset, int length)
		{
			char* text = null;
			Error.ThrowIfError(Module1.AnnotationTextExtract(m_pAnnotation, offset, length, true, &text));
			string result = text != null ? new string(text) : string.Empty;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>The range of the word at offset; false when there is no word there.</summary>
		public unsafe bool GetWordBoundaries(int offset, out int start, out int length)
		{
			int s = 0, l = 0;
			bool found = Module1.AnnotationTextGetBoundaries(m_pAnnotation, offset, false, &s, &l);
			start = s;
			length = l;
			GC.KeepAlive(this);
			return found;
		}

		/// <summary>The range of the paragraph at offset; false when there is no paragraph there.</summary>
		public unsafe bool GetParagraphBoundaries(int offset, out int start, out int length)
		{
			int s = 0, l = 0;
			bool found = Module1.AnnotationTextGetBoundaries(m_pAnnotation, offset, true, &s, &l);
			start = s;
			length = l;
			GC.KeepAlive(this);
			return found;
		}

		/// <summary>Puts replacement in place of the range; gives the offset after it, where the caret goes.</summary>
		public unsafe int Replace(int offset, int length, string replacement)
		{
			int caret = 0;
			fixed (char* text = replacement)
				Error.ThrowIfError(Module1.AnnotationTextReplace(m_pAnnotation, offset, length, text, &caret));
			GC.KeepAlive(this);
			return caret;
		}

		/// <summary>As Replace, with rich text, whose HTML may hold at most maxHtmlTextLength characters.</summary>
		public unsafe int Replace(int offset, int length, RichTextElement replacement, int maxHtmlTextLength)
		{
			int caret = 0;
			Error.ThrowIfError(Module1.AnnotationTextReplaceRich(m_pAnnotation, offset, length, replacement.PdfTextElement, maxHtmlTextLength, &caret));
			GC.KeepAlive(replacement);
			GC.KeepAlive(this);
			return caret;
		}

		/// <summary>Whether the text may take replacement in place of the range (a field's format and length allow it).</summary>
		public unsafe bool CanReplace(int offset, int length, string replacement)
		{
			bool result;
			fixed (char* text = replacement)
				result = Module1.AnnotationTextCanReplace(m_pAnnotation, offset, length, text);
			GC.KeepAlive(this);
			return result;
		}

		public unsafe bool CanUndo
		{
			get
			{
				bool result = Module1.AnnotationTextCanUndo(m_pAnnotation, false);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe bool CanRedo
		{
			get
			{
				bool result = Module1.AnnotationTextCanUndo(m_pAnnotation, true);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>Takes back the last edit; gives the offset of the range it restored and its length.</summary>
		public unsafe int Undo(out int selectionLength)
		{
			int offset = 0, length = 0;
			Error.ThrowIfError(Module1.AnnotationTextUndo(m_pAnnotation, false, &offset, &length));
			selectionLength = length;
			GC.KeepAlive(this);
			return offset;
		}

		public unsafe int Redo(out int selectionLength)
		{
			int offset = 0, length = 0;
			Error.ThrowIfError(Module1.AnnotationTextUndo(m_pAnnotation, true, &offset, &length));
			selectionLength = length;
			GC.KeepAlive(this);
			return offset;
		}
	}

	public partial class FreeTextAnnotation
	{
		/// <summary>The annotation's intent (its IT entry, e.g. "FreeTextCallout"); null for none.</summary>
		public unsafe string Intent
		{
			get
			{
				char* text = null;
				Error.ThrowIfError(Module1.FreeTextGetIntent((CPdfFreeTextAnnotation*)m_pAnnotation, &text));
				string result = text != null ? new string(text) : null;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				fixed (char* text = value)
					Error.ThrowIfError(Module1.FreeTextSetIntent((CPdfFreeTextAnnotation*)m_pAnnotation, text));
				GC.KeepAlive(this);
			}
		}

		/// <summary>Fits the annotation's box to its text on page; with autoResize the box grows with the text.</summary>
		public unsafe void AlignInPage(Page page, bool autoResize)
		{
			Error.ThrowIfError(Module1.FreeTextAlignInPage((CPdfFreeTextAnnotation*)m_pAnnotation, page.PdfPage(), autoResize));
			GC.KeepAlive(page);
			GC.KeepAlive(this);
		}

		/// <summary>The style of the range's text.</summary>
		public unsafe RichTextStyle GetStyle(int offset, int length)
		{
			RichTextStyle style = new RichTextStyle();
			Error.ThrowIfError(Module1.FreeTextGetStyle((CPdfFreeTextAnnotation*)m_pAnnotation, offset, length, style.PdfStyle()));
			GC.KeepAlive(this);
			return style;
		}
	}

	public partial class Page
	{
		/// <summary>Where the annotation's text starts on the page.</summary>
		public unsafe Point TextOrigin(FreeTextAnnotation annotation)
		{
			double x = 0, y = 0;
			Error.ThrowIfError(Module1.PageGetTextOrigin(m_pPage, annotation.PdfAnnotation(), &x, &y));
			GC.KeepAlive(annotation);
			GC.KeepAlive(this);
			return new Point(x, y);
		}

		/// <summary>The transform from the annotation's own coordinates to the page's.</summary>
		public unsafe Matrix AnnotationToPageTransformation(Annotation annotation)
		{
			Matrix matrix = default;
			Error.ThrowIfError(Module1.PageGetAnnotationTransform(m_pPage, annotation.PdfAnnotation(), (CPdfMatrix*)&matrix));
			GC.KeepAlive(annotation);
			GC.KeepAlive(this);
			return matrix;
		}

		/// <summary>How far the text field's content is scrolled in its box.</summary>
		public unsafe void TextBoxContentOffset(WidgetAnnotation widget, out double x, out double y)
		{
			double* values = stackalloc double[2];
			Error.ThrowIfError(Module1.PageGetTextBoxMetric(m_pPage, widget.PdfAnnotation(), 0, values));
			x = values[0];
			y = values[1];
			GC.KeepAlive(widget);
			GC.KeepAlive(this);
		}

		/// <summary>The size of the text field's box.</summary>
		public unsafe void TextBoxSize(WidgetAnnotation widget, out double width, out double height)
		{
			double* values = stackalloc double[2];
			Error.ThrowIfError(Module1.PageGetTextBoxMetric(m_pPage, widget.PdfAnnotation(), 1, values));
			width = values[0];
			height = values[1];
			GC.KeepAlive(widget);
			GC.KeepAlive(this);
		}

		/// <summary>The size of the text field's whole content, which may overflow its box.</summary>
		public unsafe void TextBoxContentSize(WidgetAnnotation widget, out double width, out double height)
		{
			double* values = stackalloc double[2];
			Error.ThrowIfError(Module1.PageGetTextBoxMetric(m_pPage, widget.PdfAnnotation(), 2, values));
			width = values[0];
			height = values[1];
			GC.KeepAlive(widget);
			GC.KeepAlive(this);
		}

		/// <summary>Scrolls the text field's content to (x, y).</summary>
		public unsafe void TextBoxScrollTo(WidgetAnnotation widget, double x, double y)
		{
			Error.ThrowIfError(Module1.PageTextBoxScrollTo(m_pPage, widget.PdfAnnotation(), x, y));
			GC.KeepAlive(widget);
			GC.KeepAlive(this);
		}

		/// <summary>The rotation of the widget's content, in degrees (its MK R entry).</summary>
		public unsafe int WidgetContentRotation(WidgetAnnotation widget)
		{
			int rotation = Module1.PageGetWidgetContentRotation(m_pPage, widget.PdfAnnotation());
			GC.KeepAlive(widget);
			GC.KeepAlive(this);
			return rotation;
		}
	}

	public partial class RichTextElement
	{
		/// <summary>The rich text that html (the clipboard's HTML fragment) describes.</summary>
		public static unsafe RichTextElement FromHtml(string html)
		{
			ObjectHandleAlt* element = null;
			fixed (char* text = html)
				Error.ThrowIfError(Module1.RichTextElementFromHtml(text, &element));
			return new RichTextElement { m_pElement = element };
		}
	}
}

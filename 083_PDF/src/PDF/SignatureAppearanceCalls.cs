using System;

namespace PDF
{
	// The half of VariableTextBlock and FormLayoutRoot that a signature's appearance calls: a text
	// block laid out in the form, its length, box, words and text, and the form committed as an
	// XObject.
	public partial class VariableTextBlock
	{
		/// <summary>The length of the block's text, in characters.</summary>
		public unsafe int ContentLength
		{
			get
			{
				int result = Module1.VariableTextBlockGetContentLength(PdfLayoutElement);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>The box of the laid-out text, in the space of the layout that holds it.</summary>
		public unsafe Rect BoundingBox
		{
			get
			{
				Rect rect = default(Rect);
				Error.ThrowIfError(Module1.VariableTextBlockGetBoundingBox(PdfLayoutElement, (CPdfRect*)&rect));
				GC.KeepAlive(this);
				return rect;
			}
		}

		/// <summary>The range of the word at offset; false when there is no word there.</summary>
		public unsafe bool GetWordBoundaries(int offset, out int start, out int length)
		{
			int s = 0, l = 0;
			bool found = Module1.VariableTextBlockGetWordBoundaries(PdfLayoutElement, offset, &s, &l);
			start = s;
			length = l;
			GC.KeepAlive(this);
			return found;
		}

		/// <summary>The text of the range; lines end in "\n".</summary>
		public unsafe string Extract(int offset, int length)
		{
			char* text = null;
			Error.ThrowIfError(Module1.VariableTextBlockExtract(PdfLayoutElement, offset, length, &text));
			string result = text != null ? new string(text) : string.Empty;
			GC.KeepAlive(this);
			return result;
		}
	}

	public partial class FormLayoutRoot
	{
		/// <summary>A new, empty text block in the form, whose text takes the style.</summary>
		public unsafe VariableTextBlock AddTextBlock(RichTextStyle style)
		{
			CPdfVariableTextBlock* block = null;
			Error.ThrowIfError(Module1.FormLayoutRootAddTextBlock(PdfFormLayoutRoot, style.PdfStyle(), &block));
			GC.KeepAlive(style);
			GC.KeepAlive(this);
			return new VariableTextBlock(block);
		}

		public unsafe void Transform(LayoutElement element, Matrix matrix)
		{
			Error.ThrowIfError(Module1.FormLayoutRootTransform(PdfFormLayoutRoot, element.PdfLayoutElement, (CPdfMatrix*)&matrix));
			GC.KeepAlive(element);
			GC.KeepAlive(this);
		}

		/// <summary>Writes the form as an XObject of its document and gives its id.</summary>
		public unsafe ObjectId Commit()
		{
			var id = new ObjectId();
			Error.ThrowIfError(Module1.FormLayoutRootCommit(PdfFormLayoutRoot, &id.mObject, &id.mGeneration));
			GC.KeepAlive(this);
			return id;
		}
	}
}

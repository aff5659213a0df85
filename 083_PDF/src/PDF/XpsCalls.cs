using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;

namespace PDF
{
	public partial class XpfPageEncoder
	{
		public bool Grayscale { get; set; }

		public string WatermarkText { get; set; }

		/// <summary>The alpha byte (0 to 255) of the watermark's black.</summary>
		public byte WatermarkOpacity { get; set; }

		public double WatermarkHardMarginLeft { get; set; }

		public double WatermarkHardMarginTop { get; set; }

		public double WatermarkHardMarginRight { get; set; }

		public double WatermarkHardMarginBottom { get; set; }

		public string WatermarkFontFamily { get; set; }

		/// <summary>The OpenType weight (400 regular, 700 bold).</summary>
		public int WatermarkFontWeight { get; set; }

		public bool WatermarkFontItalic { get; set; }

		/// <summary>The OpenType stretch (5 normal).</summary>
		public int WatermarkFontStretch { get; set; }

		public Bitmap WatermarkIcon { get; set; }

		/// <summary>
		/// Walks the page through the engine, which writes its content as a fixed page's XPS
		/// elements to xmlWriter, asking Resources for its images, drawn as one image of the page
		/// when forceRasterization is set.
		/// </summary>
		public unsafe void Encode(Page page, ISet<ObjectId> hiddenGroups, XmlWriter xmlWriter, CancellationToken cancelationToken, bool forceRasterization)
		{
			cancelationToken.ThrowIfCancellationRequested();
			Error.ThrowIfError(Module1.PageEncodeXps(page.PdfPage(), forceRasterization));
			GC.KeepAlive(page);
		}
	}

	public partial class Page
	{
		/// <summary>Releases the engine's page; the page is not used after this.</summary>
		public unsafe void Close()
		{
			if (m_pPage != null)
			{
				m_pPage->Release();
				m_pPage = null;
			}
		}
	}

	public partial class Event
	{
		/// <summary>Raised when the engine has run the handlers of the posted event.</summary>
		public event EventHandler<object> Completed;
	}

	/// <summary>The document's WillPrint event, which its scripts handle before it is printed.</summary>
	public class WillPrintEvent : Event
	{
		public unsafe WillPrintEvent(Document document)
		{
			CPdfEvent* e = null;
			Error.ThrowIfError(Module1.CreatePrintEvent(document.PdfDocument(), true, &e));
			GC.KeepAlive(document);
			m_pEvent = e;
		}
	}

	/// <summary>The document's DidPrint event, which its scripts handle after it was printed.</summary>
	public class DidPrintEvent : Event
	{
		public unsafe DidPrintEvent(Document document)
		{
			CPdfEvent* e = null;
			Error.ThrowIfError(Module1.CreatePrintEvent(document.PdfDocument(), false, &e));
			GC.KeepAlive(document);
			m_pEvent = e;
		}
	}

	/// <summary>An installed font file, and the face of it in a collection.</summary>
	public class SystemFont
	{
		public SystemFont(string path, int faceIndex)
		{
			Path = path;
			FaceIndex = faceIndex;
		}

		public string Path { get; }

		public int FaceIndex { get; }
	}
}

using System;

namespace PDF
{
	// The halves of WidgetAnnotation and Page that 065's ListWidget (the view of a list box field's
	// widget) calls: each hands its arguments to the engine and turns the engine's error code into an Error.
	public partial class WidgetAnnotation
	{
		/// <summary>The option of the list box under point (page coordinates); -1 for none.</summary>
		public unsafe int GetOption(Point point)
		{
			int option = Module1.WidgetGetOptionAtPoint((CPdfWidgetAnnotation*)m_pAnnotation, point.x, point.y);
			GC.KeepAlive(this);
			return option;
		}

		/// <summary>The box of the list box's option, in page coordinates.</summary>
		public unsafe Quadrilateral OptionBox(int option)
		{
			double* corners = stackalloc double[8];
			Error.ThrowIfError(Module1.WidgetGetOptionBox((CPdfWidgetAnnotation*)m_pAnnotation, option, corners));
			GC.KeepAlive(this);
			return new Quadrilateral
			{
				Point1 = new Point(corners[0], corners[1]),
				Point2 = new Point(corners[2], corners[3]),
				Point3 = new Point(corners[4], corners[5]),
				Point4 = new Point(corners[6], corners[7])
			};
		}
	}

	public partial class Page
	{
		/// <summary>How far the list box's content is scrolled in its box.</summary>
		public unsafe void ListBoxContentOffset(WidgetAnnotation widget, out double x, out double y)
		{
			ReadListBoxMetric(widget, 3, out x, out y);
		}

		/// <summary>The size of the list box's box.</summary>
		public unsafe void ListBoxSize(WidgetAnnotation widget, out double width, out double height)
		{
			ReadListBoxMetric(widget, 4, out width, out height);
		}

		/// <summary>The size of the list box's whole content (all its options).</summary>
		public unsafe void ListBoxContentSize(WidgetAnnotation widget, out double width, out double height)
		{
			ReadListBoxMetric(widget, 5, out width, out height);
		}

		/// <summary>Scrolls the list box's content to (x, y).</summary>
		public unsafe void ListBoxScrollTo(WidgetAnnotation widget, double x, double y)
		{
			Error.ThrowIfError(Module1.PageListBoxScrollTo(m_pPage, widget.PdfAnnotation(), x, y));
			GC.KeepAlive(widget);
			GC.KeepAlive(this);
		}

		private unsafe void ReadListBoxMetric(WidgetAnnotation widget, int which, out double first, out double second)
		{
			double* values = stackalloc double[2];
			Error.ThrowIfError(Module1.PageGetTextBoxMetric(m_pPage, widget.PdfAnnotation(), which, values));
			first = values[0];
			second = values[1];
			GC.KeepAlive(widget);
			GC.KeepAlive(this);
		}
	}
}

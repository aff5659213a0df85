using System;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
	// A Grid sized to its natural width except that its rightmost column's element
	// can be narrower than the column's own measured width. A plain Grid can't be
	// measured into a width smaller than its columns' natural size, so when the
	// last column wants more width than the measured one it caps that element's
	// MaxWidth and re-measures; the element then shrinks (TextTrimming engages)
	// while the left columns keep their full natural width.
	internal class TrimmingLabelGrid : Grid
	{
		protected override Size MeasureOverride(Size constraint)
		{
			FrameworkElement last = LastColumnElement();
			if (last == null) {
				return base.MeasureOverride(constraint);
			}

			// The old cap is cleared first so the last element reports its natural width, not the
			// width capped in an earlier pass.
			SetMaxWidth(last, double.PositiveInfinity);
			Size measured = base.MeasureOverride(constraint);
			if (double.IsInfinity(constraint.Width) || measured.Width <= constraint.Width) {
				return measured;
			}

			// Overflow is the width of everything else, so measured 300 with last 120 in a 250
			// constraint gives a 70 cap.
			double overflow = measured.Width - last.DesiredSize.Width;
			SetMaxWidth(last, Math.Max(0, constraint.Width - overflow));
			return base.MeasureOverride(constraint);
		}

		private FrameworkElement LastColumnElement()
		{
			int lastColumn = ColumnDefinitions.Count - 1;
			if (lastColumn < 0) {
				return null;
			}

			foreach (UIElement child in InternalChildren) {
				// Only the first child in the last column is capped; any other children there keep
				// their natural width.
				if (child is FrameworkElement element && GetColumn(element) == lastColumn) {
					return element;
				}
			}
			return null;
		}

		private static void SetMaxWidth(FrameworkElement element, double width)
		{
			// Writing MaxWidth only on change avoids invalidating measure again on every pass.
			if (element.MaxWidth != width) {
				element.MaxWidth = width;
			}
		}
	}
}

using System;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
	// A two-cell panel that keeps a trailing cell on the right and wraps it to a
	// second row when the whole row doesn't fit. When both cells fit on one row
	// they are placed side by side (the leading cell left, the trailing cell right).
	internal class TrailingWrapPanel : Panel
	{
		private bool _wrapped;

		protected override Size MeasureOverride(Size availableSize)
		{
			// Height is left unbounded so each child reports its full natural height; only the
			// width is limited by the panel.
			var unbounded = new Size(availableSize.Width, double.PositiveInfinity);
			UIElement firstChild = Child(0);
			UIElement secondChild = Child(1);
			firstChild?.Measure(unbounded);
			secondChild?.Measure(unbounded);

			Size first = firstChild?.DesiredSize ?? new Size();
			Size second = secondChild?.DesiredSize ?? new Size();
			// Wrapping depends only on the summed desired widths, so a 120 + 90 pair in a 200-wide
			// slot wraps.
			_wrapped = first.Width + second.Width > availableSize.Width;

			return _wrapped
				? new Size(Math.Max(first.Width, second.Width), first.Height + second.Height)
				: new Size(first.Width + second.Width, Math.Max(first.Height, second.Height));
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			UIElement firstChild = Child(0);
			UIElement secondChild = Child(1);
			Size first = firstChild?.DesiredSize ?? new Size();
			Size second = secondChild?.DesiredSize ?? new Size();

			// Arrange reuses the _wrapped decision from the latest measure pass instead of
			// rechecking against finalSize.
			double rowHeight = _wrapped ? first.Height : Math.Max(first.Height, second.Height);
			double secondTop = _wrapped ? first.Height : 0;

			firstChild?.Arrange(new Rect(0, 0, Math.Min(first.Width, finalSize.Width), rowHeight));
			// The trailing cell is right-aligned, and pinned at zero when it is wider than the
			// panel.
			secondChild?.Arrange(new Rect(Math.Max(0, finalSize.Width - second.Width), secondTop,
				second.Width, _wrapped ? second.Height : rowHeight));
			return finalSize;
		}

		private UIElement Child(int index) =>
			InternalChildren.Count > index ? InternalChildren[index] : null;
	}
}

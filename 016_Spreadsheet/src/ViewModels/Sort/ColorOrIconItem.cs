/*
 * Describes sort colors and the grid items that show them. ColorListEntry takes a sort fill's
 * color or gradient, builds its brush on first use, and tests whether a sort criterion picks it.
 * ColorOrIconItem holds a brush, optional text and gradient, and a grid position. It raises
 * PropertyChanged only when a row, column or span value actually changes. Both types match a
 * criterion the same way: a gradient must equal the criterion's gradient, and a plain color needs
 * a criterion with no gradient and the same color.
 */
using System.ComponentModel;
using System.Windows.Media;
using ExcelLibInterop;
using QuareFen.Wpf;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels.Sort
{
	public class ColorListEntry
	{
		/// <summary>
		/// Cache for Brush, filled on the first read and reused after that.
		/// </summary>
		private Brush _brush;

		public ColorListEntry(SortFill fill)
		{
			Color = fill.Color;
			Gradient = fill.Gradient;
		}

		public Color? Color { get; }
		public Gradient Gradient { get; }

		/// <summary>
		/// With no gradient, a missing color gives a transparent solid brush; otherwise the
		/// gradient's swatch is used.
		/// </summary>
		public Brush Brush => _brush ??= Gradient == null ? new SolidColorBrush(Color ?? global::System.Windows.Media.Colors.Transparent) : GradientPreview.Swatch(Gradient);

		/// <summary>
		/// A null criterion is never picked. For example, a red entry with no gradient matches a
		/// criterion of red with no gradient, but not a red criterion that carries a gradient.
		/// </summary>
		public bool IsPickedBy(SortCriteria criteria)
		{
			if (criteria != null)
			{
				return Gradient == null
					? criteria.Gradient == null && criteria.Color == Color
					: Gradient.Equals(criteria.Gradient);
			}

			return false;
		}
	}

	/// <summary>
	/// Represents either a color or a font (which we show in the user interface as an icon).
	/// </summary>
	class ColorOrIconItem : INotifyPropertyChanged
	{
		public ColorOrIconItem(Color color, string text)
		{
			Color = new SolidColorBrush(color);
			Text = text;
		}

		/// <summary>
		/// Text stays null here, so only the color constructor sets a caption.
		/// </summary>
		public ColorOrIconItem(ColorListEntry entry)
		{
			Color = entry.Brush;
			Gradient = entry.Gradient;
		}

		public string Text { get; set; }
		public Brush Color { get; set; }
		public ExcelLibInterop.Gradient Gradient { get; }

		/// <summary>
		/// Unlike IsPickedBy, criteria must not be null. A brush that is not a SolidColorBrush
		/// compares as a null color.
		/// </summary>
		public bool Matches(SortCriteria criteria)
		{
			return Gradient == null
				? criteria.Gradient == null && (Color as SolidColorBrush)?.Color == criteria.Color
				: Gradient.Equals(criteria.Gradient);
		}

		/// <summary>
		/// Grid placement starts at row 0, column 0, spanning one cell.
		/// </summary>
		private int _row = 0;
		public int Row { get { return _row; } set { if (value != _row) { _row = value; NotifyPropertyChanged("Row"); } } }
		private int _col = 0;
		public int Col { get { return _col; } set { if (value != _col) { _col = value; NotifyPropertyChanged("Col"); } } }
		private int _rowSpan = 1;
		public int RowSpan { get { return _rowSpan; } set { if (value != _rowSpan) { _rowSpan = value; NotifyPropertyChanged("RowSpan"); } } }
		private int _colSpan = 1;
		public int ColSpan { get { return _colSpan; } set { if (value != _colSpan) { _colSpan = value; NotifyPropertyChanged("ColSpan"); } } }

		public event PropertyChangedEventHandler PropertyChanged;
		protected void NotifyPropertyChanged(string property)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}
	}
}

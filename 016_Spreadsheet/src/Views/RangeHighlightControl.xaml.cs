/*
 * User control holding four dependency properties: an untyped items source (default null), outline
 * and fill brushes (both default transparent) and an outline thickness (default 1 on every side).
 * The CLR properties only wrap GetValue and SetValue, so values from styles, bindings or code all
 * pass through the registered properties.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Spreadsheet.Views;

public partial class RangeHighlightControl : UserControl
{
	/// <summary>
	/// Registered as plain IEnumerable with no change callback, so any collection can be assigned
	/// and nothing here reacts when it changes.
	/// </summary>
	public static readonly DependencyProperty ItemsSourceProperty
		= DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RangeHighlightControl), new PropertyMetadata(null));

	public static readonly DependencyProperty OutlineBrushProperty =
		DependencyProperty.Register("OutlineBrush", typeof(Brush), typeof(RangeHighlightControl),
			new PropertyMetadata(Brushes.Transparent));

	public static readonly DependencyProperty FillBrushProperty =
		DependencyProperty.Register("FillBrush", typeof(Brush), typeof(RangeHighlightControl),
			new PropertyMetadata(Brushes.Transparent));

	public static readonly DependencyProperty OutlineThicknessProperty =
		DependencyProperty.Register("OutlineThickness", typeof(Thickness), typeof(RangeHighlightControl),
			new PropertyMetadata(new Thickness(1)));

	public RangeHighlightControl()
	{
		InitializeComponent();
	}

	public IEnumerable ItemsSource
	{
		get => (IEnumerable)GetValue(ItemsSourceProperty);
		set => SetValue(ItemsSourceProperty, value);
	}

	public Brush OutlineBrush
	{
		get => (Brush)GetValue(OutlineBrushProperty);
		set => SetValue(OutlineBrushProperty, value);
	}

	public Brush FillBrush
	{
		get => (Brush)GetValue(FillBrushProperty);
		set => SetValue(FillBrushProperty, value);
	}

	public Thickness OutlineThickness
	{
		get => (Thickness)GetValue(OutlineThicknessProperty);
		set => SetValue(OutlineThicknessProperty, value);
	}
}

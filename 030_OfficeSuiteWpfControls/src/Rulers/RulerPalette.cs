/*
 * A Freezable set of pens and brushes used to draw a ruler. Each one is a dependency property, so
 * styles and resources can supply it. None of them registers a default value, so an unset entry
 * reads as null. CreateInstanceCore lets Freezable cloning and freezing build new palettes.
 */
using System.Windows;
using System.Windows.Media;

namespace OfficeSuite.Wpf.Controls.Rulers;

public class RulerPalette : Freezable
{
	public static readonly DependencyProperty InnerMarksPenProperty =
		DependencyProperty.Register("InnerMarksPen", typeof(Pen), typeof(RulerPalette));

	public Pen InnerMarksPen
	{
		get { return (Pen)GetValue(InnerMarksPenProperty); }
		set { SetValue(InnerMarksPenProperty, value); }
	}

	public static readonly DependencyProperty InnerMarksNumberPenProperty =
		DependencyProperty.Register("InnerMarksNumberPen", typeof(Pen), typeof(RulerPalette));

	public Pen InnerMarksNumberPen
	{
		get { return (Pen)GetValue(InnerMarksNumberPenProperty); }
		set { SetValue(InnerMarksNumberPenProperty, value); }
	}

	/// <summary>
	/// The registered name is "NumbersBrush", matching the CLR property rather than this field.
	/// XAML, bindings and styles must use that name.
	/// </summary>
	public static readonly DependencyProperty NumberMarksBrushProperty =
		DependencyProperty.Register("NumbersBrush", typeof(Brush), typeof(RulerPalette));

	public Brush NumbersBrush
	{
		get { return (Brush)GetValue(NumberMarksBrushProperty); }
		set { SetValue(NumberMarksBrushProperty, value); }
	}

	/// <summary>
	/// Registered as "WholeRulerBorderPen", the name the CLR property uses.
	/// </summary>
	public static readonly DependencyProperty BorderPenProperty =
		DependencyProperty.Register("WholeRulerBorderPen", typeof(Pen), typeof(RulerPalette));

	public Pen WholeRulerBorderPen
	{
		get { return (Pen)GetValue(BorderPenProperty); }
		set { SetValue(BorderPenProperty, value); }
	}

	/// <summary>
	/// Registered as "ArrowBorderPen", so bindings refer to that name and not to ArrowsPen.
	/// </summary>
	public static readonly DependencyProperty ArrowsPenProperty =
		DependencyProperty.Register("ArrowBorderPen", typeof(Pen), typeof(RulerPalette));

	public Pen ArrowBorderPen
	{
		get { return (Pen)GetValue(ArrowsPenProperty); }
		set { SetValue(ArrowsPenProperty, value); }
	}

	public static readonly DependencyProperty ThumbBorderPenProperty =
		DependencyProperty.Register("ThumbBorderPen", typeof(Pen), typeof(RulerPalette));

	public Pen ThumbBorderPen
	{
		get { return (Pen)GetValue(ThumbBorderPenProperty); }
		set { SetValue(ThumbBorderPenProperty, value); }
	}

	public static readonly DependencyProperty DeleteThumbPenProperty =
		DependencyProperty.Register("DeleteThumbPen", typeof(Pen), typeof(RulerPalette));

	public Pen DeleteThumbPen
	{
		get { return (Pen)GetValue(DeleteThumbPenProperty); }
		set { SetValue(DeleteThumbPenProperty, value); }
	}

	/// <summary>
	/// Registered as "InsideMarginsFillBrush". Because the type is SolidColorBrush, gradient or
	/// image brushes cannot be assigned.
	/// </summary>
	public static readonly DependencyProperty BrushWhiteFillProperty =
		DependencyProperty.Register("InsideMarginsFillBrush", typeof(SolidColorBrush), typeof(RulerPalette));

	public SolidColorBrush InsideMarginsFillBrush
	{
		get { return (SolidColorBrush)GetValue(BrushWhiteFillProperty); }
		set { SetValue(BrushWhiteFillProperty, value); }
	}

	/// <summary>
	/// Registered as "OutsideMarginsFillBrush" and limited to SolidColorBrush values.
	/// </summary>
	public static readonly DependencyProperty BrushDarkFillProperty =
		DependencyProperty.Register("OutsideMarginsFillBrush", typeof(SolidColorBrush), typeof(RulerPalette));

	public SolidColorBrush OutsideMarginsFillBrush
	{
		get { return (SolidColorBrush)GetValue(BrushDarkFillProperty); }
		set { SetValue(BrushDarkFillProperty, value); }
	}

	/// <summary>
	/// Registered as "ArrowFillBrush" and limited to SolidColorBrush values.
	/// </summary>
	public static readonly DependencyProperty BrushMoreDarkFillProperty =
		DependencyProperty.Register("ArrowFillBrush", typeof(SolidColorBrush), typeof(RulerPalette));

	public SolidColorBrush ArrowFillBrush
	{
		get { return (SolidColorBrush)GetValue(BrushMoreDarkFillProperty); }
		set { SetValue(BrushMoreDarkFillProperty, value); }
	}

	/// <summary>
	/// Registered as "ThumbFillBrush" and limited to SolidColorBrush values.
	/// </summary>
	public static readonly DependencyProperty BrushThumbFillProperty =
		DependencyProperty.Register("ThumbFillBrush", typeof(SolidColorBrush), typeof(RulerPalette));

	public SolidColorBrush ThumbFillBrush
	{
		get { return (SolidColorBrush)GetValue(BrushThumbFillProperty); }
		set { SetValue(BrushThumbFillProperty, value); }
	}

	/// <summary>
	/// Freezable's Clone calls this to get an empty instance and then copies the property values
	/// into it.
	/// </summary>
	protected override Freezable CreateInstanceCore()
	{
		return new RulerPalette();
	}
}

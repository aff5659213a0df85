/*
 * Hosts the shape size editor. Its attached SizeAndLayout property hands each new IShapeSheetEdit
 * to ShapePropertiesView.Enable, along with the content element and a factory that builds a
 * ShapeSizeViewModel.
 */
using System.Windows;
using MiraLor.Controls;
using MiraLor.ViewModels;
using MiraLor.Wpf;

namespace MiraLor.Controls;

/// <summary>
/// Interaction logic for ShapeSizePropertiesView.xaml
/// </summary>
public partial class ShapeSizePropertiesView
{
	public static readonly DependencyProperty SizeAndLayoutProperty =
		DependencyProperty.RegisterAttached(
			"SizeAndLayout",
			typeof(IShapeSheetEdit),
			ownerType: typeof(ShapeSizePropertiesView),
			defaultMetadata: new UIPropertyMetadata(OnSizeAndLayoutChanged));

	/// <summary>
	/// A non-matching obj yields a null content element, and a value that is not an IShapeSheetEdit
	/// yields a null source.
	/// </summary>
	private static void OnSizeAndLayoutChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) =>
		ShapePropertiesView.Enable<IShapeSheetEdit>(
			(obj as ShapeSizePropertiesView)?.ShapeSizePropertiesViewContent,
			args.NewValue as IShapeSheetEdit,
			impl => new ShapeSizeViewModel(impl));

	public static IShapeSheetEdit GetSizeAndLayout(DependencyObject obj) =>
		(IShapeSheetEdit)obj.GetValue(SizeAndLayoutProperty);

	public static void SetSizeAndLayout(DependencyObject obj, IShapeSheetEdit value) =>
		obj.SetValue(SizeAndLayoutProperty, value);

	public ShapeSizePropertiesView()
	{
		InitializeComponent();
	}
}

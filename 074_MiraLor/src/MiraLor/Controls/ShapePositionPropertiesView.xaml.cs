/*
 * Hosts the shape position editor and exposes an attached Position property of type
 * IShapeSheetEdit. Whenever that property changes, the new editor source is passed to
 * ShapePropertiesView.Enable together with the view's content element and a factory that wraps the
 * source in a ShapePositionViewModel.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using MiraLor.Controls;
using MiraLor.ViewModels;
using MiraLor.Wpf;
using MiraLor.Wpf.Controls;
using DocumentLibrary;
using OfficeSuite.Localization.Resources;

namespace MiraLor.Controls;

/// <summary>
/// Interaction logic for ShapePositionPropertiesView.xaml
/// </summary>
public partial class ShapePositionPropertiesView
{
	public static readonly DependencyProperty PisitionProperty =
		DependencyProperty.RegisterAttached(
			"Position",
			typeof(IShapeSheetEdit),
			ownerType: typeof(ShapePositionPropertiesView),
			defaultMetadata: new UIPropertyMetadata(OnPositionChanged));

	/// <summary>
	/// If obj is not a ShapePositionPropertiesView the content argument is null, and a value that
	/// is not an IShapeSheetEdit arrives as null.
	/// </summary>
	private static void OnPositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args) =>
		ShapePropertiesView.Enable<IShapeSheetEdit>(
			(obj as ShapePositionPropertiesView)?.ShapePositionPropertiesViewContent,
			args.NewValue as IShapeSheetEdit,
			impl => new ShapePositionViewModel(impl));

	public static IShapeSheetEdit GetPosition(DependencyObject obj) =>
		(IShapeSheetEdit)obj.GetValue(PisitionProperty);

	public static void SetPosition(DependencyObject obj, IShapeSheetEdit value) =>
		obj.SetValue(PisitionProperty, value);

	public ShapePositionPropertiesView()
	{
		InitializeComponent();
	}
}

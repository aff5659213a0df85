/*
 * Code-behind for a panel whose effects content is switched on or off by an attached Effects
 * property. When that property changes, the callback passes the new ShapeEffectsViewModel and the
 * control's EffectsContent element to ShapePropertiesView.Enable.
 */
using MiraLor.Controls;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls
{
	public partial class EffectsPropertiesView : UserControl
	{
		public static readonly DependencyProperty EffectsProperty = DependencyProperty.RegisterAttached("Effects",
			typeof(ShapeEffectsViewModel), typeof(EffectsPropertiesView), new UIPropertyMetadata(OnEffectsChanged));

		/// <summary>
		/// Runs on every change of the Effects value, including a change to null.
		/// </summary>
		private static void OnEffectsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			var control = (obj as EffectsPropertiesView);
			// If the property is set on some other element, control is null and Enable receives
			// null content.
			ShapePropertiesView.Enable(control?.EffectsContent, args.NewValue as ShapeEffectsViewModel);
		}

		public static ShapeEffectsViewModel GetEffects(DependencyObject obj)
		{
			return obj.GetValue(EffectsProperty) as ShapeEffectsViewModel;
		}

		public static void SetEffects(DependencyObject obj, ShapeEffectsViewModel value)
		{
			obj.SetValue(EffectsProperty, value);
		}

		public EffectsPropertiesView()
		{
			InitializeComponent();
		}
	}
}

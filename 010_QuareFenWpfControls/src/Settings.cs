/*
 * A lookless settings control exposing a category collection, the selected category and an item
 * template as dependency properties, all defaulting to null. When its template is applied it looks
 * up two named parts, a category selector and a content host.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace QuareFen.Wpf.Controls
{
	public class Settings : Control
	{
		public static readonly DependencyProperty CategoriesProperty =
			DependencyProperty.Register( nameof( Categories ), typeof(ICollection), typeof(Settings), new PropertyMetadata( null ) );

		/// <summary>
		/// Typed as object and not checked against Categories, so any value may be set.
		/// </summary>
		public static readonly DependencyProperty SelectedCategoryProperty =
			DependencyProperty.Register( nameof( SelectedCategory ), typeof(object), typeof(Settings), new PropertyMetadata( null ) );

		public ICollection Categories
		{
			get { return (ICollection)GetValue( CategoriesProperty ); }
			set { SetValue( CategoriesProperty, value ); }
		}

		public object SelectedCategory
		{
			get { return GetValue( SelectedCategoryProperty ); }
			set { SetValue( SelectedCategoryProperty, value ); }
		}

		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue( ItemTemplateProperty ); }
			set { SetValue( ItemTemplateProperty, value ); }
		}

		public static readonly DependencyProperty ItemTemplateProperty =
			DependencyProperty.Register( nameof( ItemTemplate ), typeof(DataTemplate), typeof(Settings), new PropertyMetadata( null ) );

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// GetTemplateChild yields null when the template lacks the part, and the cast passes
			// that null through; a part of another type throws InvalidCastException.
			categoriesSelector = (Selector)GetTemplateChild("PART_CategorySelector");
			contentControl = (ContentControl)GetTemplateChild("PART_SettingsView");
		}

		/// <summary>
		/// Both stay null until OnApplyTemplate has run.
		/// </summary>
		private Selector categoriesSelector;
		private ContentControl contentControl;
	}
}

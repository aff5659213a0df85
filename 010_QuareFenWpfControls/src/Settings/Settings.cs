/*
 * Settings page whose template supplies a category ListBox and a ContentControl. Choosing a
 * category puts the selected item itself into the content area. On load, SelectedCategory is
 * pushed into the list's selection, which relies on OnApplyTemplate having already stored both
 * parts.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls.Settings
{
	public class Settings : Control
	{
		private ListBox categoriesListBox;
		private ContentControl contentControl;

		public static readonly DependencyProperty CategoriesProperty = DependencyProperty.Register(
			nameof(Categories),
			typeof(IEnumerable),
			typeof(Settings),
			new PropertyMetadata(default));

		public static readonly DependencyProperty SelectedCategoryProperty = DependencyProperty.Register(
			nameof(SelectedCategory),
			typeof(object),
			typeof(Settings),
			new PropertyMetadata(default));

		public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
			nameof(ItemTemplate),
			typeof(DataTemplate),
			typeof(Settings),
			new PropertyMetadata(default));
		public Settings()
		{
			Loaded += Settings_Loaded;
		}

		public IEnumerable Categories
		{
			get => (IEnumerable)GetValue(CategoriesProperty);
			set => SetValue(CategoriesProperty, value);
		}

		public object SelectedCategory
		{
			get => GetValue(SelectedCategoryProperty);
			set => SetValue(SelectedCategoryProperty, value);
		}

		public DataTemplate ItemTemplate
		{
			get => (DataTemplate)GetValue(ItemTemplateProperty);
			set => SetValue(ItemTemplateProperty, value);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The template must contain a ListBox named PART_CategoryListBox; if that part is
			// missing, this is null and the subscription below throws.
			categoriesListBox = (ListBox)GetTemplateChild("PART_CategoryListBox");
			categoriesListBox.SelectionChanged += CategoriesListBox_SelectionChanged;            

			contentControl = (ContentControl)GetTemplateChild("PART_SettingsView");
		}

		private void CategoriesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The category object itself becomes the displayed content; no separate view lookup
			// happens here.
			contentControl.Content = categoriesListBox.SelectedItem;
		}

		private void Settings_Loaded(object sender, RoutedEventArgs e)
		{
			// Copied once at load. When this changes the selection, SelectionChanged fires and
			// fills the content area.
			categoriesListBox.SelectedItem = SelectedCategory;
		}
	}
}

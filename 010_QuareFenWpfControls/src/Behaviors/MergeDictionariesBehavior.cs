/*
 * Attached list of resource dictionary URIs, merged into an element's Resources once the element
 * loads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace QuareFen.Wpf.Controls.Behaviors
{
	public class MergeDictionariesBehavior
	{
		public static readonly DependencyProperty ResourcePathsProperty =
			DependencyProperty.RegisterAttached(
				"ResourcePaths",
				typeof(IEnumerable<string>),
				typeof(MergeDictionariesBehavior),
				new PropertyMetadata(OnResourcePathsChanged));

		public static IEnumerable<string> GetResourcePaths(DependencyObject obj)
		{
			return (IEnumerable<string>)obj.GetValue(ResourcePathsProperty);
		}

		public static void SetResourcePaths(DependencyObject obj, IEnumerable value)
		{
			obj.SetValue(ResourcePathsProperty, value);
		}

		/// <summary>
		/// Only a non-null string sequence set on a FrameworkElement schedules the merge, and the
		/// merge waits for Loaded rather than happening at once.
		/// </summary>
		private static void OnResourcePathsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (e.NewValue is IEnumerable<string>
				&& d is FrameworkElement element)
			{
				element.Loaded += Element_Loaded;
			}
		}

		/// <summary>
		/// The handler removes itself, so each subscription merges once. It reads the paths at load
		/// time, so the value current at load is the one merged, and a null value merges nothing.
		/// </summary>
		private static void Element_Loaded(object sender, RoutedEventArgs e)
		{
			var element = sender as FrameworkElement;
			element.Loaded -= Element_Loaded;

			var dictPaths = (IEnumerable<string>)element.GetValue(ResourcePathsProperty);
			foreach (var path in dictPaths ?? new string[0])
			{
				var dict = new ResourceDictionary();
				// Each path may be an absolute or a relative URI.
				dict.Source = new System.Uri(path, System.UriKind.RelativeOrAbsolute);
				// Dictionaries are appended in path order, so for a duplicate key the later path
				// wins.
				element.Resources.MergedDictionaries.Add(dict);
			}
		}
	}
}

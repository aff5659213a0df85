/*
 * Indents tree view items by their nesting level. The converter takes a TreeViewItem and counts
 * its TreeViewItem ancestors in the visual tree through the extension methods. It then returns a
 * left-only Thickness of Length times that depth.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace OfficeSuite.Mail.Themes.Ocean.Code
{
    public static class TreeViewItemExtensions
    {
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            // The loop body returns on its first pass, so it acts as an if. Depth grows by one per
            // recursive call up the tree, so a grandchild of a root item yields 2.
            while ((parent = GetParent(item)) != null)
                return GetDepth(parent) + 1;
            return 0;
        }

        private static TreeViewItem GetParent(TreeViewItem item)
        {
            var parent = VisualTreeHelper.GetParent(item);
            // The walk skips intermediate visuals and stops at the nearest TreeViewItem or
            // TreeView. Reaching the TreeView yields null, which marks the root level.
            while (parent != null && !(parent is TreeViewItem || parent is TreeView))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as TreeViewItem;
        }
    }

    /// <summary>
    /// Converter that controls the indentation of child tasks.
    /// </summary>
    public class LeftOffsetModifierConverter : IValueConverter
    {
        public double Length { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TreeViewItem item = value as TreeViewItem;

            if (item == null)
            {
                // Anything other than a TreeViewItem gets no indentation.
                return new Thickness(0);
            }

            return new Thickness(this.Length * item.GetDepth(), 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //this is only for one way binding
            throw new NotSupportedException();
        }
    }
}

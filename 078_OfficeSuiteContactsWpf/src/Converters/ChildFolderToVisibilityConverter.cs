/*
 * Hides account root folder nodes in a tree and shows every other value, by passing the node's
 * root flag through WPF's BooleanToVisibilityConverter and inverting the result.
 */
namespace OfficeSuite.Contacts.Wpf.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using OfficeSuite.Contacts.Wpf.Controls.TreeView;

    /// <summary>
    /// The converter that can be used for showing an item based on value.
    /// </summary>
    public class ChildFolderToVisibilityConverter : IValueConverter
    {
        #region Fields

        /// <summary>
        /// One stock converter per instance; it maps true to Visible and false or null to
        /// Collapsed.
        /// </summary>
        private readonly BooleanToVisibilityConverter straightConverter = new BooleanToVisibilityConverter();

        #endregion

        #region Public Methods and Operators

        /// <inheritdoc />
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ContactsAccountItemNode node)
            {
                var converted = straightConverter.Convert(node.ViewModel?.IsRoot, targetType, parameter, culture);
                // The result is inverted, so a root node (IsRoot true) comes back Collapsed, while
                // a non-root node, or one with no view model, comes back Visible.
                return ((Visibility)converted).Equals(Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
            }

            return Visibility.Visible;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}

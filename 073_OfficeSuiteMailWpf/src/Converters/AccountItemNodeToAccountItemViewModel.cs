/*
 * Converts only from view to source: the forward conversion returns Binding.DoNothing, leaving the
 * target unchanged, and ConvertBack unwraps a MailAccountItemNode into its Model, returning null
 * for any other value.
 */
using OfficeSuite.Mail.Wpf.Controls.TreeView;
using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Mail.Wpf.Converters
{
    public class AccountItemNodeToAccountItemViewModel : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is MailAccountItemNode node)
            {
                return node.Model;
            }

            return null;
        }
    }
}

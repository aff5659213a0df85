/*
 * A converter whose ConvertBack throws NotImplementedException. It can serve only one-way
 * bindings, because a write-back from the target would throw.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QuareFen.Localization.Resources;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.App.Wizard.Converters
{
    public partial class ServerProviderTypeToStringConverter : IValueConverter
    {
        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

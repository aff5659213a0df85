/*
 * Returns Collapsed for the recipient that is the final item of the bound recipient sequence and
 * Visible for every other one. It also returns Visible when the inputs are not exactly two values
 * of the expected types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Organizer.Wpf.Converters {
	public class IsLastRecipientToVisibilityConverter : IMultiValueConverter {

		public object Convert (object [] values, Type targetType, object parameter, CultureInfo culture)
		{
			var returnVisibility = System.Windows.Visibility.Visible;

			if (values != null && values.Length == 2) {
				var recipients = values [0] as IEnumerable<RecipientViewModel>;
				if (recipients != null) {
					var targetRecipient = values [1] as RecipientViewModel;
					if (targetRecipient != null) {
						// Last throws InvalidOperationException if the recipient sequence is
						// empty.
						var lastRecipient = recipients.Last ();
						if (lastRecipient == targetRecipient) {
							returnVisibility = Visibility.Collapsed;
						}
					}
				}
			}

			return returnVisibility;
		}

		public object [] ConvertBack (object value, Type [] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException ();
		}
	}
}

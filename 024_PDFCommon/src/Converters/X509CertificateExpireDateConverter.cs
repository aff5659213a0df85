/*
 * Shows a certificate's expiration date without the time, cutting the local-time string at its
 * first space. Values that are not certificates give null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Security.Cryptography.X509Certificates;

namespace PDFCommon.Converters
{
    public class X509CertificateExpireDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is X509Certificate2 cer))
            {
                return null;
            }

            string dateString = cer.GetExpirationDateString();
            int indexOfFirstSpace = dateString.IndexOf(' ');
            // A string with no space, or with a space only at index 0, is kept whole.
            if (indexOfFirstSpace > 0)
            {
                dateString = dateString.Remove(indexOfFirstSpace);
            }

            return dateString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Multi-binding converter that reports whether the gesture mode given as the converter parameter
 * should show as active. The first bound value is the current touch mode. The result is true only
 * when that mode matches the parameter (or differs from it, when EqualToParameter is false) and
 * every further bound value is a bool false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PDFCommon.Converters
{
    public class ActiveTouchModeConverter : IMultiValueConverter
    {
        /// <summary>
        /// Defaults to true; set it to false to invert the mode comparison.
        /// </summary>
        public bool EqualToParameter { get; set; } = true;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values[0] == DependencyProperty.UnsetValue)
                {
                    return false;
                }

                var activeTouchMode = (PDF.Controls.DocumentViewTouchMode)values[0];
                var gestureMode = (PDF.Controls.DocumentViewTouchMode)parameter;

                if (EqualToParameter)
                {
                    if (activeTouchMode != gestureMode)
                    {
                        return false;
                    }
                }
                else
                {
                    if (activeTouchMode == gestureMode)
                    {
                        return false;
                    }
                }

                // Any extra value that is unset or true suppresses the result; for example, values
                // {mode, false, true} give false.
                for (var i = 1; i < values.Length; i++)
                {
                    if (values[i] == DependencyProperty.UnsetValue)
                    {
                        return false;
                    }

                    if ((bool)values[i])
                    {
                        return false;
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

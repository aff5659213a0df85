/*
 * Tells whether the selected annotation is among the annotation flags passed as the parameter, and
 * only while the enabling flag is true.
 */
using MiraLor.Utils.ValueConverters;
using PDF.Controls.Annotations;
using System;
using System.Globalization;
using System.Windows;

namespace PDFCommon.Converters
{
    public class SelectedAnnotationToBoolMultiConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
            {
                var isEnabled = (bool)values[0];
                var selectedAnnotation = (Annotation)values[1];

                bool isSelected;

                // Annotation.None, a disabled flag, or a parameter that is not an Annotation all
                // give false.
                if (isEnabled && selectedAnnotation != Annotation.None && parameter is Annotation converterParameter)
                {
                    // HasFlag needs every bit of the selected annotation in the parameter. E.g. a
                    // parameter combining two kinds is true for either kind alone.
                    isSelected = converterParameter.HasFlag(selectedAnnotation);
                }
                else
                {
                    isSelected = false;
                }

                return isSelected;
            }

            return false;
        }
    }
}

/*
 * Returns true when selection mode is on, some annotation is selected, and the Annotation
 * parameter has every flag of the selected value. A parameter of A|B matches a selection of A but
 * not A|C. Unset inputs or a non-Annotation parameter give false.
 */
using System;
using System.Globalization;
using System.Windows;
using MiraLor.Utils.ValueConverters;

namespace PDFCommon.Converters
{
    public class SelectedAnnotationToBoolMultiConverter : BaseMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue
                && values[1] != DependencyProperty.UnsetValue)
            {
                var isSelectionMode = (bool)values[0];
                var selectedAnnotations = (Annotation)values[1];

                var isSelected = isSelectionMode
                                 && selectedAnnotations != Annotation.None
                                 && parameter is Annotation annotationParam && annotationParam.HasFlag(selectedAnnotations);
                return isSelected;
            }

            return false;
        }
    }
}

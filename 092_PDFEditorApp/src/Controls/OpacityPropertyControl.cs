/*
 * Holds an annotation opacity as a byte dependency property, so the value ranges from 0 to 255; it
 * defaults to 0 and has no logic of its own.
 */
using System.Windows;

namespace PDFEditorApp.Controls
{
    public class OpacityPropertyControl : AnnotationPropertyControlBase
    {
        public byte Value
        {
            get => (byte)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(byte), typeof(OpacityPropertyControl));
    }
}

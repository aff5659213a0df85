/*
 * Subclasses the WPF MultiBinding so that child bindings can be passed as constructor arguments,
 * which XAML markup-extension syntax supplies positionally. Each public overload packs its one to
 * twelve arguments into an array and forwards them to the internal constructor. That constructor
 * appends them to Bindings in argument order and then runs the design-mode converter check. When
 * the code runs inside the designer, a multibinding that has no converter at construction receives
 * a placeholder converter. The placeholder only lets the binding be accepted and throws if it is
 * ever asked to convert.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Framework.Wpf.MarkupExtensions;

public class MultiBinding : System.Windows.Data.MultiBinding
{
    /// <summary>
    /// Bindings are appended in argument order, so the converter's values array matches positions:
    /// with (b1, b2), values[0] comes from b1 and values[1] from b2.
    /// </summary>
    internal MultiBinding(params System.Windows.Data.BindingBase[] bindings)
    {
        foreach (var binding in bindings)
        {
            Bindings.Add(binding);
        }

        // This runs inside the constructor, before XAML assigns any named properties, so Converter
        // is normally still null here. A Converter given later in markup simply replaces the
        // placeholder.
        CheckConverter();
    }

    /// <summary>
    /// XAML matches positional markup-extension arguments to a constructor with the same parameter
    /// count, so each count from one to twelve has its own overload. Thirteen or more positional
    /// bindings have no matching constructor.
    /// </summary>
    public MultiBinding(System.Windows.Data.BindingBase b1) : this(new[] { b1 })
    {
    }

    public MultiBinding(System.Windows.Data.BindingBase b1, System.Windows.Data.BindingBase b2) : this(new[] { b1, b2 })
    {
    }

    public MultiBinding(System.Windows.Data.BindingBase b1, System.Windows.Data.BindingBase b2,
        System.Windows.Data.BindingBase b3) : this(new[] { b1, b2, b3 })
    {
    }

    public MultiBinding(System.Windows.Data.BindingBase b1, System.Windows.Data.BindingBase b2,
        System.Windows.Data.BindingBase b3, System.Windows.Data.BindingBase b4) : this(new[] { b1, b2, b3, b4 })
    {
    }

    public MultiBinding(System.Windows.Data.BindingBase b1, System.Windows.Data.BindingBase b2,
        System.Windows.Data.BindingBase b3, System.Windows.Data.BindingBase b4,
        System.Windows.Data.BindingBase b5) : this(new[] { b1, b2, b3, b4, b5 })
    {
    }

    public MultiBinding(System.Windows.Data.BindingBase b1, System.Windows.Data.BindingBase b2,
        System.Windows.Data.BindingBase b3, System.Windows.Data.BindingBase b4,
        System.Windows.Data.BindingBase b5, System.Windows.Data.BindingBase b6) : this(new[] { b1, b2, b3, b4, b5, b6 }
        )
    {
    }

    public MultiBinding(System.Windows.Data.BindingBase b1, System.Windows.Data.BindingBase b2,
        System.Windows.Data.BindingBase b3, System.Windows.Data.BindingBase b4,
        System.Windows.Data.BindingBase b5, System.Windows.Data.BindingBase b6,
        System.Windows.Data.BindingBase b7) : this(new[] { b1, b2, b3, b4, b5, b6, b7 })
    {
    }

    public MultiBinding(System.Windows.Data.BindingBase b1, System.Windows.Data.BindingBase b2,
        System.Windows.Data.BindingBase b3, System.Windows.Data.BindingBase b4,
        System.Windows.Data.BindingBase b5, System.Windows.Data.BindingBase b6,
        System.Windows.Data.BindingBase b7, System.Windows.Data.BindingBase b8) : this(new[]
        { b1, b2, b3, b4, b5, b6, b7, b8 })
    {
    }

    public MultiBinding(System.Windows.Data.BindingBase b1, System.Windows.Data.BindingBase b2,
        System.Windows.Data.BindingBase b3, System.Windows.Data.BindingBase b4,
        System.Windows.Data.BindingBase b5, System.Windows.Data.BindingBase b6,
        System.Windows.Data.BindingBase b7, System.Windows.Data.BindingBase b8,
        System.Windows.Data.BindingBase b9) : this(new[] { b1, b2, b3, b4, b5, b6, b7, b8, b9 })
    {
    }

    public MultiBinding(System.Windows.Data.BindingBase b1, System.Windows.Data.BindingBase b2,
        System.Windows.Data.BindingBase b3, System.Windows.Data.BindingBase b4,
        System.Windows.Data.BindingBase b5, System.Windows.Data.BindingBase b6,
        System.Windows.Data.BindingBase b7, System.Windows.Data.BindingBase b8,
        System.Windows.Data.BindingBase b9,
        System.Windows.Data.BindingBase b10) : this(new[] { b1, b2, b3, b4, b5, b6, b7, b8, b9, b10 })
    {
    }

    public MultiBinding(System.Windows.Data.BindingBase b1, System.Windows.Data.BindingBase b2,
        System.Windows.Data.BindingBase b3, System.Windows.Data.BindingBase b4,
        System.Windows.Data.BindingBase b5, System.Windows.Data.BindingBase b6,
        System.Windows.Data.BindingBase b7, System.Windows.Data.BindingBase b8,
        System.Windows.Data.BindingBase b9,
        System.Windows.Data.BindingBase b10, System.Windows.Data.BindingBase b11) : this(new[]
        { b1, b2, b3, b4, b5, b6, b7, b8, b9, b10, b11 })
    {
    }

    public MultiBinding(System.Windows.Data.BindingBase b1, System.Windows.Data.BindingBase b2,
        System.Windows.Data.BindingBase b3, System.Windows.Data.BindingBase b4,
        System.Windows.Data.BindingBase b5, System.Windows.Data.BindingBase b6,
        System.Windows.Data.BindingBase b7, System.Windows.Data.BindingBase b8,
        System.Windows.Data.BindingBase b9,
        System.Windows.Data.BindingBase b10, System.Windows.Data.BindingBase b11,
        System.Windows.Data.BindingBase b12) : this(new[] { b1, b2, b3, b4, b5, b6, b7, b8, b9, b10, b11, b12 })
    {
    }

    /// <summary>
    /// Design-mode only: gives a multibinding that has no converter a placeholder converter.
    /// </summary>
    private void CheckConverter()
    {
        // A throwaway DependencyObject is created only to read the design-mode attached property,
        // because no element is available here. At run time this is false and Converter is left
        // untouched.
        if (Converter == null && DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
        {
            Converter = new DummyConverter();
        }
    }

    /// <summary>
    /// Both directions throw NotSupportedException. The converter only has to exist, not work.
    /// </summary>
    private class DummyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}

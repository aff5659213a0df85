/*
 * Lets XAML set one side of a FrameworkElement's Margin through four attached double properties:
 * Left, Top, Right and Bottom. Each property's change callback passes the new value and a small
 * lambda to SetMargin. SetMargin copies the element's Thickness, overwrites that one side and
 * writes the whole Thickness back, so the other three sides keep their current values. The
 * attached values are not read back from Margin. A Margin set directly on the element is not
 * reflected in them, and only a change of an attached value moves it into Margin.
 */
using System.Windows;

namespace OfficeSuite.Framework.Wpf.Behaviors;

public class Margin
{
    /// <summary>
    /// Takes the Thickness by ref because Thickness is a struct. A plain Action would change a
    /// copy, and the new side value would be lost before SetMargin writes the margin back.
    /// </summary>
    private delegate void ActionRef1<T1, T2>(ref T1 arg1, T2 arg2);
    /// <summary>
    /// No default value is given, so the attached value starts at 0. The callback fires only on a
    /// change, so setting Left to 0 on a fresh element leaves Margin untouched.
    /// </summary>
    public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Margin), new UIPropertyMetadata(OnMarginLeftPropertyChanged));

    public static double GetLeft(FrameworkElement element) => (double)element.GetValue(LeftProperty);

    public static void SetLeft(FrameworkElement element, double value) => element.SetValue(LeftProperty, value);

    public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Margin), new UIPropertyMetadata(OnMarginTopPropertyChanged));

    public static double GetTop(FrameworkElement element) => (double)element.GetValue(TopProperty);

    public static void SetTop(FrameworkElement element, double value) => element.SetValue(TopProperty, value);

    public static readonly DependencyProperty RightProperty = DependencyProperty.RegisterAttached("Right", typeof(double), typeof(Margin), new UIPropertyMetadata(OnMarginRightPropertyChanged));

    public static double GetRight(FrameworkElement element) => (double)element.GetValue(RightProperty);

    public static void SetRight(FrameworkElement element, double value) => element.SetValue(RightProperty, value);

    public static readonly DependencyProperty BottomProperty = DependencyProperty.RegisterAttached("Bottom", typeof(double), typeof(Margin), new UIPropertyMetadata(OnMarginBottomPropertyChanged));

    public static double GetBottom(FrameworkElement element) => (double)element.GetValue(BottomProperty);

    public static void SetBottom(FrameworkElement element, double value) => element.SetValue(BottomProperty, value);

    /// <summary>
    /// Read-modify-write of the Margin struct. With a Margin of 4,4,4,4 and Left set to 10, the
    /// copy becomes 10,4,4,4 and is assigned back. Objects that are not a FrameworkElement are
    /// ignored.
    /// </summary>
    private static void SetMargin(DependencyObject obj, double newValue, ActionRef1<Thickness, double> setMargin)
    { 
        if (obj is FrameworkElement element)
        {
            var margin = element.Margin;
            setMargin(ref margin, newValue);
            element.Margin = margin;
        }
    }

    private static void OnMarginLeftPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        SetMargin(obj, (double)args.NewValue, (ref Thickness m, double v) => m.Left = v);
    }

    private static void OnMarginTopPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        SetMargin(obj, (double)args.NewValue, (ref Thickness m, double v) => m.Top = v);
    }

    private static void OnMarginRightPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        SetMargin(obj, (double)args.NewValue, (ref Thickness m, double v) => m.Right = v);
    }

    private static void OnMarginBottomPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        SetMargin(obj, (double)args.NewValue, (ref Thickness m, double v) => m.Bottom = v);
    }
}

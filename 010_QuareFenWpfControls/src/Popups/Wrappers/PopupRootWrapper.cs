/*
 * Reflection-based access to WPF's internal PopupRoot type. The static constructor resolves the
 * type and its AnimationOffset property, Child property and _adornerDecorator field once. Each
 * wrapper then reads or writes those members on the object it holds. The wrapper converts
 * implicitly to FrameworkElement, yielding null when the held object is not one.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Documents;

namespace QuareFen.Wpf.Controls.Popups.Wrappers;

internal class PopupRootWrapper
{
    private static readonly PropertyInfo AnimationOffsetPropertyInfo;
    private static readonly PropertyInfo ChildPropertyInfo;
    private static readonly FieldInfo _adornerDecoratorFieldInfo;

    internal static Type PopupRootType;

    private readonly object instance;
    private AdornerDecorator _adornerDecorator;

    static PopupRootWrapper()
    {
        PopupRootType = typeof (System.Windows.Controls.Primitives.Popup).Assembly.GetType("System.Windows.Controls.Primitives.PopupRoot")!;
        AnimationOffsetPropertyInfo = PopupRootType.GetProperty("AnimationOffset", BindingFlags.Instance | BindingFlags.NonPublic)!;
        ChildPropertyInfo = PopupRootType.GetProperty("Child", BindingFlags.Instance | BindingFlags.NonPublic)!;
        _adornerDecoratorFieldInfo = PopupRootType.GetField("_adornerDecorator", BindingFlags.Instance | BindingFlags.NonPublic)!;
    }
            
    public PopupRootWrapper(object instance)
    {
        this.instance = instance;
        // With a null instance the decorator stays null, so InvalidateMeasure does nothing.
        // Reading AnimationOffset or Child then fails, because instance members need a target.
        if (instance != null)
        {
            _adornerDecorator = (AdornerDecorator)_adornerDecoratorFieldInfo.GetValue(instance)!;
        }
    }

    public Vector AnimationOffset => (Vector)AnimationOffsetPropertyInfo.GetValue(instance)!;

    public UIElement Child
    {
        get => (UIElement)ChildPropertyInfo.GetValue(instance)!;
        set => ChildPropertyInfo.SetValue(instance, value);
    }

    public static implicit operator FrameworkElement(PopupRootWrapper popupRootWrapper) => popupRootWrapper.instance as FrameworkElement;

    /// <summary>
    /// Invalidates the popup root's inner adorner decorator rather than the root itself.
    /// </summary>
    public void InvalidateMeasure() =>  _adornerDecorator?.InvalidateMeasure();
}

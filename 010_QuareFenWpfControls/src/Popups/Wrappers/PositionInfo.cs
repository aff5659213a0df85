/*
 * Reflection-based view of Popup's nested PositionInfo type, exposing its public X, Y, ChildSize
 * and MouseRect fields. A wrapper either adopts an existing object or creates a fresh one. Setters
 * write into that held object, and Instance hands it back for reflective calls that expect the
 * original type.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace QuareFen.Wpf.Controls.Popups.Wrappers;
    
internal class PositionInfo
{
    private static readonly Type positionInfoType;

    private static readonly FieldInfo xFieldInfo;
    private static readonly FieldInfo yFieldInfo;
    private static readonly FieldInfo childSizeFieldInfo;
    private static readonly FieldInfo mouseRectFieldInfo;

    private readonly object instance;

    static PositionInfo()
    {
        positionInfoType = typeof (Popup).GetTypeInfo().GetDeclaredNestedType("PositionInfo")!;
        xFieldInfo = positionInfoType.GetField("X", BindingFlags.Instance | BindingFlags.Public)!;
        yFieldInfo = positionInfoType.GetField("Y", BindingFlags.Instance | BindingFlags.Public)!;
        childSizeFieldInfo = positionInfoType.GetField("ChildSize", BindingFlags.Instance | BindingFlags.Public)!;
        mouseRectFieldInfo = positionInfoType.GetField("MouseRect", BindingFlags.Instance | BindingFlags.Public)!;
    }

    public PositionInfo(object instance)
    {
        this.instance = instance;
    }

    /// <summary>
    /// Creates a new, default-initialized object of the nested type through its parameterless
    /// constructor.
    /// </summary>
    public PositionInfo()
    {
        instance = Activator.CreateInstance(positionInfoType);
    }

    public int X
    {
        get => (int)xFieldInfo.GetValue(instance)!;
        set => xFieldInfo.SetValue(instance, value);
    }

    public int Y
    {
        get => (int)yFieldInfo.GetValue(instance)!;
        set => yFieldInfo.SetValue(instance, value);
    }

    public Size ChildSize
    {
        get => (Size)childSizeFieldInfo.GetValue(instance)!;
        set => childSizeFieldInfo.SetValue(instance, value);
    }

    public Rect MouseRect
    {
        get => (Rect)mouseRectFieldInfo.GetValue(instance)!;
        set => mouseRectFieldInfo.SetValue(instance, value);
    }

    /// <summary>
    /// Returns the held object itself, so values written through the setters are visible to whoever
    /// receives it.
    /// </summary>
    public object Instance => instance;
}

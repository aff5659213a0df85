/*
 * A generic base that reads fill state from the typed editor of an IShapeGenericEdit<T>. When no
 * editor is present it returns false or FillType.MIN_VALUE, and it lets a getter run only for the
 * listed fill types.
 */
using System;
using DocumentLibrary;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using Prism.Mvvm;

namespace MiraLor.Controls;

public abstract class BaseShapePropertiesViewModel<T> : ShapeSheetPropertiesViewModel<IShapeGenericEdit<T>>
    where T : IShapeEditor
{
    public T? IShapeEditor => Implementer is null ? default : Implementer.IShapeEditor;

    public BaseShapePropertiesViewModel(IShapeGenericEdit<T> implementer) : base(implementer)
    {
    }

    public bool SupportsFill => IShapeEditor?.supportsFill() == true;

    public bool SupportsNoFill => IShapeEditor?.supportsNoFill() == true;

    public FillType FillType => IShapeEditor?.getFillType() ?? FillType.MIN_VALUE;

    /// <summary>
    /// This is true only when the editor reports no group fill and the selection shares one kind of
    /// fill; a null editor gives false.
    /// </summary>
    public bool SelectionHasSameKindOfFill => IShapeEditor?.hasGroupFill() == false && IShapeEditor?.selectionHasSameKindOfFill() == true;

    protected R? GetShapeFillProperty<R>(Func<R> getter, params FillType[] types)
    {
        if (CheckImplementer(types))
        {
            return getter();
        }
        return default;
    }

    protected void SetShapeFillProperty(Action setter, bool commit)
    {
        SetShapeProperty(() =>
                {
                    setter();
                    // FillType is notified after the setter, inside SetShapeProperty, so bindings
                    // read the changed value.
                    NotifyPropertyChanged(nameof(FillType));
                    return 0;
                }, commit);
    }

    /// <summary>
    /// An empty list matches any fill type, and null matches none because it is searched as an
    /// empty array. For example, {FILL_SOLID} passes only while FillType is FILL_SOLID.
    /// </summary>
    private bool CheckImplementer(params FillType[]? types)
    {
        if (types?.Length == 0)
        {
            return true;
        }

        return Array.IndexOf(types ?? [], FillType) != -1;
    }
}

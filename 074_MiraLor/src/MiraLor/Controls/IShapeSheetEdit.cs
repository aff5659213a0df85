/*
 * Sheet-backed shape editing, built on a base contract that every generic shape editor shares.
 */
using System;
using DocumentLibrary;

namespace MiraLor.Controls;

public interface IShapeSheetEdit : IShapeGenericEditBase
{
    public ShapesSheetEditor SheetEditor { get; }
}

public interface IShapeGenericEditBase
{
    R ChangeShape<R>(Func<R> changeFunc);
    /// <summary>
    /// Paired conversions between MiraLor.ColorItem and DrawMLColor, one for each direction.
    /// </summary>
    MiraLor.ColorItem ToColorItem(DrawMLColor drawMLColor);
    DrawMLColor ToDrawMLColor(MiraLor.ColorItem colorItem);
    ThemeColorsViewModel ThemeColorsViewModel { get; }
    void CommitChange();
}

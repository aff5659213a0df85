/*
 * Text editing contract exposing the sheet editor, theme colors and two-way color conversion; the
 * shape variant adds an integer index.
 */
using DocumentLibrary;

namespace TextEditing;

public interface ICommonTextEditor
{
    public DocumentLibrary.ShapesSheetEditor ShapesSheetEditor { get; }
	MiraLor.ColorItem ToColorItem(DrawMLColor c);
	DrawMLColor ToDrawMLColor(MiraLor.ColorItem colorItem);

    MiraLor.Controls.ThemeColorsViewModel ThemeColorsViewModel { get; }
}

public interface ICommonShapeEditor : ICommonTextEditor
{
    int Idx { get; }
}

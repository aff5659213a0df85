/*
 * Defines what the shape property view models need from their host: running and committing shape
 * changes, converting palette and DrawML colors, and listing palette colors.
 */
using System;
using System.Collections.Generic;

namespace MiraLor.Controls {
    public interface IShapeEdit {
        DocumentLibrary.IShapeEditor IShapeEditor { get; }

        R ChangeShape<R>(Func<R> changeFunc);
        void CommitChange();
        ColorItem ToColorItem(DocumentLibrary.DrawMLColor drawMLColor);
        DocumentLibrary.DrawMLColor ToDrawMLColor(ColorItem colorItem);
        IEnumerable<ColorItem> HeaderPaletteColors { get; }
        IEnumerable<ColorItem> MainPaletteColors { get; }
    }
}

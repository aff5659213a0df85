using DocumentLibrary;

namespace MiraLor.Controls;

/// <summary>
/// A fill panel's editor: the shape editor whose fill it reads and sets.
/// </summary>
public interface IShapeFillEdit : IShapeGenericEdit<IShapeEditor>
{
}

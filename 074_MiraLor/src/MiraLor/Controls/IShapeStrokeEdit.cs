using DocumentLibrary;

namespace MiraLor.Controls;

/// <summary>
/// An outline panel's editor: the line editor whose stroke it reads and sets.
/// </summary>
public interface IShapeStrokeEdit : IShapeGenericEdit<IShapeLineEditor>
{
}

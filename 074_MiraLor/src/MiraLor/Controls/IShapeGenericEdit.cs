/*
 * Shape edit contract typed to one specific DocumentLibrary.IShapeEditor implementation.
 */
namespace MiraLor.Controls;

public interface IShapeGenericEdit<T> : IShapeGenericEditBase
    where T: DocumentLibrary.IShapeEditor
{
    T IShapeEditor { get; }
}

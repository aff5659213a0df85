/*
 * Carries the shape type a gallery picked and whether it should be inserted at once.
 */
namespace MiraLor.Controls;

using DocumentLibrary;

using System;

public sealed class InsertAutoShapeEventArgs(ShapeType type, bool immediately) : EventArgs
{
    public ShapeType ShapeType { get; } = type;
    public bool Immediately { get; } = immediately;
}

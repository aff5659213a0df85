using MiraLor.Controls;

namespace PowerPoint
{
    /// <summary>
    /// A slide layout of the new-slide and layout menus (PowerPointViewModel.LayoutGroups): its id (ItemID), name and
    /// picture, as the shapes galleries' ShapeInfoWin holds a shape.
    /// </summary>
    public sealed class LayoutInfoWin : ThumbnailInfoViewModel<int>
    {
    }
}

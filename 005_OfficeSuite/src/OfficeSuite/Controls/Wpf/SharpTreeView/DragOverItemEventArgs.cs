using System;

namespace OfficeSuite.Controls.Wpf.SharpTreeView
{
    public delegate void DragOverItemHandler(object sender, DragOverItemEventArgs e);

    /// <summary>The item of a SharpTreeView that a drag has entered or left.</summary>
    public class DragOverItemEventArgs : EventArgs
    {
        public DragOverItemEventArgs(SharpTreeViewItem dragOverItem)
        {
            DragOverItem = dragOverItem;
        }

        public SharpTreeViewItem DragOverItem { get; }
    }
}

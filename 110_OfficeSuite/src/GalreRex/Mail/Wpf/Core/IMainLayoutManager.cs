/*
 * Contract that MainLayoutManagerBehavior fills in. Its attached properties set the grid rows,
 * columns and container, and splitter thumbs report their drags with their element type through
 * OnGridSplitterDrag.
 */
namespace GalreRex.Mail.Wpf.Core
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    public interface IMainLayoutManager
    {
        ColumnDefinition LeftColumn { get; set; }

        ColumnDefinition RightColumn { get; set; }

        ColumnDefinition MiddleColumn { get; set; }

        RowDefinition TopRow { get; set; }

        RowDefinition BottomRow { get; set; }

        FrameworkElement LayoutContainer { get; set; }

        void OnGridSplitterDrag(MainLayoutElementType layoutElementType,DragDeltaEventArgs e);

        void RestoreLayout();
    }
}

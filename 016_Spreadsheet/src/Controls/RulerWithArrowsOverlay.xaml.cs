/*
 * Shows a row of draggable arrows over a ruler and turns mouse and keyboard actions on them into
 * calls to two bindable commands. Clicking the ruler runs AddBreakCommand with the click position
 * converted by ruler.AsCharPos. Pressing an arrow records its index in r1.Items and captures the
 * mouse. Moves then place the arrow at the snapped position, kept between its neighbours. Release
 * either deletes a break, when the arrow lands on a neighbour, or selects the arrow. A selected
 * arrow is removed with Delete, and any arrow by double-click.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for RulerWithArrowsOverlay.xaml
    /// </summary>
    public partial class RulerWithArrowsOverlay : UserControl
    {
        public static readonly DependencyProperty AddBreakCommandProperty
            = DependencyProperty.Register(nameof(AddBreakCommand), typeof(ICommand), typeof(RulerWithArrowsOverlay), new FrameworkPropertyMetadata(null));

        [Bindable(true)]
        public ICommand AddBreakCommand
        {
            get { return (ICommand)GetValue(AddBreakCommandProperty); }
            set { SetValue(AddBreakCommandProperty, value); }
        }

        public static readonly DependencyProperty DeleteBreakCommandProperty
            = DependencyProperty.Register(nameof(DeleteBreakCommand), typeof(ICommand), typeof(RulerWithArrowsOverlay), new FrameworkPropertyMetadata(null));

        public ICommand DeleteBreakCommand
        {
            get { return (ICommand)GetValue(DeleteBreakCommandProperty); }
            set { SetValue(DeleteBreakCommandProperty, value); }
        }

        /// <summary>
        /// Index in r1.Items of the arrow under drag, set on press and read by the move and release
        /// handlers to find its neighbours.
        /// </summary>
        int dragIndex = 0;
        RulerArrow draggedArrow;
        RulerArrow selectedArrow;

        public RulerWithArrowsOverlay()
        {
            // These colours are copied into the control's own resources before
            // InitializeComponent, so the XAML can look them up by these keys; the cast throws if
            // an application resource is missing or is not a Color.
            Resources.Add("RulerArrowColor", (Color)Application.Current.Resources["Excel_RulerArrowColor"]);
            Resources.Add("RulerArrowHoverColor", (Color)Application.Current.Resources["Excel_RulerArrowHoverColor"]);
            Resources.Add("RulerArrowSelectedColor", (Color)Application.Current.Resources["Excel_RulerArrowSelectedColor"]);

            InitializeComponent();
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (draggedArrow != null)
            {
                var rulerArrow = draggedArrow;
                var val = ruler.Snap(e.GetPosition(ruler).X);
                var p1 = ArrowFromIndex(dragIndex - 1);
                var p2 = ArrowFromIndex(dragIndex + 1);

                // Clamps to the neighbours: with arrows at 40 and 100, a snapped value of 120 puts
                // this arrow at 100, and release then sees it equal to the right neighbour.
                if (p2 != null && val > Canvas.GetLeft(p2))
                    Canvas.SetLeft(rulerArrow.TemplatedParent as UIElement, Canvas.GetLeft(p2));
                else if (p1 != null && val < Canvas.GetLeft(p1))
                    Canvas.SetLeft(rulerArrow.TemplatedParent as UIElement, Canvas.GetLeft(p1));
                else
                    Canvas.SetLeft(rulerArrow.TemplatedParent as UIElement, val);
            }
        }

        private void RulerArrow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            draggedArrow = sender as RulerArrow;
            draggedArrow.Selected = true;
            ItemCollection resultingItems = r1.Items;
            dragIndex = resultingItems.IndexOf((draggedArrow as FrameworkElement).DataContext);
            // Capturing keeps move and release events coming to this control even when the pointer
            // leaves it.
            Mouse.Capture(this);
        }

        private void Ruler_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var pos = e.GetPosition(ruler);
           AddBreakCommand?.Execute( ruler.AsCharPos(pos.X) );
        }

        private ContentPresenter ArrowFromIndex(int index)
        {
            // Null means no neighbour on that side, so the first and last arrows are limited on
            // one side only.
            if (index < 0 || (index >= r1.Items.Count))
                return null;
            var g = r1.ItemContainerGenerator;
            return g.ContainerFromIndex(index) as ContentPresenter;
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.Captured == this)
            {
                var p1 = ArrowFromIndex(dragIndex - 1);
                var p2 = ArrowFromIndex(dragIndex + 1);

                // Equal positions mean the arrow was dragged onto a neighbour; landing on the
                // right one deletes index dragIndex + 1, and landing on the left one deletes
                // dragIndex.
                if (p2 != null && Canvas.GetLeft(draggedArrow.TemplatedParent as UIElement) == Canvas.GetLeft(p2))
                {
                    DeleteBreakCommand?.Execute(dragIndex + 1);
                }
                else if (p1 != null && Canvas.GetLeft(draggedArrow.TemplatedParent as UIElement) == Canvas.GetLeft(p1))
                {
                    DeleteBreakCommand?.Execute(dragIndex);
                    // Clearing the arrow here leaves nothing selected after a left merge; after a
                    // right merge the dragged arrow stays selected.
                    draggedArrow = null;
                }

                setSelectedArrow(draggedArrow);
                draggedArrow = null;
                Mouse.Capture(null);
            }
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (selectedArrow != null && e.Key == Key.Delete)
            {
                // The index is looked up from the current items at the time of the key press.
                DeleteBreakCommand?.Execute(r1.Items.IndexOf((selectedArrow as FrameworkElement).DataContext));
                selectedArrow = null;
                e.Handled = true;
            }
        }

        private void setSelectedArrow(RulerArrow arrow)
        {
            if (selectedArrow != null)
                selectedArrow.Selected = false;
            selectedArrow = arrow;
            if (selectedArrow != null)
            {
                selectedArrow.Selected = true;
                // Focus is needed so that this control's KeyDown handler receives the Delete key.
                Focus();
                Keyboard.Focus(this);
            }
        }

        private void RulerArrow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var arrow = sender as RulerArrow;
            var items = r1.Items;
            int index = items.IndexOf((arrow as FrameworkElement).DataContext);
            DeleteBreakCommand?.Execute(index);
            // Marking the event handled keeps the double-click from being handled again further up
            // the tree.
            e.Handled = true;
        }
    }
}

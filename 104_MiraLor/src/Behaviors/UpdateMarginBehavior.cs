/*
 * Keeps the left or right margin of the attached element equal to the current actual width of a
 * grid column, so the element stays aligned with that column. The margin is recomputed on attach,
 * whenever the bound Grid changes size, and whenever the Column property gets a new column after
 * attachment. Grid must be set before the behavior attaches, because attaching subscribes to its
 * SizeChanged event.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Behaviors
{
    public class UpdateMarginBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty GridProperty = DependencyProperty.Register("Grid", typeof(Grid), typeof(UpdateMarginBehavior));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register("Column", typeof(ColumnDefinition), typeof(UpdateMarginBehavior), new PropertyMetadata(OnColumnChanged));

        public static readonly DependencyProperty MarginTypeProperty = DependencyProperty.Register("MarginType", typeof(LeftRight), typeof(UpdateMarginBehavior));

        public LeftRight MarginType
        {
            get => (LeftRight)GetValue(MarginTypeProperty);
            set => SetValue(MarginTypeProperty, value);
        }
        public ColumnDefinition Column
        {
            get => (ColumnDefinition)GetValue(ColumnProperty);
            set => SetValue(ColumnProperty, value);
        }
        public Grid Grid
        {
            get => (Grid)GetValue(GridProperty);
            set => SetValue(GridProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            Grid.SizeChanged += AdsGridSizeChanged;
            if (Column != null)
            {
                UpdateMargin(Column.ActualWidth);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            Grid.SizeChanged -= AdsGridSizeChanged;
        }

        static void OnColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Column can be bound before the behavior is attached; in that case the update waits
            // for OnAttached, which reads Column itself.
            if (e.NewValue is ColumnDefinition column && ((UpdateMarginBehavior)d).AssociatedObject != null)
            {
                ((UpdateMarginBehavior)d).UpdateMargin(column.ActualWidth);
            }
        }

        /// <summary>
        /// Resizing the grid can change the column's actual width, so the margin is read again from
        /// the column here.
        /// </summary>
        void AdsGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (AssociatedObject != null && Column != null)
            {
                UpdateMargin(Column.ActualWidth);
            }
        }

        void UpdateMargin(double columnActualWidh)
        {
            Thickness elementMargin = AssociatedObject.Margin;
            // Any MarginType other than Left sets the right margin, and the other three sides are
            // kept: with a column width of 120, a margin of (5,10,5,10) and Left, the result is
            // (120,10,5,10).
            if (MarginType == LeftRight.Left)
            {
                AssociatedObject.Margin = new Thickness(columnActualWidh, elementMargin.Top, elementMargin.Right, elementMargin.Bottom);
            }
            else
            {
                AssociatedObject.Margin = new Thickness(elementMargin.Left, elementMargin.Top, columnActualWidh, elementMargin.Bottom);
            }
        }
    }
}

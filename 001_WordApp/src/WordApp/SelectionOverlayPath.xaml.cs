/*
 * Draws the selection highlight as one path built from the rectangles in ItemsList. Each time the
 * property is given a new value, the callback puts every RectViewModel rectangle into a
 * GeometryGroup and assigns it to the selectionItems path; other item types are skipped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MiraLor;

namespace WordApp
{
    /// <summary>
    /// Interaction logic for SelectionOverlayPath.xaml
    /// </summary>
    public partial class SelectionOverlayPath : UserControl
    {

        /// <summary>
        /// A default object in property metadata is shared by every instance; the callback only
        /// runs when the property value is replaced, not when items inside the collection change.
        /// </summary>
        public static readonly DependencyProperty ItemsListProperty = DependencyProperty.Register("ItemsList", typeof(IEnumerable), typeof(SelectionOverlayPath), new PropertyMetadata(new List<RectViewModel>(), ItemsListChanged));

        public IEnumerable ItemsList
        {
            get { return (IEnumerable)GetValue(ItemsListProperty); }
            set { SetValue(ItemsListProperty, (IEnumerable)value); }
        }



        public SelectionOverlayPath()
        {
            this.InitializeComponent();
        }

        static void ItemsListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SelectionOverlayPath;
            if (control == null)
            {
                return;
            }
            if (control.ItemsList == null)
            {
                control.selectionItems.Data = null;
                return;
            }
            // The group stays null when no item is a RectViewModel, so the path's Data is cleared
            // as it is for a null list.
            GeometryGroup group = null;
            foreach (var item in control.ItemsList)
            {
                if (item is RectViewModel)
                {
                    if (group == null)
                    {
                        group = new GeometryGroup();
                        // Nonzero fills overlapping rectangles solidly, where EvenOdd would leave
                        // their overlaps hollow.
                        group.FillRule = FillRule.Nonzero;
                    }
                    group.Children.Add(new RectangleGeometry((item as RectViewModel).rect));
                }
            }
            control.selectionItems.Data = group;
        }
    }
}

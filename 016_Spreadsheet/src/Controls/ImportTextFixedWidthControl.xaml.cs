/*
 * Shows a fixed-width text preview in the scroll viewer FirstScroll and keeps the scroll viewer
 * ThirdScroll and two canvas elements, r1 and ruler, in step with its horizontal scrolling.
 * Horizontal offsets are snapped to whole numbers before anything is synchronized. When
 * FirstScroll shows scroll bars, the canvas margin grows so the canvas stays clear of them.
 * Changing either dependency property calls RebuildHeaders on the owning instance. Bring-into-view
 * requests are stopped here so FirstScroll is not scrolled by them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;


namespace Spreadsheet.Controls
{
    public partial class ImportTextFixedWidthControl : UserControl
    {
        /// <summary>
        /// The change callback routes every new template to RebuildHeaders.
        /// </summary>
        public static readonly DependencyProperty HeaderCellTemplateProperty =
            DependencyProperty.Register(
                name: nameof(HeaderCellTemplate),
                propertyType: typeof(DataTemplate),
                ownerType: typeof(ImportTextFixedWidthControl),
                typeMetadata: new FrameworkPropertyMetadata
                {
                    DefaultValue = null,
                    PropertyChangedCallback = HeaderCellTemplatePropertyChanged
                });

        /// <summary>
        /// Works like the template property, and its change callback also calls RebuildHeaders.
        /// </summary>
        public static readonly DependencyProperty HeaderCellStyleProperty =
            DependencyProperty.Register(
                name: nameof(HeaderCellStyle),
                propertyType: typeof(Style),
                ownerType: typeof(ImportTextFixedWidthControl),
                typeMetadata: new FrameworkPropertyMetadata
                {
                    DefaultValue = null,
                    PropertyChangedCallback = HeaderCellStylePropertyChanged
                });

        [Bindable(true)]
        public DataTemplate HeaderCellTemplate
        {
            get { return (DataTemplate)GetValue(HeaderCellTemplateProperty); }
            set { SetValue(HeaderCellTemplateProperty, value); }
        }

        [Bindable(true)]
        public Style HeaderCellStyle
        {
            get { return (Style)GetValue(HeaderCellStyleProperty); }
            set { SetValue(HeaderCellStyleProperty, value); }
        }

        public ImportTextFixedWidthControl()
        {
            InitializeComponent();

            canvas.ruler.Width = canvas.ruler.AsCoord(191);
        }

        private void FirstScroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Vertical-only scroll changes are ignored, because only horizontal movement is
            // mirrored.
            if (e.HorizontalChange != 0)
            {
                // In order to not blur the content, the scroll's
                // offset must be integer.
                if (e.HorizontalOffset == (int)e.HorizontalOffset)
                {
                    ThirdScroll.ScrollToHorizontalOffset(FirstScroll.HorizontalOffset);
                    // Canvas.Left is moved by the opposite of the scroll change, so r1 and ruler
                    // follow the content as if scrolled with it.
                    canvas.r1.SetValue(Canvas.LeftProperty, (double)canvas.r1.GetValue(Canvas.LeftProperty) - e.HorizontalChange);
                    canvas.ruler.SetValue(Canvas.LeftProperty, (double)canvas.ruler.GetValue(Canvas.LeftProperty) - e.HorizontalChange);
                }
                else
                {
                    // Truncating the offset causes another ScrollChanged with an integer offset,
                    // and that event is the one that updates ThirdScroll.
                    FirstScroll.ScrollToHorizontalOffset((int)e.HorizontalOffset);
                    canvas.r1.SetValue(Canvas.LeftProperty, (double)canvas.r1.GetValue(Canvas.LeftProperty) - e.HorizontalChange);
                    canvas.ruler.SetValue(Canvas.LeftProperty, (double)canvas.ruler.GetValue(Canvas.LeftProperty) - e.HorizontalChange);
                }
            }
        }

        /// <summary>
        /// Walks the visual tree depth-first and returns every descendant of type T. It does not
        /// search inside a match, so a T nested within another T is not returned. A null start
        /// gives an empty list.
        /// </summary>
        public static List<T> GetChildOfType<T>(DependencyObject depObj) where T : DependencyObject
        {
            var returnMe = new List<T>();

            if (depObj == null)
            {
                return returnMe;
            }

            int amount = VisualTreeHelper.GetChildrenCount(depObj);
            for (int i = 0; i < amount; i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                if (child != null)
                {
                    var childType = child as T;
                    if (childType == null)
                    {
                        returnMe.AddRange(GetChildOfType<T>(child));
                    }
                    else
                    {
                        returnMe.Add(childType as T);
                    }
                }
            }
            return returnMe;
        }

        /// <summary>
        /// Returns the ActualWidth of the first vertical bar in the list, or 0 if there is none.
        /// </summary>
        private double getVScrollWdith(List<ScrollBar> l)
        {
            double result = 0;

            foreach (var b in l)
            {
                if (b.Orientation == Orientation.Vertical)
                {
                    return b.ActualWidth;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the ActualHeight of the first horizontal bar in the list, or 0 if there is none.
        /// </summary>
        private double getHScrollHeight(List<ScrollBar> l)
        {
            double result = 0;

            foreach (var b in l)
            {
                if (b.Orientation == Orientation.Horizontal)
                {
                    return b.ActualHeight;
                }
            }

            return result;
        }

        private void RebuildHeaders()
        {

        }

        /// <summary>
        /// The as-cast makes the callback do nothing for any other owner type.
        /// </summary>
        private static void HeaderCellTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var hl = d as ImportTextFixedWidthControl;
            hl?.RebuildHeaders();
        }

        private static void HeaderCellStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var hl = d as ImportTextFixedWidthControl;
            hl?.RebuildHeaders();
        }

        private void Tb_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: a visible 17-pixel vertical bar sets the canvas right margin to 19. The
            // margin is only set while a bar is visible and is left as it is when the bar hides.
            if (FirstScroll.ComputedVerticalScrollBarVisibility == Visibility.Visible)
            {
                var L = GetChildOfType<ScrollBar>(FirstScroll);
                var Scrollwidth = getVScrollWdith(L);
                Thickness margin = canvas.Margin;
                margin.Right = Scrollwidth + 2;
                canvas.Margin = margin;
            }

            if (FirstScroll.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
                var L = GetChildOfType<ScrollBar>(FirstScroll);
                var Scrollheight = getHScrollHeight(L);
                Thickness margin = canvas.Margin;
                margin.Bottom = Scrollheight + 2;
                canvas.Margin = margin;
            }
        }

        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Handling the request keeps it from bubbling to an enclosing ScrollViewer, which
            // would otherwise scroll to show the element that asked.
            e.Handled = true;
        }

    }
}

/*
 * Lets XAML hand parts of the main grid to one shared IMainLayoutManager through attached
 * properties. Setting IsLayoutContainer, a column flag or a row flag passes the element it is set
 * on to the matching manager property. Setting ElementType on a Thumb forwards every drag of that
 * thumb to OnGridSplitterDrag, together with its element type. The manager is resolved from the
 * service locator on first use and kept in a static field, so every element using these properties
 * feeds the same instance.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CommonServiceLocator;

namespace GalreRex.Mail.Wpf.Behaviors
{
    using System.Windows;

    using GalreRex.Mail.Wpf.Core;

    public class MainLayoutManagerBehavior
    {
        private static IMainLayoutManager instance;
        /// <summary>
        /// The manager is resolved on the first read, so the service locator must be set up before
        /// any of these attached properties changes. After that the cached instance is kept, and
        /// later changes to the locator are not seen.
        /// </summary>
        private static IMainLayoutManager MainLayoutManagerInstance => instance ?? (instance = ServiceLocator.Current.GetInstance<IMainLayoutManager>());

        public static readonly DependencyProperty ElementTypeProperty =
            DependencyProperty.RegisterAttached(
                "ElementType",
                typeof(MainLayoutElementType),
                typeof(MainLayoutManagerBehavior),
                new PropertyMetadata(OnElementTypeChanged));

        /// <summary>
        /// Its change callback gives the target to the manager as LayoutContainer whatever the new
        /// value is, so setting it to false still assigns the element.
        /// </summary>
        public static readonly DependencyProperty IsLayoutContainerProperty =
            DependencyProperty.RegisterAttached(
                "IsLayoutContainer",
                typeof(bool),
                typeof(MainLayoutManagerBehavior),
                new PropertyMetadata(OnIsMainWindowChanged));

        /// <summary>
        /// The column and row callbacks ignore the bool, so any change, even to false, assigns the
        /// element. A target that is not a ColumnDefinition or RowDefinition sets that manager slot
        /// to null through the as-cast.
        /// </summary>
        public static readonly DependencyProperty IsLeftColumnProperty =
            DependencyProperty.RegisterAttached(
                "IsLeftColumn",
                typeof(bool),
                typeof(MainLayoutManagerBehavior),
                new PropertyMetadata(OnIsLeftColumnChanged));

        public static readonly DependencyProperty IsRightColumnProperty =
            DependencyProperty.RegisterAttached(
                "IsRightColumn",
                typeof(bool),
                typeof(MainLayoutManagerBehavior),
                new PropertyMetadata(OnIsRightColumnChanged));

        public static readonly DependencyProperty IsMiddleColumnProperty =
            DependencyProperty.RegisterAttached(
                "IsMiddleColumn",
                typeof(bool),
                typeof(MainLayoutManagerBehavior),
                new PropertyMetadata(OnIsMiddleColumnChanged));

        public static readonly DependencyProperty IsTopRowProperty =
            DependencyProperty.RegisterAttached(
                "IsTopRow",
                typeof(bool),
                typeof(MainLayoutManagerBehavior),
                new PropertyMetadata(OnIsTopRowChanged));

        public static readonly DependencyProperty IsBottomRowProperty =
            DependencyProperty.RegisterAttached(
                "IsBottomRow",
                typeof(bool),
                typeof(MainLayoutManagerBehavior),
                new PropertyMetadata(OnIsBottomRowChanged));
        
        #region ElementType
        
        public static MainLayoutElementType GetElementType(DependencyObject obj)
        {
            return (MainLayoutElementType)obj.GetValue(ElementTypeProperty);
        }

        public static void SetElementType(
            DependencyObject obj,
            MainLayoutElementType value)
        {
            obj.SetValue(ElementTypeProperty, value);
        }

        private static void OnElementTypeChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Only a Thumb is wired up; ElementType set on any other element is stored but has no
            // effect here.
            Thumb thumb = d as Thumb;

            if (thumb != null)
            {
                // Detaching first keeps exactly one handler on the thumb when ElementType changes
                // more than once. The removal matches because the handler is always the same
                // static method.
                thumb.DragDelta -= new DragDeltaEventHandler(Thumb_DragDelta);
                thumb.DragDelta += new DragDeltaEventHandler(Thumb_DragDelta);
                // Tag carries the element type to the static drag handler and replaces any earlier
                // Tag on the thumb.
                thumb.Tag = e.NewValue;
            }
        }

        static void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The sender is the thumb itself, and the cast reads back the type that
            // OnElementTypeChanged stored in its Tag.
            MainLayoutManagerInstance.OnGridSplitterDrag(((MainLayoutElementType)(sender as FrameworkElement).Tag), e);
        }

        #endregion
        
        #region IsMainWindow

        public static bool GetIsLayoutContainer(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsLayoutContainerProperty);
        }

        public static void SetIsLayoutContainer(DependencyObject obj, bool value)
        {
            obj.SetValue(IsLayoutContainerProperty, value);
        }

        private static void OnIsMainWindowChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // A target that is not a FrameworkElement passes null to the manager.
            MainLayoutManagerInstance.LayoutContainer = d as FrameworkElement;
        }
        #endregion

        #region IsLeftColumn

        public static bool GetIsLeftColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsLeftColumnProperty);
        }

        public static void SetIsLeftColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(IsLeftColumnProperty, value);
        }

        private static void OnIsLeftColumnChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            MainLayoutManagerInstance.LeftColumn = (d as ColumnDefinition);
        }
        
        #endregion
        
        #region IsRightColumn

        public static bool GetIsRightColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsRightColumnProperty);
        }

        public static void SetIsRightColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(IsRightColumnProperty, value);
        }

        private static void OnIsRightColumnChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            MainLayoutManagerInstance.RightColumn = (d as ColumnDefinition);
        }

        #endregion

        #region IsMiddleColumn

        public static bool GetIsMiddleColumn(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMiddleColumnProperty);
        }

        public static void SetIsMiddleColumn(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMiddleColumnProperty, value);
        }

        private static void OnIsMiddleColumnChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            MainLayoutManagerInstance.MiddleColumn = (d as ColumnDefinition);
        }

        #endregion

        #region IsTopRow

        public static bool GetIsTopRow(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsTopRowProperty);
        }

        public static void SetIsTopRow(DependencyObject obj, bool value)
        {
            obj.SetValue(IsTopRowProperty, value);
        }

        private static void OnIsTopRowChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            MainLayoutManagerInstance.TopRow = (d as RowDefinition);
        }

        #endregion

        #region IsBottomRow

        public static bool GetIsBottomRow(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsBottomRowProperty);
        }

        public static void SetIsBottomRow(DependencyObject obj, bool value)
        {
            obj.SetValue(IsBottomRowProperty, value);
        }

        private static void OnIsBottomRowChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            MainLayoutManagerInstance.BottomRow = (d as RowDefinition);
        }

        #endregion
    }
}

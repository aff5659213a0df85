/*
 * Attached Fill and Stroke properties route their view models into two named content areas. On
 * each change, the area gets the model as DataContext and is shown, or is collapsed when the model
 * is null. Any popups open under the area are then closed. The second Enable overload instead
 * builds the view model from an edit interface through a constructor delegate.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Controls
{
    public partial class ShapePropertiesView : UserControl
    {
        public ShapePropertiesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered as attached, so it can be set on any element, but the change callback finds
        /// content areas only when the target is a ShapePropertiesView.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.RegisterAttached("Fill",
            typeof(ShapeFillViewModel), typeof(ShapePropertiesView),
            new UIPropertyMetadata(OnFillChanged));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.RegisterAttached("Stroke",
            typeof(ShapeStrokeViewModel), typeof(ShapePropertiesView),
            new UIPropertyMetadata(OnStrokeChanged));

        public static ShapeFillViewModel GetFill(DependencyObject obj)
        {
            return (ShapeFillViewModel)obj.GetValue(FillProperty);
        }

        public static void SetFill(DependencyObject obj, ShapeFillViewModel value)
        {
            obj.SetValue(FillProperty, value);
        }

        public static IShapeStrokeEdit GetStroke(DependencyObject obj)
        {
            return (IShapeStrokeEdit)obj.GetValue(StrokeProperty);
        }

        public static void SetStroke(DependencyObject obj, IShapeStrokeEdit value)
        {
            obj.SetValue(StrokeProperty, value);
        }

        private static void OnFillChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Enable(
                (obj as ShapePropertiesView)?.ShapeFillPropertiesViewContent,
                args.NewValue as ShapeFillViewModel);
        }

        private static void OnStrokeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Enable(
                (obj as ShapePropertiesView)?.ShapeStrokePropertiesViewContent,
                args.NewValue as ShapeStrokeViewModel);
        }

        /// <summary>
        /// With a model, it becomes the DataContext and the element is shown. With null, the
        /// element is collapsed but keeps its previous DataContext. Popups and dropdowns under the
        /// element are closed in both cases.
        /// </summary>
        public static void Enable<T>(FrameworkElement elem, ShapeSheetPropertiesViewModel<T> implementer)
            where T : IShapeGenericEditBase
        {
            if (implementer != null)
            {
                elem.DataContext = implementer;
            }
            elem.Visibility = implementer != null ? Visibility.Visible : Visibility.Collapsed;
            UIUtils.CloseChildPopupsAndDropdowns(elem);
        }

        /// <summary>
        /// Calls vmConstructor only for a non-null implementer; otherwise DataContext is cleared to
        /// null and the element collapsed. A null elem makes the whole call a no-op.
        /// </summary>
        public static void Enable<T>(FrameworkElement elem, T? implementer, Func<T, object> vmConstructor)
            where T : IShapeGenericEditBase
        {
            if (elem != null)
            {
                elem.DataContext = implementer != null ? vmConstructor.Invoke(implementer) : null;
                elem.Visibility = implementer != null ? Visibility.Visible : Visibility.Collapsed;
                UIUtils.CloseChildPopupsAndDropdowns(elem);
            }
        }
    }
}

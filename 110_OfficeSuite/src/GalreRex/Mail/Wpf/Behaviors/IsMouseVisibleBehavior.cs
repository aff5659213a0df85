/*
 * Tracks whether a SharpTreeView is being driven by the mouse or by a touch manipulation, and
 * exposes the answer as the attached IsMouseVisible flag. Setting IsEnabled to true waits for the
 * view's Loaded event. It then finds the inner Border in the view's template and hooks the
 * Border's manipulation events and the view's MouseMove. Manipulation events clear IsMouseVisible
 * and keep IsManipulationInProgress set while a gesture runs. Mouse moves set IsMouseVisible only
 * when no gesture is in progress, so moves raised during a gesture do not flip it back.
 */
namespace GalreRex.Mail.Wpf.Behaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using GalreRex.Controls.Wpf.SharpTreeView;

    public static class IsMouseVisibleBehavior
    {
        /// <summary>
        /// Opt-in switch. Its change callback does all the wiring, and only for a SharpTreeView;
        /// only a change to true is acted on.
        /// </summary>
        public static readonly DependencyProperty IsEnabled =
            DependencyProperty.RegisterAttached("IsEnabled",
                                                typeof(bool),
                                                typeof(IsMouseVisibleBehavior),
                                                new UIPropertyMetadata(false, OnIsEnabledChanged));

        /// <summary>
        /// Output flag for styles or bindings. It is true after a mouse move outside a gesture and
        /// false once any manipulation event fires.
        /// </summary>
        public static readonly DependencyProperty IsMouseVisible =
            DependencyProperty.RegisterAttached("IsMouseVisible", typeof(bool), typeof(IsMouseVisibleBehavior), new UIPropertyMetadata(false));

        /// <summary>
        /// True from the first ManipulationDelta until ManipulationCompleted. It gates the
        /// MouseMove handler.
        /// </summary>
        public static readonly DependencyProperty IsManipulationInProgress =
            DependencyProperty.RegisterAttached("IsManipulationInProgress", typeof(bool), typeof(IsMouseVisibleBehavior), new UIPropertyMetadata(false));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabled);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabled, value);
        }

        public static bool GetIsMouseVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMouseVisible);
        }

        public static void SetIsMouseVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMouseVisible, value);
        }

        public static bool GetIsManipulationInProgress(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsManipulationInProgress);
        }

        public static void SetIsManipulationInProgress(DependencyObject obj, bool value)
        {
            obj.SetValue(IsManipulationInProgress, value);
        }

        private static void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is SharpTreeView treeView)
            {
                if ((bool)e.NewValue == true)
                {
                    // Declared as null first so the lambda can refer to itself and unsubscribe,
                    // which makes the wiring run on the first Loaded only.
                    RoutedEventHandler onLoaded = null;
                    onLoaded = (src, argument) =>
                    {
                        treeView.Loaded -= onLoaded;
                        // Needs the template to be applied, hence the wait for Loaded. The view's
                        // first visual child must be a Decorator wrapping a ScrollViewer whose
                        // first child is a Border.
                        var border = GetBorder(GetScrollViewer(treeView));
                        // A gesture start alone does not set IsManipulationInProgress; that waits
                        // for the first delta.
                        border.ManipulationStarted += (o, args) => { SetIsMouseVisible(treeView, false); };
                        border.ManipulationDelta += (o, args) =>
                        {
                            SetIsMouseVisible(treeView, false);
                            SetIsManipulationInProgress(treeView, true);
                        };
                        border.ManipulationCompleted += (o, args) =>
                        {
                            SetIsMouseVisible(treeView, false);
                            SetIsManipulationInProgress(treeView, false);
                        };

                        // Subscribed on the tree view rather than the border, so mouse movement
                        // anywhere over the control counts.
                        treeView.MouseMove += (o, args) =>
                        {
                            if (!GetIsManipulationInProgress(treeView))
                            {
                                SetIsMouseVisible(treeView, true);
                            }
                        };
                    };
                    treeView.Loaded += onLoaded;
                }
            }
        }

        /// <summary>
        /// Returns null when the first visual child is not a Decorator or its Child is not a
        /// ScrollViewer.
        /// </summary>
        private static ScrollViewer GetScrollViewer(ListView listView)
        {
            return VisualTreeHelper.GetChild(listView, 0) is Decorator border
                ? border.Child as ScrollViewer
                : null;
        }

        /// <summary>
        /// Returns null when the ScrollViewer's first visual child is not a Border.
        /// </summary>
        private static Border GetBorder(ScrollViewer scrollViewer)
        {
            return VisualTreeHelper.GetChild(scrollViewer, 0) as Border;
        }
    }
}

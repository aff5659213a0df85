/*
 * Tracks whether a SharpTreeView's latest pointer activity came from the mouse or from a touch
 * manipulation, and exposes the result as attached flags that styles can bind to. Enabling the
 * behavior waits for the tree's Loaded event. It then hooks manipulation events on the border
 * inside the tree's ScrollViewer, and mouse moves on the tree itself. A manipulation clears
 * IsMouseVisible and marks itself as in progress until it completes. Mouse moves set
 * IsMouseVisible again only while no manipulation is running.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using OfficeSuite.Controls.Wpf.SharpTreeView;

namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    public static class IsMouseVisibleBehavior
    {
        public static readonly DependencyProperty IsEnabled = DependencyProperty.RegisterAttached(
            "IsEnabled", typeof(bool), typeof(IsMouseVisibleBehavior),
            new UIPropertyMetadata(false, OnIsEnabledChanged));

        public static readonly DependencyProperty IsMouseVisible = DependencyProperty.RegisterAttached(
            "IsMouseVisible", typeof(bool), typeof(IsMouseVisibleBehavior), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsManipulationInProgress = DependencyProperty.RegisterAttached(
            "IsManipulationInProgress", typeof(bool), typeof(IsMouseVisibleBehavior), new UIPropertyMetadata(false));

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
            // Only a change to true on a SharpTreeView is acted on; other targets and false values
            // are ignored.
            if (sender is SharpTreeView treeView && (bool)e.NewValue)
            {
                // The handler variable is declared before it is assigned so the lambda can refer
                // to itself and unsubscribe. As a result, the hookup runs on the first Loaded
                // only.
                RoutedEventHandler onLoaded = null;
                onLoaded = (_, _) =>
                {
                    treeView.Loaded -= onLoaded;
                    // This runs on Loaded because the template must be applied before the
                    // ScrollViewer and its first visual child exist.
                    var border = (UIElement)GetBorder(GetScrollViewer(treeView));
                    border.ManipulationStarted +=
                        (o, args) => { SetIsMouseVisible(treeView, false); };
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
                    treeView.MouseMove += (o, args) =>
                    {
                        // Mouse moves that arrive while a manipulation is in progress leave the
                        // flag false, so it does not flip back during a drag.
                        if (!GetIsManipulationInProgress(treeView)) SetIsMouseVisible(treeView, true);
                    };
                };
                treeView.Loaded += onLoaded;
            }
        }

        private static ScrollViewer GetScrollViewer(ListView listView)
        {
            return listView.FindChildByType<ScrollViewer>();
        }

        private static Border GetBorder(ScrollViewer scrollViewer)
        {
            // Yields null when the ScrollViewer's first visual child is not a Border.
            return VisualTreeHelper.GetChild(scrollViewer, 0) as Border;
        }
    }
}

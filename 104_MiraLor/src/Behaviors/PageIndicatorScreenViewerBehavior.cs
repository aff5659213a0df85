/*
 * Shows a page indicator adorner next to a ScrollViewer's vertical scrollbar thumb, with text
 * formatted from CurrentPage and NumPages. Init runs once the viewer is loaded and the app
 * configuration enables the feature; it creates a two-second timer and finds the thumb. Hovering
 * the thumb adds the adorner and leaving removes it. A CurrentPage change also adds it and, unless
 * the pointer is over the thumb, starts the timer whose tick removes it. myAdorner tracks one
 * adorner, and each add first removes the tracked one.
 */
using System;
using System.Linq;
using Microsoft.Xaml.Behaviors;
using QuareFen.Localization.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using MiraLor.Controls;
using MiraLor.Controls.Adorners;

namespace MiraLor.Behaviors
{
    public class PageIndicatorScreenViewerBehavior : Behavior<ScrollViewer>
    {
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage", typeof(int), typeof(PageIndicatorScreenViewerBehavior), new PropertyMetadata(0, OnCurrentPageChanged));

        public static readonly DependencyProperty NumPagesProperty =
            DependencyProperty.Register("NumPages", typeof(int), typeof(PageIndicatorScreenViewerBehavior), new PropertyMetadata(0));

        private Thumb verticalThumb;
        /// <summary>
        /// The indicator this behavior currently has on the thumb, or null once it has been
        /// removed.
        /// </summary>
        private PageIndicatorThumbAdorner myAdorner;
        private DispatcherTimer timer;

        /// <summary>
        /// current page
        /// </summary>
        public int CurrentPage
        {
            get { return (int)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        /// <summary>
        /// number of pages
        /// </summary>
        public int NumPages
        {
            get { return (int)GetValue(NumPagesProperty); }
            set { SetValue(NumPagesProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // A behavior attached after loading would never see the Loaded event, so Init runs at
            // once in that case.
            if (AssociatedObject.IsLoaded)
            {
                Init();
            }
            else
            {
                AssociatedObject.Loaded += ScrollViewer_Loaded;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= ScrollViewer_Loaded;

            if (verticalThumb != null)
            {
                verticalThumb.MouseEnter -= VerticalThumb_MouseEnter;
                verticalThumb.MouseLeave -= VerticalThumb_MouseLeave;
            }

            StopTimer();
        }

        private static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as PageIndicatorScreenViewerBehavior;
            behavior.CurrentPageChanged();
        }

        private void CurrentPageChanged()
        {
            // A true result means the thumb was found and NumPages is nonzero. While the pointer
            // is over the thumb, the indicator stays until MouseLeave instead of timing out.
            if (TryAddAdorner() && !verticalThumb.IsMouseOver)
            {
                // The timer exists here because Init creates it before looking up the thumb.
                // Stopping also unhooks Timer_Tick, so quick page changes restart the two-second
                // countdown without adding duplicate tick handlers.
                if (timer?.IsEnabled ?? false)
                {
                    StopTimer();
                }

                timer.Tick += Timer_Tick;
                timer.Start();
            }
        }

        private bool TryAddAdorner()
        {
            if (verticalThumb != null)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(verticalThumb);
                if (adornerLayer != null)
                {
                    TryRemoveAdorner(adornerLayer);

                    // With NumPages at 0, the old indicator is still removed but no new one is
                    // shown. False is returned, so no timer starts.
                    if (NumPages != 0)
                    {
                        PageIndicatorControl pageIndicatorControl = new PageIndicatorControl();
                        // For example, CurrentPage 3 and NumPages 10 are passed as the format's
                        // two arguments; nothing checks that CurrentPage lies within NumPages.
                        string pageIndicatorText = string.Format(SharedStrings.ScrollViewerPageIndicatorFormat, CurrentPage, NumPages);
                        pageIndicatorControl.Content = pageIndicatorText;

                        myAdorner = new PageIndicatorThumbAdorner(verticalThumb, pageIndicatorControl);
                        adornerLayer.Add(myAdorner);

                        return true;
                    }
                }
            }

            return false;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            StopTimer();

            // If the pointer moved onto the thumb during the countdown, the indicator is kept and
            // MouseLeave removes it later.
            if (!verticalThumb.IsMouseOver)
            {
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(verticalThumb);
                TryRemoveAdorner(adornerLayer);
            }
        }

        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            Init();
        }

        private void Init()
        {
            // When the feature is disabled, timer and verticalThumb stay null, so every add
            // attempt returns false. The Loaded handler also stays attached, and Init repeats on
            // each later Loaded event.
            if (!AppConfiguration.ScrollPageIndicatorEnabled)
            {
                return;
            }

            timer = new DispatcherTimer
            {
                Interval = new TimeSpan(0, 0, 2),
            };

            AssociatedObject.Loaded -= ScrollViewer_Loaded;
            // If no Thumb named "verticalThumb" is found, verticalThumb stays null and the
            // indicator never appears.
            verticalThumb = AssociatedObject.FindChild<Thumb>("verticalThumb");

            if (verticalThumb != null)
            {
                verticalThumb.MouseEnter += VerticalThumb_MouseEnter;
                verticalThumb.MouseLeave += VerticalThumb_MouseLeave;
            }
        }

        private void VerticalThumb_MouseEnter(object sender, MouseEventArgs e)
        {
            TryAddAdorner();
        }

        private void VerticalThumb_MouseLeave(object sender, MouseEventArgs e)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(verticalThumb);

            if (adornerLayer != null)
            {
                TryRemoveAdorner(adornerLayer);
            }
        }

        private void TryRemoveAdorner(AdornerLayer adornerLayer)
        {
            // Removes only this behavior's adorner, matched by reference. A null layer, or an
            // adorner no longer in the layer, leaves the layer and myAdorner unchanged.
            if (adornerLayer?.GetAdorners(verticalThumb)?.Any(a => a == myAdorner) ?? false)
            {
                adornerLayer.Remove(myAdorner);
                myAdorner = null;
            }
        }

        /// <summary>
        /// Stops the timer and unhooks the tick handler together; the timer object is kept and
        /// restarted by CurrentPageChanged.
        /// </summary>
        private void StopTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= Timer_Tick;
            }
        }
    }
}

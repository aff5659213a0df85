/*
 * Opens a MenuItem's submenu whenever an IFileMenuRequestSource raises RequestShowFileMenu.
 * Setting RequestSource moves the subscription from the old source to the new one, detaching drops
 * it, and Open focuses the item before opening its submenu.
 */
using Microsoft.Xaml.Behaviors;
using MiraLor.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using DependencyPropertyChangedEventArgs = System.Windows.DependencyPropertyChangedEventArgs;

namespace MiraLor
{
    public class OpenFileMenuBehavior : Behavior<MenuItem>
    {
        public static readonly DependencyProperty RequestSourceProperty =
            DependencyProperty.Register(
                nameof(RequestSource),
                typeof(IFileMenuRequestSource),
                typeof(OpenFileMenuBehavior),
                new PropertyMetadata(null, OnRequestSourceChanged));

        public IFileMenuRequestSource RequestSource
        {
            get => (IFileMenuRequestSource)GetValue(RequestSourceProperty);
            set => SetValue(RequestSourceProperty, value);
        }

        protected override void OnDetaching()
        {
            Unsubscribe(RequestSource);
            base.OnDetaching();
        }

        /// <summary>
        /// Runs whenever the property changes, even before the behavior is attached, so a source
        /// can be subscribed while AssociatedObject is still null.
        /// </summary>
        private static void OnRequestSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (OpenFileMenuBehavior)d;
            behavior.Unsubscribe(e.OldValue as IFileMenuRequestSource);
            behavior.Subscribe(e.NewValue as IFileMenuRequestSource);
        }

        private void Subscribe(IFileMenuRequestSource requestSource)
        {
            if (requestSource != null)
            {
                // Open takes no arguments, so the event's delegate carries none.
                requestSource.RequestShowFileMenu += Open;
            }
        }

        private void Unsubscribe(IFileMenuRequestSource requestSource)
        {
            if (requestSource != null)
            {
                requestSource.RequestShowFileMenu -= Open;
            }
        }

        private void Open()
        {
            // This covers a request that arrives before attaching, or after detaching if the
            // source was changed without going through OnDetaching.
            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.Focus();
            AssociatedObject.IsSubmenuOpen = true;
        }
    }
}

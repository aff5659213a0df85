/*
 * Fills an ItemsControl on demand from its DeferredContent and empties it again, tracking the
 * state in IsPopulated. Populate does work only once until Depopulate resets the flag. A Panel
 * result is unpacked so its children become separate items, while any other UIElement is added as
 * one item.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls
{
    internal class LazyContentLoader<TControl> : ILazyContentLoader
        where TControl : ItemsControl, ILazyLoadableControl
    {
        private readonly TControl control;

        public bool IsPopulated { get; private set; }

        public LazyContentLoader(TControl control)
        {
            this.control = control;
        }

        public void Populate()
        {
            if (!this.IsPopulated)
            {
                // Returns without setting IsPopulated, so a later call retries once
                // DeferredContent is set.
                if (this.control.DeferredContent == null)
                {
                    return;
                }

                this.control.Items.Clear();

                var content = this.control.DeferredContent.LoadContent();
                if (content is Panel container)
                {
                    // Children are copied out and the panel cleared before adding, because a
                    // UIElement cannot join Items while the panel still owns it, and the
                    // collection cannot change while it is enumerated.
                    List<UIElement> items = new List<UIElement>(container.Children.Count);
                    foreach (UIElement item in container.Children)
                    {
                        items.Add(item);
                    }

                    container.Children.Clear();

                    foreach (var item in items)
                    {
                        this.control.Items.Add(item);
                    }
                }
                else if (content is UIElement element)
                {
                    this.control.Items.Add(element);
                }

                // Set even when the loaded content is neither a Panel nor a UIElement, leaving
                // Items empty but marked populated.
                this.IsPopulated = true;
            }
        }

        public void Depopulate()
        {
            // Runs unconditionally, so calling it on an unpopulated control just clears Items.
            this.control.Items.Clear();
            this.IsPopulated = false;
        }
    }
}

/*
 * Extension helpers that walk WPF element trees lazily. ParentOfType and GetParents climb one step
 * at a time through GetParent. GetParent asks the visual tree first and falls back to the logical
 * Parent, so a walk can continue past elements that have no visual parent. ChildrenOfType descends
 * through visual children only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Returns the nearest matching ancestor, never the element itself, or null when the
        /// element is null or nothing matches.
        /// </summary>
        public static T ParentOfType<T>(this DependencyObject element)
            where T : DependencyObject
        {
            if (element == null)
            {
                return default(T);
            }
            return element.GetParents().OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// As an iterator, this throws only once enumeration starts, not at the call itself.
        /// </summary>
        public static IEnumerable<DependencyObject> GetParents(this DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            while ((element = element.GetParent()) != null)
            {
                yield return element;
            }
        }

        /// <summary>
        /// Every descendant of type T in the visual tree, depth first; the element itself is not
        /// included.
        /// </summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element)
            where T : DependencyObject
        {
            // Only Visual objects are queried, so anything else, including a null element, yields
            // nothing. A match comes before its own descendants: children B (holding C) and D give
            // the order B, C, D.
            int count = element is Visual ? VisualTreeHelper.GetChildrenCount(element) : 0;
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (T descendant in child.ChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }

        private static DependencyObject GetParent(this DependencyObject element)
        {
            DependencyObject parent = null;
            try
            {
                // This throws InvalidOperationException for non-visuals such as content elements,
                // which then fall back to the logical parent below.
                parent = VisualTreeHelper.GetParent(element);
            }
            catch (InvalidOperationException)
            {
                parent = null;
            }
            if (parent == null)
            {
                var frameworkElement = element as FrameworkElement;
                if (frameworkElement != null)
                {
                    parent = frameworkElement.Parent;
                }
                var contentElement = element as FrameworkContentElement;
                if (contentElement != null)
                {
                    parent = contentElement.Parent;
                }
            }
            return parent;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MiraLor
{
    /// <summary>
    /// The base of the document windows (MSWindow and the programs' main windows): the layout root
    /// and main content grid of its template, and the actions that wait until the template is
    /// applied (a bar that a window attaches before it has a layout root, for instance). A window
    /// that gives its Ribbon takes the base's layout (OfficeWindowTemplate, the window styles'): the
    /// ribbon above the main content grid, which holds the window's SideBar and content (the
    /// document's view only) and the side bars that ShowSideBar adds.
    /// </summary>
    public class OfficeWindowBase : WindowBase
    {
        public static readonly DependencyProperty RibbonProperty = DependencyProperty.Register(nameof(Ribbon), typeof(object), typeof(OfficeWindowBase),
            new PropertyMetadata(null, (d, e) => ((OfficeWindowBase)d).SetResourceReference(TemplateProperty, "OfficeWindowTemplate")));

        public static readonly DependencyProperty SideBarProperty = DependencyProperty.Register(nameof(SideBar), typeof(object), typeof(OfficeWindowBase));

        private readonly Queue<Func<bool>> pendingActions = new Queue<Func<bool>>();

        public object Ribbon
        {
            get { return GetValue(RibbonProperty); }
            set { SetValue(RibbonProperty, value); }
        }

        /// <summary>The side bar that stands beside the window's content.</summary>
        public object SideBar
        {
            get { return GetValue(SideBarProperty); }
            set { SetValue(SideBarProperty, value); }
        }

        /// <summary>The template's root element; null until the template is applied.</summary>
        public FrameworkElement LayoutRoot { get; private set; }

        /// <summary>The grid that holds the document view, over which side-bar popups are adorned.</summary>
        public Grid MainContentGrid => GetTemplateChild("PART_MainContentGrid") as Grid;

        /// <summary>
        /// Queues an action that could not run yet; it runs once the template is applied, and an
        /// action that still returns false stays queued for the next template.
        /// </summary>
        public void EnqueueAction(Func<bool> action)
        {
            pendingActions.Enqueue(action);
        }

        /// <summary>
        /// Shows the side bar at the right of the main content grid (added there the first time) and
        /// expands it.
        /// </summary>
        public virtual void ShowSideBar(SideBarBase sideBar)
        {
            if (sideBar.Parent == null && MainContentGrid is Grid grid)
            {
                sideBar.HorizontalAlignment = HorizontalAlignment.Right;
                grid.Children.Add(sideBar);
            }
            sideBar.IsExpanded = true;
        }

        /// <summary>Collapses the side bar (its Closing handlers may keep it open).</summary>
        public void HideSideBar(SideBarBase sideBar)
        {
            sideBar.IsExpanded = false;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            LayoutRoot = GetTemplateChild("PART_LayoutRoot") as FrameworkElement;
            int count = pendingActions.Count;
            for (int i = 0; i < count; i++)
            {
                Func<bool> action = pendingActions.Dequeue();
                if (!action())
                {
                    pendingActions.Enqueue(action);
                }
            }
        }
    }
}

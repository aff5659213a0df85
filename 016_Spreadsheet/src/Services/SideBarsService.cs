/*
 * Tracks sidebars by resource name in static dictionaries shared across the application, opens
 * them from Application.Current.Resources and closes them through optional veto callbacks.
 * ShowSideBar reuses a cached instance or registers a new one, then resets its closing handler and
 * raises the open event. Closing takes two steps: a sidebar whose IsExpanded still reads true
 * after being collapsed stays registered, and it is removed only once CloseSideBar finds it
 * collapsed. CloseAll drops every sidebar without consulting the veto callbacks.
 */
using MiraLor;

using Spreadsheet.EventSources;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Spreadsheet.Services
{
    public class SideBarsService
    {
        /// <summary>
        /// Keyed by the name passed to ShowSideBar. Entries stay until removed, so reopening
        /// returns the same instance with its earlier state.
        /// </summary>
        private static Dictionary<string, SideBarBase>
            _sideBars = new Dictionary<string, SideBarBase>();
        /// <summary>
        /// Keeps each subscribed Closing delegate so that the same delegate instance can later be
        /// unsubscribed.
        /// </summary>
        private static Dictionary<string, CancelEventHandler>
            _closingHandlers = new Dictionary<string, CancelEventHandler>();
        /// <summary>
        /// Veto callbacks consulted by DoCloseSideBar and by the Closing handler.
        /// </summary>
        private static Dictionary<string, Func<bool>>
            _canCloseHandlers = new Dictionary<string, Func<bool>>();

        //show sidebar
        public static SideBarBase ShowSideBar(string name, SideBarPosition pos, object DataContext = null, Func<bool> canClose = null)
        {
            SideBarBase sdbr = null;
            if (_sideBars.ContainsKey(name) && _sideBars[name] is not null)
            {
                _sideBars[name].IsExpanded = true;
                sdbr = _sideBars[name];
            }
            else
            {
                // The name must identify a SideBarBase in the application resources.
                sdbr = Application.Current.Resources[name] as SideBarBase;
                _sideBars.Add(name, sdbr);
                sdbr.Position = pos;
                sdbr.IsExpanded = true;
                // The close command goes to CloseSideBar, which skips the CanCloseSideBar check
                // that DoCloseSideBar applies.
                sdbr.CloseCommand = new DelegateCommand((arg) => CloseSideBar(name));
                // DataContext and Position are set only on first creation; later shows with the
                // same name keep the earlier values.
                sdbr.DataContext = DataContext;
            }

            SetClosingHandler(name, sdbr, canClose);
            GlobalControlEvents.OnSideBarOpen(null, new PropertyChangedEventArgs(name));
            return sdbr;
        }

        public static bool IsSideBarVisible(string name)
        {
            return
                _sideBars.ContainsKey(name) &&
                _sideBars[name] is not null &&
                (_sideBars[name] as SideBarBase).IsExpanded;
        }

        public static void DoCloseSideBar(string name)
        {
            if (!IsSideBarVisible(name))
                return;

            //close side bar
            if (!CanCloseSideBar(name))
                return;

            var sidebar = _sideBars[name];
            sidebar.IsExpanded = false;

            //must wait for closing animation to end before de-referencing
            if (sidebar.IsExpanded)
                return;

            // After removal, the CloseSideBar call finds no entry and only raises the closed
            // event.
            RemoveSideBar(name, sidebar);
            CloseSideBar(name);
        }

        //close sidebar
        public static void CloseSideBar(string name)
        {
            if (_sideBars.TryGetValue(name, out var sidebar) && sidebar is not null)
            {
                //must wait for closing animation to end before de-referencing
                if (sidebar.IsExpanded)
                    return;

                RemoveSideBar(name, sidebar);
            }

            // Raised even when no sidebar with this name is registered.
            GlobalControlEvents.OnSideBarClosed(null, new PropertyChangedEventArgs(name));
        }

        //close all sidebars
        public static void CloseAll()
        {
            // The loop changes _closingHandlers but not _sideBars, so enumerating _sideBars does
            // not throw; _sideBars is cleared afterwards.
            foreach (var (key, value) in _sideBars)
            {
                if (value is not null)
                {
                    value.IsExpanded = false;
                    ClearClosingHandler(key, value);
                    GlobalControlEvents.OnSideBarClosed(null, new PropertyChangedEventArgs(key));
                    value.DataContext = null;
                }
            }
            _sideBars.Clear();
            _canCloseHandlers.Clear();
        }

        /// <summary>
        /// Removes any earlier handler and callback before adding, so repeated shows do not stack
        /// Closing subscriptions.
        /// </summary>
        private static void SetClosingHandler(string name, SideBarBase sidebar, Func<bool> canClose)
        {
            ClearClosingHandler(name, sidebar);
            _canCloseHandlers.Remove(name);

            if (canClose is null)
            {
                return;
            }

            _canCloseHandlers[name] = canClose;

            // Setting Cancel keeps the sidebar open whenever the captured callback returns false.
            void onClosing(object _, CancelEventArgs e)
            {
                if (!canClose())
                {
                    e.Cancel = true;
                }
            }

            sidebar.Closing += onClosing;
            _closingHandlers[name] = onClosing;
        }

        private static void ClearClosingHandler(string name, SideBarBase sidebar)
        {
            if (_closingHandlers.TryGetValue(name, out var handler))
            {
                sidebar.Closing -= handler;
                _closingHandlers.Remove(name);
            }
        }

        private static void RemoveSideBar(string name, SideBarBase sidebar)
        {
            ClearClosingHandler(name, sidebar);
            _canCloseHandlers.Remove(name);
            sidebar.DataContext = null;
            _sideBars.Remove(name);
        }

        private static bool CanCloseSideBar(string name)
        {
            // With no registered callback, closing is allowed (true); otherwise the callback's
            // result decides.
            return !_canCloseHandlers.TryGetValue(name, out var canClose) || canClose();
        }
    }
}

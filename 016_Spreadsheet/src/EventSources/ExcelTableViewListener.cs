/*
 * Receives table-view callbacks through ITableViewListener and moves each one onto
 * Application.Current.Dispatcher at Normal priority. From there it raises either one of this
 * class's internal events or a GlobalControlEvents notification. Many interface methods post a
 * lambda that calls an On* method, and that method posts again. The event therefore fires two
 * dispatcher turns after the callback, and events posted this way keep their relative order.
 * referencePicked is the exception: it runs synchronously on the caller's thread.
 * refreshContentBar and sheetSizeChanged do nothing. Every posting method dereferences
 * Application.Current without a null check, so it requires a running WPF Application.
 */
using System;
using System.Windows;
using ExcelLibInterop;
using Point = ExcelLibInterop.Point;
using System.Windows.Threading;

namespace Spreadsheet.EventSources
{
    /// <summary>
    /// Bridges native table-view callbacks to WPF-thread events; the class keeps no state beyond
    /// its event subscriber lists.
    /// </summary>
    class ExcelTableViewListener : ITableViewListener
    {
        #region initiating events

        internal event SelectionDidChangeEventHandler SelectionDidChange;
        /// <summary>
        /// The null check runs inside the posted lambda, so the handlers invoked are those
        /// subscribed when the dispatcher runs it, not when it was posted.
        /// </summary>
        internal void OnSelectionDidChange(bool resized)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                        new Action(() =>
                                                                    {
                                                                        if (SelectionDidChange != null)
                                                                            SelectionDidChange(this, new BooleanEventArgs(resized));
                                                                    }));
        }

        internal event SelectionWillChangeEventHandler SelectionWillChange;
        /// <summary>
        /// Raised with EventArgs.Empty; it carries no payload.
        /// </summary>
        internal void OnSelectionWillChange()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        if (SelectionWillChange != null)
                                                            SelectionWillChange(this, EventArgs.Empty);
                                                    }));
        }

        internal event SelectionUpdatedEventHandler SelectionUpdated;
        /// <summary>
        /// The args object is passed through unchanged to the handlers.
        /// </summary>
        internal void OnSelectionUpdated(BooleanEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        if (SelectionUpdated != null)
                                                            SelectionUpdated(this, args);
                                                    }));
        }

        internal event ScrollOffsetChangedEventHandler ScrollOffsetChanged;
        /// <summary>
        /// Raised with the point already unboxed by updateScrollOffset.
        /// </summary>
        internal void OnScrollOffsetChanged(PointEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        if (ScrollOffsetChanged != null)
                                                            ScrollOffsetChanged(this, args);
                                                    }));
        }

        internal event ContextControlsRequestedEventHandler ContextControlsRequested;
        /// <summary>
        /// Carries the position and hit-test kind built in showContextControls.
        /// </summary>
        internal void OnContextControlsRequested(ContextControlsEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        if (ContextControlsRequested != null)
                                                            ContextControlsRequested(this, args);
                                                    }));
        }

        internal event FiltersUIRequestedEventHandler FiltersUIRequested;
        /// <summary>
        /// Raised by showFilterMenu for a cell's filter menu.
        /// </summary>
        internal void OnFiltersUIRequested(FiltersUIRequestedEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        if (FiltersUIRequested != null)
                                                            FiltersUIRequested(this, args);
                                                    }));
        }

        internal event FiltersUIRequestedEventHandler PivotPageFiltersUIRequested;
        /// <summary>
        /// Shares its handler type with FiltersUIRequested but keeps its own subscriber list. No
        /// method in this class raises it.
        /// </summary>
        internal void OnPivotPageFiltersUIRequested(FiltersUIRequestedEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        if (PivotPageFiltersUIRequested != null)
                                                            PivotPageFiltersUIRequested(this, args);
                                                    }));
        }

        internal event FiltersUIRequestedEventHandler PivotFieldFiltersUIRequested;
        /// <summary>
        /// Raised by showPivotFilterMenu for a pivot field's filter menu.
        /// </summary>
        internal void OnPivotFieldFiltersUIRequested(FiltersUIRequestedEventArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        if (PivotFieldFiltersUIRequested != null)
                                                            PivotFieldFiltersUIRequested(this, args);
                                                    }));
        }
        #endregion

        #region event dispatchers

        /// <summary>
        /// Runs with no dispatcher hop, so GlobalControlEvents handlers run on whatever thread
        /// called referencePicked.
        /// </summary>
        internal void OnReferencePicked(ReferencePickedArgs args)
        {
            GlobalControlEvents.OnReferencePicked(this, args);
        }

        /// <summary>
        /// The three reference-state methods differ only in the ReferenceNotificationType they send
        /// through the single OnReferencesStateChanged notification.
        /// </summary>
        internal void OnReferenceChanged()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           GlobalControlEvents.OnReferencesStateChanged(this, new ReferencesStateChangedArgs()
                                                                                                                                    {
                                                                                                                                        event_type = ReferenceNotificationType.Changed
                                                                                                                                    });
                                                       }));
        }

        /// <summary>
        /// Sends the Hidden state; reached from referencesHidden after two dispatcher turns.
        /// </summary>
        internal void OnReferenceHidden()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           GlobalControlEvents.OnReferencesStateChanged(this, new ReferencesStateChangedArgs()
                                                                                                                                    {
                                                                                                                                        event_type = ReferenceNotificationType.Hidden
                                                                                                                                    });
                                                       }));
        }

        /// <summary>
        /// Sends the Shown state; reached from referencesShown after two dispatcher turns.
        /// </summary>
        internal void OnReferenceShown()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           GlobalControlEvents.OnReferencesStateChanged(this, new ReferencesStateChangedArgs()
                                                                                                                                    {
                                                                                                                                        event_type = ReferenceNotificationType.Shown
                                                                                                                                    });
                                                       }));
        }

        /// <summary>
        /// Posts once more. When called from referenceReplaced, handlers therefore run on the
        /// second dispatcher turn after the callback.
        /// </summary>
        internal void OnReferenceReplaced(ReferenceReplacedArgs args)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           GlobalControlEvents.OnReferenceReplaced(this, args);
                                                       }));
        }

        #endregion
        #region ITableViewListener Members

        /// <summary>
        /// The short overload has no text position, so pos and length are passed as -1 and add as
        /// false. For example, picking a range on another sheet yields args (sel, -1, -1,
        /// sheetName, false).
        /// </summary>
        public void referencePicked(TableSelection sel, string sheetName)
        {
            OnReferencePicked(new ReferencePickedArgs(sel, -1, -1, sheetName, false));
        }

        /// <summary>
        /// Position, length and add are forwarded unchanged, and the call completes before this
        /// method returns.
        /// </summary>
        public void referencePicked(int pos, int length, TableSelection sel, string sheetName, bool add)
        {
            OnReferencePicked(new ReferencePickedArgs(sel, pos, length, sheetName, add));
        }

        /// <summary>
        /// The args object is built inside the first posted lambda from the captured parameters.
        /// OnReferenceReplaced then posts again before raising.
        /// </summary>
        public void referenceReplaced(int pos, int length, TableSelection sel, string sheetName, String newRefRange)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           OnReferenceReplaced(new ReferenceReplacedArgs(pos, length, sel, sheetName, newRefRange));
                                                       }));
        }

        /// <summary>
        /// Double hop: this post plus the one in OnReferenceChanged.
        /// </summary>
        public void referencesChanged()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           OnReferenceChanged();
                                                       }));
        }

        public void referencesHidden()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           OnReferenceHidden();
                                                       }));
        }

        public void referencesShown()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           OnReferenceShown();
                                                       }));
        }

        /// <summary>
        /// The processed string is ignored.
        /// </summary>
        public void refreshContentBar(string processedString)
        {
        }

        /// <summary>
        /// The parameterless overload reports a selection change that was not a resize, so resized
        /// is false.
        /// </summary>
        public void selectionDidChange()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        OnSelectionDidChange(false);
                                                    }));
        }

        /// <summary>
        /// redrawHeaders reaches SelectionUpdated handlers as the BooleanEventArgs value, after two
        /// dispatcher turns.
        /// </summary>
        public void selectionUpdated(bool redrawHeaders)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        OnSelectionUpdated(new BooleanEventArgs(redrawHeaders));
                                                    }));
        }

        /// <summary>
        /// Double hop through OnSelectionWillChange, so a will-change notification posted before a
        /// did-change notification still runs first.
        /// </summary>
        public void selectionWillChange()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        OnSelectionWillChange();
                                                    }));
        }

        /// <summary>
        /// Sheet size changes raise nothing.
        /// </summary>
        public void sheetSizeChanged()
        {
        }

        /// <summary>
        /// pos arrives boxed as a ValueType. The unboxing cast to ExcelLibInterop.Point runs inside
        /// the lambda, so a box holding any other type throws InvalidCastException on the
        /// dispatcher thread, not in this caller.
        /// </summary>
        public void showFilterMenu(System.ValueType pos, CellAddress cell)
        {
            var p = pos;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           OnFiltersUIRequested(new FiltersUIRequestedEventArgs((Point)p, cell));
                                                       }));
        }

        /// <summary>
        /// Same shape as showFilterMenu, but it routes to PivotFieldFiltersUIRequested.
        /// </summary>
        public void showPivotFilterMenu(System.ValueType pos, CellAddress cell)
        {
            var p = pos;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           OnPivotFieldFiltersUIRequested(new FiltersUIRequestedEventArgs((Point)p, cell));
                                                       }));
        }

        /// <summary>
        /// offset is captured directly and unboxed to Point only when the lambda runs.
        /// OnScrollOffsetChanged then posts again.
        /// </summary>
        public void updateScrollOffset(ValueType offset)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        OnScrollOffsetChanged(new PointEventArgs((Point)offset));
                                                    }));
        }

        /// <summary>
        /// The hit-test kind travels with the point so handlers can tell what was under the cursor.
        /// </summary>
        public void showContextControls(ValueType pos, HitTestKind htk)
        {
            var p = pos;
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                    new Action(() =>
                                                    {
                                                        OnContextControlsRequested(new ContextControlsEventArgs((Point)p,htk));
                                                    }));
        }

        #endregion


        /// <summary>
        /// The resize flag is forwarded through OnSelectionDidChange, which posts a second time
        /// before SelectionDidChange is raised.
        /// </summary>
        public void selectionDidChange(bool selectionResized)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                                      {
                                                                          OnSelectionDidChange(selectionResized);
                                                                      }));
        }

        /// <summary>
        /// Single hop to GlobalControlEvents.OnObjectSelected. The same notification is also raised
        /// by ExcelEventsBridge for evtObjectSelected, which passes data.errCode as the id.
        /// </summary>
        public void objectSelected(int objectId)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                            GlobalControlEvents.OnObjectSelected(this, objectId);
                                                       }));
        }


        /// <summary>
        /// Despite the similar name, this goes to GlobalControlEvents.OnReferenceChanged with full
        /// replacement details, not to the reference-state notification raised by
        /// referencesChanged. It takes a single dispatcher hop.
        /// </summary>
        public void referenceChanged(int pos, int lenght, TableSelection sel, string sheetName, string newRefRange)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                            new Action(() =>
                                            {
                                                GlobalControlEvents.OnReferenceChanged(this, new ReferenceReplacedArgs(pos, lenght, sel, sheetName, newRefRange));
                                            }));
        }

        /// <summary>
        /// The expanded selection is wrapped as-is for handlers.
        /// </summary>
        public void selectionExpanded(TableSelection sel)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           GlobalControlEvents.OnSelectionExpanded(this, new SelectionExpandedEventArgs(sel));
                                                       }));
        }

        /// <summary>
        /// The outline level is sent in Index. OutlineSelectionEventArgs.Index means a level here
        /// and an item index in outlineGroupButtonPressed, so handlers must know which event they
        /// received.
        /// </summary>
        public void outlineHeaderSelected(bool isForRows, int level)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                        new Action(() =>
                                                        {
                                                            GlobalControlEvents.OnOutlineHeaderSelected(this, new OutlineSelectionEventArgs
                                                                                                                                            {
                                                                                                                                                IsForRows = isForRows,
                                                                                                                                                Index = level
                                                                                                                                            });
                                                        }));
        }

        /// <summary>
        /// Here Index holds the pressed group button's item index, and IsForRows tells rows from
        /// columns.
        /// </summary>
        public void outlineGroupButtonPressed(bool isForRows, int itemIndex)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           GlobalControlEvents.OnOutlineGroupButtonPressed(this, new OutlineSelectionEventArgs
                                                           {
                                                               IsForRows = isForRows,
                                                               Index = itemIndex
                                                           });
                                                       }));
        }

        /// <summary>
        /// Carries no payload; handlers get a fresh EventArgs.
        /// </summary>
        public void pivotExpandButtonPressed()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           GlobalControlEvents.OnPivotExpandButtonPressed(this, new EventArgs());
                                                       }));
        }

        /// <summary>
        /// Like pivotExpandButtonPressed, it reports only that the press happened, with no cell or
        /// state attached.
        /// </summary>
        public void checkBoxPressed()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                       new Action(() =>
                                                       {
                                                           GlobalControlEvents.OnCellCheckBoxPressed(this, new EventArgs());
                                                       }));
        }
    }
}

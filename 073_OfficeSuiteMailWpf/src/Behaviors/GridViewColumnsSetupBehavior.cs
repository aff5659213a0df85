/*
 * Restores a GridView's saved column order and widths on attach, then writes the layout back to
 * IGridViewSettings when columns move or resize. The saved layout is read once in SetupColumns.
 * After that, SerializeColumns records each column's position, actual width and LayoutColumn name.
 * Moves are saved at once. ActualWidth changes are pushed into a subject and saved through
 * BufferUntilCalm with a 200 ms window on the dispatcher, so a drag resize does not write settings
 * on every pixel.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using MiraLor.Localization;
using CommonServiceLocator;
using OfficeSuite.ReactiveExtensions;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Behaviors;
using Prism.Commands;
using Prism.Mvvm;
using System.Reactive.Linq;
using OfficeSuite.Organizer.Wpf.Core;
using ColumnDefinition = OfficeSuite.Mail.Wpf.Core.ColumnDefinition;

namespace OfficeSuite.Mail.Wpf.Behaviors
{
    internal class GridViewColumnsSetupBehavior : Behavior<GridView>
    {
        private IGridViewSettings settings;
        /// <summary>
        /// Carries no data; each ActualWidth change pushes null here only to trigger the debounced
        /// save.
        /// </summary>
        private readonly Subject<object> actualWidthChangedNotification = new Subject<object>();

        public GridViewColumnsSetupBehavior()
        {
            // Settings are resolved in the constructor, so the service locator must be set up
            // before the behavior is created.
            settings = ServiceLocator.Current.GetInstance<IGridViewSettings>();
            actualWidthChangedNotification
                .BufferUntilCalm(TimeSpan.FromMilliseconds(200))
                .ObserveOnDispatcher()
                .Subscribe(OnGridViewColumnActualWidthChanged);
        }

        private void OnGridViewColumnActualWidthChanged(object param)
        {
            settings.ColumnDefinitions = SerializeColumns();
        }
        
        protected override void OnAttached()
        {
            base.OnAttached();
            SetupColumns();
            AssociatedObject.Columns.CollectionChanged += Columns_CollectionChanged;
        }

        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only moves are saved here; adds, removes and the Clear/Add in SetupColumns do not
            // trigger a write.
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                settings.ColumnDefinitions = SerializeColumns();
            }
        }

        private IEnumerable<ColumnDefinition> SerializeColumns()
        {
            List<ColumnDefinition> result = new List<ColumnDefinition>();
            for (int i = 0; i < AssociatedObject.Columns.Count; i++)
            {
                GridViewColumn column = AssociatedObject.Columns[i];
                result.Add(new ColumnDefinition(i, column.ActualWidth, LayoutColumn.GetName(column)));
            }
            return result;
        }

        public void SetupColumns()
        {
            IEnumerable<ColumnDefinition> columns = settings.ColumnDefinitions;
            if (columns != null)
            {
                // Copy the current columns first, because Clear empties the collection they are
                // rebuilt from.
                List<GridViewColumn> defaultColumns = AssociatedObject.Columns.ToList();
                AssociatedObject.Columns.Clear();

                // ToDictionary throws if two columns share a name, so each column needs a distinct
                // LayoutColumn name.
                var defaultColumnsDictionary = defaultColumns.ToDictionary(c => LayoutColumn.GetName(c), c => c);
                
                var sortedColumns = columns.OrderBy(cd => cd.Index);
                // Example: saved B at index 0 and A at index 1, with defaults A, B, C, rebuilds B,
                // then A, then C from the leftover loop; saved names with no matching column are
                // skipped.
                foreach (var columnDefinition in sortedColumns)
                {
                    if (defaultColumnsDictionary.ContainsKey(columnDefinition.Name))
                    {
                        var column = defaultColumnsDictionary[columnDefinition.Name];
                        column.Width = columnDefinition.Width;
                        AssociatedObject.Columns.Add(column);
                        defaultColumnsDictionary.Remove(columnDefinition.Name);
                    }
                }

                // Add the rest as well, if any;
                foreach (var column in defaultColumnsDictionary.Values)
                {
                    AssociatedObject.Columns.Add(column);
                }
                
                // Width tracking is wired only when a saved layout exists; with null settings,
                // only moves are persisted.
                foreach (var column in AssociatedObject.Columns)
                {
                    ((INotifyPropertyChanged)column).PropertyChanged += GridViewColumnsSetupBehavior_PropertyChanged;
                }
            }
        }

        private void GridViewColumnsSetupBehavior_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GridViewColumn.ActualWidth))
            {
                actualWidthChangedNotification.OnNext(null);
            }
        }
    }
}

/*
 * Base view model for organizer list layouts. It keeps the current sort type, sort direction and
 * filter columns, copies them onto an optional per-account item, and rebuilds the view through the
 * abstract CreateView when sorting changes. Three Prism commands drive these settings from the UI.
 * The sort command batches its property writes inside DisableCreateView, rebuilds the view once
 * and then sets ForceFocus. Filter changes, and date changes reported by ITimeChangedService, go
 * through Refresh, which runs the replaceable refreshAction delegate rather than CreateView. The
 * Items property owns the current virtual item source: replacing it unsubscribes and disposes the
 * old one and re-announces Count.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using QuareFen;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Extensions;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Utils;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Services;
using Prism.Commands;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    public abstract class LayoutViewModelBase2 : BindableBase
    {
        /// <summary>
        /// Per-account sort and filter settings. It may be null, in which case the setters below
        /// only update this view model.
        /// </summary>
        protected AccountSortItem accountItem;
        /// <summary>
        /// While true, the SortDirection and SortType setters skip CreateView; it is set only
        /// inside DisableCreateView.
        /// </summary>
        protected bool disableCreateView;
        protected readonly IDispatcher dispatcher;
        protected readonly ILogger logger;

        private bool forceFocus;
        private SortDirection sortDirection;
        private SortType sortType;
        private FilterColumns filterColumns;
        private IVirtualItemsSource items;

        public InteractionRequest SelectAllInteraction { get; } = new();

        public abstract int Count { get; set; }

        public LayoutViewModelBase2(IDispatcher dispatcher, ILogger logger, ITimeChangedService timeChangedService)
        {
            this.logger = logger;
            this.dispatcher = dispatcher;

            // Any date change reported by the service triggers Refresh.
            timeChangedService.DateChanged += DateChangedNotifierOnDateChanged;
        }

        protected void SelectAll()
        {
            // The interaction task is not awaited, and ErrorHandler.DoNothing is passed as its
            // error handler, so SelectAll returns at once.
            SelectAllInteraction.RaiseAsync().Forget(ErrorHandler.DoNothing);
        }

        /// <summary>
        /// Refresh runs whatever delegate is stored here; the default does nothing, so subclasses
        /// assign it to reload their data.
        /// </summary>
        protected System.Action refreshAction = new(() =>
        {
        });

        protected List<IBinding> listViewModelBindings = new();

        protected readonly List<IBinding> bindings = new();

        protected abstract void CreateView();

        protected abstract void RaiseCanExecuteChanged();

        /// <summary>
        /// The base constructor does not call this, so the three command properties stay null until
        /// a subclass calls it or its override calls base.
        /// </summary>
        protected virtual void InstantiateCommands()
        {
            SortByCommand = new DelegateCommand<SortParams>(OnSortByCommandExecuted) { IsActive = true };
            ChangeSortDirectionCommand = new DelegateCommand<SortDirection?>(OnSortDirectionChangedExecuted) { IsActive = true };
            FilterCommand = new DelegateCommand<FilterColumns?>(OnFilterCommandExecuted) { IsActive = true };
        }

        /// <summary>
        /// Runs the action with CreateView suppressed. The finally block clears the flag even if
        /// the action throws, so later sort changes rebuild the view again.
        /// </summary>
        protected void DisableCreateView(Action action)
        {
            try
            {
                disableCreateView = true;
                action.Invoke();
            }
            finally
            {
                disableCreateView = false;
            }
        }

        #region Commands

        public DelegateCommand<SortParams> SortByCommand { get; set; }

        public DelegateCommand<SortDirection?> ChangeSortDirectionCommand { get; set; }

        public DelegateCommand<FilterColumns?> FilterCommand { get; set; }
        #endregion

        #region BindableProperty<T>
        public bool ForceFocus
        {
            get => forceFocus;
            set
            {
                if (forceFocus != value)
                {
                    forceFocus = value;
                    // Notifies only on a real change, so setting true twice raises one event.
                    RaisePropertyChanged();
                }
            }
        }

        public SortDirection SortDirection
        {
            get => sortDirection;
            protected set
            {
                // CreateView below runs on every assignment, even when SetProperty finds the value
                // unchanged.
                SetProperty(ref sortDirection, value);

                if (accountItem != null)
                {
                    // Keeps the account's stored settings in step with what this view shows.
                    accountItem.SortDirection = value;
                }

                if (disableCreateView == false)
                {
                    CreateView();
                }
            }
        }

        public SortType SortType
        {
            get => sortType;
            set
            {
                SetProperty(ref sortType, value);

                if (accountItem != null)
                {
                    accountItem.SortType = value;
                }

                if (disableCreateView == false)
                {
                    CreateView();
                }
            }
        }

        public FilterColumns FilterColumns
        {
            get => filterColumns;
            set
            {
                // Unlike the sort setters, this setter does not call CreateView;
                // OnFilterCommandExecuted calls Refresh afterwards.
                SetProperty(ref filterColumns, value);

                if (accountItem != null)
                {
                    accountItem.FilterColumns = FilterColumns;
                }
            }
        }

        protected virtual void OnItemsValueChanging()
        {
        }

        protected virtual void OnItemsValueChanged()
        {
        }

        public IVirtualItemsSource Items
        {
            get => items;
            set
            {
                var oldValue = items;

                // The hook runs before the field changes, and only when a different instance is
                // assigned.
                if (!ReferenceEquals(items, value)) OnItemsValueChanging();

                if (SetProperty(ref items, value))
                {
                    // The replaced source is owned here: its handler is detached and then it is
                    // disposed. Assigning null therefore disposes the current source as well.
                    if (oldValue is not null)
                    {
                        logger.LogInfo($"{nameof(LayoutViewModelBase2)}.{nameof(Items)}.set: disposing old VirtualItemsSource");
                        oldValue.CountChanged -= Items_CountChanged;
                        oldValue.Dispose();
                    }

                    if (items is not null)
                    {
                        logger.LogInfo($"{nameof(LayoutViewModelBase2)}.{nameof(Items)}.set: subscribing to new VirtualItemsSource events");
                        items.CountChanged += Items_CountChanged;
                    }

                    OnItemsValueChanged();
                    // Count is re-announced because bindings on it may now read a different
                    // source.
                    RaisePropertyChanged(nameof(Count));
                }
            }
        }
        #endregion

        private void Items_CountChanged(object sender, EventArgs e)
        {
            // Forwards the source's count change to bindings as a change of Count.
            RaisePropertyChanged(nameof(Count));
        }

        /// <summary>
        /// With the same sort type, the direction flips only if the column allows reversing;
        /// otherwise nothing changes. With a different sort type, the column's default direction is
        /// taken. Both writes run with CreateView suppressed, so switching columns sets two
        /// properties but rebuilds the view only once, below.
        /// </summary>
        private void OnSortByCommandExecuted(SortParams sortParams)
        {
            var needRefresh = false;

            DisableCreateView(() =>
            {
                if (SortType == sortParams.SortType)
                {
                    if (sortParams.CanReverse)
                    {
                        SortDirection = SortDirection == SortDirection.Ascending
                            ? SortDirection.Descending
                            : SortDirection.Ascending;

                        needRefresh = true;
                    }
                }
                else
                {
                    SortDirection = sortParams.DefaultDirection;
                    SortType = sortParams.SortType;

                    needRefresh = true;
                }
            });

            if (needRefresh)
            {
                // One rebuild after the batched property changes, then the view is asked to take
                // focus.
                CreateView();
                ForceFocus = true;
            }
        }

        /// <summary>
        /// A value sets that direction if it differs from the current one; null toggles it. The
        /// setter is not suppressed here, so it rebuilds the view itself.
        /// </summary>
        private void OnSortDirectionChangedExecuted(SortDirection? direction)
        {
            bool modified = false;

            if (direction.HasValue)
            {
                if (SortDirection != direction.Value)
                {
                    SortDirection = direction.Value;
                    modified = true;
                }
            }
            else
            {
                // Ascending becomes Descending; any other current value becomes Ascending.
                SortDirection = SortDirection == SortDirection.Ascending
                    ? SortDirection.Descending
                    : SortDirection.Ascending;
                modified = true;
            }

            if (modified)
            {
                ForceFocus = true;
            }
        }

        private void OnFilterCommandExecuted(FilterColumns? filterColumns)
        {
            // A null or unchanged filter is ignored. Otherwise the filter is stored, focus is
            // requested and data is reloaded through refreshAction.
            if (filterColumns.HasValue && FilterColumns != filterColumns.Value)
            {
                FilterColumns = filterColumns.Value;
                ForceFocus = true;
                Refresh();
            }
        }

        protected void Refresh()
        {
            refreshAction();
        }

        /// <summary>
        /// Its signature fits ListViewModelBase2.InvalidationRequired; subclasses attach it so an
        /// invalidated list reloads.
        /// </summary>
        protected void CalendarListViewModel_InvalidationRequired(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Its signature fits ListViewModelBase2.CountChanged; it re-announces Count so bindings
        /// re-read it.
        /// </summary>
        protected void CalendarListViewModel_CountChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(Count));
        }

        private void DateChangedNotifierOnDateChanged(object sender, EventArgs e)
        {
            Refresh();
        }
    }
}

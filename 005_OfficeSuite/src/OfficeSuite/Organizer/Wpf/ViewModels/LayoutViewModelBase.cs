/*
 * Base view model for a list layout. It holds the current sort direction, sort type and filter
 * columns and turns them into an ICollectionView built by the list view model. The sort commands
 * update these properties, and the sort setters copy each value onto accountItem when one is set.
 * They also rebuild the view unless deferDisplayOptionsRefresh is raised. Filter changes and
 * date-change notifications go through Refresh instead, which runs whatever refreshAction holds.
 * Derived classes supply the list view model through SetListViewModel, and the command properties
 * stay null until InstantiateCommands runs.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.ResourcesCommon;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Commands.Event;
using OfficeSuite.Organizer.Wpf.Common;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Services;
using Prism.Commands;
using Prism.Mvvm;
using ResourcesCommon_Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SpecialFolders = OfficeSuite.Organizer.Wpf.Core.SpecialFolders;

namespace OfficeSuite.Organizer.Wpf.ViewModels
{
    using System.Diagnostics.CodeAnalysis;
    using Common;
    using Framework;
    using Organizer.Common.Data;
    using Organizer.Common.Interfaces;
    using Organizer.Core;
    using Organizer.ResourcesCommon;
    using Organizer.Wpf.Bindings;
    using Organizer.Wpf.Core;
    using Organizer.Wpf.Services;
    using Prism.Commands;
    using Prism.Events;
    using ResourcesCommon_Properties;
    using NExpressions = System.Linq.Expressions;

    public abstract class LayoutViewModelBase<TListViewModel> : BindableBase
        where TListViewModel : IListViewModelBase
    {
        public InteractionRequest SelectAllInteraction { get; } = new InteractionRequest();

        /// <summary>
        /// Starts as an empty lambda, so Refresh does nothing until a derived class assigns another
        /// action.
        /// </summary>
        protected Action refreshAction = () => { };
        protected AccountSortItem accountItem;
        /// <summary>
        /// Raised only inside OnSortByCommandExecuted, so that setting both sort properties builds
        /// the view once and not twice.
        /// </summary>
        protected bool deferDisplayOptionsRefresh = false;
        protected readonly IDispatcher dispatcher;
        protected readonly ILogger logger;
        protected MiraLor.Localization.ILocalization localization;
        protected TListViewModel listViewModel;
        protected List<IBinding> listViewModelBindings = new List<IBinding>();
        protected readonly List<IBinding> bindings = new List<IBinding>();

        public LayoutViewModelBase(IDispatcher dispatcher, ILogger logger, MiraLor.Localization.ILocalization localization, ITimeChangedService timeChangedService)
        {
            this.logger = logger;
            this.localization = localization;
            this.dispatcher = dispatcher;

            // Every date change reaches Refresh through DateChangedNotifierOnDateChanged.
            timeChangedService.DateChanged += this.DateChangedNotifierOnDateChanged;
        }

        public TListViewModel ListViewModel => this.listViewModel;

        protected void SelectAll()
        {
            // Raises the select-all interaction without awaiting it, so SelectAll returns before
            // any view handling completes.
            this.SelectAllInteraction.RaiseAsync().Forget(QuareFen.ErrorHandler.DoNothing);
        }

        protected abstract void RaiseCanExecuteChanged();

        protected abstract void SetListViewModel(TListViewModel viewModel);

        /// <summary>
        /// Each command is created with IsActive set to true.
        /// </summary>
        protected virtual void InstantiateCommands()
        {
            this.SortByCommand =
                new DelegateCommand<SortParams>(this.OnSortByCommandExecuted)
                {
                    IsActive = true
                };
            this.ChangeSortDirectionCommand =
                new DelegateCommand<SortDirection?>(this.OnSortDirectionChangedExecuted)
                {
                    IsActive = true
                };
            this.FilterCommand =
                new DelegateCommand<FilterColumns?>(this.OnFilterCommandExecuted)
                {
                    IsActive = true
                };
        }

        public DelegateCommand<SortParams> SortByCommand { get; set; }

        public DelegateCommand<SortDirection?> ChangeSortDirectionCommand { get; set; }

        public DelegateCommand<FilterColumns?> FilterCommand { get; set; }

        /// <summary>
        /// Reads through to the list view model and gives 0 while none is set. The setter ignores
        /// any value assigned to it.
        /// </summary>
        public int Count { get => this.ListViewModel?.Count ?? 0; set { } }

        private bool forceFocus;

        /// <summary>
        /// Raises a change notification only on a real change, so repeated true assignments notify
        /// once until something sets the flag back to false.
        /// </summary>
        public bool ForceFocus
        {
            get => this.forceFocus;
            set
            {
                if (this.forceFocus != value)
                {
                    this.forceFocus = value;
                    this.RaisePropertyChanged(nameof(this.ForceFocus));
                }
            }
        }

        private SortDirection sortDirection;

        public SortDirection SortDirection
        {
            get { return this.sortDirection; }
            // Outside the class hierarchy, the direction changes only through the sort commands.
            protected set
            {
                this.SetProperty(ref this.sortDirection, value);

                if (this.accountItem != null)
                {
                    this.accountItem.SortDirection = value;
                }

                // Skipped while deferDisplayOptionsRefresh is raised, which lets
                // OnSortByCommandExecuted set direction and type and then rebuild once.
                if (this.ListViewModel != null && !this.deferDisplayOptionsRefresh)
                {
                    this.CreateView();
                }
            }
        }

        private SortType sortType;

        public SortType SortType
        {
            get { return this.sortType; }
            set
            {
                this.SetProperty(ref this.sortType, value);

                if (this.accountItem != null)
                {
                    this.accountItem.SortType = value;
                }

                if (this.ListViewModel != null && !this.deferDisplayOptionsRefresh)
                {
                    this.CreateView();
                }
            }
        }

        private FilterColumns filterColumns;

        public FilterColumns FilterColumns
        {
            get { return this.filterColumns; }
            // Unlike the sort setters, this setter does not rebuild the view.
            // OnFilterCommandExecuted follows the change with Refresh.
            set
            {
                this.SetProperty(ref this.filterColumns, value);

                if (this.accountItem != null)
                {
                    this.accountItem.FilterColumns = this.FilterColumns;
                }
            }
        }

        private ICollectionView collectionView;

        public ICollectionView CollectionView
        {
            get { return this.collectionView; }
            set { this.SetProperty(ref this.collectionView, value); }
        }

        /// <summary>
        /// Passes the current sort settings to the list view model's CreateView. The Count
        /// notification is raised even when no list view model exists, and Count then reads 0.
        /// </summary>
        protected void CreateView()
        {
            if (this.ListViewModel != null)
            {
                this.CollectionView = this.ListViewModel.CreateView(this.SortDirection, this.SortType);
            }

            this.RaisePropertyChanged(nameof(this.Count));
        }

        /// <summary>
        /// Example: with SortType Date and Ascending, a Date click that can reverse switches to
        /// Descending. A Subject click sets the click's default direction and then SortType
        /// Subject. A Date click that cannot reverse changes nothing.
        /// </summary>
        private void OnSortByCommandExecuted(SortParams sortParams)
        {
            try
            {
                this.deferDisplayOptionsRefresh = true;

                var changed = false;

                if (this.SortType == sortParams.SortType)
                {
                    if (sortParams.CanReverse)
                    {
                        this.SortDirection = this.SortDirection == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;
                        changed = true;
                    }
                }
                else
                {
                    this.SortDirection = sortParams.DefaultDirection;
                    this.SortType = sortParams.SortType;
                    changed = true;
                }

                if (changed)
                {
                    // The single rebuild for both deferred setter calls above.
                    this.CreateView();
                    this.ForceFocus = true;
                }
            }
            finally
            {
                // Cleared in finally, so an exception during the rebuild does not leave later
                // setter calls deferred.
                this.deferDisplayOptionsRefresh = false;
            }
        }

        /// <summary>
        /// A null value toggles the direction, and a concrete value applies only if it differs. No
        /// deferral is active here, so the SortDirection setter itself rebuilds the view.
        /// </summary>
        private void OnSortDirectionChangedExecuted(SortDirection? direction)
        {
            var changed = false;

            if (direction.HasValue)
            {
                if (this.SortDirection != direction.Value)
                {
                    this.SortDirection = direction.Value;
                    changed = true;
                }
            }
            else
            {
                this.SortDirection = this.SortDirection == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;
                changed = true;
            }

            if (changed)
            {
                this.ForceFocus = true;
            }
        }

        /// <summary>
        /// A null or unchanged filter is ignored. A new one is stored, focus is requested, and the
        /// item set is refreshed through refreshAction rather than CreateView.
        /// </summary>
        private void OnFilterCommandExecuted(FilterColumns? filterColumns)
        {
            if (filterColumns != null)
            {
                if (this.FilterColumns != filterColumns.Value)
                {
                    this.FilterColumns = filterColumns.Value;
                    this.ForceFocus = true;
                    this.Refresh();
                }
            }
        }


        protected void Refresh()
        {
            this.refreshAction.Invoke();
        }

        /// <summary>
        /// Matches ListViewModelBase's InvalidationRequired event. When subscribed, each
        /// invalidation becomes a Refresh.
        /// </summary>
        protected void CalendarListViewModel_InvalidationRequired(object? sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Matches ListViewModelBase's CountChanged event. Re-announcing Count makes bindings read
        /// it again from the list view model.
        /// </summary>
        protected void CalendarListViewModel_CountChanged(object? sender, EventArgs e)
        {
            this.RaisePropertyChanged(nameof(this.Count));
        }

        private void DateChangedNotifierOnDateChanged(object? sender, EventArgs e)
        {
            this.Refresh();
        }
    }
}

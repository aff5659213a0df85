/*
 * Runs one calendar search described by a SearchFolder and supplies virtual item sources for the
 * results list. The constructor turns the folder into search and filter options, builds the
 * highlights from them, and subscribes to folder events of every filtered account that resolves.
 * VirtualItemSourceFactory combines a text query and a sort key pair into a collection manager
 * from the injected factory. When a filtered folder is deleted, or its flags or parent change, the
 * results are marked for invalidation. Dispose removes the account subscriptions.
 */
using System;
using System.Linq;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Wpf.DataVirtualization;
using OfficeSuite.Calendar.Wpf.Services;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.ViewModels;
using FilterOptions = OfficeSuite.Organizer.Wpf.FilterOptions;

namespace OfficeSuite.Calendar.Wpf.ViewModels;

public class CalendarSearchResultsViewModel : ListViewModelBase2
{
    private readonly Func<AppointmentLightViewModelFactory, ListQueryOptions, OfficeSuite.Organizer.Wpf.DataVirtualization.Sort, IVirtualCollectionViewManager> virtualCollectionViewManagerFactory;
    private readonly SearchFolder searchFolder;
    private readonly AppointmentLightViewModelFactory appointmentLightViewModelFactory;
    private readonly SearchOptions searchOptions;
    private FilterOptions filterOptions;

    public CalendarSearchResultsViewModel(
        ICalendarApplication application,
        IGlobalSettings settings,
        SortDirection sortDirection,
        SortType sortType,
        Func<AppointmentLightViewModelFactory, ListQueryOptions, OfficeSuite.Organizer.Wpf.DataVirtualization.Sort, IVirtualCollectionViewManager> virtualCollectionViewManagerFactory,
        SearchFolder searchFolder,
        AppointmentLightViewModelFactory appointmentLightViewModelFactory,
        ILogger logger)
        : base(logger, application, sortDirection, sortType)
    {
        this.virtualCollectionViewManagerFactory = virtualCollectionViewManagerFactory;
        this.searchFolder = searchFolder;
        this.appointmentLightViewModelFactory = appointmentLightViewModelFactory;

        (searchOptions, filterOptions) = new SearchFilterBuilder(application)
            .BuildSearchAndFilterOptions<ICalendarAccount>(searchFolder);

        Highlights = new SearchFolderHighlights(logger, searchOptions);

        // Accounts that GetAccount does not resolve are skipped. Dispose repeats the same lookup
        // to remove the handlers.
        foreach (var account in filterOptions.Accounts)
        {
            var calendarAccount = application.GetAccount<ICalendarAccount>(account);
            if (calendarAccount != null)
            {
                calendarAccount.FolderUpdated += CalendarAccount_FolderUpdated;
                calendarAccount.FoldersDeleted += CalendarAccount_FoldersDeleted;
            }
        }

        CreateItems(sortDirection, sortType);
    }

    /// <summary>
    /// Each call builds new query options and a new sort, so the returned manager reflects the
    /// current highlights and the given sort. The performance monitor times only the factory call.
    /// </summary>
    public IVirtualCollectionViewManager VirtualItemSourceFactory(SortDirection sortDirection, SortType sortType)
    {
        var listQueryOptions = CreateListQueryOptionsInternal();

        var sort = CreateSort(sortDirection, sortType);

        using (var _ = new PerformanceMonitor(logger, "CalendarSearchResultsViewModel VirtualItemSourceFactory"))
        {
            return virtualCollectionViewManagerFactory(appointmentLightViewModelFactory, listQueryOptions, sort);
        }
    }

    private ListQueryOptions CreateListQueryOptionsInternal()
    {
        // The search text is turned into one query through the calendar SQL visitor. The query and
        // its parameters go into the options together with the search type, logical operator,
        // filtered accounts and filtered folders. Column filtering is not used.
        var textSearchQuery = Highlights.BuildSearchQuery(searchOptions.SearchText, new OfficeSuite.Mail.QueryLanguage.Calendar.SqlQueryVisitor());
        return new ListQueryOptions(null, FilterColumns.None, searchOptions.SearchText, new[] { textSearchQuery }, GetSqlQueryParameters(textSearchQuery), searchFolder.SearchType, searchOptions.LogicalOperator, filterOptions.Accounts, filterOptions.AccountFolders);
    }

    public void InitializeCommands(CalendarSearchLayoutViewModel calendarSearchLayoutViewModel, VirtualItemSelection selection)
    {
    }

    /// <summary>
    /// Maps the UI sort type to a storage sort property. An unmapped sort type throws. A second key,
    /// the item's id (EventSummary in the appointment store) with an undefined direction, always follows the primary key.
    /// </summary>
    protected OfficeSuite.Organizer.Wpf.DataVirtualization.Sort CreateSort(SortDirection sortDirection, SortType sortType)
    {
        SortPropertyType propertyType = sortType switch
        {
            SortType.Summary => SortPropertyType.Subject,
            SortType.StartDate => SortPropertyType.EventStartDate,
            SortType.EndDate => SortPropertyType.EventEndDate,
            SortType.EventDuration => SortPropertyType.EventDuration,
            SortType.Location => SortPropertyType.EventLocation,
            SortType.Status => SortPropertyType.AttendeeStatus,
            SortType.Folder => SortPropertyType.CalendarFolder,
            _ => throw new NotImplementedException(),
        };

        // For example, Location ascending gives the keys EventLocation ascending, then
        // EventSummary with an undefined direction.
        return new([
            new(propertyType, sortDirection),
            new(SortPropertyType.EventSummary, SortDirection.Undefined)
        ]);
    }

    protected override void Dispose(bool disposing)
    {
        // Handlers are removed before base disposal, so deleted or updated folders no longer raise
        // invalidation on a disposed model.
        foreach (var account in filterOptions.Accounts)
        {
            var calendarAccount = application.GetAccount<ICalendarAccount>(account);
            if (calendarAccount != null)
            {
                calendarAccount.FolderUpdated -= CalendarAccount_FolderUpdated;
                calendarAccount.FoldersDeleted -= CalendarAccount_FoldersDeleted;
            }
        }

        base.Dispose(disposing);
    }

    private void CalendarAccount_FolderUpdated(object sender, FolderUpdated<IFolder> e)
    {
        // Only changes to folder flags or the parent folder count, and only for a folder that is
        // in this search's folder filter for the sending account.
        if (e.UpdatedProperties.Contains(nameof(IFolder.FolderFlags)) || e.UpdatedProperties.Contains(nameof(IFolder.ParentFolderId)))
        {
            var calendarAccount = sender as ICalendarAccount;
            if (filterOptions.AccountFolders.Any(accountFolder => accountFolder.Account == calendarAccount.Account && accountFolder.FolderId == e.Folder.Id))
            {
                RaiseInvalidationRequired();
            }
        }
    }

    private void CalendarAccount_FoldersDeleted(object sender, FoldersDeleted<IFolder> e)
    {
        var calendarAccount = sender as ICalendarAccount;
        // Invalidates when any deleted folder matches a filtered folder id that belongs to the
        // sending account.
        if (filterOptions.AccountFolders.Any(accountFolder => accountFolder.Account == calendarAccount.Account && e.Folders.Any(f => f.Id == accountFolder.FolderId)))
        {
            RaiseInvalidationRequired();
        }
    }
}

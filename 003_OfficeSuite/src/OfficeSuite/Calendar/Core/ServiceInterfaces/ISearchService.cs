using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces;

/// <summary>
/// The calendar account's search (ICalendarAccount.Search): the organizer's item search over the
/// account's events, as SearchService implements it.
/// </summary>
public interface ISearchService : IItemSearchService
{
}

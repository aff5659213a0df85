/*
 * Builds the observable appointment list for a query. It first resolves an appointment view model
 * factory bound to the given highlight source. It then resolves an AppointmentsListDataManager,
 * supplying the query options, that factory and the sort direction and type as dependency
 * overrides, and returns that manager as the collection.
 */
using OfficeSuite.DependencyInjection;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Calendar.Wpf.Services;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;

namespace OfficeSuite.Calendar.Wpf.CollectionView
{
    class AppointmentObservableAccountItemCollectionFactory : IObservableAccountItemCollectionFactory<AppointmentLightViewModel>
    {
        private readonly IServiceProvider serviceProvider;

        public AppointmentObservableAccountItemCollectionFactory(
            IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public IObservableAccountItemCollection<AppointmentLightViewModel> CreateCollection(
            ListQueryOptions options, FolderOptions folderOptions, ISupportHighlights highlights, SortDirection sortDirection, SortType sortType)
        {
            // The factory is resolved on each call with the highlights override, so collections
            // built by separate calls can carry different highlight sources.
            IAppointmentViewModelFactory appointmentVMFactory =
                serviceProvider.GetService<IAppointmentViewModelFactory>(DependencyOverride.With<ISupportHighlights>(highlights));

            return serviceProvider.GetService<AppointmentsListDataManager>(
                DependencyOverride.With<ListQueryOptions>(options),
                DependencyOverride.With<IAppointmentViewModelFactory>(appointmentVMFactory),
                DependencyOverride.With<SortDirection>(sortDirection),
                DependencyOverride.With<SortType>(sortType));
        }
    }
}

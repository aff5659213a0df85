/*
 * Builds the account item collection behind the mail message list by resolving services from the
 * container with per-call overrides. A summary view model factory is resolved first, bound to the
 * given highlights and folder options. That factory is then passed, with the query options and
 * sort settings, into a resolved MailMessageListDataManager, which is returned as the collection.
 */
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Mail.Wpf.CollectionView
{
    internal class MailMessageObservableAccountItemCollectionFactory : IObservableAccountItemCollectionFactory<MailMessageSummaryViewModel>
    {
        private readonly IServiceProvider serviceProvider;

        public MailMessageObservableAccountItemCollectionFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public IObservableAccountItemCollection<MailMessageSummaryViewModel> CreateCollection(
            ListQueryOptions options,
            FolderOptions folderOptions,
            ISupportHighlights highlights,
            Framework.SortDirection sortDirection,
            SortType sortType)
        {
            // Resolved on each call so every collection gets a factory bound to its own highlights
            // and folder options.
            IMailMessageSummaryViewModelFactory2 mailMessageSummaryViewModelFactory =
                serviceProvider.GetService<IMailMessageSummaryViewModelFactory2>(
                    DependencyOverride.With<ISupportHighlights>(highlights),
                    DependencyOverride.With<FolderOptions>(folderOptions));
            
            return serviceProvider.GetService<MailMessageListDataManager>(
                DependencyOverride.With<ListQueryOptions>(options),
                DependencyOverride.With<IMailMessageSummaryViewModelFactory2>(mailMessageSummaryViewModelFactory),
                DependencyOverride.With<Framework.SortDirection>(sortDirection),
                DependencyOverride.With<SortType>(sortType));
        }
    }
}

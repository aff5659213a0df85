/*
 * Registers the mail module's presentation services with the dependency container. Shared
 * settings, preferences, menus, shell state and translation services are singletons; windows
 * services and validators are transients. Many Func factories build view models, tree nodes and
 * list managers on demand, passing each call's values as dependency or constructor-parameter
 * overrides. The tree factories share the observer registered under the mail account key and one
 * AccountItemNodeComparer instance. Per-account services are chosen by account type when an
 * account's scope is built, and an unmapped type throws.
 */
using QuareFen.Telemetry;
using OfficeSuite.Translation;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Cef;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.MailComposition;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Controls.TreeView;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Core.DragAndDrop;
using OfficeSuite.Mail.Wpf.Data;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Mail.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Mail.Wpf.Services;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.ViewModels.Invitations;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels;
using OfficeSuite.Mail.Wpf.ViewModels.SignatureManager;
using OfficeSuite.Mail.Wpf.Windows;
using OfficeSuite.Mail.Wpf.Windows.Services;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Exceptions;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Windows;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Wpf.Messages;

namespace OfficeSuite.Mail.Wpf
{
    /// <summary>
    /// Holds the container extension that the mail presentation layer uses to add its
    /// registrations.
    /// </summary>
    public static class RegistrationExtensions
    {
        /// <summary>
        /// Adds every registration in one pass and returns the same collection, so calls can be
        /// chained. It must run before anything resolves the factories or keyed services below.
        /// </summary>
        internal static IServiceCollection AddMailPresentationServices(this IServiceCollection services)
        {
            // Factories
            services.AddTransient<Func<IObserver<TreeEventArgs>, MailAccountItemViewModel, MailAccountItemNode>>(provider => (observer, viewModel) =>
            {
                // The comparer comes from the container rather than being created here, so every
                // node shares the single instance registered further down.
                var comparer = provider.GetService<AccountItemNodeComparer>();

                // The observer and view model come from the caller, so each node gets the values
                // it is built for. The comparer is passed as IComparer of SharpTreeNode so that it
                // matches the node's dependency of that type.
                return provider.GetService<MailAccountItemNode>(
                    DependencyOverride.With(observer),
                    DependencyOverride.With(viewModel),
                    DependencyOverride.With<IComparer<OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode>>(comparer));
            });

            // These three are registered under their class names, so a consumer resolving by key
            // must use the same nameof value.
            services.AddSingleton<IGridViewSettings, MailGridViewSettings>(nameof(MailGridViewSettings));
            services.AddSingleton<IRecipientSource, MailEmailAddressService>(nameof(MailEmailAddressService));
            services.AddSingleton<IRemoteRecipientSource, MailEmailAddressRemoteService>(nameof(MailEmailAddressRemoteService));

            services.AddSingleton<ViewModels.MailMenuBarViewModel>();
            services.AddSingleton<ViewModels.MainLayoutMailListViewModel2>();

            services.AddTransient<Validation.IComposeValidator, Validation.ComposeValidator>();
            services.AddSingleton<Organizer.Wpf.Core.ShowProgressInteractionRequest>();
            services.AddSingleton<ViewModels.MailShellViewModel>();

            services.AddTransient<Windows.Services.IComposeWindowService, Windows.Services.ComposeWindowService>();
            // The same ComposeWindowService class backs both the mail and the organizer
            // compose-window interfaces.
            services.AddTransient<Organizer.Wpf.Windows.Services.IOrganizerComposeWindowService, Windows.Services.ComposeWindowService>();
            services.AddTransient<Windows.Services.IMailViewerWindowService, Windows.Services.MailViewerWindowService>();

            services.AddTransient<Core.IMailMessageSummaryViewModelFactory, Core.MailMessageSummaryViewModelFactory>();

            // Each call resolves a new attachment view model for the given sequence number and
            // composition part.
            services.AddTransient<Func<SequenceNumber, MailCompositionPart, MailAttachmentViewModel>>(provider => (seqNumber, context) => provider.GetService<MailAttachmentViewModel>(
                DependencyOverride.With(seqNumber),
                DependencyOverride.With(context)));
            // Other
            services.AddTransient<Core.IComposeWindowFactory>(sp => sp.GetService<IWindowsManager>() as Core.IComposeWindowFactory);

            // Builds a folder mail list from the folder and its sort direction and type. All three
            // values are per call, so one registration serves every folder.
            services.AddTransient<
                Func<
                    MailFolder,
                    SortDirection,
                    SortType,
                    ViewModels.MailListViewModels.FolderMailListViewModel2>
            >(c => (folder, sortDirection, sortType) => c.GetService<ViewModels.MailListViewModels.FolderMailListViewModel2>(
                DependencyOverride.With(folder),
                DependencyOverride.With(sortDirection),
                DependencyOverride.With(sortType)));


            // Search folders get the same three-argument shape as ordinary folders, so
            // list-building code can treat the two alike.
            services.AddTransient<Func<Organizer.Wpf.Core.SearchFolder, SortDirection, SortType, SearchFolderMailListViewModel2>>(c => (searchFolder, sortDirection, sortType) =>
                c.GetService<SearchFolderMailListViewModel2>(
                    DependencyOverride.With(searchFolder),
                    DependencyOverride.With(sortDirection),
                    DependencyOverride.With(sortType)));

            // Treeview controls registrations
            const string accountRegistryKey = nameof(AccountType.Mail);

            services.AddSingletonObservableSubjectRegistration<TreeEventArgs>(accountRegistryKey);

            // Builds the tree data source for one account. The account is cast to IMailAccount, so
            // a non-mail account is passed on as null.
            services.AddTransient<Func<IAccount, MailAccountItemsDataSource>>(provider => mailAccount =>
            {
                var comparer = provider.GetService<AccountItemNodeComparer>();
                var observer = provider.GetService<IObserver<TreeEventArgs>>(accountRegistryKey);

                return provider.GetService<MailAccountItemsDataSource>(
                    DependencyOverride.With(observer),
                    DependencyOverride.With(mailAccount as Mail.Core.IMailAccount),
                    DependencyOverride.With<IComparer<OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode>>(comparer));
            });

            // Signature, signature editor and mail editor request-context services are transient,
            // so each resolution gets a new instance.
            services.AddTransient<MailEditor.ISignatureProvider, Core.SignatureProvider>();
            services.AddTransient<SignatureEditor.ISignatureEditorRequestContextManager, SignatureEditor.SignatureEditorRequestContextManager>();
            services.AddTransient<MailEditor.IMailEditorRequestContextManager, MailEditor.MailEditorRequestContextManager>();

            // Preferences storage and the preferences service are singletons, so every consumer
            // reads and writes the same preference state.
            services.AddSingleton<IMailPreferencesStorageService, MailPreferencesStorageService>();
            services.AddSingleton<IMailPreferencesService, MailPreferencesService>();
            // The MAPI registry manager is registered as a transient.
            services.AddTransient<IMapiRegistryManager, GalreRex.Mail.Wpf.Utils.MapiRegistryManager>();

            // An instance, not a type, is registered, so the one comparer created here is what
            // every tree factory resolves.
            services.AddSingleton(new AccountItemNodeComparer());

            // Creates a folder view model with the keyed tree observer and the caller's account
            // and folder.
            services.AddTransient<Func<Mail.Core.IMailAccount, Mail.Storage.Entities.Folder, MailFolderViewModel>>(
                provider => (mailAccount, folder) =>
                {
                    var observer = provider.GetService<IObserver<TreeEventArgs>>(accountRegistryKey);

                    return provider.GetService<MailFolderViewModel>(
                        DependencyOverride.With(observer),
                        DependencyOverride.With(folder), // Would be better if Folder is passed as an argument to the method; otherwise
                                                         // we will have to create a whole set of interfaces just to accomodate this
                        DependencyOverride.With(mailAccount));
                });

            // Registers the handler that CEF uses for cid resources.
            services.AddTransient<Cef.ICidResourceHandler, Core.CidResourceHandler>();

            // Same shape as the folder factory above, but it creates the account's root node view
            // model.
            services.AddTransient<Func<Mail.Core.IMailAccount, Mail.Storage.Entities.Folder, MailAccountRootViewModel>>(
                provider => (mailAccount, folder) =>
                {
                    var observer = provider.GetService<IObserver<TreeEventArgs>>(accountRegistryKey);

                    return provider.GetService<MailAccountRootViewModel>(
                        DependencyOverride.With(observer),
                        DependencyOverride.With(folder), // Would be better if Folder is passed as an argument to the method; otherwise
                                                         // we will have to create a whole set of interfaces just to accomodate this
                        DependencyOverride.With(mailAccount));
                });

            // Overrides are matched by constructor parameter name, so these strings must follow
            // the names of MailMessageViewModel's parameters. The factory itself is a singleton,
            // while each call still resolves a new view model.
            services.AddSingleton<Func<Account, IMailMessageSummaryLight, FolderFlags, MailFolderAttributes, MailMessageViewModel>>(provider =>
                (account, summaryLight, folderFlags, folderAttributes) =>
                    provider.GetService<MailMessageViewModel>(
                        ConstructorParameterOverride.With("account", account),
                        ConstructorParameterOverride.With("mailMessageSummary", summaryLight),
                        ConstructorParameterOverride.With("folderFlags", folderFlags),
                        ConstructorParameterOverride.With("folderAttributes", folderAttributes)));

            // Reuses the four-argument factory, taking account, folder flags and attributes from
            // the summary view model and passing that view model itself as the message summary.
            services.AddTransient<Func<MailMessageSummaryViewModel, MailMessageViewModel>>(
                provider => summaryViewModel => provider.GetService<
                    Func<Account, IMailMessageSummaryLight, FolderFlags, MailFolderAttributes, MailMessageViewModel>>()(
                        summaryViewModel.Account,
                        summaryViewModel,
                        summaryViewModel.FolderFlags,
                        summaryViewModel.FolderAttributes));

            // Registers the factory for asynchronous drag-and-drop data objects.
            services.AddTransient<IAsyncDataObjectFactory, AsyncDataObjectFactory>();
            // Resolves an InvitationViewModelFactory with the calendar, account and message as
            // overrides, then calls Produce with the same message and calendar. The returned type
            // is the base class, so the produced invitation view model may be any subclass.
            services.AddTransient<Func<Account, IMailMessageSummaryLight, ICalendar, InvitationViewModelBase>>(provider =>
                (account, mailMessageViewModel, calendar) =>
                    provider.GetService<InvitationViewModelFactory>(
                        DependencyOverride.With(calendar), 
                        DependencyOverride.With(account), 
                        DependencyOverride.With(mailMessageViewModel)).Produce(mailMessageViewModel, calendar));

            // Each call builds a schedule view model for one account and calendar.
            services.AddTransient<Func<Account, ICalendar, MailScheduleViewModel>>(provider => (account, calendar) =>
                provider.GetService<MailScheduleViewModel>(
                    DependencyOverride.With(account),
                    DependencyOverride.With(calendar)));

            // The security view model takes the stored MailMessageSummary, while the actions view
            // model on the next registration takes the MailMessageViewModel.
            services.AddTransient<Func<MailMessageSummary, MailMessageSecurityViewModel>>(
                provider => message => provider.GetService<MailMessageSecurityViewModel>(
                    DependencyOverride.With(message)));

            services.AddTransient<Func<MailMessageViewModel, MailMessageActionsViewModel>>(
                provider => message => provider.GetService<MailMessageActionsViewModel>(
                    DependencyOverride.With(message)));

            // One application-wide subject tells subscribers when unseen messages have been marked
            // as seen.
            services.AddSingletonObservableSubjectRegistration<UnseenMessagesMarkedAsSeen>();
            // One subject for the application too: the main window's and the viewer windows' message details
            // (MailDetailsViewModel) tell each other of a message's translation.
            services.AddSingletonObservableSubjectRegistration<OfficeSuite.Organizer.Wpf.Translation.MailMessageTranslationEventArgs>();

            // Each call builds a signature view model for one account.
            services.AddTransient<Func<Account, AccountSignatureViewModel>>(provider => account =>
                provider.GetService<AccountSignatureViewModel>(
                    DependencyOverride.With(account)));


            services.AddTransient<IMailMessageSummaryViewModelFactory2, MailMessageSummaryViewModelFactory2>();

            // List models registrations


            services.AddTransient<Func<ViewMode, TitleDisplayMode, ListQueryOptions, Sort, IVirtualCollectionViewManager>>(
                provider => (viewMode, titleDisplayMode, queryOptions, sort) =>
                {
                    // The view mode selects the manager class. Only Threads gets a secondary sort,
                    // and it is fixed: Id ascending, then ReceivedDate descending. Every other
                    // mode passes null, so rows are ordered only by the caller's sort.
                    // DateTime.Today is read on each call, so a manager created after midnight
                    // gets the new day.
                    VirtualCollectionViewManager<IMailMessageSummaryLight> vcView = null;
                    if (viewMode == ViewMode.Threads)
                    {
                        vcView = provider.GetService<MailThreadsVirtualCollectionViewManager>(
                            DependencyOverride.With(DateTime.Today),
                            DependencyOverride.With(titleDisplayMode),
                            DependencyOverride.With(queryOptions),

                            ConstructorParameterOverride.With("primarySort", sort),
                            ConstructorParameterOverride.With("secondarySort", new Sort(
                                new[]
                                {
                                    new SortProperty(SortPropertyType.Id, SortDirection.Ascending),
                                    new SortProperty(SortPropertyType.ReceivedDate, SortDirection.Descending)
                                })),
                            DependencyOverride.With<Organizer.Wpf.Interfaces.IQueryBuilder>(provider.GetService<IMailMessageQueryBuilder>()));
                    }
                    else
                    {
                        vcView = provider.GetService<MailMessagesVirtualCollectionViewManager>(
                            DependencyOverride.With(DateTime.Today),
                            DependencyOverride.With(titleDisplayMode),
                            DependencyOverride.With(queryOptions),

                            ConstructorParameterOverride.With("primarySort", sort),
                            ConstructorParameterOverride.With("secondarySort", null),
                            DependencyOverride.With<Organizer.Wpf.Interfaces.IQueryBuilder>(provider.GetService<IMailMessageQueryBuilder>()));
                    }

                    // Initialize runs before the manager is returned, so callers always receive a
                    // manager that is ready to use.
                    vcView.Initialize();
                    return vcView;
                });

            // Each call builds an account info view model for one account.
            services.AddTransient<Func<Account, AccountInfoViewModel>>(provider => account =>
                provider.GetService<AccountInfoViewModel>(
                    DependencyOverride.With(account)));


            // Runs as each mail account's service scope is built. The account type is read through
            // the parent provider's account settings service.
            services.AddAccountRegistrations<Mail.Core.IMailAccount>(
                accountServiceScope =>
                {
                    var accountSettingsService = accountServiceScope.ParentProvider.GetService<Organizer.Core.ServiceInterfaces.IAccountSettingsService>();
                    var mailAccountSettingsContext = new MailAccountScopeRegistrationContext(accountSettingsService.GetValue<Mail.Common.Enums.MailAccountType>(MailAccountSettingsDefinitions.MailAccountType));
                    // Example: an Imap account gets MailAccountIndexer, while a Local account gets
                    // the null indexer. A MailAccountType value without a case throws, so every
                    // new type must be added here.
                    switch (mailAccountSettingsContext.MailAccountType)
                    {
                        case Mail.Common.Enums.MailAccountType.Imap:
                        case Mail.Common.Enums.MailAccountType.Pop3:
                        case Mail.Common.Enums.MailAccountType.Exchange:
                        case Mail.Common.Enums.MailAccountType.Graph:
                            accountServiceScope.Services.AddSingleton<IMailAccountIndexer, MailAccountIndexer>();
                            break;
                        case Mail.Common.Enums.MailAccountType.Local:
                        case Mail.Common.Enums.MailAccountType.Temp:
                            accountServiceScope.Services.AddSingleton<IMailAccountIndexer, Mail.Core.Indexing.NullMailAccountIndexer>();
                            break;
                        default:
                            throw new Exception($"Service {nameof(IMailAccountIndexer)} has no mapping for mail account of type {mailAccountSettingsContext.MailAccountType}");
                    }

                });

            // The filter and the query builder are both transient; the virtual collection managers
            // above resolve the builder on every call.
            services.AddTransient<IQueryOptionsFilter<IMailMessageSummaryLight>, MailMessageQueryOptionsFilter>();
            services.AddTransient<IMailMessageQueryBuilder, MailMessageQueryBuilder>();

            // The rate limiter is a singleton, so one shared limit applies to translations from
            // every window.
            services.AddSingleton<IMailTranslationsRateLimiter, MailTranslationsRateLimiter>();
            // One languages service for every message's translation view model, on the suite's shared translation settings.
            services.AddSingleton<ITranslationLanguagesService, TranslationLanguagesService>();
            // The translation settings are a singleton, so every consumer reads the same settings
            // object.
            services.AddSingleton<ITranslationSettings, MiraLor.Settings.TranslationSettings>();
            return services;
        }
    }
}

using System;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.CollectionView;
using OfficeSuite.Contacts.Wpf.Core;
using OfficeSuite.Contacts.Wpf.DataVirtualization;
using OfficeSuite.Contacts.Wpf.ServiceInterfaces;
using OfficeSuite.Contacts.Wpf.Services;
using OfficeSuite.Contacts.Wpf.ViewModels;
using OfficeSuite.Contacts.Wpf.ViewModels.Contacts;
using OfficeSuite.Contacts.Wpf.ViewModels.Groups;
using OfficeSuite.Contacts.Wpf.ViewModels.ContactsListViewModels;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;
using Sort = OfficeSuite.Organizer.Wpf.DataVirtualization.Sort;

namespace OfficeSuite.Contacts.Wpf
{
    /// <summary>
    /// Container registrations for the contacts user interface, in the form of mail's and calendar's.
    /// </summary>
    public static class RegistrationExtensions
    {
        /// <summary>
        /// Registers the contacts shell, its list layout (one instance, which the status bar counts), the list's
        /// factories, the contact and group windows' services and view models, the address book and the mail address popup; returns the same collection for chaining.
        /// </summary>
        internal static IServiceCollection AddContactsPresentationServices(this IServiceCollection services)
        {
            services.AddSingleton<ContactsShellViewModel>();
            services.AddSingleton<ContactsListLayoutViewModel>();

            // The contacts folder tree: its event stream under the contacts account key (the tree view and the folders'
            // data source share it), and the factories of its data sources, nodes and folder view models.
            const string treeRegistryKey = nameof(OfficeSuite.Organizer.Common.Enums.AccountType.Contacts);
            OfficeSuite.Organizer.Core.ObservableRegistrationExtensions.AddSingletonObservableSubjectRegistration<Organizer.Wpf.Controls.TreeView.TreeEventArgs>(services, treeRegistryKey);
            services.AddTransient<Func<IObserver<Organizer.Wpf.Controls.TreeView.TreeEventArgs>, Controls.TreeView.ContactsAccountItemViewModel, Controls.TreeView.ContactsAccountItemNode>>(provider => (observer, viewModel) =>
                provider.GetService<Controls.TreeView.ContactsAccountItemNode>(
                    DependencyOverride.With(observer),
                    DependencyOverride.With(viewModel),
                    DependencyOverride.With<System.Collections.Generic.IComparer<OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode>>(new Controls.TreeView.ContactsAccountItemNodeComparer())));
            services.AddTransient<Func<OfficeSuite.Organizer.Core.IAccount, Controls.TreeView.ContactsAccountItemsDataSource>>(provider => account =>
                provider.GetService<Controls.TreeView.ContactsAccountItemsDataSource>(
                    DependencyOverride.With(provider.GetService<IObserver<Organizer.Wpf.Controls.TreeView.TreeEventArgs>>(treeRegistryKey)),
                    DependencyOverride.With(account as IContactsAccount),
                    DependencyOverride.With<System.Collections.Generic.IComparer<OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode>>(new Controls.TreeView.ContactsAccountItemNodeComparer())));
            services.AddTransient<Func<IContactsAccount, Folder, bool, Controls.TreeView.ContactsFolderViewModel>>(provider => (account, folder, isObserverEnabled) =>
                provider.GetService<Controls.TreeView.ContactsFolderViewModel>(
                    DependencyOverride.With(provider.GetService<IObserver<Organizer.Wpf.Controls.TreeView.TreeEventArgs>>(treeRegistryKey)),
                    DependencyOverride.With(account),
                    DependencyOverride.With(folder),
                    ConstructorParameterOverride.With(nameof(isObserverEnabled), isObserverEnabled)));
            services.AddTransient<Func<IContactsAccount, Folder, bool, Controls.TreeView.ContactsAccountRootViewModel>>(provider => (account, folder, isObserverEnabled) =>
                provider.GetService<Controls.TreeView.ContactsAccountRootViewModel>(
                    DependencyOverride.With(provider.GetService<IObserver<Organizer.Wpf.Controls.TreeView.TreeEventArgs>>(treeRegistryKey)),
                    DependencyOverride.With(account),
                    DependencyOverride.With(folder),
                    ConstructorParameterOverride.With(nameof(isObserverEnabled), isObserverEnabled)));

            services.AddTransient<Func<SortDirection, SortType, FoldersContactsListViewModel>>(c => (sortDirection, sortType) =>
                c.GetService<FoldersContactsListViewModel>(
                    DependencyOverride.With(sortDirection),
                    DependencyOverride.With(sortType)));

            services.AddTransient<Func<SearchFolder, SortDirection, SortType, ContactsSearchResultsViewModel>>(c => (searchFolder, sortDirection, sortType) =>
                c.GetService<ContactsSearchResultsViewModel>(
                    DependencyOverride.With(searchFolder),
                    DependencyOverride.With(sortDirection),
                    DependencyOverride.With(sortType)));

            // As mail's list: a manager is handed out initialized.
            services.AddTransient<Func<ContactLightViewModelFactory, ListQueryOptions, Sort, ContactsVirtualCollectionViewManager>>(
                provider => (contactLightViewModelFactory, queryOptions, sort) =>
                {
                    var manager = provider.GetService<ContactsVirtualCollectionViewManager>(
                        DependencyOverride.With(DateTime.Today),
                        DependencyOverride.With(contactLightViewModelFactory),
                        DependencyOverride.With(queryOptions),
                        ConstructorParameterOverride.With("primarySort", sort));
                    manager.Initialize();
                    return manager;
                });

            services.AddTransient<IContactsQueryBuilder, ContactsQueryBuilder>();
            services.AddTransient<IGroupsQueryBuilder, GroupsQueryBuilder>();
            services.AddTransient<IQueryOptionsFilter<ContactMinData>, ContactsQueryOptionsFilter>();
            services.AddTransient<IQueryOptionsFilter<GroupMinData>, GroupsQueryOptionsFilter>();

            // The contact window: the service that opens it (also the vCard viewer), its view model and the contact's.
            services.AddSingleton<IAggregateContactsService, AggregateContactsService>();
            services.AddSingleton<ContactWindowService>();
            services.AddTransient<IContactWindowService>(provider => provider.GetService<ContactWindowService>());
            services.AddTransient<IVCardViewer>(provider => provider.GetService<ContactWindowService>());
            services.AddTransient<Func<Account, Contact, bool, IContactViewModel>>(c => (account, contact, canEdit) =>
                c.GetService<ContactViewModel>(
                    DependencyOverride.With(account),
                    DependencyOverride.With(contact),
                    DependencyOverride.With(canEdit)));
            services.AddTransient<Func<IContactViewModel, ContactWindowViewModelSettings, ContactWindowViewModel>>(c => (contactViewModel, settings) =>
                c.GetService<ContactWindowViewModel>(
                    DependencyOverride.With(contactViewModel),
                    DependencyOverride.With(settings)));

            // The group window and the dialogs that it opens; the address book that picks e-mail recipients.
            services.AddSingleton<IGroupWindowService, GroupWindowService>();
            services.AddSingleton<IGroupDialogsService, GroupDialogsService>();
            services.AddTransient<Func<IContactsAccount, Group, IGroupViewModel>>(c => (contactsAccount, group) =>
                c.GetService<GroupViewModel>(
                    DependencyOverride.With(contactsAccount),
                    DependencyOverride.With(group)));
            services.AddTransient<Func<GroupContact, IGroupContactViewModel>>(c => groupContact =>
                c.GetService<GroupContactViewModel>(DependencyOverride.With(groupContact)));
            services.AddSingleton<IEmailsFromAddressbookService, EmailsFromAddressbookService>();
            // The popup of an address in a mail's header (005's MailAddressPopupHolderBehaviour): the stored contact of the
            // address to open, or a new one to add, and a mail to write to it.
            services.AddSingleton<IMailAddressPopupService, MailAddressPopupService>();
            services.AddTransient<Func<string, string, Account, Account, ulong, Organizer.Wpf.Controls.ViewModels.IMailAddressPopupViewModel>>(c => (email, displayName, contactAccount, outgoingMailAccount, id) =>
                c.GetService<MailAddressPopupViewModel>(
                    ConstructorParameterOverride.With(nameof(email), email),
                    ConstructorParameterOverride.With(nameof(displayName), displayName),
                    ConstructorParameterOverride.With(nameof(contactAccount), contactAccount),
                    ConstructorParameterOverride.With(nameof(outgoingMailAccount), outgoingMailAccount),
                    ConstructorParameterOverride.With(nameof(id), id)));
            // The contacts layout's details pane: the selected contact's (editable as its folder allows) or group's.
            services.AddTransient<Func<IContactsAccount, Contact, bool, ViewModels.MainLayout.ContactDetailsViewModel>>(c => (contactsAccount, contact, canEdit) =>
                c.GetService<ViewModels.MainLayout.ContactDetailsViewModel>(
                    DependencyOverride.With(contactsAccount),
                    DependencyOverride.With(contact),
                    DependencyOverride.With(canEdit)));
            services.AddTransient<Func<IContactsAccount, Group, ViewModels.MainLayout.GroupDetailsViewModel>>(c => (contactsAccount, group) =>
                c.GetService<ViewModels.MainLayout.GroupDetailsViewModel>(
                    DependencyOverride.With(contactsAccount),
                    DependencyOverride.With(group)));
            return services;
        }
    }
}

/*
 * Chooses and rebuilds the details pane for the selected list item. Load stores the context and,
 * depending on its type, builds a contact or group details view model through the injected
 * factories. A null context clears the pane. The class listens weakly to the application's
 * ContactUpdated and GroupUpdated events. When an event's id and type match the current context,
 * the matching loader runs again and replaces DetailsViewModel. Both loaders read currentContext,
 * so Load must have set it before they run.
 */
using Prism.Mvvm;
using System.Windows;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Core.Enums;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Core;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Contacts.Wpf.ViewModels.MainLayout;

public class DetailsMainLayoutViewModel : BindableBase
{
    private readonly Func<IContactsAccount, Contact, bool, ContactDetailsViewModel> contactDetailsViewContactModelFactory;
    private readonly Func<IContactsAccount, Group, GroupDetailsViewModel> groupDetailsViewModelFactory;
    private readonly IApplication application;
    private ListItemViewContext currentContext;
    private IItemDetailsViewModel detailsViewModel;

    public DetailsMainLayoutViewModel(Func<IContactsAccount, Contact, bool, ContactDetailsViewModel> contactDetailsViewContactModelFactory, Func<IContactsAccount, Group, GroupDetailsViewModel> groupDetailsViewModelFactory, IContactsApplication application)
    {
        this.contactDetailsViewContactModelFactory = contactDetailsViewContactModelFactory;
        this.groupDetailsViewModelFactory = groupDetailsViewModelFactory;
        this.application = application;
        // Weak handlers keep the application from holding this view model alive through its
        // events.
        WeakEventManager<IContactsApplication, ContactUpdatedEventArgs>.AddHandler(application, nameof(IContactsApplication.ContactUpdated), OnContactUpdated);
        WeakEventManager<IContactsApplication, GroupUpdatedEventArgs>.AddHandler(application, nameof(IContactsApplication.GroupUpdated), OnGroupUpdated);
    }

    private void OnContactUpdated(object sender, ContactUpdatedEventArgs e)
    {
        // The event id is cast to int to compare with the context. Id and type must both match, so
        // a group with the same number as the shown contact does not trigger a reload.
        if (currentContext != null && currentContext.Id == (int)e.ContactId  && currentContext.Type == ContactListItemIdType.Contact)
        {
            LoadContact();
        }
    }

    private void OnGroupUpdated(object sender, OfficeSuite.Contacts.Core.EventArguments.GroupUpdatedEventArgs e)
    {
        if (currentContext != null && currentContext.Id == (int)e.GroupId && currentContext.Type == ContactListItemIdType.Group)
        {
            LoadGroup();
        }
    }

    public void Load(ListItemViewContext context)
    {
        currentContext = context;
        if (currentContext != null)
        {
            // A type other than Group or Contact leaves the previous DetailsViewModel in place.
            if (currentContext.Type == ContactListItemIdType.Group)
            {
                LoadGroup();
            }
            else if (currentContext.Type == ContactListItemIdType.Contact)
            {
                LoadContact();
            }
        }
        else
        {
            DetailsViewModel = null;
        }
    }

    private void LoadContact()
    {
        var contactsAccount = application.GetAccount<IContactsAccount>(currentContext.Account);
        var contact = contactsAccount.Contacts.GetContactById((ulong)currentContext.Id);
        var folder = contactsAccount.Folders.GetFolder(contact.FolderId);
        // Editing is reported as not allowed when the folder lookup returns null.
        DetailsViewModel = contactDetailsViewContactModelFactory(contactsAccount, contact, folder?.CanManipulate() ?? false);
    }

    private void LoadGroup()
    {
        var contactsAccount = application.GetAccount<IContactsAccount>(currentContext.Account);
        var group = contactsAccount.Groups.GetById((ulong)currentContext.Id);
        DetailsViewModel = groupDetailsViewModelFactory(contactsAccount, group);
    }

    public IItemDetailsViewModel DetailsViewModel
    {
        get => detailsViewModel;
        // Only Load and the two loaders assign this; SetProperty notifies the view so it can swap
        // the pane.
        private set => SetProperty(ref detailsViewModel, value);
    }
}

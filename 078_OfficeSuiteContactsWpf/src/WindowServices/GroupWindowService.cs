/*
 * Opens modeless windows for editing an existing group or creating a new one. The account is
 * resolved through the application. A missing account, or a group ID not found in it, returns
 * without any window. The window factory is only resolved on first use, when a group window is
 * actually created.
 */
using System;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.ViewModels.Groups;
using OfficeSuite.Contacts.Wpf.Windows;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Contacts.Wpf.WindowServices;

internal class GroupWindowService : IGroupWindowService
{
    #region Constructors

    public GroupWindowService(IApplication application,
        Func<IContactsAccount, Group, IGroupViewModel> groupViewModelFactory, Lazy<IContactWindowFactory> contactWindowFactory)
    {
        this.application = application;
        this.groupViewModelFactory = groupViewModelFactory;
        this.contactWindowFactory = contactWindowFactory;
    }

    #endregion

    #region Fields

    private readonly IApplication application;

    private readonly Func<IContactsAccount, Group, IGroupViewModel> groupViewModelFactory;
    private readonly Lazy<IContactWindowFactory> contactWindowFactory;

    #endregion

    #region Methods

    public void ShowEditorWindow(ulong groupId, Account account)
    {
        var contactsAccount = application.GetAccount<IContactsAccount>(account);
        // The null-conditional operator lets a missing account fall through to the same early
        // return as a missing group.
        var group = contactsAccount?.Groups.GetById(groupId);

        if (group == null)
            return;
            
        var window = contactWindowFactory.Value.CreateGroupWindow();
        var viewModel = groupViewModelFactory(contactsAccount, group);

        window.DataContext = viewModel;

        // Show is modeless and returns at once; the view model alone handles the window from here.
        window.Show();
    }

    public void ShowCreatorWindow()
    {
        // This overload uses the application's default account and that account's default folder.
        var contactsAccount = application.GetAccount<IContactsAccount>(application.DefaultAccount);

        if (contactsAccount == null)
            return;

        var folder = contactsAccount.Folders.GetDefaultFolder();

        ShowCreatorWindow(folder.Id, contactsAccount);
    }

    public void ShowCreatorWindow(ulong folderId, Account account)
    {
        var contactsAccount = application.GetAccount<IContactsAccount>(account);

        if (contactsAccount == null)
            return;

        ShowCreatorWindow(folderId, contactsAccount);
    }

    /// <summary>
    /// The shared path for both public creator overloads. The new group only carries its folder ID,
    /// and this method does not save it.
    /// </summary>
    private void ShowCreatorWindow(ulong folderId, IContactsAccount contactsAccount)
    {
        var window = contactWindowFactory.Value.CreateGroupWindow();  
        var group = new Group { FolderId = folderId };

        var viewModel = groupViewModelFactory(contactsAccount, group);

        window.DataContext = viewModel;

        window.Show();
    }

    #endregion
}

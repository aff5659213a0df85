/*
 * Ribbon bar state for the contacts view: two commands that create a contact or a contact group by
 * passing a notification, which names the target account and folder, to the matching global
 * command. Both commands are enabled only while the folders view model's last selected folder is a
 * ContactsFolderViewModel whose CanCreateContacts is true. A binding on LastSelectedFolder
 * re-raises CanExecuteChanged on both commands whenever the selection changes, so the buttons
 * follow the folder tree.
 */
using OfficeSuite.Contacts.Wpf.Controls.TreeView;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using Prism.Commands;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace OfficeSuite.Contacts.Wpf.ViewModels
{
    public class ContactsRibbonBarViewModel : RibbonBarViewModelBase
    {
        private readonly ContactsFoldersViewModel contactsFoldersViewModel;
        /// <summary>
        /// Holds the binding made in the constructor so it stays referenced for as long as this
        /// view model lives.
        /// </summary>
        private readonly List<IBinding> bindings = new List<IBinding>();

        public override CreateEventNotification NewEventNotification { get; } = new CreateEventNotification();

        /// <summary>
        /// Differs from NewEventNotification only in having HasAttendees set.
        /// </summary>
        public override CreateEventNotification NewMeetingNotification { get; } = new CreateEventNotification { HasAttendees = true };

        public ContactsRibbonBarViewModel(ContactsFoldersViewModel contactsFoldersViewModel, IGlobalCommands globalCommands)
        {
            this.contactsFoldersViewModel = contactsFoldersViewModel;

            this.NewContactCommand = new DelegateCommand(
                () =>
                {
                    // The notification property is read when the command runs, so it carries the
                    // folder selected at click time, not the one selected at construction.
                    globalCommands.NewContact.Execute(this.CreateContactNotification);
                },
                this.NewItemCanExecute);

            this.NewGroupCommand = new DelegateCommand(
                () =>
                {
                    globalCommands.NewContactGroup.Execute(this.CreateGroupNotification);
                },
                this.NewItemCanExecute);

            // Prism's DelegateCommand does not re-evaluate CanExecute on its own, so without this
            // the buttons would keep the enabled state they had before the selection changed.
            this.bindings.Add(
                this.contactsFoldersViewModel
                .BindProperty(x => x.LastSelectedFolder)
                .ToCommand(_ =>
                {
                    this.RaiseCommandsCanExecute();
                }));
        }

        public DelegateCommand NewContactCommand { get; }

        public DelegateCommand NewGroupCommand { get; }

        private bool NewItemCanExecute()
        {
            // Any other kind of selected item, including null, disables both commands.
            if (this.contactsFoldersViewModel.LastSelectedFolder is ContactsFolderViewModel folderViewModel)
            {
                return folderViewModel.CanCreateContacts;
            }

            return false;
        }

        /// <summary>
        /// A new instance is built on every read; with no folder selected, both Account and
        /// FolderId are null.
        /// </summary>
        private CreateContactNotification CreateContactNotification =>
            new()
            {
                Account = this.contactsFoldersViewModel.LastSelectedFolder?.Account.Account,
                FolderId = this.contactsFoldersViewModel.LastSelectedFolder?.Id,
            };

        private CreateGroupNotification CreateGroupNotification =>
            new()
            {
                Account = this.contactsFoldersViewModel.LastSelectedFolder?.Account.Account,
                FolderId = this.contactsFoldersViewModel.LastSelectedFolder?.Id,
            };

        /// <summary>
        /// Shared by both commands because they use the same NewItemCanExecute rule.
        /// </summary>
        private void RaiseCommandsCanExecute()
        {
            this.NewContactCommand.RaiseCanExecuteChanged();
            this.NewGroupCommand.RaiseCanExecuteChanged();
        }
    }
}

/*
 * A folder view model that always passes false for the observer flag to its base, keeps IsChecked
 * as an auto-property, and never loads children. Each instance therefore stays a single node with
 * no subfolders beneath it.
 */
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView
{
    class ContactsFolderComparerViewModel : ContactsFolderViewModel
    {
        public ContactsFolderComparerViewModel(ILogger logger,
           IObserver<TreeEventArgs> treeObserver,
           IContactsApplication application,
           Func<IContactsAccount, Folder, bool, ContactsFolderViewModel> contactsFolderViewModelFactory,
           IContactsAccount contactsAccount,
           Folder folder) : base(logger,
                            treeObserver,
                            application,
                            contactsFolderViewModelFactory,
                            contactsAccount,
                            false,
                            folder)
        {
        }

        public override bool? IsChecked { get; set; }


        /// <summary>
        /// Returns an empty sequence, so expanding this node yields no subfolders.
        /// </summary>
        public override IEnumerable<AccountItemViewModel> LoadChildren()
        {
            return Enumerable.Empty<AccountItemViewModel>();
        }
    }

}

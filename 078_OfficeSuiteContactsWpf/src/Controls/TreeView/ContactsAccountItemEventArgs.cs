using System;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView;

/// <summary>
/// The contacts folder whose check state the account tree changed.
/// </summary>
public class ContactsAccountItemEventArgs : EventArgs
{
    public ContactsAccountItemEventArgs(ContactsAccountItemViewModel item)
    {
        Item = item;
    }

    public ContactsAccountItemViewModel Item { get; set; }
}

/*
 * Carries the new ContactsOperationState to handlers of the dispatcher's StateChanged event.
 */
using System;
using OfficeSuite.Contacts.Core.Enums;

namespace OfficeSuite.Contacts.Core.EventArguments
{
    public class ContactsOperationStateChangedEventArgs : EventArgs
    {
        public ContactsOperationState State { get; set; }
    }
}

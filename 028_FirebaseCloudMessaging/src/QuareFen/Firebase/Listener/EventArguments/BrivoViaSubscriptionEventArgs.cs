using System;

namespace QuareFen.Firebase.Listener.EventArguments
{
    /// <summary>
    /// A pushed subscription change: what changed and for which account; a message that names no
    /// account is for whoever is signed in (anonymous).
    /// </summary>
    public class BrivoViaSubscriptionEventArgs : EventArgs
    {
        public BrivoViaSubscriptionEventArgs(string change, string accountId)
        {
            Change = change;
            AccountId = accountId;
        }

        public string Change { get; }

        public string AccountId { get; }

        public bool IsAccountAnonymous => string.IsNullOrEmpty(AccountId);
    }
}

using System;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Wpf.Core
{
    /// <summary>
    /// Asks the view to open a vCard attachment's text as a contact of the given account.
    /// </summary>
    public class OpenVCardStreamEventArgs : EventArgs
    {
        public OpenVCardStreamEventArgs(Account account, string vCard)
        {
            Account = account;
            VCard = vCard;
        }

        public Account Account { get; }

        public string VCard { get; }
    }
}

/*
 * Pairs a message id with the account it belongs to.
 */
using OfficeSuite.Organizer.Storage.Entities;

namespace GalreRex.Mail.Wpf.Core
{
    public class MailMessageIdentity
    {
        public int Id { get; set; }

        public Account Account { get; set; }
    }
}

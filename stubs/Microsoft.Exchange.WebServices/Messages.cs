// Stand-in for the Exchange Web Services client: the properties of a mail item that the suite's message factory reads,
// kept as the item's other loaded values are.
using System;

namespace Microsoft.Exchange.WebServices.Data
{
    public partial class Item
    {
        public string Subject { get => Get<string>(); set => Set(value); }
        public int Size { get => Get<int>(); set => Set(value); }
        public DateTime DateTimeCreated { get => Get<DateTime>(); set => Set(value); }
        public DateTime DateTimeReceived { get => Get<DateTime>(); set => Set(value); }
        public Importance Importance { get => Get<Importance>(); set => Set(value); }
        public string InReplyTo { get => Get<string>(); set => Set(value); }
        public bool IsDraft { get => Get<bool>(); set => Set(value); }
    }

    public partial class EmailMessage
    {
        public string InternetMessageId { get => Get<string>(); set => Set(value); }
        public string References { get => Get<string>(); set => Set(value); }
        public EmailAddress From { get => Get<EmailAddress>(); set => Set(value); }
        public EmailAddress Sender { get => Get<EmailAddress>(); set => Set(value); }
        public EmailAddressCollection ToRecipients { get => Get<EmailAddressCollection>(); set => Set(value); }
        public EmailAddressCollection CcRecipients { get => Get<EmailAddressCollection>(); set => Set(value); }
        public EmailAddressCollection BccRecipients { get => Get<EmailAddressCollection>(); set => Set(value); }
        public EmailAddressCollection ReplyTo { get => Get<EmailAddressCollection>(); set => Set(value); }
    }
}

/*
 * Holds a contacts server's capabilities and limits as an immutable value: the constructor copies
 * each argument unchanged into a get-only property and does no validation. It carries the same
 * fields that ContactsHostDataXml reads, plus the account type in ServerType. The three count
 * limits are nullable, so a missing limit stays null here rather than taking a default.
 */
namespace OfficeSuite.Contacts.Common.DataTransfer
{
    public class ContactsHostData
    {
        /// <summary>
        /// maxEmailsCount, maxAddressesCount and maxPhonesCount are adjacent int? parameters, so
        /// swapping two of them still compiles; passing them by name avoids that mix-up.
        /// </summary>
        public ContactsHostData(string contactsHost, bool needsPurposeForAddress, bool needsPurposeForPhone, bool supportsOAuth, bool supportsFolderManipulation, string customInstantMessengerExtension,
            string readonlyFolders, int? maxEmailsCount, int? maxAddressesCount, int? maxPhonesCount, bool needsVcfInUniqueIdentifier, ContactsAccountType serverType)
        {
            ContactsHost = contactsHost;
            NeedsPurposeForAddress = needsPurposeForAddress;
            NeedsPurposeForPhone = needsPurposeForPhone;
            SupportsOAuth = supportsOAuth;
            SupportsFolderManipulation = supportsFolderManipulation;
            CustomInstantMessengerExtension = customInstantMessengerExtension;
            ReadonlyFolders = readonlyFolders;
            MaxEmailsCount = maxEmailsCount;
            MaxAddressesCount = maxAddressesCount;
            MaxPhonesCount = maxPhonesCount;
            NeedsVcfInUniqueIdentifier = needsVcfInUniqueIdentifier;
            ServerType = serverType;
        }

        public string ContactsHost { get; }

        public bool NeedsPurposeForAddress { get; }

        public bool NeedsPurposeForPhone { get; }

        public bool SupportsOAuth { get; }

        public bool SupportsFolderManipulation { get; }
        
        public string CustomInstantMessengerExtension { get; }

        public string ReadonlyFolders { get; }

        public int? MaxEmailsCount { get; }

        public int? MaxAddressesCount { get; }

        public int? MaxPhonesCount { get; }

        public bool NeedsVcfInUniqueIdentifier { get; }
        
        public ContactsAccountType ServerType { get; }
    }
}

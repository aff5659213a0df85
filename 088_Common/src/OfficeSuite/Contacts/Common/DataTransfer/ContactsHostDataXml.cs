/*
 * Reads a contacts host description from an XML container into read-only properties in a single
 * constructor pass. supportsOAuth comes from the given element itself, and every other value comes
 * from its carddav child. Missing boolean elements become false, and missing string or count
 * elements become null. An element that is present but holds text the XElement conversions cannot
 * parse throws a FormatException.
 */
using System.Xml.Linq;

namespace OfficeSuite.Contacts.Common.DataTransfer
{
	public class ContactsHostDataXml
	{
		public ContactsHostDataXml(XContainer element)
		{
			var supportsOAuth = element.Element("supportsOAuth");
			// The explicit bool conversion accepts true, false, 1 or 0, ignoring case.
			SupportsOAuth = supportsOAuth != null && (bool)supportsOAuth;

			// A carddav child is required: Element returns null when it is absent, and the next
			// line then throws a NullReferenceException.
			var carddavConfiguration = element.Element("carddav");
			HostName = (string)carddavConfiguration.Element("server");

			var supportsFolderManipulation = carddavConfiguration.Element("supportsFolderManipulation");
			SupportsFolderManipulation = supportsFolderManipulation != null && (bool)supportsFolderManipulation;
			
			var needsPurposeForAddress = carddavConfiguration.Element("needsPurposeForAddress");
			NeedsPurposeForAddress = needsPurposeForAddress != null && (bool)needsPurposeForAddress;
			
			var needsPurposeForPhone = carddavConfiguration.Element("needsPurposeForPhone");
			NeedsPurposeForPhone = needsPurposeForPhone != null && (bool)needsPurposeForPhone;

			CustomInstantMessengerExtension = (string)carddavConfiguration.Element("customInstantMessengerExtension");
			
			ReadonlyFolders = (string)carddavConfiguration.Element("readonlyFolders");

			MaxEmailsCount = (int?)carddavConfiguration.Element("maxEmailsCount");
			MaxAddressesCount = (int?)carddavConfiguration.Element("maxAddressesCount");
			MaxPhonesCount = (int?)carddavConfiguration.Element("maxPhonesCount");

			var needsVcfInUniqueIdentifier = carddavConfiguration.Element("needsVcfInUniqueIdentifier");
			NeedsVcfInUniqueIdentifier = needsVcfInUniqueIdentifier != null && (bool)needsVcfInUniqueIdentifier;
		}

		public string HostName { get; }

		public string CustomInstantMessengerExtension { get; }

		public string ReadonlyFolders { get; }

		public bool SupportsOAuth { get; }
		
		public bool NeedsPurposeForAddress { get; }
		
		public bool NeedsPurposeForPhone { get; }

		public bool SupportsFolderManipulation { get; }
		
		public int? MaxEmailsCount { get; }
		
		public int? MaxAddressesCount { get; }
		
		public int? MaxPhonesCount { get; }

		public bool NeedsVcfInUniqueIdentifier { get; }
	}
}

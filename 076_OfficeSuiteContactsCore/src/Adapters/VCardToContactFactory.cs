/*
 * Builds a storage Contact entity from a parsed vCard and its sync metadata (remote URL, etag,
 * target folder). Create copies the scalar vCard fields, then adds emails, URLs, addresses,
 * telephones and instant messengers through small Add helpers. It then turns grouped custom
 * extensions such as "item1.EMAIL" with their "item1.X-ABLABEL" label into real entries, and picks
 * up an instant-messenger key configured in account settings. Both steps record the extensions
 * they consume in one shared list, so that Create stores only the leftovers as raw custom
 * extensions. Last, SetDefaultEntityPreferences marks a first email, address and telephone as
 * preferred where none is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.VCardParser;
using OfficeSuite.Contacts.VCardParser.Models;
using OfficeSuite.Contacts.VCardParser.Processors;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using QuareFen.Core.Contracts.Extensions;

namespace OfficeSuite.Contacts.Core.Adapters;

/// <summary>
/// Stateless apart from its two injected services, so one instance can serve many Create calls.
/// </summary>
internal class VCardToContactFactory : IVCardToContactFactory
{
	/// <summary>
	/// Receives warnings when a grouped custom extension cannot be turned into an entry.
	/// </summary>
	private readonly ILogger logger;

	/// <summary>
	/// Supplies the account-level extension key read by TryAddCustomInstantMessenger.
	/// </summary>
	private readonly IAccountSettingsService accountSettings;

	public VCardToContactFactory(ILogger logger, IAccountSettingsService accountSettings)
	{
		this.logger = logger;
		this.accountSettings = accountSettings;
	}

	/// <summary>
	/// Returns a new Contact. etag becomes RemoteVersionId and vCardUrl becomes RemoteId. Null
	/// collections on the vCard are skipped rather than treated as errors.
	/// </summary>
	public Contact Create(VCard vCard, string etag, string vCardUrl, ulong folderId)
	{
		Contact contact = new Contact();
		contact.FolderId = folderId;
		contact.RemoteId = vCardUrl;
		contact.RemoteVersionId = etag;
		contact.ComponentIdentifier = vCard.UniqueIdentifier;
		contact.Type = vCard.Kind;
		contact.Class = vCard.Classification;
		contact.FirstName = vCard.FirstName;
		contact.MiddleName = vCard.MiddleName;
		contact.LastName = vCard.LastName;
		contact.DisplayName = vCard.FormattedName;
		contact.Gender = vCard.Gender;
		contact.NickName = vCard.NickName;
		contact.Organization = vCard.Organization;
		contact.Prefix = vCard.Prefix;
		contact.Suffix = vCard.Suffix;
		contact.Title = vCard.Title;
		contact.Department = vCard.OrganizationalUnit;
		contact.Birthday = vCard.Birthday;
		contact.Comment = vCard.Note;
		contact.TimeZone = vCard.TimeZoneString;
		// Null categories are stored as an empty string. Otherwise the list is stored in its
		// serialized string form.
		if (vCard.Categories == null)
		{
			contact.Categories = string.Empty;
		}
		else
		{
			contact.Categories = new SerializableCollection<string>(vCard.Categories).ToString();
		}
		contact.FbUrl = vCard.FbUrl;
		// Keeps the untouched vCard text alongside the mapped fields.
		contact.ContactCard = new ContactCard
		{
			Content = vCard.OriginalString
		};
		if (vCard.Photo != null)
		{
			contact.Image = new ContactImage
			{
				Content = vCard.Photo.Contents,
				IsEmbedded = vCard.Photo.IsEmbedded,
				Extension = vCard.Photo.Extension
			};
		}
		if (vCard.Emails != null)
		{
			foreach (OfficeSuite.Contacts.VCardParser.Models.Email email in vCard.Emails)
			{
				AddEmail(contact, email);
			}
		}
		if (vCard.Urls != null)
		{
			foreach (string url in vCard.Urls)
			{
				contact.Urls.Add(new ContactUrl
				{
					Url = url
				});
			}
		}
		if (vCard.Addresses != null)
		{
			foreach (OfficeSuite.Contacts.VCardParser.Models.Address address in vCard.Addresses)
			{
				// false keeps the address's own preference; defaults are applied once, at the end,
				// by SetDefaultEntityPreferences.
				AddAddress(contact, address, setDefaultPreference: false);
			}
		}
		if (vCard.Telephones != null)
		{
			foreach (OfficeSuite.Contacts.VCardParser.Models.Telephone telephone in vCard.Telephones)
			{
				AddTelephone(contact, telephone);
			}
		}
		if (vCard.Impps != null)
		{
			foreach (Impp impp in vCard.Impps)
			{
				AddInstantMessenger(contact, impp);
			}
		}
		// Custom extensions are processed only when the vCard has any. Grouped and configured ones
		// become typed entries, and the rest are kept verbatim.
		if (vCard.CustomExtensions != null)
		{
			// Shared by the next two calls; each appends every extension it consumes.
			List<OfficeSuite.Contacts.VCardParser.Models.CustomExtension> usedExtensions = new List<OfficeSuite.Contacts.VCardParser.Models.CustomExtension>();
			AddKnownCustomExtensions(contact, vCard, usedExtensions);
			TryAddCustomInstantMessenger(contact, vCard.CustomExtensions, usedExtensions);
			// Where is lazy, so the filter runs during this loop, after both calls above have
			// filled usedExtensions. Anything not recorded there is stored as its original string.
			foreach (OfficeSuite.Contacts.VCardParser.Models.CustomExtension customExtension in vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => !usedExtensions.Contains(x)))
			{
				contact.CustomExtensions.Add(new ContactCustomExtension
				{
					CustomExtension = customExtension.OriginalString
				});
			}
		}
		// Must run after every source has added its entries, or a later preferred entry could be
		// missed.
		SetDefaultEntityPreferences(contact);
		return contact;
	}

	/// <summary>
	/// When setDefaultPreference is true, the stored preference is forced to 1. The calls in Create
	/// and AddKnownCustomExtensions pass false.
	/// </summary>
	private void AddAddress(Contact contact, OfficeSuite.Contacts.VCardParser.Models.Address vCardAddress, bool setDefaultPreference)
	{
		contact.Addresses.Add(new ContactAddress
		{
			Country = vCardAddress.Country,
			Street = vCardAddress.Street,
			Preference = (setDefaultPreference ? 1 : vCardAddress.Preference),
			Zip = vCardAddress.PostalCode,
			County = vCardAddress.Region,
			City = vCardAddress.Locality,
			MailingName = vCardAddress.PoBox,
			Purpose = vCardAddress.Type,
			ExtendedAddress = vCardAddress.ExtendedAddress
		});
	}

	private void AddEmail(Contact contact, OfficeSuite.Contacts.VCardParser.Models.Email vCardEmail)
	{
		contact.Emails.Add(new ContactEmail
		{
			Email = vCardEmail.EmailAddress,
			Preference = vCardEmail.Preference,
			Purpose = vCardEmail.Type
		});
	}

	private void AddTelephone(Contact contact, OfficeSuite.Contacts.VCardParser.Models.Telephone vCardTelephone)
	{
		contact.Telephones.Add(new ContactTelephone
		{
			Telephone = vCardTelephone.Number,
			Preference = vCardTelephone.Preference,
			Purpose = vCardTelephone.Type
		});
	}

	/// <summary>
	/// Uri.UnescapeDataString decodes percent escapes, so an address "user%40host" is stored as
	/// "user@host".
	/// </summary>
	private void AddInstantMessenger(Contact contact, Impp vCardImpp)
	{
		contact.InstantMessengers.Add(new ContactInstantMessenger
		{
			Uin = Uri.UnescapeDataString(vCardImpp.Address),
			Purpose = vCardImpp.Type
		});
	}

	/// <summary>
	/// Handles grouped properties of the form "&lt;group&gt;.&lt;NAME&gt;", taking EMAIL, ADR, TEL,
	/// URL and IMPP for every group, and ORG and TITLE only when the top-level field is empty. For
	/// a handled entry, every extension whose key starts with "&lt;group&gt;." is added to
	/// usedExtensions, including its X-ABLABEL. Each entry sits in its own try block, so a
	/// malformed one is logged and skipped while the rest continue.
	/// </summary>
	private void AddKnownCustomExtensions(Contact contact, VCard vCard, ICollection<OfficeSuite.Contacts.VCardParser.Models.CustomExtension> usedExtensions)
	{
		foreach (OfficeSuite.Contacts.VCardParser.Models.CustomExtension emailExtension in vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.EndsWith(".EMAIL")))
		{
			try
			{
				OfficeSuite.Contacts.VCardParser.Models.Email email = EmailsProcessor.GetEmail(emailExtension.AdditionalKeyMembers, emailExtension.Values);
				string itemKey = GetKnownCustomExtensionKey(emailExtension);
				// A label such as "_$!<Home>!$_" under the same group replaces the parsed type
				// with "Home". With no label, the type from the parser stays.
				string label = GetLabelFromKnownCustomExtensions(itemKey, vCard.CustomExtensions);
				if (label != null)
				{
					email.Type = label;
				}
				AddEmail(contact, email);
				usedExtensions.AddRange(vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.StartsWith(itemKey + ".")));
			}
			catch (Exception exception)
			{
				this.logger.LogWarn($"Cannot process email: {emailExtension.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
			}
		}
		foreach (OfficeSuite.Contacts.VCardParser.Models.CustomExtension addressExtension in vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.EndsWith(".ADR")))
		{
			try
			{
				// The vCard version is passed through to the address parser.
				OfficeSuite.Contacts.VCardParser.Models.Address address = AddressesProcessor.GetAddress(addressExtension.AdditionalKeyMembers, addressExtension.Values, vCard.Version);
				string itemKey = GetKnownCustomExtensionKey(addressExtension);
				string label = GetLabelFromKnownCustomExtensions(itemKey, vCard.CustomExtensions);
				if (label != null)
				{
					address.Type = label;
				}
				AddAddress(contact, address, setDefaultPreference: false);
				usedExtensions.AddRange(vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.StartsWith(itemKey + ".")));
			}
			catch (Exception exception)
			{
				this.logger.LogWarn($"Cannot process address: {addressExtension.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
			}
		}
		foreach (OfficeSuite.Contacts.VCardParser.Models.CustomExtension telephoneExtension in vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.EndsWith(".TEL")))
		{
			try
			{
				// Unlike email and address, Type is set straight from the label, so it is null
				// when the group has no X-ABLABEL. Values[0] throws on an empty value list, and
				// the catch below logs that.
				string itemKey = GetKnownCustomExtensionKey(telephoneExtension);
				OfficeSuite.Contacts.VCardParser.Models.Telephone telephone = new OfficeSuite.Contacts.VCardParser.Models.Telephone
				{
					Number = telephoneExtension.Values[0],
					Type = GetLabelFromKnownCustomExtensions(itemKey, vCard.CustomExtensions)
				};
				AddTelephone(contact, telephone);
				usedExtensions.AddRange(vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.StartsWith(itemKey + ".")));
			}
			catch (Exception exception)
			{
				this.logger.LogWarn($"Cannot process telephone: {telephoneExtension.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
			}
		}
		foreach (OfficeSuite.Contacts.VCardParser.Models.CustomExtension urlExtension in vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.EndsWith(".URL")))
		{
			try
			{
				// URLs ignore labels; the first value is the whole URL.
				contact.Urls.Add(new ContactUrl
				{
					Url = urlExtension.Values[0]
				});
				string itemKey = GetKnownCustomExtensionKey(urlExtension);
				usedExtensions.AddRange(vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.StartsWith(itemKey + ".")));
			}
			catch (Exception exception)
			{
				this.logger.LogWarn($"Cannot process url: {urlExtension.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
			}
		}
		foreach (OfficeSuite.Contacts.VCardParser.Models.CustomExtension imppExtension in vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.EndsWith(".IMPP")))
		{
			try
			{
				Impp impp = ImppsProcessor.GetImpp(imppExtension.AdditionalKeyMembers, imppExtension.Values);
				AddInstantMessenger(contact, impp);
				string itemKey = GetKnownCustomExtensionKey(imppExtension);
				usedExtensions.AddRange(vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.StartsWith(itemKey + ".")));
			}
			catch (Exception exception)
			{
				this.logger.LogWarn($"Cannot process IM: {imppExtension.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
			}
		}
		// Grouped ORG fills Organization and Department only if the standard ORG left Organization
		// empty. Only the first matching group is used, so further ORG groups stay unconsumed and
		// end up as raw extensions.
		if (string.IsNullOrEmpty(contact.Organization))
		{
			OfficeSuite.Contacts.VCardParser.Models.CustomExtension organizationExtension = vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.EndsWith(".ORG")).FirstOrDefault();
			if (organizationExtension != null)
			{
				try
				{
					contact.Organization = OrganizationProcessor.GetOrganization(organizationExtension.AdditionalKeyMembers, organizationExtension.Values);
					contact.Department = OrganizationProcessor.GetOrganizationalUnit(organizationExtension.AdditionalKeyMembers, organizationExtension.Values);
					string itemKey = GetKnownCustomExtensionKey(organizationExtension);
					usedExtensions.AddRange(vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.StartsWith(itemKey + ".")));
				}
				catch (Exception exception)
				{
					this.logger.LogWarn($"Cannot process ORG: {organizationExtension.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
				}
			}
		}
		// Title is the last step, so returning here only skips the grouped TITLE lookup.
		if (!string.IsNullOrEmpty(contact.Title))
		{
			return;
		}
		OfficeSuite.Contacts.VCardParser.Models.CustomExtension titleExtension = vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.EndsWith(".TITLE")).FirstOrDefault();
		if (titleExtension != null)
		{
			try
			{
				contact.Title = TitleProcessor.GetTitle(titleExtension.AdditionalKeyMembers, titleExtension.Values);
				string itemKey = GetKnownCustomExtensionKey(titleExtension);
				usedExtensions.AddRange(vCard.CustomExtensions.Where((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key.StartsWith(itemKey + ".")));
			}
			catch (Exception exception)
			{
				this.logger.LogWarn($"Cannot process TITLE: {titleExtension.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
			}
		}
	}

	/// <summary>
	/// Returns the text before the first dot: "item1.EMAIL" gives "item1". A key with no dot is
	/// returned whole.
	/// </summary>
	private static string GetKnownCustomExtensionKey(OfficeSuite.Contacts.VCardParser.Models.CustomExtension extension)
	{
		return extension.Key.Split(new char[1] { '.' })[0];
	}

	/// <summary>
	/// Looks up "&lt;itemKey&gt;.X-ABLABEL", ignoring case, and strips the "_$!&lt;" and "&gt;!$_"
	/// markers from its first value. It returns null when no label exists. First throws on an empty
	/// value list; the callers' try blocks log that.
	/// </summary>
	private static string GetLabelFromKnownCustomExtensions(string itemKey, IEnumerable<OfficeSuite.Contacts.VCardParser.Models.CustomExtension> customExtensions)
	{
		OfficeSuite.Contacts.VCardParser.Models.CustomExtension customExtension = customExtensions.FirstOrDefault((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => string.Equals(x.Key, itemKey + ".X-ABLABEL", StringComparison.OrdinalIgnoreCase));
		if (customExtension == null)
		{
			return null;
		}
		return customExtension.Values.First().TrimStart("_$!<").TrimEnd(">!$_");
	}

	/// <summary>
	/// The configured key must match an extension key exactly and case-sensitively. Only the first
	/// match is used. An empty or whitespace setting disables the lookup.
	/// </summary>
	private void TryAddCustomInstantMessenger(Contact contact, IEnumerable<OfficeSuite.Contacts.VCardParser.Models.CustomExtension> vCardCustomExtensions, ICollection<OfficeSuite.Contacts.VCardParser.Models.CustomExtension> usedExtensions)
	{
		string value = this.accountSettings.GetValue<string>(ContactsAccountSettingsDefinitions.CustomInstantMessengerExtension);
		if (string.IsNullOrWhiteSpace(value))
		{
			return;
		}
		OfficeSuite.Contacts.VCardParser.Models.CustomExtension customExtension = vCardCustomExtensions.FirstOrDefault((OfficeSuite.Contacts.VCardParser.Models.CustomExtension x) => x.Key == value);
		if (customExtension != null)
		{
			// Marked as used so Create does not also store it as a raw extension.
			usedExtensions.Add(customExtension);
			// Taken as-is, with no percent decoding and no purpose, unlike AddInstantMessenger.
			string uin = customExtension.Values.FirstOrDefault();
			contact.InstantMessengers.Add(new ContactInstantMessenger
			{
				Uin = uin
			});
		}
	}

	/// <summary>
	/// For each of emails, addresses and telephones: if the list is non-empty and every preference
	/// is 0, the first entry gets 1. For example, preferences 0,0 become 1,0, while 0,2 stay
	/// unchanged because an entry is already preferred.
	/// </summary>
	private void SetDefaultEntityPreferences(Contact contact)
	{
		if (contact.Emails.Any() && contact.Emails.All((ContactEmail e) => e.Preference == 0))
		{
			contact.Emails.First().Preference = 1;
		}
		if (contact.Addresses.Any() && contact.Addresses.All((ContactAddress e) => e.Preference == 0))
		{
			contact.Addresses.First().Preference = 1;
		}
		if (contact.Telephones.Any() && contact.Telephones.All((ContactTelephone e) => e.Preference == 0))
		{
			contact.Telephones.First().Preference = 1;
		}
	}
}

/*
 * Builds a storage Contact from a parsed VCard plus the server URL, etag and folder it came from.
 * The constructor copies scalar properties, then fills the email, URL, address, telephone and IM
 * lists from the standard vCard properties. Grouped custom extensions (keys such as "item1.EMAIL"
 * with an "item1.X-ABLABEL" label) are then turned into the same entries. A shared usedExtensions
 * list records which extensions were consumed so the rest are stored raw. Default preferences are
 * applied last, once every list is complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.VCardParser;
using OfficeSuite.Contacts.VCardParser.Models;
using OfficeSuite.Contacts.VCardParser.Processors;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core.Adapters
{
	internal class VCardToContactAdapter : Contact
	{
		private readonly ILogger logger;
		private readonly IAccountSettingsService accountSettings;

		public VCardToContactAdapter(
			VCard vCard,
			string etag,
			string vCardUrl,
			int folderId,
			ILogger logger,
			IAccountSettingsService accountSettings)
		{
			this.logger = logger;
			this.accountSettings = accountSettings;

			FolderId = folderId;
			// The vCard's URL serves as the contact's unique id and the etag as its version. The
			// vCard's own UID is kept separately as ComponentIdentifier.
			UniqueIdentifier = vCardUrl;
			VersionIdentifier = etag;

			ComponentIdentifier = vCard.UniqueIdentifier;

			Type = vCard.Kind;
			Class = vCard.Classification;

			FirstName = vCard.FirstName;
			MiddleName = vCard.MiddleName;
			LastName = vCard.LastName;
			DisplayName = vCard.FormattedName;
			Gender = vCard.Gender;
			NickName = vCard.NickName;
			Organization = vCard.Organization;
			Prefix = vCard.Prefix;
			Suffix = vCard.Suffix;
			Title = vCard.Title;
			Department = vCard.OrganizationalUnit;
			Birthday = vCard.Birthday;
			Comment = vCard.Note;
			TimeZone = vCard.TimeZoneString;

			Categories = vCard.Categories;

			FbUrl = vCard.FbUrl;
			ContactCard = new ContactCard
			{
				Content = vCard.OriginalString,
			};

			// A vCard without a photo leaves Image unset.
			if (vCard.Photo != null)
			{
				Image = new ContactImage
				{
					Content = vCard.Photo.Contents,
					IsEmbedded = vCard.Photo.IsEmbedded,
					Extension = vCard.Photo.Extension,
				};
			}

			if (vCard.Emails != null)
			{
				foreach (var vCardEmail in vCard.Emails)
				{
					AddEmail(vCardEmail);
				}
			}

			if (vCard.Urls != null)
			{
				foreach (var vCardUrlString in vCard.Urls)
				{
					Urls.Add(new ContactUrl
					{
						Url = vCardUrlString,
					});
				}
			}

			if (vCard.Addresses != null)
			{
				foreach (var vCardAddress in vCard.Addresses)
				{
					AddAddress(vCardAddress);
				}
			}

			if (vCard.Telephones != null)
			{
				foreach (var vCardTelephone in vCard.Telephones)
				{
					AddTelephone(vCardTelephone);
				}
			}

			if (vCard.Impps != null)
			{
				foreach (var vCardImpp in vCard.Impps)
				{
					AddInstantMessenger(vCardImpp);
				}
			}

			// Order matters here. Known grouped items and the account's custom IM key must first
			// mark what they consume. Only the extensions left over are kept verbatim as
			// ContactCustomExtension entries.
			if (vCard.CustomExtensions != null)
			{
				var usedExtensions = new List<CustomExtension>();
				AddKnownCustomExtensions(vCard, usedExtensions);
				TryAddCustomInstantMessenger(vCard.CustomExtensions, usedExtensions);

				foreach (var vCardCustomExtension in vCard.CustomExtensions.Where(x => !usedExtensions.Contains(x)))
				{
					CustomExtensions.Add(new ContactCustomExtension
					{
						CustomExtension = vCardCustomExtension.OriginalString,
					});
				}
			}

			// This must stay after all Add calls so that entries taken from grouped extensions
			// also count when choosing defaults.
			SetDefaultEntityPreferences();
		}

		private void AddAddress(Address vCardAddress)
		{
			Addresses.Add(new ContactAddress()
			{
				Country = vCardAddress.Country,
				Street = vCardAddress.Street,
				Preference = vCardAddress.Preference,
				Zip = vCardAddress.PostalCode,
				County = vCardAddress.Region,
				City = vCardAddress.Locality,
				MailingName = vCardAddress.PoBox,
				Purpose = vCardAddress.Type,
				ExtendedAddress = vCardAddress.ExtendedAddress,
			});
		}

		private void AddEmail(Email vCardEmail)
		{
			Emails.Add(new ContactEmail
			{
				Email = vCardEmail.EmailAddress,
				Preference = vCardEmail.Preference,
				Purpose = vCardEmail.Type,
			});
		}

		private void AddTelephone(Telephone vCardTelephone)
		{
			Telephones.Add(new ContactTelephone
			{
				Telephone = vCardTelephone.Number,
				Preference = vCardTelephone.Preference,
				Purpose = vCardTelephone.Type,
			});
		}

		private void AddInstantMessenger(Impp vCardImpp)
		{
			// The IMPP address is percent-decoded before storage, so "%40" becomes "@".
			InstantMessengers.Add(new ContactInstantMessenger
			{
				Uin = Uri.UnescapeDataString(vCardImpp.Address),
				Purpose = vCardImpp.Type,
			});
		}

		/// <summary>
		/// Each suffix kind (EMAIL, ADR, TEL, URL, IMPP) is handled in its own pass. Every item
		/// sits in its own try/catch, so one bad item is logged and skipped without stopping the
		/// others. Because marking happens only after the entry is added, a failed item's group
		/// stays unused and survives as a raw custom extension.
		/// </summary>
		private void AddKnownCustomExtensions(
			VCard vCard,
			ICollection<CustomExtension> usedExtensions)
		{
			foreach (var vCardExtensionEmail in vCard.CustomExtensions.Where(x => x.Key.EndsWith(".EMAIL")))
			{
				try
				{
					var email = EmailsProcessor.GetEmail(
						vCardExtensionEmail.AdditionalKeyMembers,
						vCardExtensionEmail.Values);

					// The group prefix, e.g. "item1", links this value to its label and to the
					// sibling extensions marked as used below.
					var itemKey = GetKnownCustomExtensionKey(vCardExtensionEmail);

					var emailLabel = GetLabelFromKnownCustomExtensions(itemKey, vCard.CustomExtensions);
					if (emailLabel != null)
					{
						email.Type = emailLabel;
					}

					AddEmail(email);
					// Matching the prefix with its dot keeps e.g. "item1" from claiming
					// "item10.TEL".
					usedExtensions.AddRange(vCard.CustomExtensions.Where(x => x.Key.StartsWith(itemKey + ".")));
				}
				catch (Exception exception)
				{
					logger.Log(LogType.Warning, $"Cannot process email: {vCardExtensionEmail.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
				}
			}

			foreach (var vCardExtensionAdr in vCard.CustomExtensions.Where(x => x.Key.EndsWith(".ADR")))
			{
				try
				{
					var address = AddressesProcessor.GetAddress(
						vCardExtensionAdr.AdditionalKeyMembers,
						vCardExtensionAdr.Values,
						vCard.Version);

					var itemKey = GetKnownCustomExtensionKey(vCardExtensionAdr);

					var adrLabel = GetLabelFromKnownCustomExtensions(itemKey, vCard.CustomExtensions);
					if (adrLabel != null)
					{
						address.Type = adrLabel;
					}

					AddAddress(address);
					usedExtensions.AddRange(vCard.CustomExtensions.Where(x => x.Key.StartsWith(itemKey + ".")));
				}
				catch (Exception exception)
				{
					logger.Log(LogType.Warning, $"Cannot process address: {vCardExtensionAdr.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
				}
			}

			foreach (var vCardExtensionTel in vCard.CustomExtensions.Where(x => x.Key.EndsWith(".TEL")))
			{
				try
				{
					var itemKey = GetKnownCustomExtensionKey(vCardExtensionTel);

					// Values.First() throws on an empty value list. That case falls into the
					// catch, which logs a warning. The Type may stay null when the group has no
					// label.
					var telephone = new Telephone()
					{
						Number = vCardExtensionTel.Values.First(),
						Type = GetLabelFromKnownCustomExtensions(
							itemKey,
							vCard.CustomExtensions),
					};

					AddTelephone(telephone);
					usedExtensions.AddRange(vCard.CustomExtensions.Where(x => x.Key.StartsWith(itemKey + ".")));
				}
				catch (Exception exception)
				{
					logger.Log(LogType.Warning, $"Cannot process telephone: {vCardExtensionTel.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
				}
			}

			foreach (var vCardExtensionUrl in vCard.CustomExtensions.Where(x => x.Key.EndsWith(".URL")))
			{
				try
				{
					// Unlike the other kinds, the URL entry is added before its group key is
					// computed, and no label is applied.
					Urls.Add(new ContactUrl
					{
						Url = vCardExtensionUrl.Values.First(),
					});

					var itemKey = GetKnownCustomExtensionKey(vCardExtensionUrl);
					usedExtensions.AddRange(vCard.CustomExtensions.Where(x => x.Key.StartsWith(itemKey + ".")));
				}
				catch (Exception exception)
				{
					logger.Log(LogType.Warning, $"Cannot process url: {vCardExtensionUrl.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
				}
			}

			foreach (var vCardExtensionImpp in vCard.CustomExtensions.Where(x => x.Key.EndsWith(".IMPP")))
			{
				try
				{
					// Grouped IMPP values go through AddInstantMessenger, so they are
					// percent-decoded like standard IMPP entries. Any group label is not applied.
					var impp = ImppsProcessor.GetImpp(
						vCardExtensionImpp.AdditionalKeyMembers,
						vCardExtensionImpp.Values);

					AddInstantMessenger(impp);

					var itemKey = GetKnownCustomExtensionKey(vCardExtensionImpp);
					usedExtensions.AddRange(vCard.CustomExtensions.Where(x => x.Key.StartsWith(itemKey + ".")));
				}
				catch (Exception exception)
				{
					logger.Log(LogType.Warning, $"Cannot process IM: {vCardExtensionImpp.Key} from vCard: {vCard.OriginalString}. Exception: {exception.RecursiveMessageDump()}");
				}
			}
		}

		/// <summary>
		/// This returns the text before the first dot, e.g. "item1.EMAIL" gives "item1".
		/// </summary>
		private static string GetKnownCustomExtensionKey(CustomExtension extension)
		{
			return extension.Key.Split('.')[0];
		}

		/// <summary>
		/// The label lookup matches "&lt;itemKey&gt;.X-ABLABEL" ignoring case and uses only the
		/// first such item. The first value has its wrapper characters trimmed from both ends, so
		/// "_$!&lt;Home&gt;!$_" becomes "Home". It returns null when the group has no label.
		/// </summary>
		private static string GetLabelFromKnownCustomExtensions(
			string itemKey,
			IEnumerable<CustomExtension> customExtensions)
		{
			var labelItem = customExtensions.FirstOrDefault(x => string.Equals(x.Key, itemKey + ".X-ABLABEL", StringComparison.OrdinalIgnoreCase));

			return labelItem == null
				? null
				: labelItem.Values.First().TrimStart("_$!<").TrimEnd(">!$_");
		}

		/// <summary>
		/// The extension key comes from an account setting and must match exactly, including case.
		/// Only the first matching extension is used. Its first value becomes an IM entry without
		/// decoding or purpose, and it can be null if the extension has no values.
		/// </summary>
		private void TryAddCustomInstantMessenger(IEnumerable<CustomExtension> vCardCustomExtensions, ICollection<CustomExtension> usedExtensions)
		{
			string customImExtensionString = accountSettings.GetValue<string>(ContactsAccountSettingsDefinitions.CustomInstantMessengerExtension);
			if (!string.IsNullOrWhiteSpace(customImExtensionString))
			{
				var customExtension = vCardCustomExtensions.FirstOrDefault(x => x.Key == customImExtensionString);
				if (customExtension != null)
				{
					usedExtensions.Add(customExtension);

					var uin = customExtension.Values.FirstOrDefault();
					InstantMessengers.Add(new ContactInstantMessenger { Uin = uin });
				}
			}
		}

		/// <summary>
		/// For emails, addresses and telephones, if the list is non-empty and no entry states a
		/// preference, the first entry is marked Preferred. For example, two emails both at
		/// NoPreference leave the first as Preferred. A list where any entry already has a
		/// preference is left unchanged. URLs and instant messengers are not touched.
		/// </summary>
		private void SetDefaultEntityPreferences()
		{
			if (Emails.Any())
			{
				if (Emails.All(e => e.Preference == ContactMethodPreference.NoPreference))
				{
					Emails.First().Preference = ContactMethodPreference.Preferred;
				}
			}

			if (Addresses.Any())
			{
				if (Addresses.All(e => e.Preference == ContactMethodPreference.NoPreference))
				{
					Addresses.First().Preference = ContactMethodPreference.Preferred;
				}
			}

			if (Telephones.Any())
			{
				if (Telephones.All(e => e.Preference == ContactMethodPreference.NoPreference))
				{
					Telephones.First().Preference = ContactMethodPreference.Preferred;
				}
			}
		}
	}
}

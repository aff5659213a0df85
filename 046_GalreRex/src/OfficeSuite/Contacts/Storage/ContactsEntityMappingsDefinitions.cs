/*
 * Declares, once and statically, how each contacts entity type maps to stored columns. Each
 * EntityMapping pairs an entity type with a table name and a list of property descriptors. Each
 * descriptor holds a column Name plus Get and Set lambdas that read and write one entity property.
 * The descriptor class chosen for a property reflects its stored shape: int, long, string,
 * boolean, nullable, or a serialized collection. The whole list is built when the type
 * initializes. After that it is only read through the Mappings property, so no call order is
 * required.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.VCardParser.Types;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Storage.Mappings;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Storage.Mappings;
using System.Collections.Generic;

namespace OfficeSuite.Contacts.Storage
{
  /// <summary>
  /// Holds no instance state; every mapping lives in the static list below. To persist a new entity
  /// property, add a descriptor to that entity's mapping. Its Name must match the column, and its
  /// Get and Set must target the same property. Enum-valued properties such as SyncStatus,
  /// FolderFlags, UserPrivileges, SyncFlag, Kind, ClassificationType and Gender use
  /// IntPropertyDescriptor. Their Set lambdas cast the int back to the enum type, so an integer
  /// stored for an enum must correspond to a member of that enum.
  /// </summary>
  public class ContactsEntityMappingsDefinitions
  {
    /// <summary>
    /// Every mapping that names a Table starts with an IdPropertyDescriptor and then lists its
    /// other columns. Two mappings, ContactEmailLight and EmailContact, name no table and no Id
    /// descriptor. Both LightContact and Contact point at the "Contact" table. LightContact covers
    /// only Id, FolderId, DisplayName and SyncFlag, a narrower view over the same rows. Child
    /// tables (email, address, card, extension, image, telephone, url, messenger) each carry an int
    /// ContactId. Contact, LightContact and Group carry a FolderId, and GroupContact carries a
    /// GroupId.
    /// </summary>
    private static readonly List<EntityMapping> mappings = new List<EntityMapping>()
    {
      new EntityMapping<UserPrincipal>()
      {
        // EntityType repeats the generic argument of EntityMapping, and Table gives the stored
        // table name. Folder links back to this entity through its nullable UserPrincipalId, so a
        // folder may exist with no principal. Nullable and optional values elsewhere in this list
        // use dedicated descriptors: NullableIntPropertyDescriptor,
        // NullablePropertyDescriptor<Folder, bool> for IsChecked,
        // OptionalBooleanPropertyDescriptor for HasSubfolders, and
        // NullableDateTimePropertyDescriptor for Birthday and Anniversary. Contact's Categories is
        // read as its SerializedValue and written by assigning the column value straight to the
        // property. That assignment relies on whatever conversion the Categories type accepts from
        // that value.
        EntityType = typeof(UserPrincipal),
        Table = "UserPrincipal",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<UserPrincipal>(),
          new BooleanPropertyDescriptor<UserPrincipal>()
          {
            Name = "IsCurrentPrincipal",
            Set = (e, v) => e.IsCurrentPrincipal = v,
            Get = e => e.IsCurrentPrincipal
          },
          new StringPropertyDescriptor<UserPrincipal>()
          {
            Name = "Principal",
            Set = (e, v) => e.Principal = v,
            Get = e => e.Principal
          },
          new StringPropertyDescriptor<UserPrincipal>()
          {
            Name = "PrincipalRoot",
            Set = (e, v) => e.PrincipalRoot = v,
            Get = e => e.PrincipalRoot
          }
        }
      },
      new EntityMapping<Folder>()
      {
        EntityType = typeof(Folder),
        Table = "Folder",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<Folder>(),
          new NullableIntPropertyDescriptor<Folder>()
          {
            Name = "UserPrincipalId",
            Get = f => f.UserPrincipalId,
            Set = (f, v) => f.UserPrincipalId = v
          },
          new IntPropertyDescriptor<Folder>()
          {
            Name = "SyncStatus",
            Get = f => f.SyncStatus,
            Set = (f, v) => f.SyncStatus = (SyncStatus)v
          },
          new BooleanPropertyDescriptor<Folder>()
          {
            Name = "IsExpanded",
            Set = (e, v) => e.IsExpanded = v,
            Get = e => e.IsExpanded
          },
          new BooleanPropertyDescriptor<Folder>()
          {
            Name = "IsReadOnly",
            Set = (e, v) => e.IsReadOnly = v,
            Get = e => e.IsReadOnly
          },
          new BooleanPropertyDescriptor<Folder>()
          {
            Name = "Local",
            Set = (e, v) => e.Local = v,
            Get = e => e.Local
          },
          new NullablePropertyDescriptor<Folder, bool>()
          {
            Name = "IsChecked",
            Set = (e, v) => e.IsChecked = v,
            Get = e => e.IsChecked
          },
          new StringPropertyDescriptor<Folder>()
          {
            Name = "Name",
            Get = f => f.Name,
            Set = (f, v) => f.Name = v
          },
          new NullableIntPropertyDescriptor<Folder>()
          {
            Name = "ParentFolderId",
            Get = f => f.ParentFolderId,
            Set = (f, v) => f.ParentFolderId = v
          },
          new StringPropertyDescriptor<Folder>()
          {
            Name = "RemoteId",
            Get = f => f.RemoteId,
            Set = (f, v) => f.RemoteId = v
          },
          new StringPropertyDescriptor<Folder>()
          {
            Name = "RemoteVersion",
            Get = f => f.RemoteVersion,
            Set = (f, v) => f.RemoteVersion = v
          },
          new StringPropertyDescriptor<Folder>()
          {
            Name = "ResourceClass",
            Get = f => f.ResourceClass,
            Set = (f, v) => f.ResourceClass = v
          },
          new IntPropertyDescriptor<Folder>()
          {
            Name = "ResourceTypes",
            Get = f => f.ResourceTypes,
            Set = (f, v) => f.ResourceTypes = (ResourceTypes)v
          },
          new IntPropertyDescriptor<Folder>()
          {
            Name = "FolderFlags",
            Get = f => f.FolderFlags,
            Set = (f, v) => f.FolderFlags = (FolderFlags)v
          },
          new StringPropertyDescriptor<Folder>()
          {
            Name = "SupportedReportSet",
            Get = f => f.SupportedReportSet,
            Set = (f, v) => f.SupportedReportSet = v
          },
          new StringPropertyDescriptor<Folder>()
          {
            Name = "CardVersion",
            Get = f => f.CardVersion,
            Set = (f, v) => f.CardVersion = v
          },
          new IntPropertyDescriptor<Folder>()
          {
            Name = "UserPrivileges",
            Get = f => f.UserPrivileges,
            Set = (f, v) => f.UserPrivileges = (UserPrivileges)v
          },
          new OptionalBooleanPropertyDescriptor<Folder>()
          {
            Name = "HasSubfolders",
            Set = (e, v) => e.HasSubfolders = v,
            Get = e => e.HasSubfolders
          }
        }
      },
      new EntityMapping<LightContact>()
      {
        EntityType = typeof(LightContact),
        Table = "Contact",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<LightContact>(),
          new IntPropertyDescriptor<LightContact>()
          {
            Name = "FolderId",
            Get = c => c.FolderId,
            Set = (c, v) => c.FolderId = v,
          },
          new StringPropertyDescriptor<LightContact>()
          {
            Name = "DisplayName",
            Get = c => c.DisplayName,
            Set = (c, v) => c.DisplayName = v,
          },
          new IntPropertyDescriptor<LightContact>()
          {
            Name = "SyncFlag",
            Get = c => c.SyncFlag,
            Set = (c, v) => c.SyncFlag = (SyncFlag)v
          }
        }
      },
      new EntityMapping<Contact>()
      {
        EntityType = typeof(Contact),
        Table = "Contact",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<Contact>(),
          new IntPropertyDescriptor<Contact>()
          {
            Name = "FolderId",
            Get = c => c.FolderId,
            Set = (c, v) => c.FolderId = v,
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "UniqueIdentifier",
            Get = c => c.UniqueIdentifier,
            Set = (c, v) => c.UniqueIdentifier = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "ComponentIdentifier",
            Get = c => c.ComponentIdentifier,
            Set = (c, v) => c.ComponentIdentifier = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "VersionIdentifier",
            Get = c => c.VersionIdentifier,
            Set = (c, v) => c.VersionIdentifier = v
          },
          new IntPropertyDescriptor<Contact>()
          {
            Name = "SyncFlag",
            Get = c => c.SyncFlag,
            Set = (c, v) => c.SyncFlag = (SyncFlag)v
          },
          new LongPropertyDescriptor<Contact>()
          {
            Name = "LocalVersion",
            Get = c => c.LocalVersion,
            Set = (c, v) => c.LocalVersion = v
          },
          new IntPropertyDescriptor<Contact>()
          {
            Name = "Type",
            Get = c => c.Type,
            Set = (c, v) => c.Type = (Kind)v
          },
          new IntPropertyDescriptor<Contact>()
          {
            Name = "Class",
            Get = c => c.Class,
            Set = (c, v) => c.Class = (ClassificationType)v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "Prefix",
            Get = c => c.Prefix,
            Set = (c, v) => c.Prefix = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "FirstName",
            Get = c => c.FirstName,
            Set = (c, v) => c.FirstName = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "MiddleName",
            Get = c => c.MiddleName,
            Set = (c, v) => c.MiddleName = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "LastName",
            Get = c => c.LastName,
            Set = (c, v) => c.LastName = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "Suffix",
            Get = c => c.Suffix,
            Set = (c, v) => c.Suffix = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "DisplayName",
            Get = c => c.DisplayName,
            Set = (c, v) => c.DisplayName = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "NickName",
            Get = c => c.NickName,
            Set = (c, v) => c.NickName = v
          },
          new NullableDateTimePropertyDescriptor<Contact>()
          {
            Name = "Birthday",
            Get = c => c.Birthday,
            Set = (c, v) => c.Birthday = v
          },
          new IntPropertyDescriptor<Contact>()
          {
            Name = "Gender",
            Get = c => c.Gender,
            Set = (c, v) => c.Gender = (Gender)v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "FileAs",
            Get = c => c.FileAs,
            Set = (c, v) => c.FileAs = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "Comment",
            Get = c => c.Comment,
            Set = (c, v) => c.Comment = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "Description",
            Get = c => c.Description,
            Set = (c, v) => c.Description = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "Organization",
            Get = c => c.Organization,
            Set = (c, v) => c.Organization = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "Title",
            Get = c => c.Title,
            Set = (c, v) => c.Title = v
          },
          new NullableDateTimePropertyDescriptor<Contact>()
          {
            Name = "Anniversary",
            Get = c => c.Anniversary,
            Set = (c, v) => c.Anniversary = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "Department",
            Get = c => c.Department, Set = (c, v) => c.Department = v
          },
          new SingleColumnStringCollectionPropertyDescriptor<Contact>()
          {
            Name = "Categories",
            Get = c => c.Categories.SerializedValue, Set = (c, v) => c.Categories = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "TimeZone",
            Get = c => c.TimeZone,
            Set = (c, v) => c.TimeZone = v
          },
          new StringPropertyDescriptor<Contact>()
          {
            Name = "FbUrl",
            Get = c => c.FbUrl,
            Set = (c, v) => c.FbUrl = v
          }
        }
      },
      new EntityMapping<ContactEmail>()
      {
        EntityType = typeof(ContactEmail),
        Table = "ContactEmail",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<ContactEmail>(),
          new IntPropertyDescriptor<ContactEmail>()
          {
            Name = "ContactId",
            Get = c => c.ContactId,
            Set = (c, v) => c.ContactId = v
          },
          new StringPropertyDescriptor<ContactEmail>()
          {
            Name = "Email",
            Get = c => c.Email,
            Set = (c, v) => c.Email = v
          },
          new StringPropertyDescriptor<ContactEmail>()
          {
            Name = "Purpose",
            Get = c => c.Purpose,
            Set = (c, v) => c.Purpose = v
          },
          new IntPropertyDescriptor<ContactEmail>()
          {
            Name = "Preference",
            Get = c => c.Preference,
            Set = (c, v) => c.Preference = v
          }
        }
      },
      new EntityMapping<ContactEmailLight>()
      {
        EntityType = typeof(ContactEmailLight),
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IntPropertyDescriptor<ContactEmailLight>()
          {
            // These descriptors set Index instead of Name, numbered 0 through 5. The mapping has
            // no Table, so each property is identified by position rather than by column name. The
            // six positions are Id, ContactId, DisplayName, Email, FirstName and LastName. Any
            // producer of these values must supply them in exactly that order. Inserting a field
            // in the middle means renumbering every later Index, or the values land in the wrong
            // properties. An int placed where a string is expected would not match the descriptor
            // type.
            Get = c => c.Id,
            Set = (c, v) => c.Id = v,
            Index = 0
          },
          new IntPropertyDescriptor<ContactEmailLight>()
          {
            Get = c => c.ContactId,
            Set = (c, v) => c.ContactId = v,
            Index = 1
          },
          new StringPropertyDescriptor<ContactEmailLight>()
          {
            Get = c => c.DisplayName,
            Set = (c, v) => c.DisplayName = v,
            Index = 2
          },
          new StringPropertyDescriptor<ContactEmailLight>()
          {
            Get = c => c.Email,
            Set = (c, v) => c.Email = v,
            Index = 3
          },
          new StringPropertyDescriptor<ContactEmailLight>()
          {
            Get = c => c.FirstName,
            Set = (c, v) => c.FirstName = v,
            Index = 4
          },
          new StringPropertyDescriptor<ContactEmailLight>()
          {
            Get = c => c.LastName,
            Set = (c, v) => c.LastName = v,
            Index = 5
          }
        }
      },
      new EntityMapping<ContactAddress>()
      {
        EntityType = typeof(ContactAddress),
        Table = "ContactAddress",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<ContactAddress>(),
          new IntPropertyDescriptor<ContactAddress>()
          {
            Name = "ContactId",
            Get = c => c.ContactId,
            Set = (c, v) => c.ContactId = v
          },
          new StringPropertyDescriptor<ContactAddress>()
          {
            Name = "MailingName",
            Get = c => c.MailingName,
            Set = (c, v) => c.MailingName = v
          },
          new StringPropertyDescriptor<ContactAddress>()
          {
            Name = "Street",
            Get = c => c.Street,
            Set = (c, v) => c.Street = v
          },
          new StringPropertyDescriptor<ContactAddress>()
          {
            Name = "City",
            Get = c => c.City,
            Set = (c, v) => c.City = v
          },
          new StringPropertyDescriptor<ContactAddress>()
          {
            Name = "County",
            Get = c => c.County,
            Set = (c, v) => c.County = v
          },
          new StringPropertyDescriptor<ContactAddress>()
          {
            Name = "Country",
            Get = c => c.Country,
            Set = (c, v) => c.Country = v
          },
          new StringPropertyDescriptor<ContactAddress>()
          {
            Name = "Zip",
            Get = c => c.Zip,
            Set = (c, v) => c.Zip = v
          },
          new StringPropertyDescriptor<ContactAddress>()
          {
            Name = "Purpose",
            Get = c => c.Purpose,
            Set = (c, v) => c.Purpose = v
          },
          new StringPropertyDescriptor<ContactAddress>()
          {
            Name = "GEO",
            Get = c => c.GEO,
            Set = (c, v) => c.GEO = v
          },
          new StringPropertyDescriptor<ContactAddress>()
          {
            Name = "ExtendedAddress",
            Get = c => c.ExtendedAddress,
            Set = (c, v) => c.ExtendedAddress = v
          },
          new IntPropertyDescriptor<ContactAddress>()
          {
            Name = "Preference",
            Get = c => c.Preference,
            Set = (c, v) => c.Preference = v
          }
        }
      },
      new EntityMapping<ContactCard>()
      {
        EntityType = typeof(ContactCard),
        Table = "ContactCard",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<ContactCard>(),
          new IntPropertyDescriptor<ContactCard>()
          {
            Name = "ContactId",
            Get = c => c.ContactId,
            Set = (c, v) => c.ContactId = v
          },
          new StringPropertyDescriptor<ContactCard>()
          {
            Name = "Content",
            Get = c => c.Content,
            Set = (c, v) => c.Content = v
          },
          new StringPropertyDescriptor<ContactCard>()
          {
            Name = "Version",
            Get = c => c.Version,
            Set = (c, v) => c.Version = v
          }
        }
      },
      new EntityMapping<ContactCustomExtension>()
      {
        EntityType = typeof(ContactCustomExtension),
        Table = "ContactCustomExtension",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<ContactCustomExtension>(),
          new IntPropertyDescriptor<ContactCustomExtension>()
          {
            Name = "ContactId",
            Get = c => c.ContactId,
            Set = (c, v) => c.ContactId = v
          },
          new StringPropertyDescriptor<ContactCustomExtension>()
          {
            Name = "CustomExtension",
            Get = c => c.CustomExtension,
            Set = (c, v) => c.CustomExtension = v
          }
        }
      },
      new EntityMapping<ContactImage>()
      {
        EntityType = typeof(ContactImage),
        Table = "ContactImage",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<ContactImage>(),
          new IntPropertyDescriptor<ContactImage>()
          {
            Name = "ContactId",
            Get = c => c.ContactId,
            Set = (c, v) => c.ContactId = v
          },
          new StringPropertyDescriptor<ContactImage>()
          {
            Name = "Content",
            Get = c => c.Content,
            Set = (c, v) => c.Content = v
          },
          new StringPropertyDescriptor<ContactImage>()
          {
            Name = "Extension",
            Get = c => c.Extension,
            Set = (c, v) => c.Extension = v
          },
          new BooleanPropertyDescriptor<ContactImage>()
          {
            Name = "IsEmbedded",
            Get = c => c.IsEmbedded,
            Set = (c, v) => c.IsEmbedded = v
          }
        }
      },
      new EntityMapping<ContactTelephone>()
      {
        EntityType = typeof(ContactTelephone),
        Table = "ContactTelephone",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<ContactTelephone>(),
          new IntPropertyDescriptor<ContactTelephone>()
          {
            Name = "ContactId",
            Get = c => c.ContactId,
            Set = (c, v) => c.ContactId = v
          },
          new StringPropertyDescriptor<ContactTelephone>()
          {
            Name = "Telephone",
            Get = c => c.Telephone,
            Set = (c, v) => c.Telephone = v
          },
          new StringPropertyDescriptor<ContactTelephone>()
          {
            Name = "Purpose",
            Get = c => c.Purpose,
            Set = (c, v) => c.Purpose = v
          },
          new IntPropertyDescriptor<ContactTelephone>()
          {
            Name = "Preference",
            Get = c => c.Preference,
            Set = (c, v) => c.Preference = v
          }
        }
      },
      new EntityMapping<ContactUrl>()
      {
        EntityType = typeof(ContactUrl),
        Table = "ContactUrl",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<ContactUrl>(),
          new IntPropertyDescriptor<ContactUrl>()
          {
            Name = "ContactId",
            Get = c => c.ContactId,
            Set = (c, v) => c.ContactId = v
          },
          new StringPropertyDescriptor<ContactUrl>()
          {
            Name = "Purpose",
            Get = c => c.Purpose,
            Set = (c, v) => c.Purpose = v
          },
          new StringPropertyDescriptor<ContactUrl>()
          {
            Name = "Url",
            Get = c => c.Url,
            Set = (c, v) => c.Url = v
          }
        }
      },
      new EntityMapping<ContactInstantMessenger>()
      {
        EntityType = typeof(ContactInstantMessenger),
        Table = "ContactInstantMessenger",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<ContactInstantMessenger>(),
          new IntPropertyDescriptor<ContactInstantMessenger>()
          {
            Name = "ContactId",
            Get = c => c.ContactId,
            Set = (c, v) => c.ContactId = v
          },
          new StringPropertyDescriptor<ContactInstantMessenger>()
          {
            Name = "Purpose",
            Get = c => c.Purpose,
            Set = (c, v) => c.Purpose = v
          },
          new StringPropertyDescriptor<ContactInstantMessenger>()
          {
            Name = "DisplayName",
            Get = c => c.DisplayName,
            Set = (c, v) => c.DisplayName = v
          },
          new StringPropertyDescriptor<ContactInstantMessenger>()
          {
            Name = "Uin",
            Get = c => c.Uin,
            Set = (c, v) => c.Uin = v
          }
        }
      },
      new EntityMapping<Group>()
      {
        EntityType = typeof(Group),
        Table = "Group",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<Group>(),
          new IntPropertyDescriptor<Group>()
          {
            Name = "FolderId",
            Get = c => c.FolderId,
            Set = (c, v) => c.FolderId = v
          },
          new StringPropertyDescriptor<Group>()
          {
            Name = "Name",
            Get = c => c.Name,
            Set = (c, v) => c.Name = v
          },
          new StringPropertyDescriptor<Group>()
          {
            Name = "Notes",
            Get = c => c.Notes,
            Set = (c, v) => c.Notes = v
          }
        }
      },
      new EntityMapping<GroupContact>()
      {
        EntityType = typeof(GroupContact),
        Table = "GroupContact",
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IdPropertyDescriptor<GroupContact>(),
          new IntPropertyDescriptor<GroupContact>()
          {
            Name = "GroupId",
            Get = c => c.GroupId,
            Set = (c, v) => c.GroupId = v
          },
          new NullableIntPropertyDescriptor<GroupContact>()
          {
            Name = "ContactId",
            Get = c => c.ContactId,
            Set = (c, v) => c.ContactId = v
          },
          new NullableIntPropertyDescriptor<GroupContact>()
          {
            Name = "ContactAccountId",
            Get = c => c.ContactAccountId,
            Set = (c, v) => c.ContactAccountId = v
          },
          new StringPropertyDescriptor<GroupContact>()
          {
            Name = "ContactEmail",
            Get = c => c.ContactEmail,
            Set = (c, v) => c.ContactEmail = v
          },
          new StringPropertyDescriptor<GroupContact>()
          {
            Name = "ContactDisplayName",
            Get = c => c.ContactDisplayName,
            Set = (c, v) => c.ContactDisplayName = v
          }
        }
      },
      new EntityMapping<EmailContact>()
      {
        EntityType = typeof(EmailContact),
        PropertyMappings = new List<IPropertyDescriptor>()
        {
          new IntPropertyDescriptor<EmailContact>()
          {
            // Like ContactEmailLight, this mapping has no Table and no Name values. Its
            // descriptors are addressed by Index 0 to 3: Id, DisplayName, FolderId and SyncFlag.
            // Position 3 is stored as an int and cast back to SyncFlag on Set. Reordering these
            // entries or their Index values changes which position fills which property. For
            // example, a DisplayName string at position 2 would be handed to the int FolderId
            // descriptor instead.
            Get = c => c.Id,
            Set = (c, v) => c.Id = v,
            Index = 0
          },
          new StringPropertyDescriptor<EmailContact>()
          {
            Get = c => c.DisplayName,
            Set = (c, v) => c.DisplayName = v,
            Index = 1
          },
          new IntPropertyDescriptor<EmailContact>()
          {
            Get = c => c.FolderId,
            Set = (c, v) => c.FolderId = v,
            Index = 2
          },
          new IntPropertyDescriptor<EmailContact>()
          {
            Get = c => c.SyncFlag,
            Set = (c, v) => c.SyncFlag = (SyncFlag)v,
            Index = 3
          }
        }
      }
    };

    /// <summary>
    /// Returns the single static list typed as IEnumerable&lt;EntityMapping&gt;, not a copy. Every
    /// caller therefore enumerates the same EntityMapping and descriptor instances. Lookups by
    /// entity type see both the Contact and LightContact entries for the "Contact" table, and
    /// either may be selected by its EntityType.
    /// </summary>
    public static IEnumerable<EntityMapping> Mappings => mappings;
  }
}

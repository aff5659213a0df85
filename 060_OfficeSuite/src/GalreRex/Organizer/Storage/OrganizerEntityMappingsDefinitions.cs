/*
 * Declares once per process how five entity types map onto SQLite tables. Each EntityMapping names
 * its table and lists property descriptors, with the Id descriptor first. Each descriptor pairs a
 * property name with get and set delegates, so rows can be read into and written from entities
 * without reflection. Callers only read the static Mappings sequence, which the static constructor
 * has filled before the first access.
 */
namespace GalreRex.Organizer.Storage
{
    using GalreRex.Organizer.Storage.Entities;
    using GalreRex.Organizer.Storage.Enums;
    using GalreRex.Storage.Mappings;
    using GalreRex.Storage.Data;
    using System.Collections.Generic;

    /// <summary>
    /// Holds only static state, so every consumer sees the same mapping list.
    /// </summary>
    public class OrganizerEntityMappingsDefinitions
    {
        /// <summary>
        /// Filled once by the static constructor and never replaced afterwards.
        /// </summary>
        static List<EntityMapping> mappings;
        /// <summary>
        /// Exposes the list as IEnumerable, so consumers enumerate the mappings rather than add to
        /// them.
        /// </summary>
        public static IEnumerable<EntityMapping> Mappings { get { return mappings; } }

        /// <summary>
        /// The runtime runs this exactly once, before the first use of the type, so Mappings is
        /// never observed as null.
        /// </summary>
        static OrganizerEntityMappingsDefinitions()
        {
            // Each table name matches its entity class name except AccountEntity, which maps to
            // "Account". ApplicationSetting and AccountSetting have the same Id/Key/Value shape,
            // which is what lets a key/value repository serve AccountSetting. Signature.Type is
            // stored as an int and cast back to SignatureFlags when read. The cast does not check
            // the value, so a stored 3 becomes (SignatureFlags)3 even if it is a combination of
            // flags rather than one defined member. Names come from nameof, so renaming a property
            // changes the name the mapping reports.
            mappings = new List<EntityMapping>
            {
                new EntityMapping<AccountEntity> {
                    // Only Id and Guid are mapped for accounts. Any other property of
                    // AccountEntity is not read or written through this mapping.
                    EntityType = typeof(AccountEntity),
                    Table = "Account",
                    PropertyMappings = new List<IPropertyDescriptor> {
                        new IdPropertyDescriptor<AccountEntity>(),
                        new StringPropertyDescriptor<AccountEntity>() {
                            Name = nameof(AccountEntity.Guid),
                            Set = (e, v) => e.Guid = v,
                            Get = e => e.Guid
                        }
                    }
                },
                new EntityMapping<ApplicationSetting> {
                    EntityType = typeof(ApplicationSetting),
                    Table = "ApplicationSetting",
                    PropertyMappings = new List<IPropertyDescriptor> {
                        new IdPropertyDescriptor<ApplicationSetting>(),
                        new StringPropertyDescriptor<ApplicationSetting>() {
                            Name = nameof(ApplicationSetting.Key),
                            Set = (e, v) => e.Key = v,
                            Get = e => e.Key
                        },
                        new StringPropertyDescriptor<ApplicationSetting>() {
                            Name = nameof(ApplicationSetting.Value),
                            Set = (e, v) => e.Value = v,
                            Get = e => e.Value
                        }
                    }
                },
                new EntityMapping<AccountSetting> {
                    EntityType = typeof(AccountSetting),
                    Table = "AccountSetting",
                    PropertyMappings = new List<IPropertyDescriptor> {
                        new IdPropertyDescriptor<AccountSetting>(),
                        new StringPropertyDescriptor<AccountSetting>() {
                            Name = nameof(AccountSetting.Key),
                            Set = (e, v) => e.Key = v,
                            Get = e => e.Key
                        },
                        new StringPropertyDescriptor<AccountSetting>() {
                            Name = nameof(AccountSetting.Value),
                            Set = (e, v) => e.Value = v,
                            Get = e => e.Value
                        }
                    }
                },
                new EntityMapping<Signature>
                {
                    EntityType = typeof(Signature),
                    Table = "Signature",
                    PropertyMappings = new List<IPropertyDescriptor> {
                        new IdPropertyDescriptor<Signature>(),
                        new StringPropertyDescriptor<Signature>() {
                            Name = nameof(Signature.Name),
                            Set = (e, v) => e.Name = v,
                            Get = e => e.Name
                        },
                        new IntPropertyDescriptor<Signature>() {
                            Name = nameof(Signature.Type),
                            Set = (e, v) => e.Type = (SignatureFlags)v,
                            Get = e => e.Type
                        },
                    }
                },
                new EntityMapping<IgnoredEmailAddress>
                {
                    EntityType = typeof(IgnoredEmailAddress),
                    Table = "IgnoredEmailAddress",
                    PropertyMappings = new List<IPropertyDescriptor> {
                        new IdPropertyDescriptor<IgnoredEmailAddress>(),
                        new StringPropertyDescriptor<IgnoredEmailAddress>() {
                            Name = nameof(IgnoredEmailAddress.DisplayName),
                            Set = (e, v) => e.DisplayName = v,
                            Get = e => e.DisplayName
                        },
                        new StringPropertyDescriptor<IgnoredEmailAddress>() {
                            Name = nameof(IgnoredEmailAddress.Email),
                            Set = (e, v) => e.Email = v,
                            Get = e => e.Email
                        },
                    }
                }
            };
        }
    }
}

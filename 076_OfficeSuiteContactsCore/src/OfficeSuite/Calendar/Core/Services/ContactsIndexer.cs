/*
 * Keeps a field-by-field search index of contacts and groups in step with the contacts database
 * through a queue of operation records stored in that database. InitialSync compares the ids in
 * both stores, clears index content for entities that no longer exist, and queues "Insert" records
 * for entities not yet indexed. GetItemsForIndexing reads queue records past an in-memory
 * watermark, and ProcessItem maps each record's Value string to an operation type and rebuilds the
 * matching index rows from current database data. After a handled record, ProcessItem removes it
 * from the queue and raises ContactIndexed.
 */
using OfficeSuite.Contacts.Core.Enums;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Services
{
    /// <summary>
    /// Indexer for one contacts account. It reads from the account database and writes to the
    /// separate index store, and overrides the base class's hooks for fetching, processing and
    /// identifying queue items.
    /// </summary>
    internal class ContactsIndexer : HtmlWordExtractorIndexerServiceBase<OperationQueueItem>, IContactsIndexer
    {
        /// <summary>
        /// Source of truth: contacts, groups, their child collections and the operation queue
        /// itself.
        /// </summary>
        private readonly IContactsAccountDbContext dbContext;
        /// <summary>
        /// Target index store holding one table per searchable field, each keyed by the contact or
        /// group id.
        /// </summary>
        private readonly IContactsAccountIndexDbContext indexContext;

        /// <summary>
        /// Queue key shared by every record this indexer reads or writes. Records under other keys
        /// are neither fetched nor touched here.
        /// </summary>
        private const string IndexOperation = "INDEX";
        /// <summary>
        /// Joins multi-valued fields, such as several emails, into a single index content string
        /// separated by spaces.
        /// </summary>
        private const string Separator = " ";

        /// <summary>
        /// Highest queue record Id already handed out by GetItemsForIndexing. It lives only in
        /// memory, so a new instance starts from 0 and asks for every pending record again.
        /// </summary>
        private ulong lastIndexedOperationId = 0;

        /// <summary>
        /// Turns a queue record's Value string into an operation type. Each key is spelled exactly
        /// like its enum member, so the ToString() values that InitialSync writes resolve here.
        /// Lookup uses the default case-sensitive comparer, so a Value missing from this table, or
        /// differing only in case, makes ProcessItem log it as invalid.
        /// </summary>
        private IReadOnlyDictionary<string, IndexOperationType> indexOperationMap = new Dictionary<string, IndexOperationType>
{
            {
               "Insert", IndexOperationType.Insert
            },
            {
               "Delete", IndexOperationType.Delete
            },
            {
               "ContactFirstName", IndexOperationType.ContactFirstName
            },
            {
               "ContactLastName", IndexOperationType.ContactLastName
            },
            {
               "ContactFullName", IndexOperationType.ContactFullName
            },
            {
               "ContactEmail", IndexOperationType.ContactEmail
            },
            {
               "ContactCompany", IndexOperationType.ContactCompany
            },
            {
               "ContactDepartment", IndexOperationType.ContactDepartment
            },
            {
               "ContactAddress", IndexOperationType.ContactAddress
            },
            {
               "ContactPhone", IndexOperationType.ContactPhone
            },
            {
               "ContactInstantMessenger", IndexOperationType.ContactInstantMessenger
            },
            {
               "ContactJobTitle", IndexOperationType.ContactJobTitle
            },
            {
               "ContactPersonalTitle", IndexOperationType.ContactPersonalTitle
            },
            {
               "ContactNickName", IndexOperationType.ContactNickName
            },
            {
               "ContactWebPage", IndexOperationType.ContactWebPage
            },
            {
               "GroupName", IndexOperationType.GroupName
            },
            {
               "InsertContactEmail", IndexOperationType.InsertContactEmail
            },
            {
               "InsertContactInstantMessenger", IndexOperationType.InsertContactInstantMessenger
            },
            {
               "InsertContactAddress", IndexOperationType.InsertContactAddress
            },
            {
               "InsertContactPhone", IndexOperationType.InsertContactPhone
            },
            {
               "InsertContactWebPage", IndexOperationType.InsertContactWebPage
            },
            {
               "DeleteContactEmail", IndexOperationType.DeleteContactEmail
            },
            {
               "DeleteContactInstantMessenger", IndexOperationType.DeleteContactInstantMessenger
            },
            {
               "DeleteContactAddress", IndexOperationType.DeleteContactAddress
            },
            {
               "DeleteContactPhone", IndexOperationType.DeleteContactPhone
            },
            {
               "DeleteContactWebPage", IndexOperationType.DeleteContactWebPage
            }
        };


        /// <summary>
        /// The dispatcher, logger and HTML word extractor go to the base class. The logger used in
        /// ProcessItem is the base class's member.
        /// </summary>
        public ContactsIndexer(
            IDispatcher dispatcher,
            ILogger logger,
            IHtmlWordExtractor htmlWordExtractor,
            IContactsAccountDbContext dbContext,
            IContactsAccountIndexDbContext indexContext)
            : base(dispatcher, logger, htmlWordExtractor)
        {
            this.dbContext = dbContext;
            this.indexContext = indexContext;
        }

        #region Initial Methods

        /// <summary>
        /// Returns every queue record under the INDEX key whose Id is above the watermark, then
        /// moves the watermark forward. Example: with the watermark at 10, records 11, 12 and 15
        /// are returned and the watermark becomes 15, so the next call starts after 15.
        /// </summary>
        protected override Task<OperationQueueItem[]> GetItemsForIndexing(CancellationToken cancellationToken)
        {
            var items = this.dbContext.OperationQueue.FindByKeyAndAboveId(IndexOperation, lastIndexedOperationId).ToArray();

            // An empty batch leaves the watermark unchanged, so the same range is queried again
            // next time.
            if (items.Length > 0)
            {
                // Takes the last element's Id as the new watermark. This relies on the repository
                // returning records in ascending Id order; otherwise later records could be
                // skipped.
                lastIndexedOperationId = items[items.Length - 1].Id;
            }

            // The work is synchronous, so the result is wrapped in a completed task.
            return Task.FromResult(items);
        }

        /// <summary>
        /// Reconciles the index against the database. Index content of deleted contacts and groups
        /// is removed, and missing ones are queued for indexing rather than indexed directly. Both
        /// transactions stay open for the whole pass, so the id snapshots and the queue edits come
        /// from one unit of work.
        /// </summary>
        protected override Task InitialSync()
        {
            using (var dbTransaction = this.dbContext.BeginTransaction())
            using (var storageTransaction = this.indexContext.BeginTransaction())
            {

                // Example: contacts {1,2,3} against indexed {2,3,4} gives idsToIndex {1} and
                // idsToRemove {4}.
                var contactIds = this.dbContext.Contacts.GetAllIds();

                var indexIds = indexContext.GetContactIndexedIds();

                // Ids present in the database but absent from the index, which must be queued for
                // a full insert.
                var idsToIndex = new HashSet<ulong>(contactIds);
                idsToIndex.ExceptWith(indexIds);

                // Ids present in the index but absent from the database. These are orphans whose
                // index content is deleted right away.
                var idsToRemove = new HashSet<ulong>(indexIds);
                idsToRemove.ExceptWith(contactIds);

                foreach (var index in idsToRemove)
                {
                    indexContext.DeleteContactContent(index);
                }

                // Same reconciliation for groups, computed independently of the contact sets.
                var existingGroupIds = dbContext.Groups.GetAllIds();

                var indexedGroupIds = indexContext.GetGroupIndexedIds();
                var groupsToIndex = new HashSet<ulong>(existingGroupIds);
                var existingToDelete = new HashSet<ulong>(indexedGroupIds);

                groupsToIndex.ExceptWith(indexedGroupIds);
                existingToDelete.ExceptWith(existingGroupIds);

                foreach (var index in existingToDelete)
                {
                    indexContext.DeleteGroupContent(index);
                }

                // Any INDEX records already queued for the contacts about to be re-queued are
                // dropped first. Without this step the same contact would be inserted into the
                // index twice.
                var oldQueue = dbContext.OperationQueue.FindByKeyAndIds(IndexOperation, idsToIndex, OperationQueueItemType.Contact);

                dbContext.OperationQueue.Delete(oldQueue);

                List<OperationQueueItem> newQueue = new();

                // Each unindexed contact gets one "Insert" record for its scalar fields. It also
                // gets one InsertContact* record for each child collection that has at least one
                // row, because IndexInsertContact writes only the scalar fields. Empty collections
                // need no record, since there is nothing to index.
                foreach (var id in idsToIndex)
                {
                    newQueue.Add(new OperationQueueItem
                    {
                        EntityId = id,
                        Key = IndexOperation,
                        Value = IndexOperationType.Insert.ToString(),
                        ItemType = OperationQueueItemType.Contact
                    });

                    if (dbContext.ContactEmails.FindEmailsById(id).Count > 0)
                    {
                        newQueue.Add(new OperationQueueItem
                        {
                            EntityId = id,
                            Key = IndexOperation,
                            Value = IndexOperationType.InsertContactEmail.ToString(),
                            ItemType = OperationQueueItemType.Contact
                        });
                    }

                    if (dbContext.ContactAddresses.FindAddressesById(id).Count > 0)
                    {
                        newQueue.Add(new OperationQueueItem
                        {
                            EntityId = id,
                            Key = IndexOperation,
                            Value = IndexOperationType.InsertContactAddress.ToString(),
                            ItemType = OperationQueueItemType.Contact
                        });
                    }

                    // Instant messenger rows go through the same check as emails and addresses.
                    if (dbContext.ContactInstantMessengers.FindаInstantMessengersById(id).Count > 0)
                    {
                        newQueue.Add(new OperationQueueItem
                        {
                            EntityId = id,
                            Key = IndexOperation,
                            Value = IndexOperationType.InsertContactInstantMessenger.ToString(),
                            ItemType = OperationQueueItemType.Contact
                        });
                    }

                    if (dbContext.ContactTelephones.FindTelephonesById(id).Count > 0)
                    {
                        newQueue.Add(new OperationQueueItem
                        {
                            EntityId = id,
                            Key = IndexOperation,
                            Value = IndexOperationType.InsertContactPhone.ToString(),
                            ItemType = OperationQueueItemType.Contact
                        });
                    }

                    if (dbContext.ContactUrls.FindUrlsById(id).Count > 0)
                    {
                        newQueue.Add(new OperationQueueItem
                        {
                            EntityId = id,
                            Key = IndexOperation,
                            Value = IndexOperationType.InsertContactWebPage.ToString(),
                            ItemType = OperationQueueItemType.Contact
                        });
                    }
                }

                // New contact records are added after the stale ones are removed, so each contact
                // id appears in the queue once for each operation.
                dbContext.OperationQueue.Insert(newQueue);

                // Groups follow the same remove-then-queue pattern. They need only an "Insert"
                // record, because a group's single indexed field is its name.
                var groupOldQueue = dbContext.OperationQueue.FindByKeyAndIds(IndexOperation, groupsToIndex, OperationQueueItemType.Group);

                dbContext.OperationQueue.Delete(groupOldQueue);

                var groupNewQueue = groupsToIndex.Select(x => new OperationQueueItem
                {
                    EntityId = x,
                    Key = IndexOperation,
                    Value = IndexOperationType.Insert.ToString(),
                    ItemType = OperationQueueItemType.Group
                }).ToList();

                dbContext.OperationQueue.Insert(groupNewQueue);

                // The index transaction is committed before the database transaction. An exception
                // before these lines leaves both transactions uncommitted when the using blocks
                // dispose them.
                storageTransaction.Commit();
                dbTransaction.Commit();
            }

            return Task.CompletedTask;
        }

        #endregion

        #region Insert Methods        


        /// <summary>
        /// Writes the eight scalar name and organization fields of one contact, each as a one-row
        /// insert into its own index table, inside a single index transaction. If the contact no
        /// longer exists, for example because it was deleted after the record was queued, nothing
        /// is written. Emails, phones, addresses, messengers and web pages come from their own
        /// queue records.
        /// </summary>
        private void IndexInsertContact(OperationQueueItem item)
        {

            var id = item.EntityId;
            var contact = dbContext.Contacts.Find(item.EntityId);
            if (contact is not null)
            {
                using var storageTransaction = indexContext.BeginTransaction();

                indexContext.ContactFirstNameIndexes.Insert(new ContactFirstNameIndex[1] 
                { 
                    new ()
                    { 
                        EntityId = id, 
                        Content = contact.FirstName
                    } 
                });


                indexContext.ContactLastNameIndexes.Insert(new ContactLastNameIndex[1]
                { 
                    new ()
                    {
                        EntityId = id, 
                        Content = contact.LastName
                    }
                });

  
                // The full-name index is filled from DisplayName, not from a join of first and
                // last name.
                indexContext.ContactFullNameIndexes.Insert(new ContactFullNameIndex[1]
                {
                    new ()
                    {
                        EntityId = id, 
                       Content =  contact.DisplayName
                    }
                });


                indexContext.ContactCompanyIndexes.Insert(new ContactCompanyIndex[1]
                {
                    new ()
                    {
                        EntityId = id,
                        Content =  contact.Organization
                    }
                });


                indexContext.ContactDepartmentIndexes.Insert(new ContactDepartmentIndex[1]
                {
                    new ()
                    {
                        EntityId= id, 
                        Content = contact.Department
                    }
                });


                indexContext.ContactJobTitleIndexes.Insert(new ContactJobTitleIndex[1]
                {
                    new ()
                    {
                        EntityId =  id,
                        Content =  contact.Title
                    }
                });


                // The personal-title index takes the contact's Prefix, while the job-title index
                // above takes Title.
                indexContext.ContactPersonalTitleIndexes.Insert(new ContactPersonalTitleIndex[1]
                {
                    new ()
                    {
                        EntityId = id, 
                        Content = contact.Prefix
                    }
                });


                indexContext.ContactNickNameIndexes.Insert(new  ContactNickNameIndex[1]
                {
                    new ()
                    {
                        EntityId = id, 
                        Content = contact.NickName
                    }
                });

                storageTransaction.Commit();
            }
        }

        /// <summary>
        /// Inserts the group-name index row for one group in its own index transaction. A group
        /// missing from the database is skipped silently.
        /// </summary>
        private void IndexInsertGroup(OperationQueueItem item)
        {
            var id = item.EntityId;

            var group = dbContext.Groups.Find(item.EntityId);
            if (group is not null)
            {
                using var storageTransaction = indexContext.BeginTransaction();

                indexContext.GroupNameIndexes.Insert(new GroupNameIndex[1]
                {
                    new ()
                    {
                        EntityId = id,
                        Content = group.Name
                    }
                });

                storageTransaction.Commit();
            }
        }

        #endregion

        #region Delete Methods       


        /// <summary>
        /// Removes all index content for one contact id. It needs no database lookup, so it works
        /// after the contact row is gone.
        /// </summary>
        private void IndexDeleteContact(OperationQueueItem item)
        {
            using var storageTransaction = indexContext.BeginTransaction();
            indexContext.DeleteContactContent(item.EntityId);
            storageTransaction.Commit();
        }

        /// <summary>
        /// Group counterpart of IndexDeleteContact: clears the group's index content by id alone.
        /// </summary>
        private void IndexDeleteGroup(OperationQueueItem item)
        {
            using var storageTransaction = indexContext.BeginTransaction();
            indexContext.DeleteGroupContent(item.EntityId);
            storageTransaction.Commit();
        }

        #endregion

        #region Update Methods

        /// <summary>
        /// The single-field update handlers below reload the contact and overwrite one index column
        /// with its current value. Unlike the insert and delete handlers, they open no index
        /// transaction of their own. A contact that no longer exists is skipped.
        /// </summary>
        private void IndexContactFirstName(OperationQueueItem item)
        {
            var contact = dbContext.Contacts.Find(item.EntityId);
            if (contact is not null)
            {
                indexContext.ContactFirstNameIndexes.Update(item.EntityId, contact.FirstName);
            }
        }

        private void IndexContactLastName(OperationQueueItem item)
        {
            var contact = dbContext.Contacts.Find(item.EntityId);
            if (contact is not null)
            {
                indexContext.ContactLastNameIndexes.Update(item.EntityId, contact.LastName);
            }
        }

        /// <summary>
        /// Refreshes the full-name index from DisplayName, matching what IndexInsertContact stores.
        /// </summary>
        private void IndexContactFullName(OperationQueueItem item)
        {
            var contact = dbContext.Contacts.Find(item.EntityId);
            if (contact is not null)
            {
                indexContext.ContactFullNameIndexes.Update(item.EntityId, contact.DisplayName);
            }
        }

        private void IndexContactCompany(OperationQueueItem item)
        {
            var contact = dbContext.Contacts.Find(item.EntityId);
            if (contact is not null)
            {
                indexContext.ContactCompanyIndexes.Update(item.EntityId, contact.Organization);
            }
        }

        private void IndexContactDepartment(OperationQueueItem item)
        {
            var contact = dbContext.Contacts.Find(item.EntityId);
            if (contact is not null)
            {
                indexContext.ContactDepartmentIndexes.Update(item.EntityId, contact.Department);
            }
        }

        private void IndexContactJobTitle(OperationQueueItem item)
        {
            var contact = dbContext.Contacts.Find(item.EntityId);
            if (contact is not null)
            {
                indexContext.ContactJobTitleIndexes.Update(item.EntityId, contact.Title);
            }
        }

        /// <summary>
        /// Refreshes the personal-title index from Prefix, matching the insert path.
        /// </summary>
        private void IndexContactPersonalTitle(OperationQueueItem item)
        {
            var contact = dbContext.Contacts.Find(item.EntityId);
            if (contact is not null)
            {
                indexContext.ContactPersonalTitleIndexes.Update(item.EntityId, contact.Prefix);
            }
        }

        private void IndexContactNickName(OperationQueueItem item)
        {
            var contact = dbContext.Contacts.Find(item.EntityId);
            if (contact is not null)
            {
                indexContext.ContactNickNameIndexes.Update(item.EntityId, contact.NickName);
            }
        }

        private void IndexContactEmails(OperationQueueItem item)
        {

            var emails = dbContext.ContactEmails
                .FindEmailsById(item.EntityId)
                .Select(x => x.Email)
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList();

            if (emails.Count > 0)
            {
                var value =  string.Join(Separator, emails);
                // Update is used only when a row already exists, and Insert otherwise, so there is
                // at most one row per contact.
                if (indexContext.ContactEmailIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactEmailIndexes.Update(item.EntityId, value);
                }
                else
                {

                    indexContext.ContactEmailIndexes.Insert(new ContactEmailIndex[1]
                    {
                        new ()
                        {
                            EntityId = item.EntityId, 
                            Content = value
                        }
                    });
                }
            }
            else
            {
                // Removing the last email also removes the index row, so the contact no longer
                // matches email searches.
                indexContext.ContactEmailIndexes.Delete(new ulong[1] { item.EntityId });
            }

        }


        /// <summary>
        /// Same rebuild pattern as emails, applied to the non-empty Uin values of the contact's
        /// instant messenger entries.
        /// </summary>
        private void IndexContactInstantMessengers(OperationQueueItem item)
        {

            var instantMessengers = dbContext.ContactInstantMessengers
                .FindаInstantMessengersById(item.EntityId)
                .Select(x => x.Uin)
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList();

            if (instantMessengers.Count > 0)
            {
                var value =  string.Join(Separator, instantMessengers);
                if (indexContext.ContactInstantMessengerIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactInstantMessengerIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactInstantMessengerIndexes.Insert(new ContactInstantMessengerIndex[1]
                    {
                        new()
                        {
                            EntityId = item.EntityId, 
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactInstantMessengerIndexes.Delete(new ulong[1] { item.EntityId });
            }
        }

        /// <summary>
        /// Recomputes seven address-related index rows for one contact from its current addresses:
        /// full mailing text, city plus county, home, business, other, cities and postal codes.
        /// Each row is upserted when its list is non-empty and deleted when empty, so any address
        /// insert, change or delete can be handled by running this method again.
        /// </summary>
        private void IndexContactAddresses(OperationQueueItem item)
        {

            // Builds one address as text from its non-empty parts in a fixed order: Country, City,
            // County, Street, ExtendedAddress, GEO, Zip, MailingName. Example: Country "Norway",
            // City "Oslo", Zip "0150" with the other parts null gives "Norway Oslo 0150". An
            // address with no parts gives "" and is filtered out by the callers.
            static string GetAddressString(ContactAddress x)
            {

                var content = new string?[]
                {
                x.Country,
                x.City,
                x.County,
                x.Street,
                x.ExtendedAddress,
                x.GEO,
                x.Zip,
                x.MailingName,
                };

                var address = string.Join(Separator, content.Where(x => !string.IsNullOrEmpty(x)));

                return address;
            }

            var addresses = dbContext.ContactAddresses.FindAddressesById(item.EntityId);

            // Purpose is matched by case-insensitive substring, and a null Purpose matches
            // nothing. An address whose purpose contains both HOME and WORK lands in both lists.
            var homeAddresses = addresses.Where(x => x.Purpose?.Contains("HOME", StringComparison.OrdinalIgnoreCase) == true).ToList();
            var bussinesAddresses = addresses.Where(x => x.Purpose?.Contains("WORK", StringComparison.OrdinalIgnoreCase) == true).ToList();

            // "Other" addresses are those placed in neither the home nor the business list, which
            // includes every address with a null Purpose.
            var otherAddresses = new HashSet<ContactAddress>(addresses);
            otherAddresses.ExceptWith(homeAddresses);
            otherAddresses.ExceptWith(bussinesAddresses);

            // Every address, whatever its purpose, feeds the combined mailing-address index.
            var validAddresses = addresses.Select(GetAddressString).Where(x => !string.IsNullOrEmpty(x)).ToList();
            // For each address, the non-empty City and County are joined, and addresses with
            // neither are dropped. The result fills the state-or-province index. Example: City
            // "Lyon" with County "Rhône" gives "Lyon Rhône".
            var validProvinceAndState = addresses.Select(x => { return string.Join(Separator, new string?[] { x.City, x.County }.Where(a => !string.IsNullOrEmpty(a))); }).Where(x => !string.IsNullOrEmpty(x)).ToList();

            var validHomeAddresses = homeAddresses.Select(GetAddressString).Where(x => !string.IsNullOrEmpty(x)).ToList();
            var validBussinesAddresses = bussinesAddresses.Select(GetAddressString).Where(x => !string.IsNullOrEmpty(x)).ToList();
            var validOtherAddresses = otherAddresses.Select(GetAddressString).Where(x => !string.IsNullOrEmpty(x)).ToList();

            // City and Zip get their own indexes taken straight from each address, without the
            // other parts.
            var validCities = addresses.Select(x => x.City).Where(x => !string.IsNullOrEmpty(x)).ToList();
            var validPostalCodes = addresses.Select(x => x.Zip).Where(x => !string.IsNullOrEmpty(x)).ToList();


            // Upserts or deletes the mailing-address row according to whether any address produced
            // text.
            if (validAddresses.Count > 0)
            {
                var value = string.Join(Separator, validAddresses);

                if (indexContext.ContactMailingAddressIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactMailingAddressIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactMailingAddressIndexes.Insert(new ContactMailingAddressIndex[1]
                    {
                        new()
                        {
                            EntityId = item.EntityId, 
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactMailingAddressIndexes.Delete(new ulong[1] { item.EntityId });
            }

            // State-or-province row, built from the city and county strings computed above.
            if (validProvinceAndState.Count > 0)
            {
                var value = string.Join(Separator, validProvinceAndState);
                if (indexContext.ContactStateOrProvinceIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactStateOrProvinceIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactStateOrProvinceIndexes.Insert(new ContactStateOrProvinceIndex[1]
                    {
                        new()
                        {
                            EntityId =  item.EntityId,
                            Content = value
                        }   
                    }); 
                }
            }
            else
            {
                indexContext.ContactStateOrProvinceIndexes.Delete(new ulong[1] { item.EntityId });
            }



            // Home-address row, containing only addresses whose purpose contains HOME.
            if (validHomeAddresses.Count > 0)
            {
                var value = string.Join(Separator, validHomeAddresses);
                if (indexContext.ContactHomeAddressIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactHomeAddressIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactHomeAddressIndexes.Insert(new ContactHomeAddressIndex[1]{
                        new(){
                            EntityId = item.EntityId,
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactHomeAddressIndexes.Delete(new ulong[1] { item.EntityId });
            }



            // Business-address row, containing only addresses whose purpose contains WORK.
            if (validBussinesAddresses.Count > 0)
            {
                var value = string.Join(Separator, validBussinesAddresses);
                if (indexContext.ContactBusinessAddressIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactBusinessAddressIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactBusinessAddressIndexes.Insert(new ContactBusinessAddressIndex[1]
                    {
                        new()
                        {
                            EntityId = item.EntityId,
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactBusinessAddressIndexes.Delete(new ulong[1] { item.EntityId });
            }


            // Row for addresses that are neither home nor business.
            if (validOtherAddresses.Count > 0)
            {
                var value = string.Join(Separator, validOtherAddresses);
                if (indexContext.ContactOtherAddressIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactOtherAddressIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactOtherAddressIndexes.Insert(new ContactOtherAddressIndex[1]
                    {
                        new()
                        {
                            EntityId = item.EntityId,
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactOtherAddressIndexes.Delete(new ulong[1] { item.EntityId });
            }

            // City row. Duplicate cities across addresses are kept, because the list is not
            // de-duplicated.
            if (validCities.Count > 0)
            {
                var value = string.Join(Separator, validCities);
                if (indexContext.ContactCityIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactCityIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactCityIndexes.Insert(new ContactCityIndex[1]
                    {
                        new()
                        {
                            EntityId =  item.EntityId, 
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactCityIndexes.Delete(new ulong[1] { item.EntityId });
            }

            // Postal-code row, built from each address's non-empty Zip.
            if (validPostalCodes.Count > 0)
            {
                var value = string.Join(Separator, validPostalCodes);
                if (indexContext.ContactPostalCodeIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactPostalCodeIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactPostalCodeIndexes.Insert(new ContactPostalCodeIndex[1]
                    {
                        new()
                        {
                            EntityId =  item.EntityId, 
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactPostalCodeIndexes.Delete(new ulong[1] { item.EntityId });
            }

        }

        /// <summary>
        /// Recomputes five phone index rows for one contact: all numbers, home, business, mobile
        /// and primary. Each is upserted when its list is non-empty and deleted otherwise. Entries
        /// with an empty number are discarded first, so no list below contains empty strings.
        /// </summary>
        private void IndexContactPhones(OperationQueueItem item)
        {

            var validPhones = dbContext.ContactTelephones
                .FindTelephonesById(item.EntityId)
                .Where(x => !string.IsNullOrEmpty(x.Telephone))
                .ToList();

            // Purpose matching is case-insensitive substring matching, as for addresses. A number
            // tagged with several purposes appears in several lists.
            var homePhones = validPhones.Where(x => x.Purpose?.Contains("HOME", StringComparison.OrdinalIgnoreCase) == true).Select(x => x.Telephone).ToList();
            var bussinessPhones = validPhones.Where(x => x.Purpose?.Contains("WORK", StringComparison.OrdinalIgnoreCase) == true).Select(x => x.Telephone).ToList();
            // Mobile numbers are those whose purpose contains either CELL or MOBILE.
            var mobilePhones = validPhones.Where(x => x.Purpose?.Contains("CELL", StringComparison.OrdinalIgnoreCase) == true || x.Purpose?.Contains("MOBILE", StringComparison.OrdinalIgnoreCase) == true).Select(x => x.Telephone).ToList();
            // Numbers with Preference equal to 1 are collected here and later written to the
            // primary-phone index, whatever their purpose.
            var otherPhones = validPhones.Where(x => x.Preference == 1).Select(x => x.Telephone).ToList();

            // Every non-empty number, whatever its purpose, goes to the general phone index.
            var phones = validPhones.Select(x => x.Telephone).ToList();

            if (phones.Count > 0)
            {
                var value = string.Join(Separator, phones);
                if (indexContext.ContactPhoneIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactPhoneIndexes.Update(item.EntityId, value);
                }

                else
                {
                    indexContext.ContactPhoneIndexes.Insert(new ContactPhoneIndex[1]
                    {
                        new()
                        {
                            EntityId = item.EntityId, 
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactPhoneIndexes.Delete(new ulong[1] { item.EntityId });
            }


            // Home-phone row.
            if (homePhones.Count > 0)
            {
                var value = string.Join(Separator, homePhones);
                if (indexContext.ContactHomePhoneIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactHomePhoneIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactHomePhoneIndexes.Insert(new ContactHomePhoneIndex[1]
                    {
                        new()
                        {
                            EntityId = item.EntityId, 
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactHomePhoneIndexes.Delete(new ulong[1] { item.EntityId });
            }


            // Business-phone row.
            if (bussinessPhones.Count > 0)
            {
                var value = string.Join(Separator, bussinessPhones);
                if (indexContext.ContactBusinessPhoneIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactBusinessPhoneIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactBusinessPhoneIndexes.Insert(new ContactBusinessPhoneIndex[1]
                    {
                        new()
                        {
                            EntityId = item.EntityId,
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactBusinessPhoneIndexes.Delete(new ulong[1] { item.EntityId });
            }


            // Mobile-phone row.
            if (mobilePhones.Count > 0)
            {
                var value = string.Join(Separator, mobilePhones);
                if (indexContext.ContactMobilePhoneIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactMobilePhoneIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactMobilePhoneIndexes.Insert(new ContactMobilePhoneIndex[1]
                    {
                        new()
                        {
                            EntityId = item.EntityId,
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactMobilePhoneIndexes.Delete(new ulong[1] { item.EntityId });
            }


            // Primary-phone row, taken from the Preference == 1 list.
            if (otherPhones.Count > 0)
            {
                var value = string.Join(Separator, otherPhones);
                if (indexContext.ContactPrimaryPhoneIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactPrimaryPhoneIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactPrimaryPhoneIndexes.Insert(new ContactPrimaryPhoneIndex[1]
                    {
                        new()
                        {
                            EntityId = item.EntityId, 
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactPrimaryPhoneIndexes.Delete(new ulong[1] { item.EntityId });
            }

        }

        /// <summary>
        /// Same rebuild pattern as emails, applied to the contact's non-empty URLs.
        /// </summary>
        private void IndexContactWebPage(OperationQueueItem item)
        {

            var webPages = dbContext.ContactUrls
                .FindUrlsById(item.EntityId)
                .Select(x => x.Url)
                .Where(x => !string.IsNullOrEmpty(x))
                .ToList();

            if (webPages.Count > 0)
            {

                var value = string.Join(Separator, webPages);
                if (indexContext.ContactWebPageIndexes.Exists(item.EntityId))
                {
                    indexContext.ContactWebPageIndexes.Update(item.EntityId, value);
                }
                else
                {
                    indexContext.ContactWebPageIndexes.Insert(new ContactWebPageIndex[1]
                    {
                        new()
                        {
                            EntityId = item.EntityId, 
                            Content = value
                        }
                    });
                }
            }
            else
            {
                indexContext.ContactWebPageIndexes.Delete(new ulong[1] { item.EntityId });
            }

        }

        /// <summary>
        /// Overwrites a group's name index from the current group row. A group that no longer
        /// exists is skipped.
        /// </summary>
        private void IndexGroupName(OperationQueueItem item)
        {
            var group = dbContext.Groups.Find(item.EntityId);
            if (group is not null)
            {
                indexContext.GroupNameIndexes.Update(item.EntityId, group.Name);
            }
        }

        #endregion

        /// <summary>
        /// Applies one queue record. A known Value is dispatched by operation type and item type,
        /// the record is deleted from the queue, and ContactIndexed is raised, even when the switch
        /// falls to default and only logs. An unknown Value is logged and the record stays in the
        /// queue. Because the watermark has already passed it, this instance will not fetch that
        /// record again.
        /// </summary>
        protected override Task ProcessItem(OperationQueueItem item, CancellationToken cancellationToken)
        {
            if (indexOperationMap.TryGetValue(item.Value, out IndexOperationType itemType))
            {
                switch (itemType)
                {
                    // Insert and Delete are the only cases that branch on ItemType. Any other item
                    // type is ignored for them, but the record is still removed from the queue.
                    case IndexOperationType.Insert:
                        {
                            if (item.ItemType == OperationQueueItemType.Contact)
                            {
                                IndexInsertContact(item);
                            }
                            else if (item.ItemType == OperationQueueItemType.Group)
                            {
                                IndexInsertGroup(item);
                            }
                        }
                        break;
                    case IndexOperationType.Delete:
                        {
                            if (item.ItemType == OperationQueueItemType.Contact)
                            {
                                IndexDeleteContact(item);
                            }
                            else if (item.ItemType == OperationQueueItemType.Group)
                            {
                                IndexDeleteGroup(item);
                            }
                        }
                        break;
                    // GroupName and the Contact* cases below do not check ItemType. They look up
                    // the record's EntityId as a group or contact id respectively.
                    case IndexOperationType.GroupName:
                        {
                            IndexGroupName(item);
                        }
                        break;
                    case IndexOperationType.ContactFirstName:
                        {
                            IndexContactFirstName(item);
                        }
                        break;
                    case IndexOperationType.ContactLastName:
                        {
                            IndexContactLastName(item);
                        }
                        break;
                    case IndexOperationType.ContactFullName:
                        {
                            IndexContactFullName(item);
                        }
                        break;
                    case IndexOperationType.ContactCompany:
                        {
                            IndexContactCompany(item);
                        }
                        break;
                    case IndexOperationType.ContactDepartment:
                        {
                            IndexContactDepartment(item);
                        }
                        break;
                    case IndexOperationType.ContactJobTitle:
                        {
                            IndexContactJobTitle(item);
                        }
                        break;
                    case IndexOperationType.ContactPersonalTitle:
                        {
                            IndexContactPersonalTitle(item);
                        }
                        break;
                    case IndexOperationType.ContactNickName:
                        {
                            IndexContactNickName(item);
                        }
                        break;
                    case IndexOperationType.ContactEmail:
                        {
                            IndexContactEmails(item);
                        }
                        break;
                    case IndexOperationType.ContactInstantMessenger:
                        {
                            IndexContactInstantMessengers(item);
                        }
                        break;
                    case IndexOperationType.ContactAddress:
                        {
                            IndexContactAddresses(item);
                        }
                        break;
                    case IndexOperationType.ContactPhone:
                        {
                            IndexContactPhones(item);
                        }
                        break;
                    case IndexOperationType.ContactWebPage:
                        {
                            IndexContactWebPage(item);
                        }
                        break;
                    // The InsertContact* and DeleteContact* cases call the same rebuild methods as
                    // the plain Contact* cases, because each rebuild reads the full current
                    // collection and then upserts or deletes.
                    case IndexOperationType.InsertContactEmail:
                        {
                            IndexContactEmails(item);
                        }
                        break;
                    case IndexOperationType.InsertContactAddress:
                        {
                            IndexContactAddresses(item);
                        }
                        break;
                    case IndexOperationType.InsertContactInstantMessenger:
                        {
                            IndexContactInstantMessengers(item);
                        }
                        break;
                    case IndexOperationType.InsertContactPhone:
                        {
                            IndexContactPhones(item);
                        }
                        break;
                    case IndexOperationType.InsertContactWebPage:
                        {
                            IndexContactWebPage(item);
                        }
                        break;
                    case IndexOperationType.DeleteContactEmail:
                        {
                            IndexContactEmails(item);
                        }
                        break;
                    case IndexOperationType.DeleteContactAddress:
                        {
                            IndexContactAddresses(item);
                        }
                        break;
                    case IndexOperationType.DeleteContactInstantMessenger:
                        {
                            IndexContactInstantMessengers(item);
                        }
                        break;
                    case IndexOperationType.DeleteContactPhone:
                        {
                            IndexContactPhones(item);
                        }
                        break;
                    case IndexOperationType.DeleteContactWebPage:
                        {
                            IndexContactWebPage(item);
                        }
                        break;
                    // This case is reached by types that the map above does not produce, such as
                    // ContactAddress-related types outside this list. It only logs.
                    default:
                        logger.LogError($"Unsupported Index Operation Type: { itemType }");
                        break;

                }

                // Removing the record after handling keeps a restarted instance, whose watermark
                // begins at 0, from applying it again.
                dbContext.OperationQueue.Delete(item);

                // Subscribers receive one entry per processed record, carrying the entity id
                // converted to int, the resolved operation type and the item type.
                ThreadSafeInvoke(ContactIndexed, new ContactIndexedEventArgs
                {
                    IndexOperations = new List<ContactIndexedData> { new ContactIndexedData { EntityId = (int)item.EntityId, OperationType = itemType, ItemType = item.ItemType } }
                });

            }
            else
            {
                logger.LogError($"Invalid Operation Queue VALUE: { item.Value }");
            }

            return Task.CompletedTask;

        }

        /// <summary>
        /// Identifies a queue item by the contact or group id it refers to, not by the queue
        /// record's own Id.
        /// </summary>
        protected override ulong GetId(OperationQueueItem item)
        {
            return item.EntityId;
        }

        /// <summary>
        /// Raised once per successfully mapped queue record, after the record has been deleted from
        /// the queue.
        /// </summary>
        public event EventHandler<ContactIndexedEventArgs>? ContactIndexed;

        /// <summary>
        /// Reads the handler once into a local, so the null check and the invocation use the same
        /// delegate, and invokes it with this indexer as the sender. With no subscribers, nothing
        /// happens.
        /// </summary>
        void ThreadSafeInvoke<T>(EventHandler<T>? eventHandler, T eventArgs)
        {
            EventHandler<T>? handler = System.Threading.Volatile.Read(ref eventHandler);
            handler?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// The explicit IContactsIndexer members simply forward to the base class's activation,
        /// deactivation and wake-up logic.
        /// </summary>
        Task IContactsIndexer.ActivateAsync()
        {
            return base.ActivateAsync();
        }

        Task IContactsIndexer.DeactivateAsync()
        {
            return base.DeactivateAsync();
        }

        void IContactsIndexer.WakeUp()
        {
            base.WakeUp();
        }
    }

}

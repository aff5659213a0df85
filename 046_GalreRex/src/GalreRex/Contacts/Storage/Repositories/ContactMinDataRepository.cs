/*
 * Reads lightweight contact records (id, names, one email, folder and sync flag) from the Contact
 * and ContactEmail tables and stamps each with the repository's account. Most queries reuse one
 * SELECT built in the constructor, which joins each contact to its highest-preference email so
 * that a contact yields at most one row. Every read runs inside the base class's Read wrapper. The
 * by-id and select-all commands are prepared once under a name and reused under a lock; the other
 * queries build a new command on each call. ReadData maps the fixed column order to
 * ContactMinData, while GetContacts returns per-row arrays of sort keys chosen by SortProperty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories
{
    public class ContactMinDataRepository : BaseDataRepository, IContactMinDataRepository
    {
        /// <summary>
        /// Attached to every returned record and ListItemId; no query filters on it.
        /// </summary>
        private readonly Account account;
        private readonly string selectQueryString;
        /// <summary>
        /// Names under which the prepared select-all and by-id commands are stored and looked up
        /// through GetOrAddPreparedCommand.
        /// </summary>
        private readonly string selectAllCommandName = "SelectAll";
        private readonly string findByIdCommandName = "FindById";

        public ContactMinDataRepository(DataContext dataContext, Account account) : base(dataContext, false)
        {
            this.account = account;

            // The LEFT JOIN keeps contacts with no email, whose Email column is then null. The
            // correlated subquery takes the single email with the highest Preference (LIMIT 1), so
            // each contact gives one row. The seven columns must stay in the order ReadData reads
            // them, indices 0 to 6.
            selectQueryString = $@"SELECT 
                    c.Id,
                    c.DisplayName,
                    ce.Email,
                    c.FirstName,
                    c.LastName,
                    c.FolderId, 
                    c.SyncFlag
                    FROM Contact as c 
                    LEFT JOIN ContactEmail ce ON 
                      ce.Id = (
                        SELECT ce1.Id FROM ContactEmail AS ce1
                        WHERE c.Id = ce1.ContactId
                        ORDER BY ce1.Preference DESC LIMIT 1
                      )";
        }

        protected override string TableName => "Contact";

        public Dictionary<ListItemId, ContactMinData> GetContactMinData(IEnumerable<ulong> ids) 
        {
            return Read(executionContext =>
            {
                Dictionary<ListItemId, ContactMinData> contactMinData = new Dictionary<ListItemId, ContactMinData>();

                // The ids are written into the SQL as plain numbers, e.g. {3, 7} gives "WHERE c.Id
                // IN (3,7);". An empty sequence produces "IN ()".
                string commandText = $"{ selectQueryString } WHERE c.Id IN ({ string.Join(",", ids) });";

                using (DataCommand command = CreateCommand(executionContext, commandText))
                {
                    using (IDataReader reader = executionContext.ExecuteReader(command))
                    {
                        while (reader.Read())
                        {
                            ContactMinData contact = ReadData(reader);

                            // Dictionary.Add throws on a repeated key. Because the join yields one
                            // row per contact, an id repeated in the input still matches only one
                            // row.
                            contactMinData.Add(new ListItemId(contact.Account, (int)contact.Id), contact);
                        }
                    }
                }

                return contactMinData;
            });
        }

        public ContactMinData Find(ulong id)
        {
            return Read(executionContext =>
            {
                ContactMinData contact = null;

                // The factory lambda supplies the SQL used to prepare the command under
                // findByIdCommandName.
                DataCommand command = GetOrAddPreparedCommand(executionContext, findByIdCommandName, () => AddCreateFindByIdCommand(findByIdCommandName));

                // The command object is shared, so setting its parameter and executing it must
                // happen together. Without the lock, another thread could overwrite the id between
                // SetParameter and ExecuteReader.
                lock (command)
                {
                    command.SetParameter(0, id);

                    using (IDataReader reader = executionContext.ExecuteReader(command))
                    {
                        // If several rows came back, the last one would win. When no contact has
                        // the id, contact stays null and null is returned.
                        while (reader.Read())
                        {
                            contact = ReadData(reader);
                        }
                    }
                }

                return contact;
            });
        }

        public List<ContactMinData> FindByDisplayNameOrEmailStartingWith(string name)
        {
            // The trailing % turns the search into a prefix match, e.g. "an" becomes "an%". Any %
            // or _ already inside name also acts as a LIKE wildcard.
            return FindLike(name + "%");
        }

        private List<ContactMinData> FindLike(string likeClause)
        {
            return Read(executionContext =>
            {
                List<ContactMinData> contacts = new List<ContactMinData>();

                // Unlike the shared query, this INNER JOIN covers all of a contact's emails.
                // Contacts without an email never match. A contact gets one result row per email
                // row that passes the filter, so a display-name match returns it once for each of
                // its emails. Parameter 0 is used in both LIKE tests, so the command declares a
                // single parameter.
                using (DataCommand command = CreateCommand(executionContext, $@"
                    SELECT c.Id,
                           c.DisplayName,
                           ce.Email,
                           c.FirstName,
                           c.LastName,
                           c.FolderId,
                           c.SyncFlag
                           FROM Contact c 
                           INNER JOIN ContactEmail ce ON c.Id = ce.ContactId 
                           WHERE c.DisplayName LIKE {DataCommand.GetParameterName(0)}
                           OR ce.Email LIKE {DataCommand.GetParameterName(0)}", 1))
                {
                    command.SetParameter(0, likeClause);

                    using (IDataReader reader = executionContext.ExecuteReader(command))
                    {
                        while (reader.Read())
                        {
                            ContactMinData contactData = ReadData(reader);

                            contacts.Add(contactData);
                        }
                    }
                }

                return contacts;
            });
        }

        private ContactMinData ReadData(IDataReader reader)
        {
            // Id and FolderId are read as 64-bit integers and cast to ulong. The nullable text
            // columns become null rather than throwing, and SyncFlag is cast straight from its
            // stored integer.
            return new ContactMinData()
            {
                Id = (ulong)reader.GetInt64(0),
                Account = account,
                DisplayName = reader.IsDBNull(1) ? null : reader.GetString(1),
                Email = reader.IsDBNull(2) ? null : reader.GetString(2),
                FirstName = reader.IsDBNull(3) ? null : reader.GetString(3),
                LastName = reader.IsDBNull(4) ? null : reader.GetString(4),
                FolderId = (ulong)reader.GetInt64(5),
                SyncFlag = (SyncFlag)reader.GetInt64(6)
            };
        }

        public List<IComparable[]> GetContacts(SortProperty[] sortProperties, string where)
        {
            // The column list is built before the read starts. The where text is inserted
            // verbatim, so the caller must supply a valid SQL condition that uses the c and ce
            // aliases.
            string sortPropertiesString = BuildSortPropertiesString(sortProperties);

            return Read(executionContext =>
            {
                using (DataCommand command = CreateCommand(executionContext, $@"
                    SELECT 
                    {sortPropertiesString} 
                    FROM {TableName} as c
                    LEFT JOIN ContactEmail ce ON 
                      ce.Id = (
                        SELECT ce1.Id FROM ContactEmail AS ce1
                        WHERE c.Id = ce1.ContactId
                        ORDER BY ce1.Preference DESC LIMIT 1
                      )
                    WHERE {where};"))
                {
                    List<IComparable[]> contacts = new List<IComparable[]>();

                    using (IDataReader reader = executionContext.ExecuteReader(command))
                    {
                        while (reader.Read())
                        {
                            IComparable[] sortPropertyValues = ReadSortProperties(reader, account, sortProperties);

                            contacts.Add(sortPropertyValues);
                        }
                    }

                    return contacts;
                }
            });
        }

        public List<ContactMinData> ToList()
        {
            return Read(executionContext =>
            {
                List<ContactMinData> contacts = new List<ContactMinData>();

                // This command has no parameters, yet the lock still serialises executions of the
                // shared command object.
                DataCommand command = GetOrAddPreparedCommand(executionContext, selectAllCommandName, () => AddCreateSelectAllCommand(selectAllCommandName));

                lock (command)
                {
                    using (IDataReader reader = executionContext.ExecuteReader(command))
                    {
                        while (reader.Read())
                        {
                            ContactMinData contactData = ReadData(reader);

                            contacts.Add(contactData);
                        }
                    }
                }

                return contacts;
            });
        }

        private void AddCreateSelectAllCommand(string name)
        {
            AddPreparedCommand(name, selectQueryString);
        }

        private void AddCreateFindByIdCommand(string name)
        {
            // The query adds parameter 0 as the id placeholder and declares a parameter count of
            // 1.
            AddPreparedCommand(name, selectQueryString + " WHERE c.Id=" + DataCommand.GetParameterName(0), 1);
        }

        private string BuildSortPropertiesString(SortProperty[] sortProperties)
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (SortProperty sortProperty in sortProperties)
            {
                bool unsupported = false;

                // Each sort property maps to one column, in order. For example, [DisplayName,
                // Account_ListItemId] gives "[c].[DisplayName],[c].[Id]". Date sorts by Id as
                // well. Unsupported types add no column.
                if (sortProperty.Type == SortPropertyType.Account_ListItemId || sortProperty.Type == SortPropertyType.Date)
                {
                    stringBuilder.Append("[c].[Id]");
                }
                else if (sortProperty.Type is SortPropertyType.Contacts_ContactMin_DisplayName or SortPropertyType.ContactName or SortPropertyType.ContactGroupName)
                {
                    stringBuilder.Append("[c].[DisplayName]");
                }
                else if (sortProperty.Type == SortPropertyType.Contacts_ContactMin_DisplayNameEmail)
                {
                    stringBuilder.Append("[ce].[Email]");
                }
                else
                {
                    unsupported = true;
                }

                if (!unsupported && sortProperty != sortProperties.Last())
                {
                    stringBuilder.Append(",");
                }
            }

            return stringBuilder.ToString();
        }

        private IComparable[] ReadSortProperties(IDataReader reader, Account account, SortProperty[] sortProperties)
        {
            IComparable[] sortPropertyValues = new IComparable[sortProperties.Length];

            // Column i holds the value for sortProperties[i], because BuildSortPropertiesString
            // emitted the columns in the same order.
            for (int i = 0; i < sortProperties.Length; i++)
            {
                switch (sortProperties[i].Type)
                {
                    case SortPropertyType.Account_ListItemId:
                    case SortPropertyType.Date:
                        {
                            // For both Account_ListItemId and Date the column is the contact Id,
                            // read as a 32-bit int and wrapped with the account.
                            sortPropertyValues[i] = new ListItemId(account, reader.GetInt32(i));
                        }
                        break;
                    case SortPropertyType.Contacts_ContactMin_DisplayName:
                    case SortPropertyType.ContactName:
                    case SortPropertyType.ContactGroupName:
                        {
                            // A null or non-string value becomes an empty string, so sorting never
                            // compares against null.
                            sortPropertyValues[i] = reader[i] as string ?? string.Empty;
                        }
                        break;
                    case SortPropertyType.Contacts_ContactMin_DisplayNameEmail:
                        {
                            sortPropertyValues[i] = reader[i] as string ?? string.Empty;
                        }
                        break;
                    default:
                        // Any type without a column mapping fails here on the first row that is
                        // read.
                        throw new System.NotImplementedException();
                }
            }

            return sortPropertyValues;
        }
    }
}

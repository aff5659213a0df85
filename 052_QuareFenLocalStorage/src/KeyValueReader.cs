/*
 * Reads stored values, version ids and key rows by running prepared commands from the read-only
 * base class. Each call runs one command, or one command per chunk of ids. It maps the reader's
 * columns into StorageValue or StorageKey objects. Each reader is disposed before the method
 * returns. Some queries take a threshold id or version id and return only the rows after it.
 */
using System;
using System.Collections.Generic;
using QuareFen.Core.Contracts.Data;
using System.Linq;

namespace QuareFen.LocalStorage
{
    internal sealed class KeyValueReader : DataStorageOperations
    {
        public KeyValueReader(
            DataStorage dataStorage,
            IPreparedDataCommandProvider dataCommandProvider)
            : base(
                  dataStorage,
                  AccessType.ReadOnly,
                  dataCommandProvider)
        {
        }

        /// <summary>
        /// Returns false and StorageValue.NotSet when no row comes back. Otherwise only the first
        /// row is read, taking the value, the version id and a has-been-set flag.
        /// </summary>
        public bool TryGetValue(long id, out StorageValue versionedValue)
        {
            using (var reader = ExecuteReader(DataCommandType.TryReadValueAndVersionIdById, new object[] { id }, -1))
            {
                bool hasRows = reader.HasRows;

                versionedValue = StorageValue.NotSet;
                if (hasRows)
                {
                    reader.Read();
                    var value = EnsureNoDbNull(reader.GetValue(0));
                    var versionId = reader.GetInt64(1);
                    bool hasBeenSet = reader.GetBoolean(2);

                    versionedValue = new StorageValue(id, value, versionId, hasBeenSet);
                }
                return hasRows;
            }
        }

        /// <summary>
        /// Results come in the order the reader returns them within each chunk, not necessarily in
        /// the order of ids. An id that matches no row is simply absent from the list.
        /// </summary>
        public IReadOnlyList<StorageValue> GetValues(IEnumerable<long> ids)
        {
            List<StorageValue> storageValues = new List<StorageValue>();

            // read up to 20 items at once
            const int chunkSize = 20;
            foreach (var chunk in ids.Chunk(chunkSize))
            {
                // The command always gets exactly 20 parameters, so a short final chunk is padded.
                // For example, 45 ids run as chunks of 20, 20 and 5, and the last chunk gets 15
                // filler values of -1.
                object[] parameters = new object[chunkSize];
                
                Array.Copy(chunk, parameters, chunk.Length);
                
                if (chunk.Length < chunkSize)
                { 
                    // fill the remaining parameters
                    for (int i = chunk.Length; i < parameters.Length; i++)
                    {
                        parameters[i] = -1;
                    }
                }
                
                using (var reader = ExecuteReader(DataCommandType.TryReadManyValueAndVersionIdByIds, parameters, -1))
                {
                    while (reader.Read())
                    {
                        var id = reader.GetInt64(0);
                        var value = EnsureNoDbNull(reader.GetValue(1));
                        var versionId = reader.GetInt64(2);
                        var hasBeenSet = reader.GetBoolean(3);

                        storageValues.Add(new StorageValue(id, value, versionId, hasBeenSet));
                    }
                }
            }

            return storageValues;
        }

        /// <summary>
        /// Collects every returned row into a dictionary keyed by id. An empty result gives an
        /// empty dictionary, not null.
        /// </summary>
        public IIdVersionedValueLookup GetValues(long afterVersionId)
        {
            using (var reader = ExecuteReader(
                DataCommandType.ReadKeyValuesWithVersionIdGreaterThan,
                new object[] { afterVersionId },
                -1))
            {
                var storageValues = new IdVersionedValueDictionary();

                while (reader.Read())
                {
                    var id = reader.GetInt64(0);
                    var value = EnsureNoDbNull(reader.GetValue(1));
                    var versionId = reader.GetInt64(2);
                    var hasBeenSet = reader.GetBoolean(3);

                    storageValues.Add(id, new StorageValue(id, value, versionId, hasBeenSet));
                }

                return storageValues;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when no rows come back, and both out values then
        /// stay 0. Otherwise each out value is the maximum over all rows. For example, rows (5, 12)
        /// and (9, 10) give maxId 9 and maxVersionId 12.
        /// </summary>
        public IReadOnlyList<(long id, long versionId)> GetIdAndVersionIdHavingVersionIdGreaterThan(
            long versionId, out long maxId, out long maxVersionId)
        {
            maxId = 0;
            maxVersionId = 0;
            using (var reader =
                   ExecuteReader(DataCommandType.ReadIdAndVersionIdHavingVersionIdGreaterThan, new object[] { versionId }, -1))
            {
                // The list is created only when rows exist, and Read can only succeed in that
                // case, so the Add below never sees null.
                var result = reader.HasRows
                    ? new List<(long id, long versionId)>(10)
                    : null;
                while (reader.Read())
                {
                    var id = reader.GetInt64(0);
                    var newVersionId = reader.GetInt64(1);

                    maxId = Math.Max(id, maxId);
                    maxVersionId = Math.Max(newVersionId, maxVersionId);

                    result.Add((id: id, versionId: newVersionId));
                }

                return result;
            }
        }

        /// <summary>
        /// Also returns null when there are no rows. Each row maps its id, category id and name
        /// into a StorageKey.
        /// </summary>
        public IReadOnlyList<StorageKey> ReadStorageKeys(long idsGreaterThan)
        {
            using (var reader =
                   ExecuteReader(DataCommandType.ReadIdCategoryIdAndNameWithIdGreaterThan, new object[] { idsGreaterThan }, -1))
            {
                IReadOnlyList<StorageKey> result = null;
                if (reader.HasRows)
                {
                    var keys = new List<StorageKey>();
                    result = keys;

                    while (reader.Read())
                    {
                        long id = reader.GetInt64(0);
                        long categoryId = reader.GetInt64(1);
                        string name = reader.GetString(2);

                        keys.Add(new StorageKey(id, categoryId, name));
                    }
                }

                return result;
            }
        }
    }
}

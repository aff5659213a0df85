/*
 * Stores account message part ids in a SingleColumnCollection by converting each element to and
 * from its own JSON string with Newtonsoft.
 */
using OfficeSuite.Organizer.Common;
using System.Collections.Generic;
using Newtonsoft.Json;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Mail.Core.Collections
{
    public class SingleColumnAccountMessagePartIdCollection : SingleColumnCollection<AccountMessagePartIdEntity>
    {
        /// <inheritdoc />
        public SingleColumnAccountMessagePartIdCollection()
            : base()
        { }

        /// <inheritdoc />
        public SingleColumnAccountMessagePartIdCollection(IEnumerable<AccountMessagePartIdEntity> accountMessagePartIds)
        {
            // Runs after the implicit parameterless base constructor, then copies the given
            // entities in.
            AddRange(accountMessagePartIds);
        }

        /// <inheritdoc />
        protected override AccountMessagePartIdEntity ConvertSingleValueToRuntime(string rawValue)
        {
            // Builds the entity through its constructor, since its properties have no setters.
            return JsonConvert.DeserializeObject<AccountMessagePartIdEntity>(rawValue);
        }

        /// <inheritdoc />
        protected override string ConvertSingleValueToPersistable(AccountMessagePartIdEntity value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}

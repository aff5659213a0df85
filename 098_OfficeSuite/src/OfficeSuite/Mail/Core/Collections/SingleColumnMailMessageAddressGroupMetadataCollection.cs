/*
 * Stores mail message address group metadata in a SingleColumnCollection, converting each element
 * to and from its own JSON string with Newtonsoft.
 */
using OfficeSuite.Organizer.Common;
using System.Collections.Generic;
using Newtonsoft.Json;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Mail.Core.Collections
{
    public class SingleColumnMailMessageAddressGroupMetadataCollection : SingleColumnCollection<MailMessageAddressGroupMetadata>
    {
        /// <inheritdoc />
        public SingleColumnMailMessageAddressGroupMetadataCollection()
            : base()
        { }

        /// <inheritdoc />
        public SingleColumnMailMessageAddressGroupMetadataCollection(IEnumerable<MailMessageAddressGroupMetadata> groupMetadatas)
        {
            // Runs after the implicit parameterless base constructor, then adds the given items.
            AddRange(groupMetadatas);
        }

        /// <inheritdoc />
        protected override MailMessageAddressGroupMetadata ConvertSingleValueToRuntime(string rawValue)
        {
            // Reads back the JSON text written by ConvertSingleValueToPersistable below.
            return JsonConvert.DeserializeObject<MailMessageAddressGroupMetadata>(rawValue);
        }

        /// <inheritdoc />
        protected override string ConvertSingleValueToPersistable(MailMessageAddressGroupMetadata value)
        {
            // Serializes the object's public properties in Newtonsoft's default format.
            return JsonConvert.SerializeObject(value);
        }
    }
}

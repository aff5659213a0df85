/*
 * Application-wide key/value setting built on KeyValueEntity; the internal constructor fills key
 * and value without setting modification bits.
 */
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Storage.Entities
{
    public class ApplicationSetting : KeyValueEntity, ICacheItem, ISetting
    {
        internal ApplicationSetting(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        public ApplicationSetting() : base() { }
    }
}

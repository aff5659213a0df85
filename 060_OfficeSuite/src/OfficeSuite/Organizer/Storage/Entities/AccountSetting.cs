/*
 * Account-scoped key/value setting that reuses the tracked Key and Value of KeyValueEntity; its
 * internal constructor sets the fields without flagging them.
 */
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Organizer.Storage.Entities
{
    public class AccountSetting : KeyValueEntity, ICacheItem, ISetting
    {
        internal AccountSetting(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        public AccountSetting() : base() { }
    }
}

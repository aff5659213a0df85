/*
 * Entity that exposes its Key and Value through ISetting by explicit interface members, which
 * forward to the KeyValueDbEntity base members.
 */
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Organizer.Core.Configuration
{
    public class Setting : KeyValueDbEntity, ISetting
    {
        public Setting()
        {
        }

        #region ISetting Members

        string ISetting.Key { get { return base.Key; } }
        string ISetting.Value { get { return base.Value; } }

        #endregion
    }
}

/*
 * Hides the base Set so that assigning a ulong setter also installs SetValue. SetValue reads the
 * raw value, maps DBNull or null to zero and casts an Int64 to ulong, so a stored 2048 becomes
 * 2048.
 */
using System;
using OfficeSuite.Storage.Mappings;

namespace OfficeSuite.Mail.Storage.Mappings
{
    public class SizeULongPropertyDescriptor<T> : PropertyDescriptor<T>
    {
        private Action<T, ulong> @set;

        public new Action<T, ulong> Set
        {
            get => @set;
            set
            {
                @set = value;

                SetValue = (e, d) =>
                {
                    var size = ReadValue(d);
                    @set(e, (ulong)(size != DBNull.Value && size != null ? (Int64)size : 0));
                };
            }
        }
    }
}

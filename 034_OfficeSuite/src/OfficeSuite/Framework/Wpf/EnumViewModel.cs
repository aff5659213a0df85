/*
 * Exposes the values of an enum type for binding. Setting EnumType rebuilds Values from the type's
 * public static fields.
 */
using System;
using System.Collections;
using System.Linq;

namespace OfficeSuite.Framework.Wpf
{
    public class EnumViewModel
    {
        private Type enumType;

        public IEnumerable Values { get; private set; }
        [System.ComponentModel.TypeConverter(typeof(TypeTypeConverter))]
        public Type EnumType
        {
            get
            {
                return enumType;
            }
            set
            {
                enumType = value;
                InitValues();
            }
        }

        private void InitValues()
        {
            // Values is a deferred query that is re-evaluated on each enumeration. Setting
            // EnumType to null throws here.
            Values = EnumType.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .Select(x => x.GetValue(EnumType));
        }

    }
}

/*
 * Describes one mapped property: its name, required and identity flags, and an optional index. The
 * generic form adds a getter and a setter that reads the value from a data record, which
 * EntityMapping.Map invokes.
 */
using System;
using System.Data;

namespace OfficeSuite.Storage.Mappings
{
    public interface IPropertyDescriptor
    {
        string Name { get; }

        bool IsRequired { get; }

        bool IsIdentity { get; set; }

        int? Index { get; set; }
    }

    public interface IPropertyDescriptor<T> : IPropertyDescriptor
    {
        Func<T, object> Get { get; set; }

        Action<T, IDataRecord> SetValue { get; }
    }
}

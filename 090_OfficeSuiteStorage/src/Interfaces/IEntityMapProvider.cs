/*
 * Looks up an entity's table mapping, either by generic argument or by runtime Type.
 */
using System;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Storage.Interfaces
{
    public interface IEntityMapProvider
    {
        EntityMapping<T> GetMapping<T>();

        EntityMapping GetMapping(Type type);
    }
}

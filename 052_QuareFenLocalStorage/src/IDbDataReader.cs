/*
 * Extends IDataReader with HasRows, which the base interface does not declare.
 */
using System.Data;

namespace QuareFen.LocalStorage
{
    internal interface IDbDataReader : IDataReader
    {
        bool HasRows { get; }
    }
}

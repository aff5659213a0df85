/*
 * An attribute for classes, allowed once per class, that carries one table name given at
 * construction.
 */
using System;
namespace OfficeSuite.Organizer.Data
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class AutoGenerateRepositoryAttribute : Attribute
    {
        public AutoGenerateRepositoryAttribute(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; }
    }
}

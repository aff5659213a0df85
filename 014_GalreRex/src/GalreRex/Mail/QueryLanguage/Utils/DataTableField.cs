/*
 * Maps a query field to a column read directly from a table, with no join.
 */
namespace OfficeSuite.Mail.QueryLanguage.Utils
{
    internal class DataTableField : FieldToTableMapping
    {
        public DataTableField(string tableName, string columnName)
        {
            IsJoin = false;
            TableName = tableName;
            TableColumn = columnName;
        }
    }
}

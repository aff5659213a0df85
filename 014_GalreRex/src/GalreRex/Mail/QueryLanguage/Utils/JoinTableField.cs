/*
 * Maps a query field to a column in a joined table; subclasses may also set IsIndex.
 */
namespace OfficeSuite.Mail.QueryLanguage.Utils
{
    internal class JoinTableField : FieldToTableMapping
    {
        public JoinTableField(string tableName, string column)
        {
            IsJoin = true;
            TableColumn = column;
            TableName = tableName;
        }
    }
}

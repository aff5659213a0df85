/*
 * Describes where a query field is stored: its table and column, and whether it needs a join or an
 * index table.
 */
namespace OfficeSuite.Mail.QueryLanguage.Utils
{
    internal abstract class FieldToTableMapping
    {
        public string TableName { get; set; }
        public string TableColumn { get; set; }
        public bool IsJoin { get; set; }
        public bool IsIndex { get; set; }
    }
}

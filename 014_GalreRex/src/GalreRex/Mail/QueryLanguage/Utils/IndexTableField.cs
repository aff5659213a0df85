/*
 * A join mapping whose column is always "Content", flagged as an index table.
 */
namespace OfficeSuite.Mail.QueryLanguage.Utils
{
    internal class IndexTableField : JoinTableField
    {
        public IndexTableField(string tableName) : base(tableName, "Content")
        {
            this.IsIndex = true;
        }
    }
}

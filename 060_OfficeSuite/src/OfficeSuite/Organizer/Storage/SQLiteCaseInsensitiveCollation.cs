/*
 * Registers a SQLite collation named UNICODE_NO_CASE that compares strings ordinally, ignoring
 * case; with OrdinalIgnoreCase the invariant culture argument does not change the result.
 */
using System.Data.SQLite;
using System.Globalization;


namespace OfficeSuite.Organizer.Storage;

[SQLiteFunction(Name = "UNICODE_NO_CASE", FuncType = FunctionType.Collation)]
public class SQLiteCaseInsensitiveCollation : SQLiteFunction
{
   #region Public Methods

   public override int Compare(string x, string y)
   {
      return string.Compare(x, y, CultureInfo.InvariantCulture, CompareOptions.OrdinalIgnoreCase);
   }

   #endregion Public Methods
}

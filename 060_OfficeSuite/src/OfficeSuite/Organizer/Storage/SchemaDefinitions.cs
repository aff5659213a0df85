/*
 * Schema names used as DatabaseDefinitions keys and as ATTACH aliases.
 */
namespace OfficeSuite.Organizer.Storage;

public class SchemaDefinitions
{
   #region Public Constants

   public const string Main = "main";
   public const string PartContent = "part_content";

   #endregion Public Constants
}

/*
 * Kinds of dataset change, numbered 0 to 3 from None to Updated.
 */
namespace OfficeSuite.Organizer.Storage.Enums
{
    public enum DatasetArgsType
    {
        None,
        Deleted,
        Created,
        Updated
    }
}

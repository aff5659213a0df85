/*
 * Holds a nullable item id that is set at construction and can be changed later through its public
 * setter.
 */
namespace OfficeSuite.Organizer.Common.DataTransfer
{
    public class LoadOptions
    {
        public LoadOptions(int? currentItemId)
        {
            CurrentItemId = currentItemId;
        }

        public int? CurrentItemId { get; set; }
    }
}

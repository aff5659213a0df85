/*
 * Holds a nullable current item id, set by the constructor and changeable afterwards.
 */
namespace OfficeSuite.Mail.Common.DataTransfer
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

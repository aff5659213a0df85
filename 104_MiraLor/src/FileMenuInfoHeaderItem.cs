/*
 * A property row view model that adds a plain header text, which raises no change notification.
 */
namespace MiraLor
{
    public class FileMenuInfoHeaderItem : FileMenuInfoPropertyViewModel
    {
        public string PropertyHeader { get; set; }
    }
}

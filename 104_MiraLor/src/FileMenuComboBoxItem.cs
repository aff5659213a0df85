/*
 * Plain data holders for file-menu combo box entries; the tagged subclass adds an arbitrary object
 * payload next to the title, description and image key.
 */
namespace MiraLor
{
    public class FileMenuComboBoxItem
    {
        private string _title;
        public string Title 
        {
            get { return _title; }
            set { _title = value; }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        
        private string _imageKey;
        public string ImageKey
        { 
            // A null key falls back to "printer", but an empty string is returned unchanged.
            get { return _imageKey ?? "printer"; }
            set { _imageKey = value; }
        }
    }

    public class FileMenuComboBoxItemTag : FileMenuComboBoxItem
    {
        public object Tag { get; set; }        
    }
}

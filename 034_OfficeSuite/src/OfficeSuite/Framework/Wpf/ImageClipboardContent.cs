using System.IO;

namespace OfficeSuite.Framework.Wpf
{    
    /// <summary>
    /// This class is used to wrap the 2 key elements of a clipboard image copy
    /// The Format: to inform consumers of the format and different add-on which will add their version of format
    /// The DataStream: to dump data in the MemoryStream
    /// </summary>
    public class ImageClipboardContent
    {
        /// <summary>
        /// Getter and setter for the Format entry
        /// </summary>        
        public ImageClipboardFormat Format { get; set; }

        /// <summary>
        /// Getter and setter for the MemoryStream entry
        /// tipically we will copy the binary data of an image entry in the memory part
        /// but when the stream will be disposed - the copied buffer will be erased - pay attention            
        /// </summary>
        public MemoryStream DataStream { get; set; }
    }
}

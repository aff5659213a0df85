using PDF;

namespace PDFCommon
{
    /// <summary>
    /// Which annotation a command is about (PDFCommands.EditComment's parameter): its page and its id.
    /// </summary>
    public class AnnotationProperties
    {
        public ObjectId PageId { get; set; }

        public ObjectId AnnotationId { get; set; }
    }
}

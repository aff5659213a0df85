/*
 * Carries an operation count for a document-modified notification; it is not an EventArgs
 * subclass.
 */
namespace Spreadsheet.EventSources
{
    public class DocumentModifiedEventArgs
    {
        public int numberOfOperations { get; set;}
    }
}

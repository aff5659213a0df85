namespace MiraLor
{
    /// <summary>
    /// Where a kind of file dialog last was: the path its next dialog starts from. The application
    /// keeps one store for documents and one for pictures (EldaNix.LastUsedDocumentStore,
    /// LastOpenedPictureStore); null until a path is set.
    /// </summary>
    public abstract class FileDialogStore
    {
        public string LastUsedFilePath { get; set; }
    }

    /// <summary>The store of the dialogs that open or save documents.</summary>
    public class OpenDocumentStore : FileDialogStore
    {
    }

    /// <summary>The store of the dialogs that pick pictures.</summary>
    public class OpenPictureStore : FileDialogStore
    {
    }
}
